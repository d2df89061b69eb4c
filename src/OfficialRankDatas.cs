/*
 * Plain holders for a nation's wen and wu rank rows, and for the record of one rank request.
 */
using UnityEngine;

public class RankWenWu
{
    public RankItemData[] rankWen;
    public RankItemData[] rankWu;
}

public class RankLevelSysData
{
    public int seq;
    public int nation;
}
