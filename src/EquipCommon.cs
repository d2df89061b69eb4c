/*
 * Static helpers for equipment and stone UI slots: they trim names to the label width, colour
 * backgrounds and labels by quality, and show a one-button warning box. Two comparers order
 * equipment the same way. The colour helpers index QualityColor.quilityColor by the item's quality
 * value, so every quality used must have an entry there.
 */
using System;
using UnityEngine;


public static class EquipCommon
{
    /// <summary>
    /// 名称超出显示宽度且不少于5个字符则截取前五个
    /// </summary>
    /// <param name="font"></param>
    /// <param name="text"></param>
    /// <returns></returns>
    public static string GetText(UIFont font, string text)
    {
        // The printed width times the font size is rounded up. Text wider than four font sizes and
        // at least five characters long is cut to its first five. For example, size 20 and width
        // 4.5 give 90, which is over 80, so "ABCDEFG" becomes "ABCDE".
        Vector2 size = font.CalculatePrintedSize(text, true, UIFont.SymbolStyle.None);
        int textWidth = (int)Math.Ceiling(Convert.ToDecimal(size.x * font.size));
        if (textWidth > font.size * 4 && text.Length >= 5)
        {
            return text.Substring(0, 5);
        }
        return text;
    }

    /// <summary>
    /// 根据quality设置back和lblName的颜色，name不超过5个字符时末尾加换行
    /// </summary>
    /// <param name="gt"></param>
    public static void SetQualityColor(GoodsTrough gt)
    {
        gt.back.color = QualityColor.quilityColor[(int)gt.equiptItem.quality];
        // Names of five characters or fewer get a trailing newline, which gives an empty second
        // line; longer names are left as they are. MakePixelPerfect runs after the text and colour
        // are set.
        gt.lblName.text = gt.equiptItem.name.Length > 5 ? gt.equiptItem.name : gt.equiptItem.name + "\n";
        gt.lblName.color = QualityColor.quilityColor[(int)gt.equiptItem.quality];
        gt.lblName.MakePixelPerfect();
    }


    public static void SetQualityColor(StoneTrough st)
    {
        st.back.color = QualityColor.quilityColor[(int)st.stoneItem.quality];
        // Same rule as the GoodsTrough overload, applied to a stone slot's item.
        st.lblName.text = st.stoneItem.name.Length > 5 ? st.stoneItem.name : st.stoneItem.name + "\n";
        st.lblName.color = QualityColor.quilityColor[(int)st.stoneItem.quality];
        st.lblName.MakePixelPerfect();
    }

    /// <summary>
    /// 装备选择界面相关方法
    /// </summary>
    /// <param name="lblName"></param>
    /// <param name="item"></param>
    public static void SetQualityColor(UILabel lblName, EquipmentItemWrap item)
    {
        // Unlike the trough overloads, no newline is added and no background is coloured.
        lblName.text = item.name;
        lblName.color = QualityColor.quilityColor[(int)item.quality];
        lblName.MakePixelPerfect();
    }

    /// <summary>
    /// 比较器，排序用
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public static int CompareEquiptByLevQty(GoodsTrough x, GoodsTrough y)
    {
        // Items with a player sort before those without, and two items with players sort by
        // ascending player id. Ties then fall to quality descending, need level descending, nType
        // ascending and finally uId ascending. For example, if x has quality 3 and y has quality
        // 1, y.CompareTo(x) is negative, so x comes first.
        int ret = 0;
        if (x.equiptItem.player != null)
        {
            if (y.equiptItem.player != null)
            {
                ret = x.equiptItem.player.id.CompareTo(y.equiptItem.player.id);
            }
            else
            {
                ret = -1;
            }

        }
        else
        {
            if (y.equiptItem.player != null)
            {
                ret = 1;
            }
            else
            {
                ret = 0;
            }
        }

        if(ret == 0)
        {
            // The arguments are swapped here and for need level to give descending order.
            int qty = y.equiptItem.quality.CompareTo(x.equiptItem.quality);
            if (qty == 0)
            {
                int level = y.equiptItem.needLevel.CompareTo(x.equiptItem.needLevel);
                if (level == 0)
                {
                    int dir = x.equiptItem.nType.CompareTo(y.equiptItem.nType);
                    if (dir == 0)
                    {
                        return x.equiptItem.uId.CompareTo(y.equiptItem.uId);
                    }
                    else
                    {
                        return dir;
                    }
                }
                else
                {
                    return level;
                }
            }
            else
            {
                return qty;
            }
        }
        else
        {
            return ret;
        }
    }

    /// <summary>
    /// 比较器，排序用
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public static int SortByLevQty(EquipmentItemWrap x, EquipmentItemWrap y)
    {
        // Same ordering as CompareEquiptByLevQty, read from the wraps directly, so lists sorted by
        // either method agree.
        int ret = 0;
        if (x.player != null)
        {
            if (y.player != null)
            {
                ret = x.player.id.CompareTo(y.player.id);
            }
            else
            {
                ret = -1;
            }

        }
        else
        {
            if (y.player != null)
            {
                ret = 1;
            }
            else
            {
                ret = 0;
            }
        }

        if (ret == 0)
        {
            int qty = y.quality.CompareTo(x.quality);
            if (qty == 0)
            {
                int level = y.needLevel.CompareTo(x.needLevel);
                if (level == 0)
                {
                    int dir = x.nType.CompareTo(y.nType);
                    if (dir == 0)
                    {
                        return x.uId.CompareTo(y.uId);
                    }
                    else
                    {
                        return dir;
                    }
                }
                else
                {
                    return level;
                }
            }
            else
            {
                return qty;
            }
        }
        else
        {
            return ret;
        }
    }

    /// <summary>
    /// 显示警告
    /// </summary>
    /// <param name="msg"></param>
    public static void DisplayWarn(string msg)
    {
        // Only the text is set; the box is not kept or awaited.
        MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
        box.Text = msg;
    }
}
