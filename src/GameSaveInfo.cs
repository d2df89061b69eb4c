using System;

/// <summary>
/// The local profile GameDataCenter writes as XML: the last roster and package replies, the cvars
/// and the time of saving.
/// </summary>
[Serializable]
public class GameSaveInfo
{
    public AcotorMgrResp actorData;
    public Package_Resp packageData;
    public CVarInfo[] cvars;
    public DateTime time;
}
