/// <summary>
/// Integer-backed two-state flag; UnAdvice is zero, so a default value means not advised.
/// </summary>
public enum ServerAdvice:int
{
    UnAdvice=0,
    Advice=1
}
