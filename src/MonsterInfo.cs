/// <summary>
/// The world boss event as pushed by BossBegin_Resp: the boss in step 1, its monsters after that.
/// </summary>
public class MonsterInfo
{
	public int beginTime;
	public int step;
	public int bossId;
	public int bosspos;
	public int bossLev;
	public int health;
	public int monsterId;
	public int[] position;
}
