/// <summary>
/// 商城货币类型(Mall.coinType), 从1开始.
/// </summary>
public enum CoinType
{
    Gold = 1,   //金币
    Silver = 2, //银币
    Honor = 3,  //荣誉
    Ticket = 4, //点券
}

/// <summary>
/// 充值活动页签.
/// </summary>
public enum ActiveType
{
    A_FIRSTCHARGE = 0,     //首充
    A_EQUIPMENTCHARGE = 1, //橙装
}
