/*
 * Drives the social screens of a logged-in session (world and private chat, friends, blacklist,
 * mail, ranks) by sending clicks into the live UI and waiting for the server's answers. Every test
 * starts with Enter, which logs in and builds the HUD and chat UI before any button is pressed.
 * Click dispatches "OnClick" to a child by path and then runs two frames so its handlers take
 * effect. Until repeats frames until a condition holds, and on timeout it fails with the game log
 * as the message. Pushed server messages go straight through the socket dispatcher with id 110009,
 * so no network round trip is needed for them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests
{
    /// <summary>
    /// Logs in and puts up what the regional map's scene holds and its graph creates where the host
    /// does not yet: the "Right" and "Center" anchors under the UI root, the HUD (its menu entries
    /// draggable) and the chat ticker. Errors go to the log.
    /// </summary>
    internal static void Enter()
    {
        Game.Login();
        // Errors written to the console end up in Game.Log, which every failed wait prints.
        System.Console.SetError(Game.Log);
        Transform root = GameObject.FindWithTag("UIRoot").transform;
        // "Right" may exist elsewhere in the scene. GameObject.Find locates it and moves it under
        // the root; "Center" is created only because no such object is looked for.
        if (root.Find("Right") == null)
            GameObject.Find("Right").transform.parent = root;
        if (root.Find("Center") == null)
            new GameObject("Center").transform.parent = root;
        if (Hud.Instance == null)
            MenuHandler.Instance.CreateHud();
        // The HUD gets two frames to build its children before they are searched for
        // UIButtonOffsetPro entries.
        EngineHost.RunFrames(2);
        // Only entries without a UIDragPanelContents get one, so the loop never adds a second
        // component to the same button.
        foreach (UIButtonOffsetPro item in Hud.Instance.GetComponentsInChildren<UIButtonOffsetPro>())
            if (item.GetComponent<UIDragPanelContents>() == null)
                item.gameObject.AddComponent<UIDragPanelContents>().draggablePanel = Hud.Instance.panel.GetComponent<UIDraggablePanel>();
        // The chat UI is created after the HUD, and five frames follow so it is ready before any
        // test clicks "Dialog".
        ChatDataManager.Instance.CreateUI();
        EngineHost.RunFrames(5);
    }

    internal static void Click(Component ui, string path)
    {
        // Find throws if the path does not exist, so a wrong path fails at once.
        // DontRequireReceiver means a child with no OnClick handler does nothing and raises no
        // error.
        ui.transform.Find(path).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        EngineHost.RunFrames(2);
    }

    internal static void Until(System.Func<bool> done)
    {
        // Replies come in real time: a frame waits a little for them.
        Assert.True(EngineHost.RunUntil(() => done() || Pause(), 300), Game.Log.ToString());
    }

    static bool Pause()
    {
        // Pause only runs while done() is false, because || short-circuits. Once the condition
        // holds, no sleep happens. It always returns false so it never ends the wait by itself.
        System.Threading.Thread.Sleep(2);
        return false;
    }

    static ChatDialogUI Say(string line)
    {
        // The same dialog is returned so callers can read mInput afterwards. An accepted line
        // clears the field, and a refused one leaves the text in place.
        ChatDialogUI ui = ChatDataManager.Instance.chatDialogUI;
        ui.mInput.text = line;
        Click(ui, "Send");
        return ui;
    }

    static List<string> WorldLines()
    {
        // Only the text of each world-chat entry is kept, in arrival order.
        return ChatDataManager.Instance.msgPlayerList.Select(d => d.str).ToList();
    }

    [Fact]
    public void WorldLineLeavesCleanedAndComesBackToTickerAndDialog()
    {
        Enter();
        Click(ChatDataManager.Instance.dialogUI, "Dialog");
        // The second half of the line is what the chat filter masks to "**". The wait below looks
        // for the masked form, not the typed one.
        Say("大家好傻逼");
        Until(() => WorldLines().Any(s => s.Contains("大家好**")));
        // The newest world line carries the player's name "桃园客", the same name the rank window
        // lists for this player.
        Assert.Contains("桃园客", WorldLines().Last());
        Assert.Contains("大家好**", ChatDataManager.Instance.dialogUI.lblMsg.text);
        Assert.DoesNotContain("傻逼", ChatDataManager.Instance.dialogUI.lblMsg.text);
    }

    [Fact]
    public void WorldChatRefusesRepeatsAndWaitsFifteenSeconds()
    {
        Enter();
        Click(ChatDataManager.Instance.dialogUI, "Dialog");
        Say("第一句");
        Until(() => WorldLines().Count == 1);
        // Repeating the first line is refused, so the input still holds it. A different line sent
        // right after is refused too, and a notice is appended to the world list.
        Assert.Equal("第一句", Say("第一句").mInput.text);
        Assert.Equal("第二句", Say("第二句").mInput.text);
        Assert.Contains("短时间内不能发多条信息", WorldLines().Last());
        // 15 × 30 + 5 = 455 frames run before the next attempt. After that the send is accepted
        // and the input is cleared.
        EngineHost.RunFrames(15 * 30 + 5);
        Assert.Equal(string.Empty, Say("第二句").mInput.text);
        Until(() => WorldLines().Any(s => s.Contains("第二句")));
    }

    [Fact]
    public void PushedLinesFromTheBlacklistOrWithChatOffAreDropped()
    {
        Enter();
        // Sender 7 is added to the blacklist directly, without a server request. Of the four
        // pushes below (world and private, from senders 7 and 8), only those from 8 should stay.
        FriendManager.Instance.GetBlackList().Add(new FriendInfo { fuin = 7, fname = "黑" });
        foreach (int type in new[] { ChatType.MSG_WORLD, ChatType.MSG_PRIVATE })
            foreach (int fuin in new[] { 7, 8 })
                SocketClient.Instance.dispatch.DispatchMsg(110009, new PushMsg_Resp { type = type, fuin = fuin, name = "n" + fuin, content = "c" + type });
        Assert.Equal(new[] { 8 }, ChatDataManager.Instance.msgPlayerList.Select(d => d.uin).ToArray());
        Assert.Equal(new[] { 8 }, ChatDataManager.Instance.msgPriList.Select(d => d.uin).ToArray());
        // After the console sets chat to 0, another world push from sender 9 is dropped, so the
        // world list still holds only sender 8's line.
        LoginScene.Type("set chat 0");
        SocketClient.Instance.dispatch.DispatchMsg(110009, new PushMsg_Resp { type = ChatType.MSG_WORLD, fuin = 9, name = "n9", content = "c" });
        Assert.Single(ChatDataManager.Instance.msgPlayerList);
    }

    internal static int Count(int goodId)
    {
        // Entries with the same goodId are summed, so a stack split over several slots counts once
        // in total. If the id is absent, the count is 0.
        return ItemManager.Instance.GetItemData().items.Values.Where(i => i.goodId == goodId).Sum(i => i.num);
    }

    static T Find<T>() where T : Component
    {
        // Returns the first active instance, or null if none exists. Callers wait with Until
        // before relying on it.
        return Object.FindObjectOfType<T>();
    }

    [Fact]
    public void NameClickedInChatBecomesAFriendThenIsBlacklistedAndForgiven()
    {
        Enter();
        // The account must exist on the server so that the friend request for 87654321 can
        // succeed.
        Game.Server.Accounts.Create(87654321, "路人", 1, 0);
        Click(ChatDataManager.Instance.dialogUI, "Dialog");
        // A pushed world line from that account gives the chat dialog an entry whose "Name" opens
        // the ChatTips menu.
        SocketClient.Instance.dispatch.DispatchMsg(110009, new PushMsg_Resp { type = ChatType.MSG_WORLD, fuin = 87654321, name = "路人", content = "你好" });
        EngineHost.RunFrames(2);
        Click(ChatDataManager.Instance.chatDialogUI.GetComponentsInChildren<ChatMsgItem>().Last(), "Name");
        Click(Find<ChatTips>(), "Friend");
        Until(() => Find<MessageBox>() != null && Find<MessageBox>().Text == "添加好友成功");

        // The "ShowFriendUI" command returns the window it opens. data is the FriendData the
        // window and FriendManager update.
        UIFriend ui = (UIFriend)FrameWork.Instance.hudModel.cmds["ShowFriendUI"].handle(true);
        FriendData data = ui.friendData;
        Until(() => ui.GetComponentsInChildren<FriendItem>().Any(i => i.lbinfo.text.Contains("路人")));
        // One friend fits on one page, so the pager reads "1/1".
        Assert.Equal("1/1", ui.lbfriendPage.text);
        ui.OnClickFriend(87654321);
        Click(Find<FriendUITips>(), "AddBlack");
        // Blacklisting removes the player from the friend list, so after the wait the blacklist
        // holds one entry and the friend list none.
        Until(() => data.blacklist.Count == 1);
        Assert.Empty(data.friendlist);
        FriendManager.Instance.ShowBlackUITip(87654321, "路人");
        Click(Find<BlacklistTips>(), "Delete");
        Until(() => data.blacklist.Count == 0);
        FriendManager.Instance.Show(false);
        // Closing a window that is already closed returns null.
        Assert.Null(FriendManager.Instance.Show(false));
    }

    [Fact]
    public void PrivateLineIsEchoedToTheSenderOnly()
    {
        Enter();
        Click(ChatDataManager.Instance.dialogUI, "Dialog");
        SocketClient.Instance.dispatch.DispatchMsg(110009, new PushMsg_Resp { type = ChatType.MSG_WORLD, fuin = 87654321, name = "路人", content = "你好" });
        EngineHost.RunFrames(2);
        Click(ChatDataManager.Instance.chatDialogUI.GetComponentsInChildren<ChatMsgItem>().Last(), "Name");
        Click(Find<ChatTips>(), "Private");
        ChatDialogUI ui = ChatDataManager.Instance.chatDialogUI;
        ui.pInput.text = "在吗";
        Click(ui, "Send");
        // Once the first private entry arrives, 30 more frames pass to confirm no second copy
        // (such as the server's echo delivered as an incoming line) is added.
        Until(() => ChatDataManager.Instance.msgPriList.Count == 1);
        EngineHost.RunFrames(30);
        Assert.Contains("你对[-]", ChatDataManager.Instance.msgPriList[0].str);
        Assert.Single(ChatDataManager.Instance.msgPriList);
        Assert.Empty(ChatDataManager.Instance.msgSysList);
    }

    [Fact]
    public void MailIsListedReadCollectedAndDeleted()
    {
        Enter();
        MailUI ui = (MailUI)FrameWork.Instance.hudModel.cmds["ShowMail"].handle(true);
        // The mailbox starts with two mails, listed in mailNode order.
        Until(() => ui.GetComponentsInChildren<MailBar>().Length == 2);
        MailBar bar = ui.mailNode[0].GetComponentInChildren<MailBar>();
        Assert.Equal("开服奖励", bar.title.text);
        Assert.Equal("系统", bar.sender.text);
        Click(bar, "Mail");
        Until(() => Find<ReceiveMail>() != null);
        ReceiveMail mail = Find<ReceiveMail>();
        EngineHost.RunFrames(2);
        Assert.Equal("主公，这是给你的礼物。", mail.content.text);
        // The first mail carries one attached item, shown as one child of its first item slot.
        Assert.Equal(1, mail.itemNode[0].childCount);
        int stones = Count(4001);
        // Collecting the attachment adds one piece of good 4001 to the bag.
        Click(mail, "Receive");
        Until(() => Count(4001) == stones + 1);
        Click(mail, "Close");
        // Closing the mail brings back a MailUI, so it is found again rather than reusing the old
        // reference.
        ui = Find<MailUI>();
        Until(() => ui.GetComponentsInChildren<MailBar>().Length == 2);
        Click(ui.mailNode[0].GetComponentInChildren<MailBar>(), "Mail");
        Until(() => Find<ReceiveMail>() != null);
        EngineHost.RunFrames(2);
        // The attachment is gone once collected, so the reopened mail shows an empty item slot.
        Assert.Equal(0, Find<ReceiveMail>().itemNode[0].childCount);
        Click(Find<ReceiveMail>(), "Close");
        ui = Find<MailUI>();
        Until(() => ui.GetComponentsInChildren<MailBar>().Length == 2);
        Click(ui.mailNode[0].GetComponentInChildren<MailBar>(), "Delete");
        // Deletion needs the MailDelTip confirmation. After it, only the mail titled "欢迎" remains.
        Click(Find<MailDelTip>(), "Ok");
        Until(() => ui.GetComponentsInChildren<MailBar>().Length == 1);
        Assert.Equal("欢迎", ui.mailNode[0].GetComponentInChildren<MailBar>().title.text);
    }

    [Fact]
    public void RankWindowShowsBothTracksAndACoinDonationRaisesTheTotal()
    {
        Enter();
        UIRank ui = (UIRank)FrameWork.Instance.hudModel.cmds["ShowRank"].handle(true);
        Until(() => ui.lblAllSilver.text == "500");
        Assert.Contains("县丞", ui.lblMyWen.text);
        Assert.Equal("2件", ui.lblAllEquip.text);
        Click(ui, "Silver");
        // Donating "Coin0" raises the server total from 500 to 1500 and lowers the player's coin
        // to 4000. isWait is false again once the answer arrives.
        Click(Find<DonateTip>(), "Coin0");
        Until(() => ui.lblAllSilver.text == "1500" && ActorManager.Instance.Coin == 4000);
        Assert.False(RankSys.Instance.isWait);
        // Silver the player does not hold is refused.
        ActorManager.Instance.Coin = 10000;
        Click(Find<DonateTip>(), "Coin1");
        Until(() => !RankSys.Instance.isWait);
        // The refused donation leaves the total unchanged.
        Assert.Equal("1500", ui.lblAllSilver.text);
        FrameWork.Instance.hudModel.cmds["ShowRank"].handle(false);
        Assert.Null(FrameWork.Instance.hudModel.cmds["ShowRank"].handle(false));
        // Closing the rank window also clears RankSys's reference to it.
        Assert.Null(RankSys.Instance.rankUI);

        OfficalRank office = (OfficalRank)FrameWork.Instance.hudModel.cmds["ShowOfficalUI"].handle(true);
        Until(() => office.GetComponentsInChildren<RankItem>().Length == 2);
        // The official ranking lists two entries, one of them this player with 500.
        Assert.Contains(office.GetComponentsInChildren<RankItem>(), i => i.ActorName.text == "桃园客" && i.Wuzi.text == "500");
    }

    [Fact]
    public void SuggestedPlayerIsAddedAsAFriend()
    {
        Enter();
        UIFriend ui = (UIFriend)FrameWork.Instance.hudModel.cmds["ShowFriendUI"].handle(true);
        EngineHost.RunFrames(2);
        // Tab1 lists suggested players. Two are offered, and "青锋" comes first.
        Click(ui, "Tabs/Tab1");
        FriendItem[] items = ui.GetComponentsInChildren<FriendItem>();
        Assert.Equal(2, items.Length);
        Assert.Contains("青锋", items[0].lbinfo.text);
        Click(items[0], "Buttons/Add");
        Until(() => ui.friendData.friendlist.Count == 1);
        Assert.Equal("青锋", ui.friendData.friendlist[0].fname);
        Click(ui, "Tabs/Tab0");
        // Back on Tab0, the new friend's entry shows a power of 1800.
        Assert.Contains("战力1800", ui.GetComponentsInChildren<FriendItem>()[0].lbinfo.text);
    }

    [Fact]
    public void AFriendDeletedAfterTheListWasFetchedCanBeAddedAgain()
    {
        Enter();
        UIFriend ui = (UIFriend)FrameWork.Instance.hudModel.cmds["ShowFriendUI"].handle(true);
        // data is taken from the first opening. The waits after reopening rely on the reopened
        // window filling this same FriendData.
        FriendData data = ui.friendData;
        EngineHost.RunFrames(2);
        Click(ui, "Tabs/Tab1");
        Click(ui.GetComponentsInChildren<FriendItem>()[0], "Buttons/Add");
        Until(() => data.friendlist.Count == 1);
        uint fuin = data.friendlist[0].fuin;
        // reopened, the screen fetches its page of friends anew
        FrameWork.Instance.hudModel.cmds["ShowFriendUI"].handle(false);
        ui = (UIFriend)FrameWork.Instance.hudModel.cmds["ShowFriendUI"].handle(true);
        Until(() => ui.GetComponentsInChildren<FriendItem>().Length == 1);
        ui.OnClickFriend(fuin);
        Click(Find<FriendUITips>(), "Delete");
        Until(() => data.friendlist.Count == 0);
        // Deleting also removes the player from allfiendList, not just from friendlist.
        Assert.DoesNotContain(data.allfiendList, p => p.fuin == fuin);
        Click(ui, "Tabs/Tab1");
        // The suggestion's Add button has its collider enabled again, so the deleted player can be
        // added once more.
        Assert.True(ui.GetComponentsInChildren<FriendItem>()[0].buttons[(int)FriendButtonType.F_ADD].collider.enabled);
    }

    [Fact]
    public void CapturedFriendWorksWithACountdownUntilCollected()
    {
        Enter();
        Game.Server.Accounts.Create(87654321, "路人", 1, 0);
        UIFriend ui = (UIFriend)FrameWork.Instance.hudModel.cmds["ShowFriendUI"].handle(true);
        FriendData data = ui.friendData;
        // The friend is added straight through FriendManager with a null callback, without going
        // through the chat menu.
        FriendManager.Instance.ReqAddFriend(87654321, null);
        Until(() => data.friendlist.Count == 1);
        ui.OnArrestFriend(87654321);
        // Capturing enters a battle. The wait ends only when the actor is in battle mode and data
        // allows capturing.
        Until(() => ActorManager.Instance.IsBattleType && data.canArrest);
        FriendManager.Instance.ReqFtechWorker();
        Until(() => data.worklist.Count == 1);
        // After 90 more frames, the captured friend's remaining work time (btime) has dropped
        // below 3600.
        EngineHost.RunFrames(3 * 30);
        Assert.True(data.worklist[0].btime < 3600);
        FriendManager.Instance.ReqCollectSlave(87654321);
        // Collecting from the worker removes the entry from the work list.
        Until(() => data.worklist.Count == 0);
    }
}
