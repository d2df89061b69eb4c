// Replacement for NGUI's UILabel: a widget printing text with a UIFont.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] private string mText = "";
    [SerializeField] private bool mEncoding = true;
    [SerializeField] private int mLineWidth = 0;
    [SerializeField] private int mMaxLineCount = 0;
    private UIFont mFont;

    public string text
    {
        get { return mText; }
        set
        {
            if (value == null)
                value = "";
            if (mText != value)
            {
                mText = value;
                MarkAsChanged();
            }
        }
    }

    /// <summary>The label's font (a default font when none is set).</summary>
    public UIFont font
    {
        get
        {
            if (mFont == null)
                return UIFont.Default;
            return mFont;
        }
        set
        {
            if (mFont != value)
            {
                mFont = value;
                MarkAsChanged();
            }
        }
    }

    /// <summary>Whether [RRGGBB] and [-] colour symbols in the text are read as colours.</summary>
    public bool supportEncoding
    {
        get { return mEncoding; }
        set
        {
            if (mEncoding != value)
            {
                mEncoding = value;
                MarkAsChanged();
            }
        }
    }

    /// <summary>Maximum line width in pixels; 0 means no wrapping.</summary>
    public int lineWidth
    {
        get { return mLineWidth; }
        set
        {
            if (mLineWidth != value)
            {
                mLineWidth = value;
                MarkAsChanged();
            }
        }
    }

    /// <summary>The text as printed: wrapped to lineWidth and cut to maxLineCount.</summary>
    public string processedText
    {
        get
        {
            UIFont f = font;
            if (mLineWidth > 0 && f.size > 0)
                return f.WrapText(mText, (float)mLineWidth / f.size, mMaxLineCount, mEncoding, UIFont.SymbolStyle.None);
            if (mMaxLineCount > 0)
                return f.WrapText(mText, 100000f, mMaxLineCount, mEncoding, UIFont.SymbolStyle.None);
            return mText;
        }
    }

    public override Vector2 relativeSize
    {
        get
        {
            Vector2 size = font.CalculatePrintedSize(processedText, mEncoding, UIFont.SymbolStyle.None);
            float scale = transform.localScale.x;
            size.x = Mathf.Max(size.x, mLineWidth > 0 && scale > 1f ? mLineWidth / scale : 1f);
            size.y = Mathf.Max(size.y, 1f);
            return size;
        }
    }

    /// <summary>Scales the label to its font size, so one unit of printed size is one pixel of the font.</summary>
    public override void MakePixelPerfect()
    {
        int size = font.size;
        transform.localScale = new Vector3(size, size, 1f);
        MakePositionPerfect();
        MarkAsChanged();
    }
}
