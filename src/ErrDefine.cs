/// <summary>
/// errno values of server responses.
/// </summary>
public enum ErrDefine
{
    ok = 0,
}
