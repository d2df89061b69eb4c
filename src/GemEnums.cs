/// <summary>
/// 宝石种类, 值即合成界面中种类的序号(从0开始).
/// </summary>
public enum GemType
{
    /// <summary>
    /// Values are list positions, so inserting or reordering shifts every later gem.
    /// </summary>
    Action = 0,     //力量
    Life = 1,       //耐力
    Quick = 2,      //敏捷
    Wit = 3,        //智力
    Will = 4,       //意志
    Shenfa = 5,     //身法
    Discontent = 6, //命中
    Apai = 7,       //物攻
    Aspell = 8,     //技攻
    Dodge = 9,      //闪避
    Bomb = 10,      //爆伤
    Resist = 11,    //抵抗
    Hp = 12,        //生命
    Critical = 13,  //暴击
    Hit = 14,       //破击
    Counter = 15,   //反击
}

/// <summary>
/// 宝石的属性(Stone.effect), 即 PropertyType 的值.
/// </summary>
public enum EffectType
{
    /// <summary>
    /// Member names match GemType but the values are PropertyType values, so convert between the
    /// two enums by name, not by number.
    /// </summary>
    Action = PropertyType.Strength,
    Life = PropertyType.Endurance,
    Quick = PropertyType.Agile,
    Wit = PropertyType.Spirit,
    Will = PropertyType.Will,
    Shenfa = PropertyType.Speed,
    Discontent = PropertyType.Hits,
    Apai = PropertyType.Damage,
    Aspell = PropertyType.SpellDamage,
    Dodge = PropertyType.Dodge,
    Bomb = PropertyType.CriDamage,
    Resist = PropertyType.SpellResistance,
    Hp = PropertyType.Health,
    Critical = PropertyType.Crinumber,
    Hit = PropertyType.IgnoreArmor,
    Counter = PropertyType.Counterattack,
}

/// <summary>
/// 宝石等级(Stone.level).
/// </summary>
public enum GemLevel
{
    /// <summary>
    /// Starts at 1 so each value equals Stone.level, e.g. level20 is 20.
    /// </summary>
    level1 = 1,
    level2,
    level3,
    level4,
    level5,
    level6,
    level7,
    level8,
    level9,
    level10,
    level11,
    level12,
    level13,
    level14,
    level15,
    level16,
    level17,
    level18,
    level19,
    level20,
}
