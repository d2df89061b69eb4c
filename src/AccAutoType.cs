/// <summary>
/// Idle boost item in use: Lower gives +50%, Higher +100%.
/// </summary>
public enum AccAutoType
{
    Lower = 1,
    Higher = 2,
}
