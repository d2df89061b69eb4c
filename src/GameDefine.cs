/// <summary>
/// Game-wide definitions.
/// </summary>
public class GameDefine
{
    /// <summary>
    /// Scenes by build index (Application.loadedLevel), as GameLevel under shorter names.
    /// </summary>
    public enum GameLevel
    {
        Login = global::GameLevel.Login,
        Region = global::GameLevel.RegionalMap,
        Fighting = global::GameLevel.FightingZone,
        Dungeon = global::GameLevel.Dungeon,
    }
}
