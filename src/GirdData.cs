/// <summary>
/// 背包一个格子的内容: 物品和这一格的堆叠数(一个物品超过99个时分多格).
/// </summary>
public class GirdData
{
    public ItemBase item;
    public int num;
}
