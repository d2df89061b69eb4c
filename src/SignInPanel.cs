/*
 * Shows a month calendar of sign-in state and raises events for the sign-in and reward buttons,
 * leaving the actual actions to subscribers. InitPanel reads a SignInInformation once, sets the
 * reward buttons gray or normal, and builds a 36-cell grid from the server date. ResetCollectBtn
 * grays a reward button after collection.
 */
using UnityEngine;
using System;

public class SignInPanel : UIBase
{
    /// <summary>
    /// Each event starts with an empty delegate, so raising it without subscribers is harmless.
    /// </summary>
    public event Action siginBtnClicked = delegate { };
    public event Action continueRewardClicked = delegate { };
    public event Action totalRewardClicked = delegate { };
    public event Action<int> showTipsClicked = delegate { };

    public const int totalItem = 36;

    public GameObject continueGray;
    public GameObject continuNormal;
    public GameObject totalGray;
    public GameObject totalNormal;
    public GameObject siginBtnGray;
    public UILabel totalSignLbl;
    public UILabel curMonth;

    public UITable dateNode;
    public SingleDateItem[] dates = new SingleDateItem[totalItem];

    public int maxDate = 31;
    private bool haveInit = false;

    void Start()
    {
        base.Start();
    }

    public void InitPanel(SignInInformation info)
    {
        // Runs once per panel, because the grid cells are created here and would be duplicated by
        // a second pass.
        if (haveInit)
        {
            return;
        }

        if (info.canContinue)
        {
            NGUITools.SetActive(continueGray, false);
            NGUITools.SetActive(continuNormal, true);
        }
        else
        {
            NGUITools.SetActive(continueGray, true);
            NGUITools.SetActive(continuNormal, false);
        }

        if (info.canTotal)
        {
            NGUITools.SetActive(totalGray, false);
            NGUITools.SetActive(totalNormal, true);
        }
        else
        {
            NGUITools.SetActive(totalGray, true);
            NGUITools.SetActive(totalNormal, false);
        }

        // Returning here leaves haveInit false, so a later call redoes the whole setup.
        if (FrameWork.Instance == null)
        {
            return;
        }

        DateTime nowTime = UnixTime.UnixTimeToDateTime(FrameWork.Instance.ServerTime);
        int today = nowTime.Day;

        // signDates is zero-based by day, with 1 meaning signed; if today is signed the button is
        // grayed, and OnSiginButtonClick checks that gray state.
        if (info.signDates[today - 1] == 1)
        {
            NGUITools.SetActive(siginBtnGray, true);
        }
        else
        {
            NGUITools.SetActive(siginBtnGray, false);
        }

        int[] signDates = info.signDates;
        //变换当前年月
        int year = nowTime.Year;
        int month = nowTime.Month;

        maxDate = DateTime.DaysInMonth(year, month);
        //初始化界面
        curMonth.text = (month).ToString() + "月" + (today).ToString() + "日";

        int totalSingTimes = 0;

        // Cells 2 to maxDate+1 hold days 1 to maxDate, so the first two cells are always blank; in
        // a 30-day month, cells 0, 1 and 32 to 35 are hidden.
        for (int i = 0; i < totalItem; i++)
        {
            GameObject obj = UnGfx.CreateGameObjectFromPrefab("Prefabs/Item/SingleDate");
            UnGfx.Attach(this.dateNode.transform, obj.transform);
            //相互相加去 格子均匀分布
            if (i < 2 + maxDate && i > 1)
            {
                int daysInMonth = i - 1;
                SingleDateItem item = obj.GetComponent<SingleDateItem>();
                item.date.text = daysInMonth.ToString();

                if (signDates[daysInMonth - 1] == 0)
                {
                    NGUITools.SetActive(item.signedSymble.gameObject, false);
                }
                else
                {
                    NGUITools.SetActive(item.signedSymble.gameObject, true);
                    totalSingTimes++;
                }
                // dates is indexed by day number, so slot 0 stays unused.
                dates[daysInMonth] = item;
            }
            else
            {
                //不需呀
                NGUITools.SetActive(obj, false);
            }
        }

        dateNode.Reposition();
        // Counts only the signed days within the current month's length.
        totalSignLbl.text = totalSingTimes.ToString() + "次";
        haveInit = true;
    }

    void GetContinueReward()
    {
        continueRewardClicked();
    }

    void GetTotalReward()
    {
        totalRewardClicked();
    }

    void OnSiginButtonClick()
    {
        if (!siginBtnGray.activeSelf)
        {
            siginBtnClicked();
        }
    }

    public void ResetCollectBtn(int type)
    {
        //连续
        if (type == 0)
        {
            NGUITools.SetActive(continueGray, true);
            NGUITools.SetActive(continuNormal, false);
        }
        //累计
        if (type == 1)
        {
            NGUITools.SetActive(totalGray, true);
            NGUITools.SetActive(totalNormal, false);
        }
    }

    //连续TIP
    private void ShowContinueInfo()
    {
        // Passes 0 for consecutive and 1 for cumulative, the same type codes that ResetCollectBtn
        // takes.
        showTipsClicked(0);
    }
    //累计TIP
    private void ShowTotalInfo()
    {
        showTipsClicked(1);
    }
}
