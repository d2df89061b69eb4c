/*
 * Runs the daily reward card game. Start shows three almanac lines, and SetLables reveals three
 * reward cards. StartHide flips them face down after two seconds, and a second later Update
 * shuffles their positions nine times at half-second intervals. Only after the shuffle do card
 * clicks raise RewardCardClicked; RewardOver then shows the server's chosen reward on the clicked
 * card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SignRewardPanel : UIBase
{
    /// <summary>
    /// Indexed by DayOfWeek, where Sunday is 0.
    /// </summary>
    private const string weeks = "日一二三四五六";

    public enum AlmanacType
    {
        Good = 1,
        Bad = 2,
        Other = 3,
    }

    public event Action<int> RewardCardClicked = delegate { };

    public SignRewardItem item0;
    public SignRewardItem item1;
    public SignRewardItem item2;
    public UILabel goodDo;
    public UILabel badDo;
    public UILabel otherDo;
    public UILabel date;
    private int timeCount = 0;
    private int shuffleTimes = 8;
    private float curTime;
    private bool haveShuffled = false;
    private bool canShuffle;

    void Start()
    {
        base.Start();
        curTime = Time.realtimeSinceStartup;
        InitAlmacac();
    }

    void InitAlmacac()
    {
        var dic = TableMgr.Instance.GetConfig<Almanac>();
        // All three generators share one seed, the device's day of month, so they draw the same
        // sequence and the picks repeat for the same day number; separate instances keep each
        // rejection loop from consuming another loop's draws.
        System.Random r1 = new System.Random(DateTime.Now.Day);
        System.Random r2 = new System.Random(DateTime.Now.Day);
        System.Random r3 = new System.Random(DateTime.Now.Day);
        // Keys drawn run from 1 to count; each loop keeps drawing until it finds an entry of the
        // wanted type, so each type must have an entry.
        int indexGood = r1.Next(1, dic.Values.Count + 1);
        int indexBad = r2.Next(1, dic.Values.Count + 1);
        int indexOther = r3.Next(1, dic.Values.Count + 1);
        while (dic[indexGood].type != (int)AlmanacType.Good)
            indexGood = r1.Next(1, dic.Values.Count + 1);

        while (dic[indexBad].type != (int)AlmanacType.Bad)
            indexBad = r2.Next(1, dic.Values.Count + 1);

        while (dic[indexOther].type != (int)AlmanacType.Other)
            indexOther = r3.Next(1, dic.Values.Count + 1);

        goodDo.text = dic[indexGood].info;
        badDo.text = dic[indexBad].info;
        otherDo.text = "其他:" + dic[indexOther].info;
    }

    public void SetLables(int[] rewards)
    {
        var entryConfig = TableMgr.Instance.GetConfig<Entry>();
        var goodsConfig = TableMgr.Instance.GetConfig<Goods>();
        DateTime nowTime = UnixTime.UnixTimeToDateTime(FrameWork.Instance.ServerTime);
        string diplayDate = nowTime.ToString("yyyy年MM月dd日");
        string diplayWeek = weeks[Convert.ToInt16(nowTime.DayOfWeek)].ToString();
        date.text = diplayDate + " 星期" + diplayWeek;
        // rewards needs at least three entries; each is an Entry key, and its good field is a
        // Goods key.
        Entry e1 = entryConfig[rewards[0]];
        Entry e2 = entryConfig[rewards[1]];
        Entry e3 = entryConfig[rewards[2]];
        Goods g1 = goodsConfig[e1.good];
        Goods g2 = goodsConfig[e2.good];
        Goods g3 = goodsConfig[e3.good];

        item0.rewardInfo.text = g1.name + "X" + e1.number;
        item1.rewardInfo.text = g2.name + "X" + e2.number;
        item2.rewardInfo.text = g3.name + "X" + e3.number;

        SetIcon(item0.icon.material, g1.icon);
        SetIcon(item1.icon.material, g2.icon);
        SetIcon(item2.icon.material, g3.icon);

        // Starts the chain: 2 s face up, then the flip, then 1 s later shuffling is allowed.
        StartCoroutine(StartHide());
    }

    IEnumerator StartHide()
    {
        yield return new WaitForSeconds(2.0f);
        HideReward();
        StartCoroutine(StartShuffle());
    }

    void HideReward()
    {
        item0.rewardInfo.text = string.Empty;
        item1.rewardInfo.text = string.Empty;
        item2.rewardInfo.text = string.Empty;

        // The durations are staggered so item2 finishes last; its onFinished hides the reward
        // content of all three cards.
        TweenRotation t1 = TweenRotation.Begin(item0.gameObject, 0.5f, new Quaternion(0, 360f, 0f, 0f));
        TweenRotation t2 = TweenRotation.Begin(item1.gameObject, 0.51f, new Quaternion(0, 360f, 0f, 0f));
        TweenRotation t3 = TweenRotation.Begin(item2.gameObject, 0.52f, new Quaternion(0, 360f, 0f, 0f));
        t3.onFinished += FinishiHideOperation;
    }

    void FinishiHideOperation(UITweener tween)
    {
        NGUITools.SetActive(item0.rewardObj, false);
        NGUITools.SetActive(item1.rewardObj, false);
        NGUITools.SetActive(item2.rewardObj, false);
        // After the flip tween, turns each card back by 180 degrees about Y.
        item0.transform.Rotate(new Vector3(0f, -180f, 0f));
        item1.transform.Rotate(new Vector3(0f, -180f, 0f));
        item2.transform.Rotate(new Vector3(0f, -180f, 0f));
    }

    void Update()
    {
        // timeCount values 0 to 8 each move the cards (nine moves), 9 enables clicks, and from 10
        // on Update does nothing.
        if (timeCount > shuffleTimes + 1)
        {
            return;
        }
        if (canShuffle)
        {
            // Real time is used, so the pace ignores Time.timeScale; curTime is set in Start, so
            // the first move fires on the first frame after canShuffle.
            if (Time.realtimeSinceStartup - curTime > 0.5)
            {
                if (timeCount <= shuffleTimes)
                {
                    CardsMove();
                }
                else
                {
                    haveShuffled = true;
                }
                timeCount++;
                curTime = Time.realtimeSinceStartup;
            }
        }
    }

    IEnumerator StartShuffle()
    {
        yield return new WaitForSeconds(1.0f);
        canShuffle = true;
    }

    void CardsMove()
    {
        Vector3 p0 = Vector3.zero;
        Vector3 p1 = Vector3.zero;
        Vector3 p2 = Vector3.zero;
        // Positions are read fresh on each call; the 0.1 s tweens finish well inside the 0.5 s
        // gap, so the cards sit at their targets when read.
        p0 = item0.transform.localPosition;
        p1 = item1.transform.localPosition;
        p2 = item2.transform.localPosition;
        float r = UnityEngine.Random.Range(0.1f, 9.9f);
        // r picks one of three permutations: up to 3.3 shifts the cards cyclically one way, from
        // 3.3 to 6.6 the other way, and above that swaps item0 and item2 while item1 stays.
        if (r <= 3.3)
        {
            TweenPosition.Begin(item0.gameObject, 0.1f, p1);
            TweenPosition.Begin(item1.gameObject, 0.1f, p2);
            TweenPosition.Begin(item2.gameObject, 0.1f, p0);
        }
        else if (r > 3.3 && r < 6.6)
        {
            TweenPosition.Begin(item0.gameObject, 0.1f, p2);
            TweenPosition.Begin(item1.gameObject, 0.1f, p0);
            TweenPosition.Begin(item2.gameObject, 0.1f, p1);
        }
        else
        {
            TweenPosition.Begin(item0.gameObject, 0.1f, p2);
            TweenPosition.Begin(item1.gameObject, 0.1f, p1);
            TweenPosition.Begin(item2.gameObject, 0.1f, p0);
        }
    }

    void CardButtonClick(object sender)
    {
        // Clicks before the shuffle ends are ignored; sender must box an int card index.
        if (haveShuffled)
        {
            int index = (int)sender;
            RewardCardClicked((int)index);
        }
    }

    public void RewardOver(SignInInformation info, int clientCardId)
    {
        var entryConfig = TableMgr.Instance.GetConfig<Entry>();
        var goodsConfig = TableMgr.Instance.GetConfig<Goods>();
        // index only feeds the log message; the loop below finds the same reward again.
        int index = Array.FindIndex<int>(info.rewards, (int p) => { return p == info.cardId; });
        if (index < 0)
        {
            Debugger.Log("card id is not in Reward info");
        }
        for (int i = 0; i < info.rewards.Length; i++)
        {
            if (info.rewards[i] == info.cardId)
            {
                int number = entryConfig[info.rewards[i]].number;
                Goods good = goodsConfig[entryConfig[info.rewards[i]].good];
                // clientCardId, from 0 to 2, picks which card shows the reward; other values show
                // nothing, and only the first matching reward is used.
                if (clientCardId == 0)
                {
                    NGUITools.SetActive(item0.background.gameObject, false);
                    NGUITools.SetActive(item0.rewardObj, true);
                    item0.rewardInfo.text = good.name + "X" + number;
                    SetIcon(item0.icon.material, good.icon);
                }
                else if (clientCardId == 1)
                {
                    NGUITools.SetActive(item1.background.gameObject, false);
                    NGUITools.SetActive(item1.rewardObj, true); ;
                    item1.rewardInfo.text = good.name + "X" + number;
                    SetIcon(item1.icon.material, good.icon);
                }
                else if (clientCardId == 2)
                {
                    NGUITools.SetActive(item2.background.gameObject, false);
                    NGUITools.SetActive(item2.rewardObj, true); ;
                    item2.rewardInfo.text = good.name + "X" + number;
                    SetIcon(item2.icon.material, good.icon);
                }
                break;
            }
        }
    }
}
