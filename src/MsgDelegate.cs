/// <summary>
/// Listener of one server message; msg is the unpacked response object.
/// </summary>
public delegate void MsgDelegate(object msg);
