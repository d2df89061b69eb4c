/// <summary>
/// 宝石合成请求中的一堆宝石: 背包uid和参与合成的数量.
/// </summary>
public class MergeData
{
	public int uid;
	public int num;
}
