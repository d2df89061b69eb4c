// Replacement for NGUI's UIFont: a bitmap font, here with fixed-width metrics (wide glyphs one size, others half).
using System.Text;
using UnityEngine;

public class UIFont : MonoBehaviour
{
    public enum SymbolStyle { None, Uncolored, Colored }

    [SerializeField] private int mSize = 20;

    private static UIFont mDefault;

    /// <summary>Pixel height of a line, and the width of a wide glyph.</summary>
    public int size
    {
        get { return mSize; }
        set { mSize = value; }
    }

    /// <summary>The font a label uses when none is set.</summary>
    internal static UIFont Default
    {
        get
        {
            if (mDefault == null)
            {
                GameObject go = new GameObject("Default Font");
                DontDestroyOnLoad(go);
                mDefault = go.AddComponent<UIFont>();
            }
            return mDefault;
        }
    }

    private int GlyphWidth(char ch)
    {
        return ch >= 0x2E80 ? mSize : (mSize + 1) / 2;
    }

    /// <summary>Width in pixels of one line of text, colour symbols skipped when encoding.</summary>
    private int LineWidth(string text, int start, int end, bool encoding)
    {
        int width = 0;
        for (int i = start; i < end; ++i)
        {
            if (encoding && text[i] == '[')
            {
                int n = NGUITools.ParseSymbol(text, i);
                if (n > 0)
                {
                    i += n - 1;
                    continue;
                }
            }
            width += GlyphWidth(text[i]);
        }
        return width;
    }

    /// <summary>Printed size of the text in units of the font size (multiply by size for pixels).</summary>
    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
    {
        if (string.IsNullOrEmpty(text) || mSize <= 0)
            return Vector2.zero;
        int maxX = 0;
        int lines = 0;
        int start = 0;
        for (int i = 0; i <= text.Length; ++i)
        {
            if (i == text.Length || text[i] == '\n')
            {
                maxX = Mathf.Max(maxX, LineWidth(text, start, i, encoding));
                ++lines;
                start = i + 1;
            }
        }
        float scale = 1f / mSize;
        return new Vector2(maxX * scale, lines * mSize * scale);
    }

    public string WrapText(string text, float maxWidth, int maxLineCount, bool encoding)
    {
        return WrapText(text, maxWidth, maxLineCount, encoding, SymbolStyle.None);
    }

    /// <summary>
    /// Breaks the text into lines no wider than maxWidth (in units of the font size), at the last space of
    /// a line when there is one, else before the glyph that does not fit. maxLineCount 0 means no limit;
    /// text beyond the last allowed line is dropped.
    /// </summary>
    public string WrapText(string text, float maxWidth, int maxLineCount, bool encoding, SymbolStyle symbolStyle)
    {
        if (string.IsNullOrEmpty(text))
            return "";
        int lineWidth = Mathf.RoundToInt(maxWidth * mSize);
        if (lineWidth < 1)
            return text;

        StringBuilder sb = new StringBuilder();
        int lineCount = 1;
        int lineStart = 0;
        int lastSpace = -1;
        int remaining = lineWidth;

        for (int i = 0; i < text.Length; ++i)
        {
            char ch = text[i];
            if (ch == '\n')
            {
                if (maxLineCount > 0 && lineCount == maxLineCount)
                    break;
                sb.Append('\n');
                ++lineCount;
                lineStart = sb.Length;
                lastSpace = -1;
                remaining = lineWidth;
                continue;
            }
            if (encoding && ch == '[')
            {
                int n = NGUITools.ParseSymbol(text, i);
                if (n > 0)
                {
                    sb.Append(text, i, n);
                    i += n - 1;
                    continue;
                }
            }
            int w = GlyphWidth(ch);
            if (remaining - w < 0 && sb.Length > lineStart)
            {
                if (maxLineCount > 0 && lineCount == maxLineCount)
                    break;
                ++lineCount;
                if (ch == ' ')
                {
                    sb.Append('\n');
                    lineStart = sb.Length;
                    lastSpace = -1;
                    remaining = lineWidth;
                    continue;
                }
                if (lastSpace >= 0)
                {
                    sb[lastSpace] = '\n';
                    lineStart = lastSpace + 1;
                    string rest = sb.ToString(lineStart, sb.Length - lineStart);
                    remaining = lineWidth - LineWidth(rest, 0, rest.Length, encoding);
                }
                else
                {
                    sb.Append('\n');
                    lineStart = sb.Length;
                    remaining = lineWidth;
                }
                lastSpace = -1;
            }
            sb.Append(ch);
            remaining -= w;
            if (ch == ' ')
                lastSpace = sb.Length - 1;
        }
        return sb.ToString();
    }
}
