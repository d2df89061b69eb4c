/// <summary>
/// Buttons of a message box: a single OK button or an OK/Cancel pair.
/// </summary>
public enum MsgBoxBtn
{
    Single,
    Both,
}
