/// <summary>
/// 加经验返回中一个武将的经验和等级.
/// </summary>
public class Exp
{
	public int id;
	public long exp;
	public int lv;
}
