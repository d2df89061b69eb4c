/// <summary>
/// Scenes by build index (Application.loadedLevel).
/// </summary>
public enum GameLevel
{
    Login = 0,
    RegionalMap = 1,
    FightingZone = 2,
    Dungeon = 3,
}
