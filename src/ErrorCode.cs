/// <summary>
/// Result codes of server responses; 0 is success.
/// </summary>
public enum ErrorCode
{
    Success = 0,
}
