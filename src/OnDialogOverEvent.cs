/// <summary>
/// Callback signature that hands one NpcInfo to its handlers.
/// </summary>
public delegate void OnDialogOverEvent(NpcInfo info);
