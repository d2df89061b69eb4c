/// <summary>
/// Integer-backed sign-in flag; zero, the default value, means UnSigned.
/// </summary>
public enum SignValue:int
{
    UnSigned=0,
    Signed=1
}
