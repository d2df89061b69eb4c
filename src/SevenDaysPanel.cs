/*
 * Builds the seven-day sign-in panel: InitPanel records the current day, sets the four streak
 * boxes from continueDetail, then creates one SevenDayItem row per entry in SevenDayReward's
 * sevenDaysDic. Each row's label and clickability come from GetBtnName, which compares the row's
 * position with the current day and reads its rewardDetail flag. Row and box clicks become ids
 * passed to rewardBtnClick and conRewardClick, which default to empty handlers. After a claim,
 * ResetRewardItem marks the matching row as signed in.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SevenDaysPanel : UIBase
{
    #region Init

    //-----------------------------------------------------------------------------------
    public UITexture twoDaySprite;
    public UITexture fourDaySprite;
    public UITexture sixDaySprite;
    public UITexture sevenDaySprite;

    public UILabel titleLbl;

    public BoxCollider twoDayCollider;
    public BoxCollider fourDayCollider;
    public BoxCollider sixDayCollider;
    public BoxCollider sevenDayCollider;

    public GameObject baseObject;
    public UITable rewardTable;

    /// <summary>
    /// One-based day number; GetBtnName compares it with the row position plus one.
    /// </summary>
    private int curDay;
    //-----------------------------------------------------------------------------------
    // 奖励id回调
    public Action<int> rewardBtnClick = (a) => { }; 
    // box id回调
    public Action<int> conRewardClick = (a) => { };

    private List<SevenDayItem> itemList = new List<SevenDayItem>();

    /// <summary>
    /// Day-label characters, indexed by reward ID minus one, so IDs must run from 1 to 7.
    /// </summary>
    private string dates = "一二三四五六七";

    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    public void InitPanel(int day)
    {
        curDay = day;
       
        titleLbl.text = string.Empty;

        // 加载宝箱状态     
        InitBoxes();
        
        // 加载每天奖励
        int index = 0;

        // add items
        foreach (var item in SevenDayReward.Instance.sevenDaysDic)
        {
            // Every row is kept in itemList so ResetRewardItem can find it later.
            GameObject go = Instantiate(baseObject) as GameObject;

            UnGfx.Attach(rewardTable.transform, go.transform);

            SevenDayItem perItem = go.GetComponent<SevenDayItem>();
            perItem.curDay.text = string.Format("第{0}天", dates.ToCharArray()[item.Value.ID - 1]);
            // The button stores the reward ID as its data and names OnGetRewardBtnClick on this
            // panel as its handler.
            perItem.button.target = gameObject;
            perItem.button.functionName = "OnGetRewardBtnClick";
            perItem.button.data = item.Value.ID;

            // index is the iteration position rather than the ID, so the rewardDetail lookup and
            // the day comparison follow the dictionary's order.
            string tempName = GetBtnName(index, perItem);

            perItem.buttonName.text = tempName;

            perItem.InitItem(item.Value.itemId, item.Value.number);

            itemList.Add(perItem);

            index++;
        }

        // Lays out the newly attached rows in the table.
        rewardTable.Reposition();
    }

    /// <summary>
    /// continueDetail entries 0 to 3 map to the two-, four-, six- and seven-day boxes; a zero grays
    /// the box and disables its collider, and any other value enables it. Entries past index 3 are
    /// ignored.
    /// </summary>
    public void InitBoxes()
    {
        for (int i = 0; i < SevenDayReward.Instance.continueDetail.Length; i++)
        {
            switch (i)
            {
                case 0:
                    if (SevenDayReward.Instance.continueDetail[i] == 0)
                    {
                        twoDayCollider.enabled = false;
                        SetGrayShader(twoDaySprite.material);
                    }
                    else
                    {
                        SetTransparentColored(twoDaySprite.material);
                        twoDayCollider.enabled = true;
                    }

                    break;
                case 1:
                    if (SevenDayReward.Instance.continueDetail[i] == 0)
                    {
                        fourDayCollider.enabled = false;
                        SetGrayShader(fourDaySprite.material);
                    }
                    else
                    {
                        SetTransparentColored(fourDaySprite.material);
                        fourDayCollider.enabled = true;
                    }
                    break;
                case 2:
                    if (SevenDayReward.Instance.continueDetail[i] == 0)
                    {
                        sixDayCollider.enabled = false;
                        SetGrayShader(sixDaySprite.material);
                    }
                    else
                    {
                        SetTransparentColored(sixDaySprite.material);
                        sixDayCollider.enabled = true;
                    }
                    break;
                case 3:
                    if (SevenDayReward.Instance.continueDetail[i] == 0)
                    {
                        sevenDayCollider.enabled = false;
                        SetGrayShader(sevenDaySprite.material);
                    }
                    else
                    {
                        SetTransparentColored(sevenDaySprite.material);
                        sevenDayCollider.enabled = true;
                    }
                    break;

                default:
                    break;
            }
        }
    }

    public void ResetRewardItem(int day)
    {
        // Matches on button data, which holds the reward ID rather than the row position; if no
        // row matches, the panel is left unchanged.
        SevenDayItem item = itemList.Find(temp=>
        {
            return temp.button.data == day;
        });

        if (item != null)
        {
            item.buttonName.text = "已签到";
            item.buttonCollider.enabled = false;
            NGUITools.SetActive(item.grayStatus, true);
        }
    }

    #endregion

    #region Operation
    //-----------------------------------------------------------------------------------
    // 设置按钮状态
    private string GetBtnName(int dd, SevenDayItem item)
    {
        string str = string.Empty;

        // dd is the zero-based row position, so day dd + 1 is compared with curDay. With curDay 3,
        // row 0 shows expired or signed in depending on rewardDetail[0], row 2 is clickable only
        // while rewardDetail[2] is 0, and row 4 shows not signed in. Every state except a
        // claimable current day disables the collider and shows grayStatus.
        if (dd + 1 < curDay)
        {
            if (SevenDayReward.Instance.rewardDetail[dd] == 0)
            {
                str = "已过期";

                item.buttonCollider.enabled = false;

                NGUITools.SetActive(item.grayStatus, true);     
            }
            else
            {
                str = "已签到";

                item.buttonCollider.enabled = false;

                NGUITools.SetActive(item.grayStatus, true);
            }
        }
        if (dd + 1 == curDay)
        {
            if (SevenDayReward.Instance.rewardDetail[dd] == 0)
            {
                str = "签到";

                item.buttonCollider.enabled = true;

                NGUITools.SetActive(item.grayStatus, false);
            }
            else
            {
                str = "已签到";

                item.buttonCollider.enabled = false;

                NGUITools.SetActive(item.grayStatus, true);
            }
        }
        if (dd + 1 > curDay)
        {
            str = "未签到";

            item.buttonCollider.enabled = false;

            NGUITools.SetActive(item.grayStatus, true);
        }

        return str;
    }

    private void OnBoxClicked(object sender)
    {
        // Casts the sender to the box id and forwards it.
        conRewardClick((int)sender);
    }

    private void OnGetRewardBtnClick(object sender)
    {
        // sender is the row button's data, which is the reward ID.
        rewardBtnClick((int)sender);
    }

    #endregion
}
