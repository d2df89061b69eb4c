/*
 * Item entry on a player's stall whose button shows that item's tip.
 */
using UnityEngine;


/// <summary>
/// 玩家摊位上道具的item
/// </summary>
public class PlayerStallItem : MonoBehaviour
{
    public UISlicedSprite itemFrame;
    public UILabel itemName;
    public UILabel itemNumber;
    public UITexture itemIcon;
    public UIButtonIntProxy itemBtn;

    /// <summary>
    /// 玩家摊位上的道具item按钮按下
    /// </summary>
    /// <param name="sender">按钮按下的参数，其他class数据模型里的index</param>
    private void ItemButtonClick(object sender)
    {
        // The sender is the int index stored on the button, passed on to look up the item.
        TradeCenterManager.Instance.ShowPlayerStallItemTip((int)sender);
    }


}
