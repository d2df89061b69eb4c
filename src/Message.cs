/*
 * Holds one console line's text, type and color tag, and builds the prefixed display string once,
 * caching it for later calls. The two-argument constructor first runs the three-argument one with
 * white, then swaps in a color based on the type. ConsoleMgr wraps the result of ToGUIString in
 * DisplayColor.
 */
using System;
using System.Text;
using Object = System.Object;

/// <summary>
/// 消息类
/// </summary>
public class Message
{
    private string messageText = null;

    private string formatted = null;//格式化后的字符串

    /// <summary>
    /// 显示时的颜色
    /// </summary>
    private string displayColor;

    private MessageTypes messageType = MessageTypes.Normal;

    public Message(string messageText)
        : this(messageText, MessageTypes.Normal, "[ffffff]")
    {

    }

    public Message(string messageText, MessageTypes messageType)
        : this(messageText, messageType, "[ffffff]")
    {
        // Normal and any type not listed here keep the white "[ffffff]" passed down; System,
        // Command and Output all get the same green.
        switch (messageType)
        {
            case MessageTypes.Error:
                displayColor = "[FF0000]";
                break;
            case MessageTypes.System:
                displayColor = "[00FF00]";
                break;
            case MessageTypes.Warning:
                displayColor = "[FFF30c]";
                break;
            case MessageTypes.Command:
                displayColor = "[00FF00]";
                break;
            case MessageTypes.Output:
                displayColor = "[00FF00]";
                break;

        }
    }

    public Message(string messageText, MessageTypes messageType, string displayColor)
    {
        this.messageText = messageText;
        this.messageType = messageType;
        this.displayColor = displayColor;
        // An empty value means the text has not been formatted yet; ToGUIString fills it on the
        // first call.
        this.formatted = string.Empty;
    }

    public string MessageText
    {
        get { return messageText; }
        set { messageText = value; }
    }

    public MessageTypes MessageType
    {
        get { return messageType; }
        set { messageType = value; }
    }

    public string DisplayColor
    {
        get { return displayColor; }
        set { displayColor = value; }
    }

    /// <summary>
    /// 用于显示的字符串
    /// </summary>
    public string ToGUIString()
    {
        // A cached result is returned even if MessageText or MessageType has changed since. An
        // empty result is rebuilt on every call.
        if (!string.IsNullOrEmpty(formatted))
            return formatted;

        switch (messageType)
        {
            case MessageTypes.Command:
                formatted = ">>> " + messageText;
                break;
            case MessageTypes.Output:
                {
                    // Leading and trailing newlines are trimmed first, so "a\nb\n" becomes "= a",
                    // a line break, then "= b". Lines are joined with AppendLine's platform
                    // newline.
                    string[] array = messageText.Trim('\n').Split('\n');

                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < array.Length - 1; i++)
                    {
                        sb.AppendLine("= " + array[i]);
                    }
                    sb.Append("= " + array[array.Length - 1]);

                    formatted = sb.ToString();
                }
                break;
            case MessageTypes.System:
                formatted = "# " + messageText;
                break;
            case MessageTypes.Warning:
                formatted = "* " + messageText;
                break;
            case MessageTypes.Error:
                formatted = "** " + messageText;
                break;
            default:
                formatted = messageText;
                break;
        }

        return formatted;
    }
}
