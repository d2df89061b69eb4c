/*
 * Plain data holding two mirrored field sets, one prefixed wen and one prefixed wu, with no
 * behavior of its own.
 */
using UnityEngine;

public class RankPro
{
    public int wenId;
    public string wenName;
    public int wenNeed;
    public string bestWenName;
    public int[] wenReward;
    public int[] wenRvalue;
    public int wenAll;
    public int wenQua;

    public int wuId;
    public string wuName;
    public int wuNeed;
    public string bestWuName;
    public int[] wuReward;
    public int[] wuRvalue;
    public int wuAll;
    public int wuQua;
}
