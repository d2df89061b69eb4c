/// <summary>
/// 职业; 0 表示不限职业.
/// </summary>
public enum CareerType
{
    Any = 0,       //不限
    Tank = 1,      //尉
    Priest = 2,    //策
    Berserker = 3, //斗
}

/// <summary>
/// 武将品质, 值即 QualityColor.colors 的下标.
/// </summary>
public enum HeroQuality
{
    Good = 1,   //良将
    Senior = 2, //大将
    Fame = 3,   //名将
    Hero = 4,   //英雄
    Super = 5,
}

/// <summary>
/// 国家, 值即 QualityColor.nationColor 的下标.
/// </summary>
public enum Nation
{
    N_WEI = 1,
    N_SHU = 2,
    N_WU = 3,
}

/// <summary>
/// 技能的主动/被动/无双(SkillInfo.initiativeOrPassive).
/// </summary>
public enum InitiativeOrPassiveEnum
{
    Initiative = 1,
    Passive = 2,
    Unique = 3,
}

/// <summary>
/// 酒馆刷新方式.
/// </summary>
public enum Refreshtype
{
    free = 0,
    manual = 1,
}

/// <summary>
/// 武将状态位(PlayerData.status).
/// </summary>
[System.Flags]
public enum PlayerStatu
{
    Busy = 1,
    Training = 2,
}

/// <summary>
/// 阵法界面页签.
/// </summary>
public enum ButtonType
{
    Selete = 0,
    Sort = 1,
}

/// <summary>
/// 阵法界面按钮, 值即 buttonNode 的下标.
/// </summary>
public enum ButtonStudyType
{
    UpgradeButton = 0,
    FightButton = 1,
}

/// <summary>
/// GameObjectPool 的缓存类型.
/// </summary>
public static class ObjectFlag
{
    public const int CacheActor = 16;
}
