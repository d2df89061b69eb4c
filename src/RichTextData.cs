/*
 * Keeps a rolling list of text lines, capped at maxline entries.
 */
using System.Collections.Generic;

public class RichTextData
{
    public int maxline = 1000;
    public List<string> textCache = new List<string>();
    public List<string> textlist = new List<string>();

    public RichTextData(int maxCount)
    {
        maxline = maxCount;
    }

    public void PushText(string str)
    {
        textlist.Add(str);
        if (textlist.Count > maxline)
        {
            // Trims in one step once the cap is passed. With maxline at 1000, the 1001st push
            // removes the oldest 501 lines and leaves 500.
            textlist.RemoveRange(0, textlist.Count - maxline/2);
        }
    }
}
