/// <summary>
/// Escort progress: not started, travelling to the next plot, stopped by a hunter.
/// </summary>
public enum EscortState
{
    Begin,
    FindGo,
    Stand,
}
