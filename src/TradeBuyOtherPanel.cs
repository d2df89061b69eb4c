/*
 * Fills a purchase panel for one trade listing and forwards the buy click to
 * TradeCenterManager.Instance.RequestBuy. Coin listings get a fixed icon and a per-10000 price.
 * Other goods are read from goodDic, and skill books get a multi-line description built by
 * SetSkillDetail.
 */
using UnityEngine;

public class TradeBuyOtherPanel : UIBase
{    
    public UITexture itemIcon;       //商品图标
    public UILabel itemDescrip;      //商品描述
    public UILabel itemPrice;        //商品价格        
    public UILabel itemNumber;          //商品数量
    public UILabel singlePrice;         //单价
    
    public int number;
    public int price;

    void Start()
    {
        base.Start();        
    }

    public void InitLables(TradeItemInfo itemData)  
    {      
        // A null listing leaves the labels as they were.
        if (itemData == null)
        {
            return;
        }

        if (itemData.goodid == TradeCenterManager.Instance.KGAME_COIN)
        {            
            string path = "UI/Icon/icon_th_yuanbaoyin";
            itemDescrip.text = "";            
            SetUITexIcon(itemIcon, path);
            itemNumber.text = itemData.num.ToString();
            itemPrice.text = itemData.price.ToString();
            // Coin listings are priced per 10000 units; e.g. 50000 units for 100 gives 20.00.
            float value = itemData.num/10000f;
            float tmp = (float)itemData.price/(float)value;
            singlePrice.text = tmp.ToString("f2");
        }
        else
        {
            // The goodid is read from goodDic with the indexer, so it must be present there.
            Goods good = TradeCenterManager.Instance.goodDic[itemData.goodid];            
            SetUITexIcon(itemIcon, good.icon);
            string goodName = good.name;
            string goodDescrip = good.des;
            // Goods with baseType 2 and cType 1 are shown as skill books with full detail instead
            // of name and description.
            if (good.baseType == 2 &&
                good.cType == 1)
            {
                SkillBookInfo skillbook = SkillBookManager.GetSkillBook(good.logicid);
                SetSkillDetail(skillbook);
            }
            else
            {
                itemDescrip.text = goodName + " : " + goodDescrip;
            }            
            itemNumber.text = itemData.num.ToString();
            itemPrice.text = itemData.price.ToString();
            // Plain unit price; e.g. 100 for 3 items shows 33.33.
            float tmp = (float)itemData.price/(float)itemData.num;
            singlePrice.text = tmp.ToString("f2");
        }
    }

    /// <summary>
    /// Builds NGUI rich text: the name coloured by quality, the job requirement, the force cost and
    /// the level, then either skill details when skillId &gt; 0 or one line per stat effect.
    /// </summary>
    void SetSkillDetail(SkillBookInfo currentBook)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(QualityColor.colors[currentBook.quality] + currentBook.skillBookName + "[-]\n");
        // Requirement values 1 to 3 each map to one job; any other value shows the all-jobs text.
        switch (currentBook.requirements)
        {
            case 1:
                sb.Append("职业：" + "[AEEEEE]" + "尉" + "[-]" + "\n");
                break;
            case 2:
                sb.Append("职业：[AEEEEE]策[-]\n");
                break;
            case 3:
                sb.Append("职业：[AEEEEE]斗[-]\n");
                break;
            default:
                sb.Append("职业：[AEEEEE]全部[-]\n");
                break;
        }
        sb.Append("消耗武力：" + "[00ff00]" + currentBook.needForce.ToString() + "[-]" + "\n");
        sb.Append(currentBook.skillBookName + " " + "[00ff00]" + currentBook.level.ToString() + "级[-]" + "\n");

        if (currentBook.skillId > 0)//主动，被动
        {
            SkillInfo skillinfo = SkillManager.GetSkillInfo(currentBook.skillId);
            if (skillinfo.initiativeOrPassive == 1)
            {
                sb.Append("[eeaa55]主动技能[-]");
            }
            else if (skillinfo.initiativeOrPassive == 2)
            {
                sb.Append("[eeaa55]被动技能[-]");
            }
            else
            {
                sb.Append("[eeaa55]无双技能[-]");
            }

            sb.Append("\n冷却回合:");
            sb.Append(skillinfo.round);
            sb.Append("回合");

            sb.Append("\n");
            sb.Append(skillinfo.description);

            sb.Append("\n");
            sb.Append("技能攻击");
            // Shown as a percent plus flat damage; e.g. multiplier 1.5 and additional damage 20
            // give 150%+20.
            sb.Append(skillinfo.multipleOfAttack * 100);
            sb.Append("%+");
            sb.Append(skillinfo.additionalDamage);
        }
        else
        {//固定或者随机
            if (currentBook.sEffect != null)
            {
                for (int i = 0; i < currentBook.sEffect.Length; i++)
                {
                    // Each stat effect pairs sValue[i] with sEffect[i], which is used as a
                    // property index; fEffect and fValue follow the same pattern.
                    sb.Append(string.Format("+{0} {1}\n", currentBook.sValue[i], ActorProperty.propertyName[currentBook.sEffect[i]]));
                }
            }
            if (currentBook.fEffect != null)
            {
                for (int j = 0; j < currentBook.fEffect.Length; j++)
                {
                    sb.Append(string.Format("+{0} {1}\n", currentBook.fValue[j], ActorProperty.propertyName[currentBook.fEffect[j]]));
                }
            }
            // Drops the trailing newline; if both effect arrays are null, this removes the newline
            // after the level line instead.
            sb.Remove(sb.Length - 1, 1);
        }
        itemDescrip.text = sb.ToString();
    }

    void CancleBtnClick(object sender)
    {
        Close();
    }

    void BuyBtnClick(object sender)
    {
        TradeCenterManager.Instance.RequestBuy();          
    }
}
