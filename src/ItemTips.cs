/*
 * Base class of the item tip pop-ups: it holds the item, renders a coloured name, bind state,
 * description and price, and provides OK-button greying, selling and closing. Subclasses override
 * InitUI and call Sold or Cancel from their buttons.
 */
using System.Text;
using UnityEngine;

public class ItemTips : UIBase
{
   public ItemBase item;
   public UILabel lableTips;
   public GameObject okBtn;
   public GameObject bindObj;
   public UITexture icon;
   public UISlicedSprite back;
   public UILabel lableOk;
   public GameObject press;
   public GameObject unpress;
   /// <summary>
   /// Whether the OK action may run; subclasses check it before using the item.
   /// </summary>
   public bool bUse;

   void Start()
   {
       base.Start();
   }

  public virtual void InitUI(bool use)
  {
     if(item==null)
     {
        return;
     }
     this.bUse=use;
     string isbind=item.isBind?"已绑定":"未绑定";
     StringBuilder s=new StringBuilder();
     //名字
     s.Append("[ff0000]");
     s.Append(item.name);
     s.Append("[-]\n");
     //绑定情况
     s.Append("[00fa00]");
     s.Append(isbind);
     s.Append("[-]\n");
     //描述
     s.Append("[ff0000]");
     s.Append(item.description);
     s.Append("[-]\n");
     s.Append("售价:");
     s.Append(item.price.ToString());
     s.Append("银币");
     lableTips.text =s.ToString();
     SetUITexIcon(icon,item.icon);
     back.color=QualityColor.GetEquipColor(item.quality);
     NGUITools.SetActive(bindObj,item.isBind);
     SetEnableNode(use);
  }

  public void SetEnableNode(bool benable)
  {
    if(benable)
    {
        lableOk.color=new Color(1,1,1);
    }
    else
    {
            // When the action is unavailable the OK label is greyed and the unpress object
            // replaces press.
            lableOk.color = new Color(0.6f, 0.6f, 0.6f);
    }
    NGUITools.SetActive(press,benable);
    NGUITools.SetActive(unpress,!benable);
  }


  public void Sold(int num)
  {
     // A count of zero or less sends nothing, but the tip still closes.
     if (num > 0)
     {
        ItemManager.Instance.SoldItem(item.uId, num);
     }
     Close();
  }

  public void Cancel()
  {
     Close();
  }


 
   
}
