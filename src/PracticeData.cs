/// <summary>
/// 练兵场表(Config/PracticeData)的一行: 1 为8小时, 2 为24小时.
/// </summary>
public class PracticeData
{
	public int id;

	public float rate;
}
