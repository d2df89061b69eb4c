/*
 * Basic item tip: OK uses one item (target -1) when allowed, then cancels; OnSold sells one.
 */
using UnityEngine;

//实例化类似 点击 bag_UI

public class ItemBaseInfoTips : ItemTips
{

    //逻辑
    public void OnOk()
    {
        if (bUse)
        {
            ItemManager.Instance.UseItem(item.uId, 1, -1);
        }
        Cancel();
    }

    public void OnSold()
    {
        Sold(1);
    }

    public void OnCancel()
    {
        Cancel();
    }
}
