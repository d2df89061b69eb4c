/// <summary>
/// 掉落货币类型(服务器的 coin_type).
/// </summary>
public enum DropType
{
    Gold = 1,    //金币
    Coin = 2,    //银币
    Honor = 3,   //荣誉
    Ticket = 4,  //点券
    Exp = 5,     //经验
    Excrise = 6, //修为
}
