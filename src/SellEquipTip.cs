/*
 * Equipment sell prompt: SetItemIcon fills the name, icon and quality colors from a Goods, and
 * selling sends quantity 1 at the price read back from priceLable.
 */
using UnityEngine;


public class SellEquipTip : UIBase
{
    public UILabel priceLable;
    public UILabel nameLable;
    public UITexture equipIcon;
    public UISlicedSprite iconFrame;
    public int itemId;
    public int itemType;
    public int itemNumber;
    public int itemPrice;


    // Use this for initialization
    void Start()
    {
        base.Start();
        priceLable.text = TradeCenterManager.Instance.savedPrice.ToString();
    }
    public void SetItemIcon(Goods good)
    {
        iconFrame.color = QualityColor.GetEquipColor((QualityItem)good.quality);

        nameLable.text = good.name;
        nameLable.color = QualityColor.GetEquipColor((QualityItem)good.quality);
        SetUITexIcon(equipIcon, good.icon);
    }

    private void InitData()
    {
        // int.Parse throws if the label text is not an integer.
        string str = priceLable.text;
        itemPrice = int.Parse(str);//转换
        itemNumber = 1;
    }

    /// <summary>
    /// 出售装备
    /// </summary>
    private void SellButtonClick()
    {
        //装备默认一件
        InitData();
        // An invalid price shows a message and closes the tip; a valid one sends the request and
        // leaves the tip open.
        if (itemPrice <= 0)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "请输入1-99的整数";
            Close();
            return;
        }
        TradeCenterManager.Instance.Sell_Req(itemNumber, itemPrice);
    }
    private void CancleButtonClick()
    {
        Close();
    }
}
