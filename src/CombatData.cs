/*
 * Plain records of a fought battle. Each CombatData is one actor's action and holds a HurtData for
 * every actor that action affected. Both classes are marked Serializable, and their live ActorData
 * references carry XmlIgnore, so XML serialization keeps only the numeric results.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class HurtData
{
    //目标对象
    [XmlIgnore]
    public ActorData target;

    //伤害值
    public int damage;

    //动作
    public ActionType act;

    //效果
    public HurtEffect hurtEffect;

    //反弹伤害值
    public int hitBack;

    //rebound
    public int rebound;

    //魔法变化量
    public int mpNum;

    //受到反击的血量改变
    public int[] damage2;

    //是否被打死
    public bool finish;


    //引导模式下的uin
    public int uin;

    /// <summary>
    /// Sets the defaults. rebound and uin keep the int default of 0.
    /// </summary>
    public HurtData()
    {
        target = null;
        damage = 0;
        hurtEffect = HurtEffect.Normal;
        hitBack = 0;
        finish = false;
        act = ActionType.None;
        damage2 = null;
        mpNum = 0;
    }
}

[Serializable]
public class CombatData
{
    //攻击目标
    [XmlIgnore]
    public ActorData attack;

    public SkillTypeEnum skillType;

    //技能ID
    public int skillID;

    //HurtData数组
    public HurtData[] hurtDatas;

    //暴击
    /// <summary>
    /// 0:正常
    /// 1：暴击
    /// 2：必中
    /// </summary>
    public int powerUp;

    //效果
    public HurtEffect effect;

    //动作
    public ActionType action;

    //是否已称结束通知给服务器端
    public bool finish;


    //引导模式下的uin
    public int uin;

    /// <summary>
    /// hurtDatas stays null until Combat's hurt or cure step fills it in.
    /// </summary>
    public CombatData()
    {
        attack = null;

        skillType = SkillTypeEnum.Hit;

        powerUp = 0;

        finish = false;

        skillID = 0;

        effect = HurtEffect.Normal;

        action = ActionType.None;
    }
}
