/// <summary>
/// Row of Config/Activity: one daily activity, counted when a reply with one of its cmd codes
/// arrives, up to time times, each worth huoli energy.
/// </summary>
public class Activity
{
	public int id;

	public string name;

	public int[] cmd;

	public int time;

	public int huoli;
}

/// <summary>
/// Row of Config/ActivityReward: one energy chest, opened at huoli energy.
/// </summary>
public class ActivityReward
{
	public int id;

	public int huoli;

	public int goodId;

	public int num;
}
