/*
 * Fills a tip label with the reward table for consecutive sign-in (type 0) or cumulative sign-in
 * (type 1), one line per config entry, and shows the matching title object; other type values
 * change nothing.
 */
using UnityEngine;
using System.Text;

public class SignCollectTip : UIBase {

    public GameObject continueTitle;
    public GameObject totalTitle;
    public UILabel lable;

    void Start() {
        base.Start();
    }

    public void InitTip(int type) {
        //连续签到
        if (type == 0) {
            NGUITools.SetActive(continueTitle, true);
            NGUITools.SetActive(totalTitle, false);
            var dic = TableMgr.Instance.GetConfig<ContinuousEntry>();
            StringBuilder builder = new StringBuilder();
            // NGUI color markup: the heading text up to the [-] closing tag is colored FFA500, and
            // the rewards after it use the label's default color.
            string glod = @"[FFA500]";
            string tip = @"连续签到";
            string tipRight = @"天可获得：[-]";
            string glodNum = @"银币X";
            string expNum = @"经验X";
            string interval = @"、";
            // Each line gives the day count, the silver amount and the experience amount, in
            // dictionary enumeration order.
            foreach (ContinuousEntry item in dic.Values)
            {
                builder.Append(glod);
                builder.Append(tip);
                builder.Append(item.day);
                builder.Append(tipRight);
                builder.Append(glodNum);
                builder.Append(item.silver);
                builder.Append(interval);
                builder.Append(expNum);
				builder.Append(item.exp);
                builder.Append("\n");
            }
            lable.text = builder.ToString();
        }
        //累计签到
        if (type == 1) {
            NGUITools.SetActive(continueTitle, false);
            NGUITools.SetActive(totalTitle, true);
            var dic = TableMgr.Instance.GetConfig<CumulativeEntry>();
            var goodDic = TableMgr.Instance.GetConfig<Goods>();
            StringBuilder builder = new StringBuilder();
            string glod = @"[FFA500]";
            string tip = @"累计签到";
            string tipRight = @"天可获得：[-]";
            string glodNum = @"X";
            string interval = @"、";
            foreach (CumulativeEntry item in dic.Values)
            {
                builder.Append(glod);
                builder.Append(tip);
                builder.Append(item.cumulativeday);
                builder.Append(tipRight);
                // good and number are parallel arrays: good[i] is a Goods key and number[i] is its
                // quantity, so goods {101,102} with numbers {1,5} give name101X1、name102X5, with
                // the separator only between items.
                for (int i = 0; i < item.good.Length; i++)
                {
                    int itemId = item.good[i];
                    // Each good id must exist in the Goods table.
                    string itemName = goodDic[itemId].name;
                    builder.Append(itemName);
                    builder.Append(glodNum);
                    builder.Append(item.number[i]);
                    if (i < item.good.Length - 1)
                    {
                        builder.Append(interval);
                    }
                }
                builder.Append("\n");
            }
            lable.text = builder.ToString();
        }
    }
}
