/// <summary>
/// 碎片表(Config/Fragment)的一行.
/// </summary>
public class Fragment
{
	public int id;

	public int lv;

	public int kind;
}
