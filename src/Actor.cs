/*
 * Places battle units on a square grid, registers each in the shared ActorManager grid array, and
 * keeps a floating health bar, name label and pooled damage numbers following each unit's
 * transform. Actor is the scene component and ActorData holds its stats, derived percentages and
 * per-battle targeting callbacks. Start passes the data field to ResetData, which fetches the UI
 * pool, positions and registers the unit, then builds the UI. Setting CurrentHealth after that
 * refreshes the bar and spawns a number showing the change. NpcEnemy holds an enemy's id, model,
 * level, skill slots and position.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using HutongGames.PlayMaker;
using PathologicalGames;
using UnityEngine;

public class Actor:MonoBehaviour
{
    /// <summary>
    /// Grid origin and cell size: cell (gridX, gridY) sits at world x = -6 + 1.5*gridX and z = 6 -
    /// 1.5*gridY, so (2, 1) lands at (-3, 0, 4.5); space also scales the head-height offset of the
    /// UI.
    /// </summary>
    const float originX = -6f;
    const float originY = 6f;
    const float space = 1.5f;
    public ActorData data;

    public Transform bloodPrefab;
    ActorManager actorMgr;
    PlayMakerFSM fsm;

    StatusBar healthStatus;
    UILabel3D nameLabel;
    /// <summary>
    /// Backing field for CurrentHealth; ResetData writes it directly, so a reset shows no damage
    /// number.
    /// </summary>
    int currentHealth;
    SpawnPool uiPool;

    [HideInInspector]
    public float height;

    public int CurrentHealth
    {
        get
        {
            return currentHealth;
        }
        set
        {
            // The difference is taken before currentHealth is overwritten, so 100 -> 70 shows -30;
            // an unchanged value spawns nothing. healthStatus and uiPool must already be set by
            // ResetData before a changed value is assigned.
            if (currentHealth != value)
            {
                healthStatus.SetHealth(value);
                ShowBloodNum(value - currentHealth);
            }
            currentHealth = value;
        }
    }

    /// <summary>
    /// Caches the manager singleton and loads the damage-number prefab that both ShowBloodNum
    /// overloads spawn from the pool.
    /// </summary>
    protected void Awake()
    {
        actorMgr = ActorManager.Instance;
        bloodPrefab = UnGfx.Load("Prefabs/UI/BloodNum", typeof(Transform)) as Transform;
    }

    /// <summary>
    /// fsm is only assigned here, so IsReady needs Start to have run; ResetData then marks the data
    /// as started.
    /// </summary>
    protected void Start()
    {
        fsm = gameObject.GetComponent<PlayMakerFSM>();
        UnGfx.DeActiveTrail(transform);
        ResetData(data);
        data.isStart = true;
    }

    /// <summary>
    /// Order matters: uiPool is fetched first (TryGetValue leaves it null if no pool named UIPool
    /// exists), InitPos sets the transform that SetUI measures the head height from, and health is
    /// copied last without going through the CurrentHealth setter.
    /// </summary>
    public void ResetData(ActorData ad)
    {
        PoolManager.Pools.TryGetValue("UIPool", out uiPool);

        data = ad;
        InitPos();
        SetUI();
        gameObject.name = data.actorName;
        currentHealth = data.health;

        data.isStart = true;
    }

    /// <summary>
    /// Frees this unit's grid cell so another unit can be registered there; the slot is cleared by
    /// coordinates, whatever it currently holds.
    /// </summary>
    private void OnDestroy()
    {
        if(actorMgr != null)
        {
            actorMgr.actorArray[data.gridX, data.gridY] = null;
        }

        CloseUI();
    }

    /// <summary>
    /// Rows whose z is above -0.1 (gridY 0 to 4, including z = 0) face -z and are attached under
    /// leftNode; lower rows, e.g. gridY 5 at z = -1.5, face +z and are parented directly to
    /// rightNode.
    /// </summary>
    void InitPos()
    {
        float x = originX + space * data.gridX;
        float y = originY - space * data.gridY;
        Vector3 pos = new Vector3(x, 0, y);

        transform.position = pos;
        ActorManager am = ActorManager.Instance;
        Transform mate = null;

        if(y > -0.1f)
        {
            Quaternion q = new Quaternion();
            q.SetLookRotation(new Vector3(0, 0, -1), Vector3.up);
            transform.rotation = q;
            mate = am == null ? null : am.leftNode;
        }
        else
        {
            Quaternion q = new Quaternion();
            q.SetLookRotation(new Vector3(0, 0, 1), Vector3.up);
            transform.rotation = q;
            transform.parent = am == null ? null : am.rightNode;
        }


        if (am != null)
        {
            // An occupied cell keeps its existing occupant and only logs; this unit is still
            // positioned but not registered.
            if (am.actorArray[data.gridX, data.gridY] != null)
            {
                Debugger.LogError("role {0} pos x:{1} y:{2} is reused", data.actorName, data.gridX, data.gridY);
            }
            else
            {
                am.actorArray[data.gridX, data.gridY] = data;
            }
        }
        
        UnGfx.Attach(mate, transform);
        data.gameObject = gameObject;
    }

    /// <summary>
    /// Measures the head bone's height above the root and places the bar at height*space above the
    /// unit. Existing bar and label objects are reused, and the OnUIClosed handlers drop the
    /// references when the UI is closed elsewhere, so the next call creates new ones.
    /// </summary>
    void SetUI()
    {
        Transform headNode = UnGfx.FindNode(transform, "Bip001 Head");
        height = headNode.position.y - transform.position.y;

        if (healthStatus == null)
        {
            healthStatus = UIBase.CreateUI<StatusBar>("Prefabs/UI/HealthManaBar");
        }
        healthStatus.followNode = transform;
        healthStatus.deltaPos = new Vector3(0, height * space, 0);

        healthStatus.OnUIClosed += (ui) =>
        {
            healthStatus = null;
        };

        healthStatus.MaxHealthValue = data.maxHealth;
        healthStatus.SetHealth(data.health);

        if (nameLabel == null)
        {
            nameLabel = UIBase.CreateUI<UILabel3D>("Prefabs/UI/UILabel3D");
        }

        // Text size is 27 on screens at least 1280 wide and 18 otherwise; CaluateDeltaY turns it
        // into a world offset so the name sits above the health bar.
        float fontSize = Screen.width >= 1280 ? 27 : 18;
        nameLabel.followNode = transform;
        float dy = CaluateDeltaY(nameLabel, fontSize);
        nameLabel.deltaPos = new Vector3(0, height * space + dy, 0);

        nameLabel.OnUIClosed += (ui) =>
        {
            nameLabel = null;
        };
        nameLabel.label.text = data.actorName;
        // The name colour comes from the quality tier that ActorManager derives from intelligence.
        nameLabel.label.color = QualityColor.GetPlayerColor(ActorManager.Instance.CalcQuality(data.intelligence));
    }

    /// <summary>
    /// Rebuilds the UI only when the head height has changed by more than 0.1 units since SetUI
    /// last measured it.
    /// </summary>
    public void ResetUI()
    {
        Transform headNode = UnGfx.FindNode(transform, "Bip001 Head");
        float h = headNode.position.y - transform.position.y;

        if (Mathf.Abs(height - h) > 0.1f)
        {
            SetUI();
        }
    }

    /// <summary>
    /// Converts a size into a world-space vertical offset: dy is scaled by 4/Screen.height (27 at
    /// 720 high gives 0.15), both zero and that point are mapped from the UI camera into the main
    /// camera, and the y difference is returned.
    /// </summary>
    public float CaluateDeltaY(UIBase3D label, float dy)
    {
        dy = dy * 4 / Screen.height;
        Vector3 pa = label.UICameraToMain(Vector3.zero);
        Vector3 pc = label.UICameraToMain(new Vector3(0, dy, 0));
        pc -= pa;

        return pc.y;
    }

    /// <summary>
    /// Spawns a pooled number above the head, raised by a font-derived offset of 52 or 40 depending
    /// on screen width, in the same way as the name label.
    /// </summary>
    UIBase ShowBloodNum(int num)
    {
        Transform bloodT = uiPool.Spawn(bloodPrefab);
        BloodNum bloodUI = bloodT.GetComponent<BloodNum>();

        bloodUI.followNode = transform;
        bloodUI.Number = num;
        float fontSize = Screen.width >= 1280 ? 52 : 40;
        fontSize = CaluateDeltaY(bloodUI, fontSize);
        bloodUI.deltaPos = new Vector3(0, height * space + fontSize, 0);

        return bloodUI;
    }

    /// <summary>
    /// Unlike the first overload, keeps the spawned instance's existing deltaPos and only raises
    /// its y by pos, ignoring head height.
    /// </summary>
    UIBase ShowBloodNum(int num, float pos)
    {
        Transform bloodT = uiPool.Spawn(bloodPrefab);
        BloodNum bloodUI = bloodT.GetComponent<BloodNum>();

        bloodUI.followNode = transform;
        bloodUI.Number = num;
        bloodUI.deltaPos.y += pos;

        return bloodUI;
    }

    /// <summary>
    /// Reads the FSM bool variable isReady; a variable that is not defined reports IsNone and
    /// counts as not ready.
    /// </summary>
    public bool IsReady()
    {
        FsmBool b = fsm.FsmVariables.GetFsmBool("isReady");
        
        if(b.IsNone)
        {
            return false;
        }

        return b.Value;
    }

    /// <summary>
    /// Closes both UI elements and clears the references, so a later SetUI creates new ones.
    /// </summary>
    public void CloseUI()
    {
        if(healthStatus)
        {
            healthStatus.Close();
            healthStatus = null;
        }

        if(nameLabel != null)
        {
            nameLabel.Close();
            nameLabel = null;
        }
    }
}

/// <summary>
/// XML-serialisable stat record; members marked XmlIgnore are runtime state that InitData or Actor
/// rebuilds.
/// </summary>
[Serializable]
public class ActorData
{
    [XmlIgnore]
    protected const float DefaultcriDamage = 1.25f;

    public HurtEffect hurtEffect = HurtEffect.Normal;

    /// <summary>
    /// 头像路径
    /// </summary>
    public string iconPath;

    /// <summary>
    /// 模型路径
    /// </summary>
    public string prefabPath;

    /// <summary>
    /// 坐标
    /// </summary>
    public int gridX, gridY;

    /// <summary>
    /// 力量
    /// </summary>
    public int strength;

    /// <summary>
    /// 耐力
    /// </summary>
    public int endurance;

    /// <summary>
    /// 身法
    /// </summary>
    public int agile;

    /// <summary>
    /// 精神
    /// </summary>
    public int spirit;

    /// <summary>
    /// 意志
    /// </summary>
    public int will;

    /// <summary>
    /// 速度
    /// </summary>
    public int speed;

    /// <summary>
    /// 命中
    /// </summary>
    public float hits;

    /// <summary>
    /// 暴击倍数
    /// </summary>
    public float criDamage;

    /// <summary>
    /// 攻击力
    /// </summary>
    public int damage;

    /// <summary>
    /// 防御力
    /// </summary>
    public int defense;

    /// <summary>
    /// 闪避
    /// </summary>
    public float dodge;

    /// <summary>
    /// 法术攻击
    /// </summary>
    public int spellDamage;

    /// <summary>
    /// 法术防御
    /// </summary>
    public int spellDefense;

    /// <summary>
    /// 抵抗
    /// </summary>
    public float spellResistance;

    /// <summary>
    /// 生命值
    /// </summary>
    public int health;

    /// <summary>
    /// 暴击
    /// </summary>
    public float crinumber;

    /// <summary>
    /// 破甲
    /// </summary>
    public float ignoreArmor;

    /// <summary>
    /// 暴击概率
    /// </summary>
    public float criPercent;

    /// <summary>
    /// 闪避概率
    /// </summary>
    public float dodgePercent;

    /// <summary>
    /// 抵抗价率
    /// </summary>
    public float rstPercent;

    //命中概率，可以计算得到
    public float hitsPercent;

    /// <summary>
    /// 破甲概率
    /// </summary>
    public float ignorePercent;

    /// <summary>
    /// 反击概率
    /// </summary>
    public float counterAttack;

    /// <summary>
    /// 反击怒气增加概率
    /// </summary>
    public float counterAttackRage;

    /// <summary>
    /// 现在可以施放的技能
    /// </summary>
    public int currentSkillIndex;

    /// <summary>
    /// 允许携带主动技能数
    /// </summary>
    public int[] activeSkills = new int[3];

    /// <summary>
    /// 允许携带被动技能数
    /// </summary>
    public int[] passiveSkills = new int[3];

    /// <summary>
    /// 现已携带技能
    /// </summary>
    public int[] skillRound = new int[3];

    /// <summary>
    /// 姓名
    /// </summary>
    public string actorName;

    /// <summary>
    /// 携带技能数
    /// </summary>
    public int limitSkill;

    /// <summary>
    /// 怒气
    /// </summary>
    public int rage;

    /// <summary>
    /// 允许的最大速度
    /// </summary>
    public float randomSpeed;

    /// <summary>
    /// 站位
    /// </summary>
    public int pos;

    /// <summary>
    /// Set by Actor.InitPos to the unit's scene object.
    /// </summary>
    [XmlIgnore]
    public GameObject gameObject;

    /// <summary>
    /// 满血值
    /// </summary>
    public int maxHealth;

    /// <summary>
    /// 角色唯一ID
    /// </summary>
    public int id;
    /// <summary>
    /// 角色模型ID
    /// </summary>
    public int resId;
    /// <summary>
    /// 修为
    /// </summary>
    public int level = 1;

    /// <summary>
    /// 智力
    /// </summary>
    public float intelligence = 1;
    /// <summary>
    /// 悟性
    /// </summary>
    public float practice = 6;
    /// <summary>
    /// 悟性上限
    /// </summary>
    public float practiceMax = 7;
    #region delegate

    /// <summary>
    /// Targeting callbacks for the current battle; InitData clears all of them.
    /// </summary>
    [XmlIgnore]
    public GetNearTarget GetNearActor;

    [XmlIgnore]
    public GetColumnTarget GetNormalActor;

    [XmlIgnore]
    public GetCureTarget FindCureTarget;

    [XmlIgnore]
    public NeedCure HaveCureTarget;

    [XmlIgnore]
    public GetMessTarget GetMessActor;

    /// <summary>
    /// Defaults to an empty handler so it can be invoked without a null check; InitData restores
    /// the same default.
    /// </summary>
    [XmlIgnore]
    public OnHurt OnActorHurt = (a) => { };

    [XmlIgnore]
    public GetColumnTargets GetColumnActors;

    #endregion

    #region level token

    /// <summary>
    /// Grade entries keyed by level; InitPercent reads the entry for the current level through
    /// grade.
    /// </summary>
    [XmlIgnore]
    protected Dictionary<int, GradeStandards> gradeTable;

    [XmlIgnore]
    protected GradeStandards grade;

    #endregion

    /// <summary>
    /// False while InitData runs and set true by Actor once the unit is placed.
    /// </summary>
    [XmlIgnore]
    public bool isStart;

    

    /// <summary>
    /// Empty hook that InitData runs before InitPercent, so any points set here feed into the
    /// derived percentages and into maxHealth.
    /// </summary>
    protected virtual void InitStatusPoint()
    {

    }

    /// <summary>
    /// Each rate uses atan to approach a cap. Crit is 0.05 when crinumber equals grade.crit and
    /// approaches about 0.678 as crinumber grows; dodge 100 gives 0.15*atan(1), about 0.118. Hit
    /// rate at level 1 is 1.0 with hits 0 and about 2.01 with hits 100. counterAttackRage is
    /// overwritten from counterAttack each time.
    /// </summary>
    protected virtual void InitPercent()
    {
        float crit = grade.crit;
        float wreck = grade.wreck;

        criPercent = 0.05f + 0.4f * Mathf.Atan((crinumber - crit) / (crit * 12));
        dodgePercent = 0.15f * Mathf.Atan(0.01f * dodge);
        hitsPercent = (580f * hits / (5f * level + 570) + 100) / 100;
        ignorePercent = 0.05f + 0.4f * Mathf.Atan((ignoreArmor - wreck) / (wreck * 12));
        counterAttackRage = 0.15f * Mathf.Atan(0.01f * counterAttack);
    }

    /// <summary>
    /// The level is raised to at least 1 before the lookup, and the grade table must contain that
    /// level or the dictionary indexer throws. maxHealth is taken from health after
    /// InitStatusPoint, and rage, skill rounds and callbacks are reset for a new battle.
    /// </summary>
    public void InitData()
    {
        isStart = false;

        gradeTable = TableMgr.Instance.GetConfig<GradeStandards>();
        level = Mathf.Max(level, 1);
        grade = gradeTable[level];

        InitStatusPoint();
        InitPercent();
        maxHealth = health;
        rage = 0;
        Array.Clear(skillRound, 0, skillRound.Length);
        GetNearActor = null;
        GetNormalActor = null;
        FindCureTarget = null;
        HaveCureTarget = null;
        GetMessActor = null;
        OnActorHurt = (a) => { };
        GetColumnActors = null;
    }

    /// <summary>
    /// Truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
    /// </summary>
    protected int ftoi(float f)
    {
        return (int) f;
    }

    /// <summary>
    /// val is a relative change: integer stats add the truncated product, so strength 55 with 0.1
    /// becomes 55 + 5 = 60, while float stats add the exact product. Intelligence and Practice are
    /// not handled here and only log.
    /// </summary>
    void Mul(PropertyType type, float val)
    {
        switch (type)
        {
            case PropertyType.Strength:
                strength += ftoi(strength * val);
                break;
            case PropertyType.Endurance:
                endurance += ftoi(endurance * val);
                break;
            case PropertyType.Agile:
                agile += ftoi(agile * val);
                break;
            case PropertyType.Spirit:
                spirit += ftoi(spirit * val);
                break;
            case PropertyType.Will:
                will += ftoi(will * val);
                break;
            case PropertyType.Speed:
                speed += ftoi(speed * val);
                break;
            case PropertyType.Hits:
                hits += hits * val;
                break;
            case PropertyType.CriDamage:
                criDamage += criDamage * val;
                break;
            case PropertyType.Damage:
                damage += ftoi(damage * val);
                break;
            case PropertyType.Defense:
                defense += ftoi(defense * val);
                break;
            case PropertyType.Dodge:
                dodge += dodge * val;
                break;
            case PropertyType.SpellDamage:
                spellDamage += ftoi(spellDamage * val);
                break;
            case PropertyType.SpellDefense:
                spellDefense += ftoi(spellDefense * val);
                break;
            case PropertyType.SpellResistance:
                spellResistance += spellResistance * val;
                break;
            case PropertyType.Health:
                health += ftoi(health * val);
                break;
            case PropertyType.Crinumber:
                crinumber += crinumber * val;
                break;
            case PropertyType.IgnoreArmor:
                ignoreArmor += ignoreArmor * val;
                break;
            case PropertyType.CriPercent:
                criPercent += criPercent * val;
                break;
            case PropertyType.DodgePercent:
                dodgePercent += dodgePercent * val;
                break;
            case PropertyType.RstPercent:
                rstPercent += rstPercent * val;
                break;
            case PropertyType.HitsPercent:
                hitsPercent += hitsPercent * val;
                break;
            case PropertyType.IgnorePercent:
                ignorePercent += ignorePercent * val;
                break;
            case PropertyType.Counterattack:
                counterAttack += counterAttack * val;
                break;
            case PropertyType.CounterattackRage:
                counterAttackRage += counterAttackRage * val;
                break;
            default:
                Debugger.LogError("Not Support type {0}, value {1}", type, val);
                break;
        }
    }

    /// <summary>
    /// Adds a flat amount, truncated for integer stats (2.7 adds 2). The derived percentages are
    /// not handled here and only log, so they can only be scaled through Mul.
    /// </summary>
    void Add(PropertyType type, float val)
    {
        switch (type)
        {
            case PropertyType.Strength:
                strength += ftoi(val);
                break;
            case PropertyType.Endurance:
                endurance += ftoi(val);
                break;
            case PropertyType.Agile:
                agile += ftoi(val);
                break;
            case PropertyType.Spirit:
                spirit += ftoi(val);
                break;
            case PropertyType.Will:
                will += ftoi(val);
                break;
            case PropertyType.Speed:
                speed += ftoi(val);
                break;
            case PropertyType.Hits:
                hits += val;
                break;
            case PropertyType.CriDamage:
                criDamage += val;
                break;
            case PropertyType.Crinumber:
                crinumber += val;
                break;
            case PropertyType.Dodge:
                dodge += val;
                break;
            case PropertyType.IgnoreArmor:
                ignoreArmor += val;
                break;
            case PropertyType.SpellResistance:
                spellResistance += val;
                break;
            case PropertyType.Damage:
                damage += ftoi(val);
                break;
            case PropertyType.Defense:
                defense += ftoi(val);
                break;
            case PropertyType.SpellDamage:
                spellDamage += ftoi(val);
                break;
            case PropertyType.SpellDefense:
                spellDefense += ftoi(val);
                break;
            case PropertyType.Health:
                health += ftoi(val);
                break;
            case PropertyType.Counterattack:
                counterAttack += val;
                break;
            case PropertyType.Intelligence:
                intelligence += val;
                break;
            case PropertyType.Practice:
                practice += val;
                break;
            default:
                Debugger.LogError("Not Support type {0}, value {1}", type, val);
                break;
        }
    }

    /// <summary>
    /// Operator values other than Multiply and Add change nothing and log nothing.
    /// </summary>
    public void SetProperty(PropertyType type, float val, Operator op)
    {
        if(op == Operator.Multiply)
        {
            Mul(type, val);
        }
        else if(op == Operator.Add)
        {
            Add(type, val);
        }
    }

    /// <summary>
    /// Reports true for exactly seven types, Strength, Endurance, Agile, Spirit, Will, Speed and
    /// Hits, and false for every other type.
    /// </summary>
    public bool IsBaseType(PropertyType type)
    {
        bool ret = false;

        switch (type)
        {
            case PropertyType.Strength:
                ret = true;
                break;
            case PropertyType.Endurance:
                ret = true;
                break;
            case PropertyType.Agile:
                ret = true;
                break;
            case PropertyType.Spirit:
                ret = true;
                break;
            case PropertyType.Will:
                ret = true;
                break;
            case PropertyType.Speed:
                ret = true;
                break;
            case PropertyType.Hits:
                ret = true;
                break;
        }

        return ret;
    }

    public delegate ActorData GetColumnTarget(int x);

    public delegate ActorData GetCureTarget(ActorData data);

    public delegate bool NeedCure();

    public delegate void OnHurt(int damage);

    public delegate ActorData GetMessTarget(ActorData data);

    public delegate ActorData GetNearTarget(ActorData data);

    public delegate ActorData[] GetColumnTargets(int pos);
}

/// <summary>
/// Plain description of an enemy entry; Skills stays null until assigned, while the two slot arrays
/// start with three zeroed entries.
/// </summary>
public class NpcEnemy
{
    /// <summary>
    /// 敌人Id
    /// </summary>
    public int npcId;

    /// <summary>
    /// 角色模型ID
    /// </summary>
    public int resId;

    /// <summary>
    /// 名称
    /// </summary>
    public string name;

    /// <summary>
    /// 修为
    /// </summary>
    public int level;

    /// <summary>
    /// 可携带技能数量
    /// </summary>
    public int LimitSkill;

    /// <summary>
    /// 随身技能列表
    /// </summary>
    public int[] Skills;

    /// <summary>
    /// 主动技能格数
    /// </summary>
    public int[] ActiveSkills = new int[3];

    /// <summary>
    /// 被动技能格数
    /// </summary>
    public int[] PassiveSkills = new int[3];

    /// <summary>
    /// 角色所在位置
    /// </summary>
    public int pos;

}
