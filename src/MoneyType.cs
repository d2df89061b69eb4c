/// <summary>
/// Currency shown on a cost tip.
/// </summary>
public enum MoneyType
{
    Coin,
    gold,
}
