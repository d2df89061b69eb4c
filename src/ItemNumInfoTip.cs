/*
 * Tip for stackable items whose chosen count is read from lableNum; OnOk and OnSold parse that
 * text and cap it at itemNum before using or selling.
 */
using UnityEngine;

public class ItemNumInfoTip : ItemTips
{
    public UILabel lableNum;
    public int itemNum = 1;
    private void OnAddNum()
    {
        // Fills the count label with the whole stack.
        lableNum.text = itemNum.ToString();
    }
    public void OnOk()
    {
        if (bUse)
        {
            int usenum = int.Parse(lableNum.text);
            if (usenum > 0)
            {
                usenum = usenum < itemNum ? usenum : itemNum;
                ItemManager.Instance.UseItem(item.uId, usenum,-1);
            }
        }
        Close();
    }

    public void OnSold()
    {
        int soldnum = int.Parse(lableNum.text);
        soldnum = soldnum < itemNum ? soldnum : itemNum;
        Sold(soldnum);
    }

    public void OnCancel()
    {
        Close();
    }
}
