/*
 * Plain classes holding only public fields, with no methods or attributes. Several nest arrays of
 * other classes shown here: AdditionProperty holds AdditionPV entries, MergeRate holds RateLevel
 * entries, and NpcMapPos holds NpcPos entries. Many rows keep related values in separate parallel
 * arrays, and some classes repeat the field sets of others.
 */
using System;
using System.Xml.Serialization;

public class ActorResource
{
	public int id;
	
	public string name;
	
	public string model;
	
	public string icon;
}

public class Acupuncture
{
	public int id;
	
	public string acName;
	
	public int acLevel;

	public int practice;
	
	public bool speedUp;
	
	public int speed;
	
	public bool bookUp;
	
	public int book;
	
	public bool forceUp;
	
	public int force;
	
	public int nextCave;
	
	public int line;
}

public class AdditionProperty
{
	public int id;
	
	/// <summary>
	/// Each AdditionPV gives a type with a float min and max; nothing here checks that min is at
	/// most max.
	/// </summary>
	public AdditionPV[] additionPVs;
}

public class AdditionPV
{
	public int type;
	
	public float min;
	
	public float max;
}

public class Almanac
{
	public int id;
	
	public int type;
	
	public string info;
}

public class CareerLv
{
	public int id;
	
	public string name;
	
	public int strength;
	
	public int enduranceagile;
	
	public int agile;
	
	public int spirit;

	public int will;
	
	public int speed;
	
	public int hits;
}

public class ConsumeCommonItem
{
	public int id;

	/// <summary>
	/// effect and value are separate arrays and nothing ties their lengths, so code reading them
	/// side by side must check both lengths.
	/// </summary>
	public int[] effect;

	public int[] value;
	
	public int career;
}

public class ContinuousEntry
{
	public int id;
	
	public int day;
	
	public int exp;
	
	public int silver;
}

public class CumulativeEntry
{
	public int id;
	
	public int cumulativeday;
	
	/// <summary>
	/// good and number are parallel arrays with no enforced equal length.
	/// </summary>
	public int[] good;
	
	public int[] number;
}

public class FunctionCommonItem
{
	public int id;
 
	public int effect;

    public float value;
}

public class FunctionItem
{
	public int id;

    public int type;

    public int itemid;
}

public class GradeStandards
{
	public int level;
	
	public int force;
	
	public int endurance;
	
	public int agile;
	
	public int intelligence;

	
	public int will;
	
	public int speed;

    public int hit;

    public int attack;

    public int magicattack;

    public int physicaldefense;
 
    public int magicdefense;

    /// <summary>
    /// crit through spellresistance, plus hitback and cridamage, are float; the other stats are
    /// int.
    /// </summary>
    public float crit;

    public float dodge;

    public float wreck;

    public float spellresistance;

    public int life;


    public float hitback;

    public float cridamage;
}

public class GuideTable
{
	public int guideId;
	
	public int nextId;
	
	public int belongTo;
	
	public int keyStep;
	
	public string panelName;
	
	public string targetName;
	
	public int direction;
	
	public string talk;
}

public class HeroProbability
{
	public int quality;
	
	public int start;
	
	public int xCoin;
	
	public int yCoin;
}

public class MapRes
{
	public int id;
	
	public string name;
	
	public string path;

	public int[] teleport;

	public string battleMap;
}

public class RateLevel
{
	public float rate;
}

public class MergeRate
{
	public int levelId;
	
	/// <summary>
	/// Holds a RateLevel array, and each entry is a single float rate.
	/// </summary>
	public RateLevel[] levels;
}

public class MergeHighestRate
{
	public int stoneLevel;
	
	public float successRate;
}

public class OnLineReward
{
	public int id;
	
	public int minute;
	
	public int exp;
	
	/// <summary>
	/// Same good-and-number pair as CumulativeEntry, plus minute and exp.
	/// </summary>
	public int[] good;
	
	public int[] number;
}

public class OrangeCharge
{
	public int id;
	
	public int career;

	/// <summary>
	/// goodId and number sit side by side with no length check, like the other reward rows.
	/// </summary>
	public int[] goodId;
	
	public int[] number;
}

/// <summary>
/// Every field here also appears in TaskInfo except taskQuality, which TaskInfo lacks. TaskInfo has
/// extra fields such as preTaskID and npcPosition that this class leaves out.
/// </summary>
public class PracticeTask
{
	public int currentTaskID;
    public string taskName;
    public int taskQuality;
    public string taskIntroduce;

    public string taskTarget;

    public int taskTargetID;

    public int targetNumber;

    public int moneyReward;

    public int expReward;

    public string npcName;

    public int npcPosSubmit;

    public string submitDialog;
}

public class RefiningLevel
{
	public int id;
	
	public float rate;
}

public class Robot
{
	public int id;

	public int point;
}

public class SevenDay
{
	public int ID;

    /// <summary>
    /// itemId and number form another pair of arrays with no enforced equal length.
    /// </summary>
    public int[] itemId;

    public int[] number;
}

public class SkillBase
{
	public int id;
	
	public string skillName;
	
	public int attactType;
	
	public int skillType;
	
	public int initiativeOrPassive;
	
	public int round;
	
	public int attactEffect;

	public float additionalRate;

	public string description;

	public string icon;

	public string attackEffects;

    public string sufferEffects;
}

public class SkillBook
{
	public int id;
	
	public int baseId;
	
	public int skillId;
	
	public int level;
	
	public int nextLevel;
	
	public int needForce;

	public int practice;
	
	/// <summary>
	/// fValue is int while sValue is float, so the two effect lists do not share one value type.
	/// </summary>
	public int[] fEffect;
  
	public int[] fValue;
	
	public int[] sEffect;
  
	public float[] sValue;
	
	public int career;
	
	public int goodId;
}

public class SkillBookBase
{
	public int skillBookID;
	
	public string skillBookName;

	public int requirements;

	public int quality;

	public string icon;
}

/// <summary>
/// Repeats SkillBook's fields, minus baseId, practice and goodId.
/// </summary>
public class SkillBookInfos
{
	public int id;
	  
	public int skillId;

	public int level;
	
	public int nextLevel;
	
	public int needForce;
	
	public int[] fEffect;
  
	public int[] fValue;
	
	public int[]  sEffect;
  
	public float[] sValue;
	
	public int  career;
}

public class SkillDetail
{
	public int id;
	
	public int baseId;
	
	public int level;
	
	public float multipleOfAttack;

    public int additionalDamage;
}

public class SkillbookItem
{
	public int id;
	
	public int bookid;
	
	public int career;
}

public class SpendSilverData
{
	public int equiptId;
	
	public int level;
	
	public int strongLevel;
	
	public int spend;
}

public class Stone
{
	public int id;
	
	public int[] equipmentType;
	
	public int effect;
	
	public float pValue;

	public int level;
}

public class StrongData
{
	public int id;
	
	public int level;
	
	public float rate;
	
	public float upgrade;
}

public class Suit
{
	public int id;
	
	public string name;
	
	public int[] effects;
	
	/// <summary>
	/// pValue here is an int array, unlike Stone's single float pValue.
	/// </summary>
	public int[] pValue;
}

public class TaskInfo
{
	public int currentTaskID;

	public string taskName;

	public int preTaskID;
	
	public int demandLevel;
	
	public int taskType;
	
	public int guideId;

	public string taskIntroduce;

	public string taskTarget;

	public int taskTargetID;
	
	public int taskLevel;
	
	public int targetNumber;

	public int moneyReward;

	public int expReward;

	public int[] otherReward;

	public string npcName;

	public int npcPosition;
	
	public int npcPosSubmit;

	public string submitDialog;

	public int submitEvent;

	public int targetID;

}

public class Tower
{
	public int towerid;
	
	public int npcposid;
	
	public int level;
	
	public int award;
	
	public string item;
}

public class UpgradeCanDo
{
	public int id;

	public string content;
}

public class UpgradeExperience
{
	public int level;
	
	/// <summary>
	/// expall and exp are long, so totals past the int range fit here.
	/// </summary>
	public long expall;
	
	public long exp;

	public int[] content;
}

public class VipPrivilege
{
	public int id;

	public int Type;

	public int money;

	public string content;

	public int exp;

	public int addfb;

	public int addXiulian;

	public int addTreasure;

	public int addEscort;

	public int addPlunder;

	public int plunderCD;

	public int waitBattleCD;

	public int nolowleveltasks;

	/// <summary>
	/// reducetaxes is the only float in this row; every other field is int except content.
	/// </summary>
	public float reducetaxes;

	public int accelerate;

	public int extensionoftime;
}

/// <summary>
/// WenRank and WuRank declare identical fields, with reward and rvalue again as parallel arrays.
/// </summary>
public class WenRank
{
	public int id;
	
	public string name;
	
	public int quality;
	
	public int number;
	
	public int need;
	
	public int[] reward;
	
	public int[] rvalue;
}

public class WuRank
{
	public int id;
	
	public string name;
	
	public int quality;
	
	public int number;
	
	public int need;
	
	public int[] reward;
	
	public int[] rvalue;
}

public class MapNpcInfo
{
	public int npcID;

	public int level;

	public int type;

	public int pos;

	public int exp;

	public string talk;
}

public class NpcPos
{
	public int npcId;

	public string name;

	public int[] pos;
}

public class NpcMapPos
{
	public int id;

	public int exp;

	/// <summary>
	/// Nests NpcPos entries, each with its own int pos array.
	/// </summary>
	public NpcPos[] npcPos;
}
