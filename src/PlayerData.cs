/*
 * Rebuilds a player's combat stats from scratch in fixed layers and derives a single power score
 * from them. InitStatusPoint zeroes every stat, seeds primary stats from grade row 1 and adds
 * career growth per level, then applies book, equipment and rank bonuses and formation effects to
 * the base layer, converts primary stats into derived ones, and repeats the bonus and formation
 * steps for the advanced layer. originalPy snapshots each layer just before its bonuses are added,
 * and fcNum is computed last from the finished values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class PlayerData : ActorData  
{
    // 经验值
    public long exp;
    // 训练等级
    public int exercise;
    // 威德
    public int force;
    // 修行地
    public int cave;
    // 装备个数
    public int equipmentNum;
    // 修行度
    public float practiceRate;    
    // 武力
    public int fcNum;
    // 训练类型
    public int trainingType;
    // 训练时间
    public int trainigTime;
    // 训练状态
    [XmlIgnore]
    public int status;
    // 士兵职业类型
    public CareerType careerType = CareerType.Berserker;
    // 技能列表
	[XmlIgnore]
	public List<int> skills = new List<int>();
    // 技能书列表
	[XmlIgnore]
	public List<int> books = new List<int>();
	// 技能书身上装备的记录
	[XmlIgnore]
	public int[] equiptBooks = new int[]{ 0,0, -1, -1, -1, -1 };
    // 身上装备
    [XmlIgnore]
    public EquipmentItemWrap[] equipments = new EquipmentItemWrap[8];
    //初始点记录
    [XmlIgnore]
    public float[] originalPy = new float[25];

    public PlayerData() { }

    /// <summary>
    /// Every player starts from grade row 1 whatever the level; level growth is added afterwards by
    /// SetLevelEffect.
    /// </summary>
    private void InitStartPoint()
    {
        GradeStandards grade = gradeTable[1];
        strength = grade.force;
        endurance = grade.endurance;
        agile = grade.agile;
        spirit = grade.intelligence;
        will = grade.will;
        hits = grade.hit;
        speed = grade.speed;
        criDamage = DefaultcriDamage;
    }
    /// <summary>
    /// Runs after the base-layer bonuses and formation effects, so the derived stats include them.
    /// Example: strength 50 gives damage +50 and crinumber +5; endurance 40 gives health +200.
    /// </summary>
    private void InitPointEffect()
    {
        damage += strength;
        crinumber += strength * 0.1f;

        health += endurance * 5;

        defense += agile;
        dodge += agile * 0.1f;

        spellDamage += spirit;
        ignoreArmor += spirit * 0.1f;

        spellDefense += will;
        spellResistance += will * 0.1f;
    }
    /// <summary>
    /// Needed because every later step adds with +=; without this reset each InitStatusPoint call
    /// would stack onto the previous result.
    /// </summary>
    private void ClearStatus()
    {
        // 一级
        strength = 0;
        endurance = 0;
        agile = 0;
        spirit = 0;
        will = 0;

        // 二级
        hits = 0;
        speed = 0;
        criDamage = 0;
        // 三级
        damage = 0;
        crinumber = 0;

        health = 0;

        defense = 0;
        dodge = 0;

        spellDamage = 0;
        ignoreArmor = 0;

        spellDefense = 0;
        spellResistance = 0;
        // 四级
        criPercent = 0;
        dodgePercent = 0;
        rstPercent = 0;
        hitsPercent = 0;
        ignorePercent = 0;

        //五级
        counterAttack = 0;
        counterAttackRage = 0;
    }
    /**
     * @brief 初始化属性点信息
     */
    protected override void InitStatusPoint()
    {
        // Order below matters: each step reads values the earlier ones wrote, and the advanced
        // snapshot comes after the point effects so it includes them.
        careerTable = TableMgr.Instance.GetConfig<CareerLv>();

        ClearStatus();
        // 设置初始点
        InitStartPoint();
        // 设置等级加成
        SetLevelEffect();
        
        // 设置基础属性前效果
        SetBases();
        // 设置基础属性后效果
        SetBaseEffect();

        // 设置点加成效果
        InitPointEffect();

        // 设置进阶属性前效果
        SetAdvanceds();
        // 设置进阶属性后效果
        SetAdvanceEffect();
        fcNum = GetSingleFC();
    }
    /**
     * @brief 设置等级加成
     */
    [XmlIgnore]
    protected Dictionary<int, CareerLv> careerTable;
    /// <summary>
    /// Row of careerTable for this careerType, cached by SetLevelEffect.
    /// </summary>
    [XmlIgnore]
    protected CareerLv careerLv;
    /// <summary>
    /// Growth scales with (level - 1) times intelligence and the career's per-stat rate. Example:
    /// level 11 and intelligence 1.2 give num 12, so a strength rate of 2.5 adds ftoi(30).
    /// </summary>
    private void SetLevelEffect()
    {
        float num = (level - 1) * intelligence;
        careerLv = careerTable[(int)careerType];
        strength += ftoi(num * careerLv.strength);
        endurance += ftoi(num * careerLv.enduranceagile);
        agile += ftoi(num * careerLv.agile);
        spirit += ftoi(num * careerLv.spirit);
        will += ftoi(num * careerLv.will);
        speed += ftoi(num * careerLv.speed);
        hits += ftoi(num * careerLv.hits);
    }

    /**
     * @brief 计算基础属性
     */
    private void SetBases()
    {
        // Snapshot first, so originalPy[0..7] hold the base stats before books, equipment and rank
        // add to them.
        SetBaseOriginalPy();
        // 计算技能名将效果，基础层
        SkillBookManager.SetBaseBySkillSys(equiptBooks, this);
        EquipmentSys.Instance.SetBaseByEquipmentSys(equipments, this);        
        RankSys.Instance.RankEffect(this, true);
    }
    /**
     * @brief 计算基础属性后效果
     */
    private void SetBaseEffect()
    {
        BattleFormationSys.Instance.CalcPosEffect(this, true);
    }
    /**
     * @brief 计算进阶属性
     */
    private void SetAdvanceds()
    {
        // Slots 8 to 16 and 22 record advanced stats after the point effects but before the
        // advanced bonuses.
        SetAdvanceOriginalPy();
        // 技能输出属性设置
        SkillBookManager.SetAdvancedBySkillSys(equiptBooks, this);

        EquipmentSys.Instance.SetAdvanceByEquipmentSys(equipments, this);
        
        RankSys.Instance.RankEffect(this, false);
    }
    /**
     * @brief 计算进阶属性后效果
     */
    private void SetAdvanceEffect()
    {
        BattleFormationSys.Instance.CalcPosEffect(this, false);
    }
    /**
     * @brief 记录基础属性初始点
     */
    private void SetBaseOriginalPy()
    {
        originalPy[0] = strength;
        originalPy[1] = endurance;
        originalPy[2] = agile;
        originalPy[3] = spirit;
        originalPy[4] = will;
        originalPy[5] = speed;
        originalPy[6] = hits;
        originalPy[7] = criDamage;
    }
    /**
     * @brief 记录进阶属性初始点
     */
    private void SetAdvanceOriginalPy()
    {
        originalPy[8] = damage;
        originalPy[9] = defense;
        originalPy[10] = dodge;
        originalPy[11] = spellDamage;
        originalPy[12] = spellDefense;
        originalPy[13] = spellResistance;
        originalPy[14] = health;
        originalPy[15] = crinumber;
        originalPy[16] = ignoreArmor;
        originalPy[22] = counterAttack;
    }

    /**
     * @brief 计算单人武力值
     */
    public int GetSingleFC()
    {
        // Sum of weighted stats: health counts 0.7, defense and spellDefense 0.8, the rest 1, each
        // truncated to int. Example: health 1000 and defense 100 contribute 700 and 80.
        int fc = 0;

        int hpFc = (int)(health * 0.7f);
        int atkFc = damage;
        int spellAtkFc = spellDamage;
        int defenseFc = (int)(defense * 0.8f);
        int spellDefenseFc = (int)(spellDefense * 0.8f);

        int strengthFc = strength;
        int agileFc = agile;
        int enduranceFc = endurance;
        int spiritFc = spirit;
        int speedFc = speed;
        int willFc = will;

        int bkFc = 0;

        Dictionary<int, SkillBook> bookMap = TableMgr.Instance.GetConfig<SkillBook>();
        for (int i = 0; i < equiptBooks.Length; i++)
        {
            int bkId = equiptBooks[i];
            // Ids that are not SkillBook table keys add nothing; a found book adds needForce ×
            // book level × player level.
            if (bookMap.ContainsKey(bkId))
            {
                SkillBook book = bookMap[bkId];
                bkId = book.needForce * book.level * level;
                bkFc += bkId;
            }
        }
        // Division binds tighter than the additions, so only the book total is divided by 5, with
        // integer division: two books worth 600 each add 1200 / 5 = 240.
        fc = (int)(hpFc + atkFc + spellAtkFc + defenseFc + spellDefenseFc + strengthFc + agileFc + enduranceFc
            + spiritFc + speedFc + willFc + bkFc / 5);

        return fc;
    }
}
