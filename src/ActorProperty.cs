


/// <summary>
/// 角色属性的定义列表.如果角色表中添加了属性,在这里也要添加
/// </summary>
static public class ActorProperty
{
    /// <summary>
    /// Indexed by the integer value of ActorPropType; the array has 26 slots and only the assigned
    /// ones hold a name.
    /// </summary>
    static public string[] propertyName;
    /// <summary>
    /// Runs once before the class is first used and fills in the display names; any slot left
    /// unassigned stays null.
    /// </summary>
    static ActorProperty()
    {
        propertyName = new string[26];
        propertyName[(int)ActorPropType.Strength] = "力量";
        propertyName[(int)ActorPropType.Endurance] = "耐力";
        propertyName[(int)ActorPropType.Agile] = "敏捷";
        propertyName[(int)ActorPropType.Intelligence] = "智力";
        propertyName[(int)ActorPropType.Will] = "意志";
        propertyName[(int)ActorPropType.Speed] = "身法";
        propertyName[(int)ActorPropType.Hits] = "命中";
        propertyName[(int)ActorPropType.CriDamage] = "爆伤加成";
        propertyName[(int)ActorPropType.Damage] = "物攻";
        propertyName[(int)ActorPropType.Defense] = "物防";
        propertyName[(int)ActorPropType.Dodge] = "闪避";
        propertyName[(int)ActorPropType.SpellDamage] = "技攻";
        propertyName[(int)ActorPropType.SpellDefense] = "技防";
        propertyName[(int)ActorPropType.SpellResistance] = "法抗";
        propertyName[(int)ActorPropType.Health] = "生命";
        propertyName[(int)ActorPropType.Crinumber] = "爆击";
        propertyName[(int)ActorPropType.IgnoreArmor] = "破击";
        propertyName[(int)ActorPropType.CriPercent] = "爆击率";
        propertyName[(int)ActorPropType.DodgePercent] = "闪避率";
        propertyName[(int)ActorPropType.RstPercent] = "法术抵抗几率";
        propertyName[(int)ActorPropType.HitsPercent] = "命中率";
        propertyName[(int)ActorPropType.IgnorePercent] = "破击率";
        propertyName[(int)ActorPropType.CounterAttack] = "反击";
        propertyName[(int)ActorPropType.CounterAttackRage] = "反击率";
    }

    /// <summary>
    /// Returns the name at index type without a range check. An index outside 0 to 25 throws
    /// IndexOutOfRangeException, and an unassigned index gives null.
    /// </summary>
    static public string GetPropertyName(int type)
    {
        return propertyName[type];
    }    
}
