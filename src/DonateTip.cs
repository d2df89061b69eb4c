/*
 * Offers three fixed coin donations. The chosen amount is checked against the player's coins, then
 * every button is disabled and OnDonateCoin is called; the buttons stay disabled until
 * RspToSetView re-enables them.
 */
using UnityEngine;

[System.Serializable]
public class BtnDonate{
	public UISlicedSprite sprite;
	public UIButtonIntProxy btnMsg;
}

public class DonateTip:UIBase{
	public BtnDonate[] sprites;
	public System.Action<int> OnDonateCoin;
	/// <summary>
	/// Amounts indexed by the button's type, 0 to 2.
	/// </summary>
	int[] coins = new int[]{1000,10000,100000};
	
	void Start ()
	{
		base.Start ();
		// Buttons start disabled while RankSys.Instance.isWait is set.
		if (RankSys.Instance.isWait) {
			SetEnableBtn(false);
		}
	}
	void OnCancel ()
	{
		Close ();
	}
	void SetEnableBtn (bool enable)
	{
		if (!enable) 
		{
			foreach(BtnDonate d	in sprites)
			{
				SetGrayColor(d.sprite);
				d.btnMsg.collider.enabled=false;
			}			
		} else
		{
			foreach(BtnDonate d	in sprites)
			{
				SetSpriteColor(d.sprite,new Color(1,1,1,1));
				d.btnMsg.collider.enabled=true;
			}
		}
	}
	private void Donate (int type)
	{
		if (RankSys.Instance.isWait) {
			return;
		}
		if (ActorManager.Instance.Coin < coins [type])
		{
			MessageBox messageBox = MessageBox.Create (MsgBoxBtn.Single);
			messageBox.Text = "缺少银币";
			return;
		}
		SetEnableBtn (false);
		OnDonateCoin (coins [type]);
	}
	public void RspToSetView ()
	{
		SetEnableBtn (true);
	}
}
