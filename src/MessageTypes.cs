/// <summary>
/// Kinds of console messages; each is shown in its own colour.
/// </summary>
public enum MessageTypes
{
    Normal,
    System,
    Command,
    Output,
    Warning,
    Error,
}
