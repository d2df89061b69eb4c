/*
 * Widgets of one gem row, with its tag and stack uId; clicks are forwarded to GemMergeManager.
 */
using UnityEngine;

public class MergeStoneItem : MonoBehaviour {

    //  物品框
    public UISlicedSprite itemFrame;
    //  物品图标 
    public UITexture itemIcon;
    //  物品的名字 
    public UILabel itemName;
    //  物品的数量
    public UILabel itemNumber;
    //  物品的事件绑定    
    public UIButtonIntProxy itemButton;

    public GameObject bindIcon;

    public int itemTag; //0 为零时图标 1 为最终将要展示的图标 2为 Backpack中的图标
    /// <summary>
    /// For bag rows, the uId of the ItemBase stack this row shows.
    /// </summary>
    public int stoneId;

    /// <summary>
    /// sender is the button data cast to int.
    /// </summary>
    void OnClickStone(object sender) {
        GemMergeManager.Instance.ChooseGemStone((int)sender);
    }
}
