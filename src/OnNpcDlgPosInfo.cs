/// <summary>
/// Callback signature passing a position id with an array of NpcInfo.
/// </summary>
public delegate void OnNpcDlgPosInfo(int posId, NpcInfo[] info);
