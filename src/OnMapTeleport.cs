/// <summary>
/// Callback signature that hands one map id to its handlers.
/// </summary>
public delegate void OnMapTeleport(int mapId);
