/// <summary>
/// 首充奖励表(Config/FirstCharge)的一行.
/// </summary>
public class FirstCharge
{
	public int id;

	public int goodId;

	public int num;
}
