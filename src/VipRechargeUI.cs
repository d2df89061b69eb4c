/*
 * Picks a recharge amount. SetTips sets the tip and the starting amount, the add and reduce
 * buttons step it by one, and OK either opens VipPayTips or passes the amount to OnReqRecharege.
 */
using UnityEngine;

public class VipRechargeUI : UIBase 
{
    public UILabel lbinput;
    public UILabel lbtips;

    //增加充值回调
	public delegate void OnRecharege(int num);
    /// <summary>
    /// Must be assigned before OK accepts an amount, since it is invoked without a null check.
    /// </summary>
    public OnRecharege OnReqRecharege;

	void Start () 
	{
        base.Start();
	}

    //设置提示信息
    public void SetTips(int lv, int money)
    {
        // For example, lv 14 gives nextlv 15 and still shows the next-level text. At 15 or higher,
        // only the top-level message is shown and lbinput is left unchanged.
        int nextlv = lv + 1;
        if (nextlv > 15)
        {
            lbtips.text = string.Format("恭喜您,您已经是VIP15,享有游戏中最高的特权!\n记得每日登陆领取VIP15级专属礼包大奖！");
            return;
        }
        lbtips.text = string.Format("VIP{0}级可以获得更多经验和银币以及道具奖励!\n只要再充值{1}金币即可获得VIP{2}级,领取VIP{3}级专属大礼包", nextlv, money, nextlv, nextlv);
        lbinput.text = money.ToString();
    }

    void OnAdd()
    {
        // The label text must parse as an int.
        int val = int.Parse(lbinput.text);
        ++val;
        lbinput.text = val.ToString();
    }

    void OnReduce()
    {
        int val = int.Parse(lbinput.text);
        // Keeps the amount at 1 or more.
        if (val <=1)
        {
            return;
        }
        --val;
        lbinput.text = val.ToString();
    }

    void OnOK()
    {
        int num = int.Parse(lbinput.text);
        if (num <= 0)
        {
            return; 
        }

        // If the amount exceeds the current gold, the pay tips are opened and this window stays
        // open.
        if (num > ActorManager.Instance.Gold)
        {
            UIBase.CreateUI<VipPayTips>("Prefabs/UI/VipPayTips");
            return; 
        }
        else
        {
            OnReqRecharege(num);
            
            Close();
        }
    }

    void OnCancel()
    {
        Close();
    }
}
