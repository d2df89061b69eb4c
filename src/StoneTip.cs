/*
 * Shows which hole-opening stone the player owns for a chosen hole and, on confirm, asks the
 * mosaic view to open the hole. ShowStoneTip picks the stone type by hole number, fills in the
 * icon, name and total count, and remembers the hole. OnClickOpen then passes the chosen stone and
 * the equipment field to mosaicUI.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoneTip : UIBase
{
	public UILabel num;
	public UILabel itemName;
    public UITexture icon;
    public FunctionCommonItemWrap holeItem;
    /// <summary>
    /// Static, so the most recently shown hole is shared by all instances.
    /// </summary>
    public static HoleItem currentHole;
    public EquipmentItemWrap equipment;
    public GameObject parent;
    public MosaicItem mosaicUI;
    public static StoneTip Instance { get; private set; }

    /// <summary>
    /// Scans every function item of the given type and adds its num to count. A bound item replaces
    /// the choice each time one is found, while an unbound one is taken only if nothing is chosen
    /// yet. Example: unbound A, then bound B, then unbound C returns B, with count equal to the sum
    /// of all three.
    /// </summary>
    private FunctionCommonItemWrap SetItem(FunctionType type, ref int count)
    {
        FunctionCommonItemWrap fun = null;
        foreach (KeyValuePair<int, FunctionCommonItemWrap> item in EquipmentData.Data.functionMap)
        {       
                  if (item.Value.nType == type)
                {
                    
                    if (item.Value.isBind)
                    {
                        fun = item.Value;
                    }
                    else
                    {

                        if (fun == null)
                        {
                            fun = item.Value;
                        }

                    }
                    count = count + item.Value.num;
                }
          
        }
        return fun;
    }

    public void ShowStoneTip(int n,HoleItem hole)
    {
        FunctionCommonItemWrap fun = null;
        int count = 0;
        // Hole numbers above 1 need the advanced stone type.
        if (n > 1)
        {
           fun= SetItem(FunctionType.AdvanceHole,ref count);             
        }
        else
        {
            fun = SetItem(FunctionType.Hole, ref count);
        }

        if (fun != null)
        {
            holeItem = fun;
            SetUITexIcon(icon, fun.icon);
            itemName.text = fun.name;
            num.text = count.ToString();
            currentHole = hole;
        }
        else
        {
            // When no stone is owned, the tip still shows an icon and name for the needed stone
            // with a count of 0, and clears holeItem so OnClickOpen only shows a warning.
            if (hole.btnHole.data > 1)
            {
                SetUITexIcon(icon, "UI/Icon/icon_th_dakongshi");
                itemName.text = "高级打孔石";
            }
            else {
                SetUITexIcon(icon, "UI/Icon/icon_th_dakongshi");
                itemName.text = "打孔石";
            }
            num.text = "0";
            holeItem = null;
        }
      
    }

    void OnClickOpen()
    {    
        if (holeItem != null)
        {
            MosaicItemData mosaData = new MosaicItemData();
            mosaData.mosaEquiptItem = equipment;
            mosaData.mosaOpenStone = holeItem;
            mosaicUI.OnOpenHole(equipment.uId, mosaData);
            mosaicUI.SetUnEnableState();
        }
        else
        {
            EquipCommon.DisplayWarn("缺少打孔石");  
        }

        // The tip closes whether or not a stone was available.
        Close();
    }

    void OnClickCancel()
    {
        Close();
    }
}
