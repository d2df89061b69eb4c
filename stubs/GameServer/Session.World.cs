// Stand-in for the game server: the world part (the list of players on a map).

public partial class Session
{
    /// <summary>
    /// The player list names the map it was asked for; the players on it come from the reply's data file.
    /// </summary>
    static void MapPlayers(Players_Req req, Players_Resp resp)
    {
        resp.map = req.mapid;
    }
}
