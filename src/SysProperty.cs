/// <summary>
/// Integer-backed property codes numbered 100 through 107; a default zero matches none.
/// </summary>
public enum SysProperty:int
{
    Exp=100,
    Exercis=101,
    Coin=102,
    gold=103,
    honor=104,
    ticket=105,
    towerpoint=106,
    towerhealth=107

}
