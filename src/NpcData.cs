/// <summary>
/// One row of the NpcData table: the NPC's resource and its stats in percent of the grade values.
/// </summary>
public class NpcData
{
	public int id;

	public int resId;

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

	public float crit;

	public float dodge;

	public float wreck;

	public float spellresistance;

	public int life;

	public float cridamage;
}
