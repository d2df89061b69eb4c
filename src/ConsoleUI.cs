using UnityEngine;

/// <summary>
/// Debug console screen, opened and closed by ConsoleMgr. It shows the console text and runs the
/// typed line through CmdTable when the input is submitted.
/// </summary>
public class ConsoleUI : UIBase
{
    public UIRichLabel richLabel;
    public UIInput input;
    // the input's label; ConsoleMgr puts the last command back into it
    public UILabel lbinput;

    public void SetTextData(RichTextData data)
    {
        richLabel.SetTextData(data);
    }

    public void ShowText(bool showTail)
    {
        richLabel.ShowText(showTail);
    }

    public void OnClearLog()
    {
        richLabel.ClearLog();
        richLabel.label.text = string.Empty;
    }

    /// <summary>
    /// Keeps line in the history and runs it.
    /// </summary>
    public void Submit(string line)
    {
        if (line == null || line.Trim().Length == 0)
        {
            return;
        }
        line = line.Trim();
        ConsoleMgr console = ConsoleMgr.Instance;
        if (console != null)
        {
            console.AddHistory(line);
        }
        CmdTable.Execute(line);
    }

    /// <summary>
    /// Sent by the Send button (or the input) when the typed line is submitted.
    /// </summary>
    void OnSubmit()
    {
        string line = input != null ? input.text : lbinput.text;
        if (input != null)
        {
            input.text = string.Empty;
        }
        else
        {
            lbinput.text = string.Empty;
        }
        Submit(line);
    }

    void OnCloseClick()
    {
        ConsoleMgr.IsOpen = false;
    }
}
