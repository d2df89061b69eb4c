/*
 * Draws the nation war state from battleData and hands every user action to whoever subscribes to
 * the events. The controller fills battleData and calls SetEnterRoleInfo to redraw scores, killer
 * and list. Page buttons change curPage and raise OnFetchNationList. Start adds pointTimer, which
 * re-requests the current page while battleData.bStart is set. A second timer, made by
 * SetNationStartInfo, counts the start info down locally.
 */
using UnityEngine;
using System.Text;

/// <summary>
/// Nation war window: the phase countdown, the three nations' scores, the top killer, one page of
/// the score list, the battle report and the auto-battle box. While the fight phase runs the
/// open page is fetched again every 10 s.
/// </summary>
public class CountryBattleUI : UIBase
{
    public delegate void LeaveBattle();
    public delegate void FetchNationList(int page);
    public delegate void AutoBattle();

    public event LeaveBattle OnLeaveBattle;
    public event FetchNationList OnFetchNationList;
    public event AutoBattle OnAutoBattle;

    public CountryBattleData battleData;
    public UIRichLabel richLabel;
    public UILabel lbTimeTips;
    public UILabel lbTime;
    public UILabel[] lbScore;
    public UILabel lbKiller;
    public UILabel lbFighters;
    public UILabel lbPage;
    public UILabel lbStartInfo;
    public GameObject tipsNode;
    public UICheckbox autoCheck;

    /// <summary>
    /// Zero-based page index; lbPage shows curPage + 1, so page 0 reads as 1.
    /// </summary>
    private int curPage = 0;
    /// <summary>
    /// One-second countdown for lbStartInfo; it is replaced by each SetNationStartInfo call and
    /// cleared by EndTimer.
    /// </summary>
    private TimerProc timer;
    /// <summary>
    /// Made in Start with a 10 000 ms period; it stays registered until EndPointTimer removes it.
    /// </summary>
    private TimerProc pointTimer;

    /// <summary>
    /// Index 0 is empty so that nation ids 1 to 3 index this array directly, as they index
    /// QualityColor.nationColor.
    /// </summary>
    private static readonly string[] nationNames = new string[] { "", "魏", "蜀", "吴" };

    void Start()
    {
        base.Start();
        SetEnterRoleInfo();

        pointTimer = new TimerProc(10 * 1000, new TimerFunc(OnPointTimer), true);
        Timer.Instance.Add(pointTimer);
    }

    void OnPointTimer(object obj)
    {
        // Before the fight phase no page is requested, even though the timer keeps firing.
        if (battleData != null && battleData.bStart)
        {
            OnFetchNationList(curPage);
        }
    }

    public void ShowText(bool bshow)
    {
        richLabel.ShowText(bshow);
    }

    /// <summary>
    /// Before the fight phase the clock counts to the start, then to the end.
    /// </summary>
    public void SetCountTimerTips(bool countdown)
    {
        lbTimeTips.text = countdown ? "距离国战结束:" : "距离国战开始:";
    }

    public void RefreshTime(int time)
    {
        // Negative times are clamped, so -5 shows the same as 0.
        lbTime.text = UnixTime.ConvertoStringTime(time > 0 ? time : 0);
    }

    public void SetCheckBoxState(bool state)
    {
        autoCheck.isChecked = state;
    }

    public void SetTipsVisible(bool visible)
    {
        NGUITools.SetActive(tipsNode, visible);
    }

    /// <summary>
    /// The start info counts down locally each second until the next begin push or EndTimer.
    /// </summary>
    public void SetNationStartInfo(int lefttime, bool countdown)
    {
        // Removing the old countdown first stops two timers from decrementing the label at once.
        EndTimer();
        // The closure captures this local, so every tick decrements the same value: lefttime 3
        // shows 3, then 2, then 1, then clears the label and removes the timer at 0.
        int left = lefttime;
        ShowStartInfo(left, countdown);
        timer = new TimerProc(1000, (object o) =>
        {
            left--;
            ShowStartInfo(left, countdown);
            if (left <= 0)
            {
                EndTimer();
            }
        }, true);
        Timer.Instance.Add(timer);
    }

    void ShowStartInfo(int left, bool countdown)
    {
        // Zero or less blanks the label rather than showing a zero time.
        if (left <= 0)
        {
            lbStartInfo.text = string.Empty;
            return;
        }
        lbStartInfo.text = string.Format(countdown ? "国战进行中,剩余{0}" : "国战将于{0}后开始", UnixTime.ConvertoStringTime(left));
    }

    public void EndTimer()
    {
        if (timer != null)
        {
            Timer.Instance.Remove(timer);
            // Nulling makes repeated EndTimer calls harmless.
            timer = null;
        }
    }

    public void EndPointTimer()
    {
        if (pointTimer != null)
        {
            Timer.Instance.Remove(pointTimer);
            pointTimer = null;
        }
    }

    public void SetMaxKiller(int nation, string name, int kill)
    {
        lbKiller.text = string.Format("{0}{1}[-] {2}连杀", QualityColor.nationColor[nation], name, kill);
    }

    /// <summary>
    /// Scores, top killer and the fetched page of the score list.
    /// </summary>
    public void SetEnterRoleInfo()
    {
        if (battleData == null)
        {
            return;
        }
        // The order wei, shu, wu fills lbScore[0] to [2], and i + 1 turns the index into nation
        // ids 1 to 3.
        int[] scores = new int[] { battleData.weiScore, battleData.shuScore, battleData.wuScore };
        // Bounded by both lengths, so with fewer labels than nations the extra scores are skipped.
        for (int i = 0; i < lbScore.Length && i < scores.Length; i++)
        {
            lbScore[i].text = string.Format("{0}{1}[-] {2}", QualityColor.nationColor[i + 1], nationNames[i + 1], scores[i]);
        }

        if (!string.IsNullOrEmpty(battleData.killer))
        {
            SetMaxKiller(battleData.killerNation, battleData.killer, battleData.killNum);
        }
        else
        {
            lbKiller.text = string.Empty;
        }

        StringBuilder sb = new StringBuilder();
        // A null list leaves the fighter text empty, but the page number is still refreshed.
        if (battleData.fighters != null)
        {
            foreach (Fighter f in battleData.fighters)
            {
                sb.AppendFormat("{0}{1}[-] Lv.{2}  {3}分\n", QualityColor.nationColor[f.nation], f.name, f.level, f.point);
            }
        }
        lbFighters.text = sb.ToString();
        lbPage.text = (curPage + 1).ToString();
    }

    void OnPgUp()
    {
        if (curPage > 0)
        {
            curPage--;
            OnFetchNationList(curPage);
        }
    }

    void OnPgDn()
    {
        // endPage comes from the last fetched page and stops paging past the end; curPage moves
        // before the reply arrives.
        if (!battleData.endPage)
        {
            curPage++;
            OnFetchNationList(curPage);
        }
    }

    void OnAuto()
    {
        OnAutoBattle();
        // The checkbox takes whatever isAutoBattle holds right after the event returns.
        SetCheckBoxState(battleData.isAutoBattle);
    }

    void OnLeave()
    {
        OnLeaveBattle();
    }

    void OnClose()
    {
        Close();
    }
}
