/*
 * Builds display objects for skill books from the SkillBook and Goods config tables, adds equipped
 * books' effects to a player's properties, and formats a book's tooltip text. Both tables are read
 * once, when the class is first used, and are shared by every GetSkillBook call. GetSkillBook
 * joins a SkillBook row with the Goods row named by its goodId. SetBaseBySkillSys and
 * SetAdvancedBySkillSys walk the same equipped-id array, and each applies only its own half of the
 * effects. GetSkillDetail reads a SkillBookInfo and, for books that grant a skill, the SkillInfo
 * from SkillManager.
 */
using System.Collections.Generic;
using System.Text;



/// <summary>
/// package by SkillBookInfo.
/// </summary>

public class SkillBookManager 
{
    /// <summary>
    /// get goods table by method GetConfig.
    /// </summary>
    static Dictionary<int, Goods> goodsMap = TableMgr.Instance.GetConfig<Goods>();

    /// <summary>
    /// get skillBook table by method GetConfig.
    /// </summary>
    static Dictionary<int, SkillBook> skillBookMap = TableMgr.Instance.GetConfig<SkillBook>();
    
    #region packaging of skillBook
    
    /// <summary>
    /// package bookList.
    /// </summary>
    /// <param name="ids">equip bookId list</param>
    public static List<SkillBookInfo> SetSkillBookList(List<int> ids)
    {
        List<SkillBookInfo> bookList = new List<SkillBookInfo>();

        // Ids map one-to-one into the list, so an id of 0 gives a null entry at the same position
        // rather than being skipped.
        foreach (int id in ids)
            bookList.Add(GetSkillBook(id));

        return bookList;
    }

    /// <summary>
    /// package book with the packaging of skillbook
    /// </summary>
    public static SkillBookInfo GetSkillBook(int id)
    {
        // 0 marks an empty slot and returns null. Any other id must be a key of skillBookMap, and
        // its goodId a key of goodsMap, or the dictionary indexer throws.
        if (id == 0) return null;
        
        SkillBookInfo currentBook = new SkillBookInfo();
        SkillBook book = skillBookMap[id];
        Goods goods = goodsMap[book.goodId];
        
        // Stat and effect fields come from the SkillBook row. Name, quality and icon come from the
        // Goods row, and requirements comes from the row's career column.
        currentBook.id = book.id;
        currentBook.baseId = book.baseId;
        currentBook.skillId = book.skillId;
        currentBook.level = book.level;
        currentBook.needForce = book.needForce;
        currentBook.nextLevel = book.nextLevel;
        currentBook.fEffect = book.fEffect;
        currentBook.fValue = book.fValue;
        currentBook.sEffect = book.sEffect;
        currentBook.sValue = book.sValue;
        currentBook.practice = book.practice;

        currentBook.skillBookName = goods.name;
        currentBook.requirements = book.career;
        currentBook.quality = goods.quality;
        currentBook.icon = goods.icon;
        
        return currentBook;
    }
    #endregion

    #region set skillBook data

    /// <summary>
    /// set books first effect.
    /// for Modify BaseProperty(PropertyType type, int value);
    /// </summary>
    /// <param name="equiptBooks">equipBook id list</param>
    /// <param name="player">player's Date</param>
    public static void SetBaseBySkillSys(int[] equiptBooks, PlayerData player)
    {
        //the total skillbook property
        Dictionary<int, SkillBook> tab = TableMgr.Instance.GetConfig<SkillBook>(); 
        
        //use to save the currentBook which generate by index
        SkillBook currentBook;

        // Entries are read in order until a -1 or a 0; either one ends the method, since nothing
        // follows the loop. With ids {12, 15, 0, 20}, books 12 and 15 are applied and 20 is never
        // reached.
        for (int i = 0; i < equiptBooks.Length; i++)
        {
            #region while one book generate wrong return 

            if (equiptBooks[i] == -1)
                return;

            if (equiptBooks[i] == 0)
                break;

            #endregion

            #region SkillBook play pictures about FristEffect modify player's property

            currentBook = tab[equiptBooks[i]];

            // A book with no first effects adds nothing, but it does not end the scan.
            if (currentBook.fEffect == null)
                continue;

            for (int j = 0; j < currentBook.fEffect.Length; j++)
            {
                // Only base-type effects are applied here. Each fValue[j] pairs with fEffect[j] by
                // index and is passed with Operator.Add rather than set.
                if (player.IsBaseType((PropertyType)currentBook.fEffect[j]))
                {
                    player.SetProperty((PropertyType)currentBook.fEffect[j], currentBook.fValue[j], Operator.Add);
                }
            }
            #endregion
        }
    }

    /// <summary>
    ///set books second effect.
    ///for Modify AdvancedProperty(PropertyType type, int value);
    /// </summary>
    /// <param name="equiptBooks">equipBook id list</param>
    /// <param name="player">player's Date</param>
    public static void SetAdvancedBySkillSys(int[] equiptBooks, PlayerData player)
    {
        //the total skillbook property
        Dictionary<int, SkillBook> tab = TableMgr.Instance.GetConfig<SkillBook>();
        
        //use to save the currentBook which generate by index
        SkillBook currentBook;

        for (int i = 0; i < equiptBooks.Length; i++)
        {
            #region while one book generate wrong return 

            if (equiptBooks[i] == -1)
                return;

            if (equiptBooks[i] == 0)
                break;

            #endregion

            #region SkillBook play pictures about SecondEffect modify player's property
            
            currentBook = tab[equiptBooks[i]];
            
            if (currentBook.sEffect == null)
                continue;
            
            for (int j = 0; j < currentBook.sEffect.Length; j++)
            {
                // Unlike SetBaseBySkillSys, this reads the second effects and keeps only the types
                // that are not base; each sValue[j] pairs with sEffect[j].
                if (!player.IsBaseType((PropertyType)currentBook.sEffect[j]))
                {
                    player.SetProperty((PropertyType)currentBook.sEffect[j], currentBook.sValue[j], Operator.Add);
                }
            }
            #endregion
        }
    }
#endregion

    #region get bookDetail describe 

    /// <summary>
    /// Returns newline-separated text that uses color tags of the form [rrggbb]...[-]. The name and
    /// bound/unbound lines appear only when isGood is true.
    /// </summary>
    public static string GetSkillDetail(SkillBookInfo currentBook, bool isBind, bool isGood)
    {
        StringBuilder describe = new StringBuilder();

        if (isGood)
        {
            describe.Append(currentBook.skillBookName + "\n");

            if (isBind)
            {
                describe.Append("[ff0000]已绑定[-]\n");
            }
            else
            {
                describe.Append("[00ff00]未绑定[-]\n");
            }
        }
        
        // requirements values 0 to 3 each print a career line; any other value prints none.
        switch (currentBook.requirements)
        {
            case 1://wei
                describe.Append("职业：[AEEEEE]尉[-]\n");
                break;
            case 2://ce
                describe.Append("职业：[AEEEEE]策[-]\n");
                break;
            case 3://dou
                describe.Append("职业：[AEEEEE]斗[-]\n");
                break;
            case 0://all
                describe.Append("职业：[AEEEEE]全部[-]\n");
                break;
            default:
                break;
        }

        describe.Append("消耗武力：[00ff00]" + currentBook.needForce.ToString() + "[-]\n");
        describe.Append(currentBook.skillBookName + " [00ff00]" + currentBook.level.ToString() + "级[-]\n");

        // Books that grant a skill show its kind, cooldown, description and damage. For example,
        // multipleOfAttack 1.5 and additionalDamage 20 give 技能攻击150%+20, with no trailing newline.
        if (currentBook.skillId > 0)
        {
            SkillInfo hasskill = SkillManager.GetSkillInfo(currentBook.skillId);

            // Only 1 and 2 are named; every other value gets the third label.
            if (hasskill.initiativeOrPassive == 1)
            {
                describe.Append("[eeaa55]主动技能[-]");
            }
            else if (hasskill.initiativeOrPassive == 2)
            {
                describe.Append("[eeaa55]被动技能[-]");
            }
            else
            {
                describe.Append("[eeaa55]无双技能[-]");
            }

            describe.Append("\n冷却回合:");
            describe.Append(hasskill.round);
            describe.Append("回合");
            describe.Append("\n");
            describe.Append(hasskill.description);
            describe.Append("\n");
            describe.Append("技能攻击");
            describe.Append(hasskill.multipleOfAttack * 100);
            describe.Append("%+");
            describe.Append(hasskill.additionalDamage);
        }
        else
        {
            // Each effect id indexes ActorProperty.propertyName, and its amount comes from the
            // parallel value array at the same index.
            if (currentBook.fEffect != null)
            {
                for (int i = 0; i < currentBook.fEffect.Length; i++)
                {
                    describe.Append(string.Format("+{0} {1}\n", currentBook.fValue[i], ActorProperty.propertyName[currentBook.fEffect[i]]));
                }
            }
            if (currentBook.sEffect != null)
            {
                for (int i = 0; i < currentBook.sEffect.Length; i++)
                {
                    describe.Append(string.Format("+{0} {1}\n", currentBook.sValue[i], ActorProperty.propertyName[currentBook.sEffect[i]]));
                }
            }
            // Drops the newline after the last effect line, so "+5 X\n" ends as "+5 X", matching
            // the skill branch.
            describe.Remove(describe.Length - 1, 1);
        }

        return describe.ToString();
    }
    #endregion
}
