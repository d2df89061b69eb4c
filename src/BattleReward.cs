/// <summary>
/// Row of Config/BattleReward: daily honour for a fame rank.
/// </summary>
public class BattleReward
{
	public int id;
	
	public int reward;
}
