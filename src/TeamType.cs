/// <summary>
/// Five arena team codes numbered 0 to 4; Arena_ZS is the default.
/// </summary>
public enum TeamType
{
    Arena_ZS=0,
    Arena_HJ=1,
    Arena_BY=2,
    Arena_QT=3,
    Arena_HS=4
}
