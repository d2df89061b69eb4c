// Replacement for NGUI's UITextList: a label showing a list of wrapped paragraphs, newest last.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UITextList : MonoBehaviour
{
    public enum Style { Text, Chat }

    /// <summary>Text shows the first lines that fit, Chat the last ones.</summary>
    public Style style = Style.Text;
    public UILabel textLabel;
    /// <summary>Width in pixels the paragraphs wrap to; 0 means no wrapping.</summary>
    public float maxWidth = 0f;
    /// <summary>Height in pixels shown; 0 shows every line.</summary>
    public float maxHeight = 0f;
    public int maxEntries = 50;

    private readonly List<string[]> mParagraphs = new List<string[]>();

    public void Clear()
    {
        mParagraphs.Clear();
        UpdateVisibleText();
    }

    public void Add(string text)
    {
        if (mParagraphs.Count >= maxEntries && mParagraphs.Count > 0)
            mParagraphs.RemoveAt(0);
        string wrapped = text ?? "";
        if (textLabel != null && maxWidth > 0f)
        {
            UIFont font = textLabel.font;
            wrapped = font.WrapText(wrapped, maxWidth / font.size, 0, textLabel.supportEncoding, UIFont.SymbolStyle.None);
        }
        mParagraphs.Add(wrapped.Split('\n'));
        UpdateVisibleText();
    }

    private void UpdateVisibleText()
    {
        if (textLabel == null)
            return;
        List<string> lines = new List<string>();
        foreach (string[] p in mParagraphs)
            lines.AddRange(p);
        int maxLines = 0;
        if (maxHeight > 0f)
            maxLines = Mathf.Max(1, Mathf.FloorToInt(maxHeight / textLabel.font.size));
        int first = 0;
        int count = lines.Count;
        if (maxLines > 0 && count > maxLines)
        {
            if (style == Style.Chat)
                first = count - maxLines;
            count = maxLines;
        }
        StringBuilder sb = new StringBuilder();
        for (int i = first; i < first + count; ++i)
        {
            if (i > first)
                sb.Append('\n');
            sb.Append(lines[i]);
        }
        textLabel.text = sb.ToString();
    }
}
