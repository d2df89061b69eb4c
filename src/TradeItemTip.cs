/*
 * Shows an equipment tooltip in buy or sell mode. SetTipType records the mode and hides the button
 * that does not apply. SetTipsLable then builds the left text from the goods and equipment tables
 * and the right text from the suit table, so itemData and the mode must be set first. In sell
 * mode, extra properties come from the player's own equipment by uId; otherwise they come from
 * itemData.extras with ranges from addtionalDic. Each value is coloured by where it falls in its
 * range.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

//交易中心page1界面
public class TradeItemTip : UIBase {
    public UIButtonIntProxy sellBtn;
    public UIButtonIntProxy buyBtn;

    public TradeEquipmentItem itemData;

    public UILabel lblName;
    public UILabel leftArea;
    public UILabel rightArea;


    private TradeItemTipType tipType;

    

    public void SetTipType(TradeItemTipType type)
    {
        tipType = type;
        // Any other tip type leaves both buttons as they are.
        if(type == TradeItemTipType.BuyEquipTip)
        {
            NGUITools.SetActive(sellBtn.gameObject, false);
        } else if(type == TradeItemTipType.SellEquipTip)
        {
            NGUITools.SetActive(buyBtn.gameObject,false);
        }
    }

    //装备信息tip的数据处理
    public void SetTipsLable()
    {
        int curItemID = itemData.goodId;
        // All lookups use Dictionary indexers, so a goodId or logicid that is missing from the
        // tables throws.
        Goods good = TradeCenterManager.Instance.goodDic[curItemID];
        EquipmentItem equipItem = TradeCenterManager.Instance.equipmentDic[good.logicid];
        StringBuilder text = new StringBuilder();
        StringBuilder bottomText = new StringBuilder();
        this.lblName.text = good.name;
        this.lblName.color = QualityColor.GetEquipColor((QualityItem)(good.quality));
        text.Append(GetItemNameByID(good.cType));
        text.Append("( 装备后绑定 )");
        text.Append(string.Format("\n物品等级：{0}", equipItem.needLevel));
        text.Append(string.Format("\n职业：{0}", ActorManager.Instance.GetCareerName((CareerType)equipItem.career)));
        AdProperty[] addps = null;
        int[] effs = equipItem.effect;
        int[] pvs = equipItem.pValue;
        // Pairs effect[i] with pValue[i], so pValue needs at least as many entries as effect.
        for (int i = 0; i < effs.Length; i++)
        {
            text.Append(string.Format("\n   +{0} ", pvs[i]));
            text.Append(ActorProperty.propertyName[effs[i]]); 
        }
        //附加属性
        if(tipType == TradeItemTipType.SellEquipTip)
        {
            Dictionary<int, EquipmentItemWrap> equipMap = ItemManager.Instance.GetItemData().equipmentMap;
            EquipmentItemWrap wrap = equipMap[itemData.uId];
            addps = new AdProperty[wrap.extras.Length];
            for(int l = 0; l < wrap.extras.Length; l++)
            {
                addps[l] = new AdProperty();
                addps[l].type = wrap.extras[l].type;
                addps[l].value = wrap.extras[l].value;
            }
            itemData.extras = addps;
            //赎回物品的附加属性可以改变
            if (addps.Length > 0)
            {
                text.Append(string.Format("\n附加属性"));
            }
            for (int i = 0; i < addps.Length; i++)
            {
                if(addps[i] == null)
                {
                    continue;
                }
                float max = wrap.extraMaxs[i].value;
                float min = wrap.extraMins[i].value;
                float rParam = max - min;
                text.Append(string.Format("\n   {0}+{1}{2} ",GetAddtionPyColor(i,rParam,min),
                    wrap.extras[i].value, ActorProperty.propertyName[addps[i].type]));
                text.Append(string.Format("( {0}~{1} )",min, max));
            }
        }else
        {
            addps = itemData.extras;
            Goods goodTemp = TradeCenterManager.Instance.goodDic[itemData.goodId];
            EquipmentItem equipItemTemp = TradeCenterManager.Instance.equipmentDic[goodTemp.logicid];
            AdditionProperty addp = TradeCenterManager.Instance.addtionalDic[equipItemTemp.additonId];
            //附加属性
            if (addps.Length > 0)
            {
                text.Append(string.Format("\n附加属性"));
            }
            for (int i = 0; i < addps.Length; i++)
            {
                if (addps[i] == null)
                {
                    continue;
                }
                float max = 0;
                float min = 0;
                // Takes the range from the first entry in the addition table with the same
                // property type. If none matches, min and max stay 0.
                for (int j = 0; j < addp.additionPVs.Length; j++)
                {
                    if (addp.additionPVs[j].type == addps[i].type)
                    {
                        max = addp.additionPVs[j].max;
                        min = addp.additionPVs[j].min;
                        break;
                    }
                }
                float rParam = max - min;
                text.Append(string.Format("\n   {0}+{1}{2} ", GetAddtionPyColor(i, rParam, min),
                    addps[i].value, ActorProperty.propertyName[addps[i].type]));
                text.Append(string.Format("( {0}~{1} )", min, max));
            }
        }
        this.leftArea.text = text.ToString();
        //套装属性
        if (equipItem.suitId != -1)
        {
            Suit suit = TradeCenterManager.Instance.suitDic[equipItem.suitId];
            bottomText.Append(string.Format("{0}(0/8)\n", suit.name));
            string color = "[999999]";
            for (int i = 0; i < suit.effects.Length; i++)
            {
                bottomText.Append(string.Format("   {0}{1}件：+{2}{3}[-]", color, (2 * (i + 1)), suit.pValue[i], ActorProperty.propertyName[suit.effects[i]]));
                bottomText.Append("\n");
            }
        }
        this.rightArea.text = bottomText.ToString();
    }

    /// <summary>
    /// Colours a value by its position in its range. With min 10, max 20 and value 17, the ratio is
    /// 0.7, which picks colors[3]. A ratio outside 0 to 1, or one that is not a number (a
    /// zero-width range), returns an empty string.
    /// </summary>
    string GetAddtionPyColor(int index,float rParam,float minValue)
    {
        float eachValue = itemData.extras[index].value - minValue;
        float realP = eachValue / rParam;
        string color = string.Empty;
        if (realP >= 0f && realP < 0.3)
        {
            color = QualityColor.colors[1];
        }
        else if (realP >= 0.3 && realP < 0.6)
        {
            color = QualityColor.colors[2];
        }
        else if (realP >= 0.6 && realP < 0.85)
        {
            color = QualityColor.colors[3];
        }
        else if (realP >= 0.85 && realP <= 1)
        {
            color = QualityColor.colors[4];
        }
        return color;
    }


    /// <summary>
    /// Maps cType 0 to 7 to a slot name; any other value gives an empty string.
    /// </summary>
    string GetItemNameByID(int type)
    {
        string nameType = string.Empty;
        switch(type)
        {
            case 0:
                {
                    nameType = "肩部";
                } break;
            case 1:
                {
                    nameType = "项链";
                } break;
            case 2:
                {
                    nameType = "戒指";
                } break;
            case 3:
                {
                    nameType = "武器";

                } break;
            case 4:
                {
                    nameType = "头部";

                } break;
            case 5:
                {
                    nameType = "胸部";

                } break;
            case 6:
                {
                    nameType = "腰部";

                } break;
            case 7:
                {
                    nameType = "腿部";

                } break;
        }
        return nameType;
    }

    void BuyTradeItem(object sender)
    {
        // Sends the buy request and leaves the tip open.
        TradeCenterManager.Instance.RequestBuy();
    }

    void SellTradeItem(object sender)
    {
        TradeCenterManager.Instance.ShowSellEquipTipPanel();
        this.Close();
    }

    void CancleBtnClick(object sender)
    {

        this.Close();
    }
}
