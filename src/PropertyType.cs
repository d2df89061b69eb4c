/// <summary>
/// 属性类型(表中的effect/type即此值). 0~23 与 PlayerData.originalPy 的下标一致,
/// ActorProperty.propertyName 也按此下标取名字.
/// </summary>
public enum PropertyType
{
    Strength = 0,          //力量
    Endurance = 1,         //耐力
    Agile = 2,             //敏捷
    Spirit = 3,            //智力
    Will = 4,              //意志
    Speed = 5,             //身法
    Hits = 6,              //命中
    CriDamage = 7,         //爆伤加成
    Damage = 8,            //物攻
    Defense = 9,           //物防
    Dodge = 10,            //闪避
    SpellDamage = 11,      //技攻
    SpellDefense = 12,     //技防
    SpellResistance = 13,  //法抗
    Health = 14,           //生命
    Crinumber = 15,        //爆击
    IgnoreArmor = 16,      //破击
    CriPercent = 17,       //爆击率
    DodgePercent = 18,     //闪避率
    RstPercent = 19,       //法术抵抗几率
    HitsPercent = 20,      //命中率
    IgnorePercent = 21,    //破击率
    Counterattack = 22,    //反击
    CounterattackRage = 23,//反击率
    /// <summary>
    /// 24 and 25 lie outside the 0~23 range given above for originalPy indices.
    /// </summary>
    Intelligence = 24,     //资质
    Practice = 25,         //潜力

    /// <summary>
    /// These aliases share values with the members above. A value such as 17 cannot tell Crit from
    /// CriPercent, and one switch cannot list both as separate cases.
    /// </summary>
    Crit = CriPercent,               //暴击(百分比)
    SingleAttack = Damage,           //武器强化:物攻
    SingleAttackRandom = SpellDamage,//武器强化:技攻
    PhysicalDef = Defense,           //防具强化:物防
    MagicDef = SpellDefense,         //防具强化:技防
}

/// <summary>
/// ActorProperty.propertyName 的下标, 与 PropertyType 相同; 3 号显示为"智力".
/// </summary>
public enum ActorPropType
{
    Strength = PropertyType.Strength,
    Endurance = PropertyType.Endurance,
    Agile = PropertyType.Agile,
    /// <summary>
    /// Index 3 is PropertyType.Spirit, not PropertyType.Intelligence (24). This enum has no member
    /// for 24 or 25.
    /// </summary>
    Intelligence = PropertyType.Spirit,
    Will = PropertyType.Will,
    Speed = PropertyType.Speed,
    Hits = PropertyType.Hits,
    CriDamage = PropertyType.CriDamage,
    Damage = PropertyType.Damage,
    Defense = PropertyType.Defense,
    Dodge = PropertyType.Dodge,
    SpellDamage = PropertyType.SpellDamage,
    SpellDefense = PropertyType.SpellDefense,
    SpellResistance = PropertyType.SpellResistance,
    Health = PropertyType.Health,
    Crinumber = PropertyType.Crinumber,
    IgnoreArmor = PropertyType.IgnoreArmor,
    CriPercent = PropertyType.CriPercent,
    DodgePercent = PropertyType.DodgePercent,
    RstPercent = PropertyType.RstPercent,
    HitsPercent = PropertyType.HitsPercent,
    IgnorePercent = PropertyType.IgnorePercent,
    CounterAttack = PropertyType.Counterattack,
    CounterAttackRage = PropertyType.CounterattackRage,
}

/// <summary>
/// 属性加成方式: 加值或按百分比乘.
/// </summary>
public enum Operator
{
    /// <summary>
    /// Values start at 1, so a default Operator (0) is neither Add nor Multiply.
    /// </summary>
    Add = 1,
    Multiply = 2,
    Mul = Multiply,
}
