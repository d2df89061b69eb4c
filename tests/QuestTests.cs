/*
 * Tests that drive the game's quest, guide, sign-in, activity, seven-day, online-reward,
 * treasure-hunt, broadcast and idle-play features through their own panels and replies. Each test
 * calls SocialTests.Enter, opens panels through HUD commands with Show, clicks widgets by
 * transform path, and then waits with SocialTests.Until or Wait until the manager singletons
 * reflect the expected state. The checks read shared singletons such as TaskManager, ActorManager
 * and SignInSys, so each test depends on the state that Enter sets up.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests
{
    /// <summary>
    /// Looks up the HUD command by name, invokes its handler with true, and casts the returned UI
    /// to T. The cast throws if the command opens a different panel type. Three frames then run so
    /// the panel can build itself before the caller reads its labels.
    /// </summary>
    static T Show<T>(string cmd) where T : UIBase
    {
        T ui = (T)FrameWork.Instance.hudModel.cmds[cmd].handle(true);
        EngineHost.RunFrames(3);
        return ui;
    }

    /// <summary>
    /// Returns the first task whose curTaskID matches, or null when there is none. The tests use
    /// null to mean a quest has been claimed and removed from the list.
    /// </summary>
    static BaseTaskInfo Quest(int id)
    {
        return TaskManager.Instance.taskDataList.Find(t => t.curTaskID == id);
    }

    [Fact]
    public void MainQuestIsAcceptedShownClaimedAndTheNextOneAccepted()
    {
        SocialTests.Enter();
        // A uniqueId above zero marks the quest as accepted.
        SocialTests.Until(() => Quest(1001).uniqueId > 0);
        MainLineTaskPanel panel = Show<MainLineTaskPanel>("ShowTaskPanel");
        Assert.Equal("初入乱世", panel.taskNameLabel.text);
        // Kills NPC 101, which completes quest 1001. The panel is then closed and reopened so that
        // it rebuilds with the reward button.
        TaskManager.Instance.KillNpcOver(new List<ActorData> { new ActorData { id = 101 } });
        panel.Close();
        panel = Show<MainLineTaskPanel>("ShowTaskPanel");
        SocialTests.Click(panel, "FrontGround/GetRewardBtn");
        // Claiming removes quest 1001 from the list, and the next main quest, 1002, is accepted in
        // the same wait.
        SocialTests.Until(() => Quest(1001) == null && Quest(1002).uniqueId > 0);
        // The submitting flag must be cleared after the reply; otherwise further claims would stay
        // blocked.
        Assert.False(TaskManager.Instance.isSubmitting);
    }

    [Fact]
    public void PracticeQuestIsAcceptedOnceAndTheOffersRefreshForSilver()
    {
        SocialTests.Enter();
        SocialTests.Until(() => TaskManager.Instance.nationTaskArray[0] != null);
        PracticeTaskPanel panel = Show<PracticeTaskPanel>("ShowNationTaskPanel");
        // Each offer is one child of itemNode, so three children means three offers.
        Assert.Equal(3, panel.itemNode.transform.childCount);
        SocialTests.Click(panel, "Items/0/AcceptButton0");
        SocialTests.Until(() => Quest(1) != null && Quest(1).uniqueId > 0);
        // Accepting an offer empties its slot in nationTaskArray.
        Assert.Null(TaskManager.Instance.nationTaskArray[0]);
        SocialTests.Click(panel, "Items/1/AcceptButton1");
        // A second acceptance straight after the first is refused with the cooldown message.
        Assert.Equal("修炼任务接受冷却中", Object.FindObjectOfType<MessageBox>().Text);

        int coin = ActorManager.Instance.Coin;
        SocialTests.Click(panel, "Silver");
        SocialTests.Click(Object.FindObjectOfType<CostTips>(), "Ok");
        // The wait covers both the end of the refresh and the refilling of all three slots, so
        // that the coin check reads the settled balance.
        SocialTests.Until(() => !TaskManager.Instance.isRefreshing && TaskManager.Instance.nationTaskArray.Count(t => t != null) == 3);
        Assert.Equal(coin - 100, ActorManager.Instance.Coin);

        // the panel that ShowNationPanel opens refreshes the offers too (or asks first, over two 超级 offers)
        int refreshed = 0;
        // Counts refresh replies, so the last wait can tell whether the silver refresh reached the
        // server.
        SocketClient.Instance.AddListener(new RefNationTask_Resp(), m => refreshed++);
        panel.Close();
        EngineHost.RunFrames(2);
        TaskManager.Instance.ShowNationPanel();
        SocialTests.Click(Object.FindObjectOfType<PracticeTaskPanel>(), "Silver");
        SocialTests.Click(Object.FindObjectOfType<CostTips>(), "Ok");
        // Either outcome passes the wait, because which one happens depends on the offers that
        // were dealt.
        SocialTests.Until(() => refreshed == 1 || Object.FindObjectsOfType<MessageBox>().Any(b => b.Text.Contains("超级修炼任务")));
    }

    [Fact]
    public void KillsCountTowardEveryQuestOfTheBatch()
    {
        SocialTests.Enter();
        TaskManager tm = TaskManager.Instance;
        // The list is replaced by hand, so only these two quests receive the kills.
        tm.taskDataList.Clear();
        tm.taskDataList.Add(new BaseTaskInfo { curTaskID = 1002, taskPrimaryType = (int)TaskType.MainLine, uniqueId = 5, taskProgress = 2 });
        tm.taskDataList.Add(new BaseTaskInfo { curTaskID = 1, taskPrimaryType = (int)TaskType.NationAmount, uniqueId = 6 });
        // Four kills of NPC 101 arrive in one batch.
        tm.KillNpcOver(Enumerable.Range(0, 4).Select(i => new ActorData { id = 101 }).ToList());
        // The main quest goes from 2 to 3 and gains only one, while the nation quest goes from 0
        // to 4 and gains one per kill.
        Assert.Equal(new[] { 3, 4 }, tm.taskDataList.Select(t => t.taskProgress).ToArray());
        // After the batch the main quest's status is 1 and the nation quest's status stays 0.
        Assert.Equal(new[] { 1, 0 }, tm.taskDataList.Select(t => t.taskStatus).ToArray());
    }

    [Fact]
    public void GuideMarksTheMenuAndItsKeyStepClaimsTheQuest()
    {
        SocialTests.Enter();
        GuideManager guide = GuideManager.Instance;
        // As entering the regional map does, should the quest replies have come before its HUD.
        if (guide.guideMaskPanel == null)
            guide.StartGuide();
        // Waits for both the NPC tip and the highlighted object, since the next steps read the
        // tip's text and click the object.
        SocialTests.Until(() => guide.guideNpcTip != null && guide.savedObject != null);
        SocialTests.Until(() => guide.guideNpcTip.talk.text == "主公，点这里打开练兵菜单");
        Assert.Equal("MenuExp", guide.savedObject.name);
        // The click is sent straight to the highlighted object, which advances the guide to step
        // 2.
        guide.savedObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Assert.Equal(2, guide.curGuideInfo.guideId);
        SocialTests.Until(() => guide.savedObject.name == "ShowPractice");
        guide.savedObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        // Clicking the key step claims quest 1001.
        SocialTests.Until(() => Quest(1001) == null);
        Assert.DoesNotContain("NullReferenceException", Game.Log.ToString());
    }

    /// <summary>
    /// Runs at most the given number of frames until done returns true. On failure, the assertion
    /// message is the game log.
    /// </summary>
    static void Wait(System.Func<bool> done, int frames)
    {
        Assert.True(EngineHost.RunUntil(done, frames), Game.Log.ToString());
    }

    [Fact]
    public void SignInPicksACardAndCountsTheDay()
    {
        SocialTests.Enter();
        SignInSys sys = SignInSys.Instance;
        SocialTests.Until(() => sys.signInfomation.signDates != null);
        SocialTests.Click(sys.signInButton, "Button");
        SocialTests.Click(sys.signInPanel, "SignIn");
        SignRewardPanel cards = sys.signRewardPanel;
        Dictionary<int, Entry> entries = TableMgr.Instance.GetConfig<Entry>();
        // Records how many of each reward's goods the bag already holds, indexed like
        // signInfomation.rewards, so the gain from the picked card can be measured.
        int[] held = sys.signInfomation.rewards.Select(id => SocialTests.Count(entries[id].good)).ToArray();
        // The cards shuffle for some seconds of real time before one can be picked.
        Wait(() => { cards.transform.Find("Card1").SendMessage("OnClick"); System.Threading.Thread.Sleep(20); return sys.signInfomation.cardId > 0; }, 500);
        Assert.Equal(3, sys.signInfomation.continueCount);
        Assert.Equal(6, sys.signInfomation.totalCount);
        Assert.Contains("X", cards.item1.rewardInfo.text);
        // The card's goods reach the bag.
        Entry card = entries[sys.signInfomation.cardId];
        // Expected count is the held count at the card's index in rewards plus card.number. For
        // example, if the bag held 5 and the card gives 3, the wait ends at 8.
        SocialTests.Until(() => SocialTests.Count(card.good) == held[System.Array.IndexOf(sys.signInfomation.rewards, card.id)] + card.number);
        SocialTests.Click(cards, "Card2");
        EngineHost.RunFrames(10);
        // Only one card can be picked, so a later click on Card2 leaves its reward label empty.
        Assert.Equal(string.Empty, cards.item2.rewardInfo.text);
    }

    [Fact]
    public void SignInChestsGiveTheirRewardsAndAreClaimedOnce()
    {
        SocialTests.Enter();
        SignInSys sys = SignInSys.Instance;
        SocialTests.Until(() => sys.signInfomation.signDates != null);
        SocialTests.Click(sys.signInButton, "Button");
        // Five days signed in all: the total chest gives its 强化石.
        int stones = SocialTests.Count(4001);
        SocialTests.Click(sys.signInPanel, "Total");
        // The total chest gives exactly one 强化石 (item 4001).
        SocialTests.Until(() => SocialTests.Count(4001) == stones + 1);
        // Signing makes a streak of three days: the streak chest opens, the total one stays claimed.
        SocialTests.Click(sys.signInPanel, "SignIn");
        SignRewardPanel cards = sys.signRewardPanel;
        Wait(() => { cards.transform.Find("Card1").SendMessage("OnClick"); System.Threading.Thread.Sleep(20); return sys.signInfomation.cardId > 0; }, 500);
        Assert.True(sys.signInfomation.canContinue);
        // canTotal stays false because the total chest was already claimed above.
        Assert.False(sys.signInfomation.canTotal);
        int coin = ActorManager.Instance.Coin;
        long exp = ActorManager.Instance.GetMainPlayer().exp;
        // The card panel is closed first so the sign-in panel's Continue button can be clicked.
        cards.Close();
        SocialTests.Click(sys.signInPanel, "Continue");
        // The streak chest adds 1000 coin and 1000 exp.
        SocialTests.Until(() => ActorManager.Instance.Coin == coin + 1000 && ActorManager.Instance.GetMainPlayer().exp == exp + 1000);
    }

    [Fact]
    public void ActivityShowsProgressCountsATrackedReplyAndOpensAChestOnce()
    {
        SocialTests.Enter();
        ActivityUI ui = Show<ActivityUI>("ShowActivity");
        // The activity panel starts at 30 of 60 energy.
        SocialTests.Until(() => ui.lbEnergy.text == "30/60");
        Assert.Contains("历练  2/10", ui.lbActivity.text);
        SocialTests.Until(() => TreasureHuntSys.Instance.treasure.leftCount > 0);
        SocialTests.Click(Show<TreasureHuntPanel>("ShowTreasure"), "Hunt1");
        // One hunt counts toward the 寻宝 entry and raises the energy to 40.
        SocialTests.Until(() => ui.lbActivity.text.Contains("寻宝  1/1"));
        Assert.Equal("40/60", ui.lbEnergy.text);
        Assert.True(ui.collectCollider.enabled);
        int stones = SocialTests.Count(4001);
        // Collect is clicked twice, once by message and once through Click. Only one chest may
        // open and only one stone may be added.
        ui.transform.Find("Collect").SendMessage("OnClick");
        SocialTests.Click(ui, "Collect");
        SocialTests.Until(() => ui.boxOpen[0].activeSelf && SocialTests.Count(4001) == stones + 1);
        EngineHost.RunFrames(10);
        // The ten extra frames give a second opening time to show up before the second chest is
        // checked.
        Assert.False(ui.boxOpen[1].activeSelf);
    }

    [Fact]
    public void ActivityChestIsNotOpenedBelowItsEnergy()
    {
        SocialTests.Enter();
        ActivityUI ui = Show<ActivityUI>("ShowActivity");
        SocialTests.Until(() => ui.lbEnergy.text == "30/60");
        SocialTests.Click(ui, "Collect");
        SocialTests.Until(() => ui.boxOpen[0].activeSelf);
        // The second chest needs 40 energy.
        SocialTests.Click(ui, "Collect");
        SocialTests.Until(() => Object.FindObjectOfType<MessageBox>() != null);
        // The refused claim shows the generic failure message.
        Assert.Equal("操作失败", Object.FindObjectOfType<MessageBox>().Text);
        Assert.False(ui.boxOpen[1].activeSelf);
    }

    [Fact]
    public void SevenDayStreakChestIsClaimedOnce()
    {
        SocialTests.Enter();
        SevenDayReward seven = SevenDayReward.Instance;
        SocialTests.Click(seven.sDayBtn, "Button");
        SevenDaysPanel panel = seven.sevenDaysPanel;
        // The two-day chest starts claimable.
        Assert.True(panel.twoDayCollider.enabled);
        int pills = SocialTests.Count(4018), drugs = SocialTests.Count(3004);
        SocialTests.Click(panel, "TwoDay");
        // A zero in the first continueDetail slot marks the two-day chest as claimed.
        SocialTests.Until(() => seven.continueDetail[0] == 0);
        Assert.False(panel.twoDayCollider.enabled);
        // The second day's goods: two 资质丹 and a 修为丹.
        SocialTests.Until(() => SocialTests.Count(4018) == pills + 2 && SocialTests.Count(3004) == drugs + 1);
    }

    [Fact]
    public void SevenDayTodayIsClaimedOnceAndKeptOnReopening()
    {
        SocialTests.Enter();
        SevenDayReward seven = SevenDayReward.Instance;
        SocialTests.Click(seven.sDayBtn, "Button");
        // Picks the item whose button data is 1, the first day.
        SevenDayItem today = seven.sevenDaysPanel.GetComponentsInChildren<SevenDayItem>().First(i => i.button.data == 1);
        Assert.Equal("签到", today.buttonName.text);
        int stones = SocialTests.Count(4001), pills = SocialTests.Count(4018);
        today.button.gameObject.SendMessage("OnClick");
        // The first day's goods: a 强化石 and a 资质丹.
        SocialTests.Until(() => today.buttonName.text == "已签到" && SocialTests.Count(4001) == stones + 1 && SocialTests.Count(4018) == pills + 1);
        Assert.False(today.buttonCollider.enabled);
        // A second claim of the day is refused and gives nothing.
        seven.sevenDaysPanel.rewardBtnClick(1);
        SocialTests.Until(() => Object.FindObjectOfType<MessageBox>() != null);
        // The stone count is unchanged, so the refused claim added nothing.
        Assert.Equal(stones + 1, SocialTests.Count(4001));
        seven.sevenDaysPanel.Close();
        EngineHost.RunFrames(2);
        // Reopening builds a new panel, so its label has to come from the stored claim state.
        SevenDaysPanel again = (SevenDaysPanel)seven.ShowSevenDaysPanel();
        Assert.Equal("已签到", again.GetComponentsInChildren<SevenDayItem>().First(i => i.button.data == 1).buttonName.text);
    }

    [Fact]
    public void OnlineRewardIsClaimedWhenItsTimeIsUp()
    {
        SocialTests.Enter();
        OnLineRewardSys online = OnLineRewardSys.Instance;
        SocialTests.Click(online.onlineBtn, "Button");
        // Before the first step's time has passed, the button only shows the refusal message.
        Assert.Equal("您还未满足领取在线奖励的条件！", Object.FindObjectOfType<MessageBox>().Text);
        // Runs (5*60+2)*30 = 9060 frames, which is 302 seconds at the 30 frames per second the
        // expression counts with.
        EngineHost.RunFrames((5 * 60 + 2) * 30);
        int stones = SocialTests.Count(4001);
        long exp = ActorManager.Instance.GetMainPlayer().exp;
        SocialTests.Click(online.onlineBtn, "Button");
        SocialTests.Until(() => ActorManager.Instance.onLineStep == 2);
        // The second step waits 10 minutes (600 seconds).
        Assert.Equal(10 * 60, online.curStepTime);
        // The first step's 强化石 and 500 exp.
        SocialTests.Until(() => SocialTests.Count(4001) == stones + 1 && ActorManager.Instance.GetMainPlayer().exp == exp + 500);
    }

    [Fact]
    public void TreasureHuntStartsShowsTheTipAndIsDugAfterTheBar()
    {
        SocialTests.Enter();
        TreasureHuntSys hunt = TreasureHuntSys.Instance;
        SocialTests.Until(() => hunt.treasure.leftCount > 0);
        TreasureHuntPanel ui = Show<TreasureHuntPanel>("ShowTreasure");
        // Five hunts are left before the first one.
        Assert.Equal("5", ui.lbLeftCount.text);
        SocialTests.Click(ui, "Hunt1");
        SocialTests.Until(() => hunt.isHunting && hunt.huntTip != null);
        Assert.True(ui.lbLeftCount.text == "4", Game.Log.ToString());
        // One hunt costs 10*50 coin, so 5000 leaves 4500.
        Assert.Equal(5000 - 10 * 50, ActorManager.Instance.Coin);
        Assert.Equal("落霞谷", hunt.huntTip.mapPoint.text);
        // The dig spot must be a known NPC spot of the world.
        Assert.NotNull(WorldMgr.Instance.GetNpcInfo(hunt.treasure.treasurePoint));
        hunt.ShowHuntProgressbar();
        // Waits up to 600 frames for the bar to finish the dig, which ends the hunt and resets
        // treasurePoint to 0.
        Wait(() => !hunt.isHunting, 600);
        Assert.Equal(0, hunt.treasure.treasurePoint);
    }

    [Fact]
    public void BroadcastPushShowsTheNoticeBanner()
    {
        SocialTests.Enter();
        int now = (int)FrameWork.Instance.ServerTime;
        // Feeds message 110009 straight into the client's dispatcher as a server push, with a
        // window from now to 60 seconds later.
        SocketClient.Instance.dispatch.DispatchMsg(110009, new PushMsg_Resp { type = ChatType.MSG_BROADCAST, content = "服务器维护通知", start = now, end = now + 60 });
        SocialTests.Until(() => NotificationSystem.Instance.notifyItem != null);
        Assert.Equal("服务器维护通知", NotificationSystem.Instance.notifyItem.noticeText.text);
        // The broadcast is also added to the system chat list.
        Assert.Contains("服务器维护通知", ChatDataManager.Instance.msgSysList.Last().str);
    }

    [Fact]
    public void IdlePlayCountsDownStopsAndTheRunOffRewardIsCollected()
    {
        SocialTests.Enter();
        AutoOnLineManager.Instance.RequestAutoOnLine(1);
        SocialTests.Until(() => Object.FindObjectOfType<AutoOnLinePanel>() != null);
        AutoOnLinePanel panel = Object.FindObjectOfType<AutoOnLinePanel>();
        // Three quickenings are left at the start.
        Assert.Equal("3", panel.accLeftCount.text);
        EngineHost.RunFrames(2 * 30);
        // 28800 seconds is eight hours. After 60 frames, the countdown has begun.
        Assert.True(ActorManager.Instance.leftAutoTime < 28800);
        // Quickening takes 5 gold and one hour off the idle time left.
        SocialTests.Click(panel, "ReduceHour");
        // Confirms the cost prompt by sending OnOk to its message box.
        Object.FindObjectOfType<MessageBox>().SendMessage("OnOk");
        SocialTests.Until(() => panel.accLeftCount.text == "2");
        // The allowed range is 25190 to 25200, which leaves up to ten seconds for the countdown
        // between the two reads.
        Assert.InRange(ActorManager.Instance.leftAutoTime, 28800 - 3600 - 10, 28800 - 3600);
        Assert.Equal(95, ActorManager.Instance.Gold);
        // A boost item is used up for an hour of boost.
        SocialTests.Click(panel, "UseAcc");
        // Picks the lower boost, which sets accAutoType to 1.
        SocialTests.Click(Object.FindObjectOfType<AutoPopup>(), "Lower");
        SocialTests.Until(() => ActorManager.Instance.accAutoTime > 3590 && ActorManager.Instance.accAutoType == 1);
        // The only lower boost item was used, so none are left.
        Assert.Equal(0, AutoOnLineManager.Instance.GetLowerAccNum());
        SocialTests.Click(panel, "Stop");
        // The stop is confirmed only through the log line of its reply.
        SocialTests.Until(() => Game.Log.ToString().Contains("receive stop autoOnLine"));

        // The run-off reward pushed at login is collected once: its exp raises the main hero.
        RunOffPanel runOff = Object.FindObjectOfType<RunOffPanel>();
        Assert.Equal("经验值:500", runOff.expLable.text);
        SocialTests.Click(runOff, "Reward");
        // The panel closes, and the run-off exp brings the main hero to level 51.
        SocialTests.Until(() => Object.FindObjectOfType<RunOffPanel>() == null && ActorManager.Instance.GetMainPlayer().level == 51);
    }
}
