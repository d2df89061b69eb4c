/// <summary>
/// How a message box was answered. None (also written Wait and NotSet) means not answered yet;
/// SingleClose and BothClose mean the box was closed without a button.
/// </summary>
public enum MsgBoxClick
{
    None = 0,
    Wait = None,
    NotSet = None,
    Ok,
    Cancel,
    SingleClose,
    BothClose,
}
