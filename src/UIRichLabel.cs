/*
 * Shows a scrolling log in one UILabel, with at most maxLineCount lines visible. Each frame,
 * CaclCache moves text from textData.textlist into textData.textCache. ParseString cuts it at line
 * breaks and SplitStringByLength wraps each piece to maxlineWidth, carrying any open [RRGGBB]
 * color tag across each break so every line stands alone. currentIdx is the first cached line
 * shown: DisplayString jumps to the newest lines, ScrollBar moves one line, and Update turns a
 * press-and-drag into scroll steps and keeps the box collider aligned with the panel.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class UIRichLabel : MonoBehaviour
{
    public UIPanel panel;
    public UIScrollBar scrollbar;
    public UILabel label;
    public UITable talbeNode;
    public RichTextData textData;

    /// <summary>
    /// maxlineWidth uses the same unit as Length, which is the font's printed width times
    /// font.size.
    /// </summary>
    public int maxLineCount = 8;
    public int maxlineWidth = 960;

    private BoxCollider boxCollider;
    private Vector3 planePos;
    private int currentIdx = 0;
    private bool isPress = false;
    private int curSize = 0;
    /// <summary>
    /// offestY is set on press, and curSize is the drag distance already turned into scroll steps.
    /// </summary>
    private float offestY = 0;

    void Start()
    {
        Init();
    }

    void Init()
    {
        planePos = panel.transform.localPosition;
        boxCollider = talbeNode.GetComponent<BoxCollider>();
    }

    public List<string> SplitString(string text)
    {
        List<string> parseString = ParseString(text);
        List<string> lines = new List<string>();

        foreach (string source in parseString)
        {
            string tsource = source.Trim('\n');
            List<string> tlines = SplitStringByLength(tsource);
            foreach (string line in tlines)
            {
                lines.Add(line);
            }
        }
        return lines; 
    }

    List<string> SplitStringByLength(string text)
    {
        List<string> lines = new List<string>();
        StringBuilder builder = new StringBuilder();
        string tag = string.Empty;
        bool needEnd = false;
        int currentlineWidth = 0;
        // The width is measured before outer newlines are trimmed. A piece no wider than
        // maxlineWidth is returned as its only line.
        int textWidth = Length(text);
        text = text.Trim('\n');
        
        if (textWidth <= maxlineWidth)
        {
            lines.Add(text);
            return lines;
        }

        for (int index = 0; index < text.Length; index++)
        {
            // GetNextCharLength looks past any tags at index, so the check uses the width of the
            // next visible character.
            int charWidth = GetNextCharLength(text, index);
            if (currentlineWidth + charWidth > maxlineWidth)
            {
                // If a color is open, the line gets [-] to close it and the same tag is inserted
                // into text at index, so the next line starts in that color. index-- makes the
                // loop read position index again, which now holds the inserted tag.
                if (needEnd)
                {
                    builder.Append("[-]");
                    text = text.Insert(index, tag);
                }
                // A line that is a single space once tags are stripped is dropped.
                if (!IsSpaceString(builder.ToString()))
                {
                    lines.Add(builder.ToString());
                }
                builder.Length = 0;
                currentlineWidth = 0;
                index--;
                continue;   
            }

            char curchar = text[index];
            
            if (curchar == '[' && index + 2 < text.Length)
            {
                #region [xx[-]yy], [-]
                // A [-] close tag is copied whole and ends the open color, so no carry is needed
                // at the next break.
                if (text[index + 1] == '-' && text[index + 2] == ']')
                {
                    index = index + 2;
                    builder.Append("[-]");
                    //处理没有结束标签的颜色字符。
                    if (needEnd)
                    {
                        needEnd = false; 
                    }
                    continue;
                }
                #endregion
                else
                {
                    // An 8-character tag counts only if encoding the parsed color gives back the
                    // same six hex digits in upper case. For example [ff8800] gives FF8800 and is
                    // kept as a tag, while text that fails this test is measured and copied as
                    // plain characters.
                    if (index + 7 < text.Length && text[index + 7] == ']')
                    {
                        tag = NGUITools.EncodeColor(NGUITools.ParseColor(text, index + 1));
                        if (tag == text.Substring(index + 1, 6).ToUpper())
                        {
                            tag = string.Format("[{0}]",tag);
                            builder.Append(tag);
                            index = index + 7;
                            needEnd = true;
                            continue;
                        }
                    }
                }
            }
            Vector2 charNextSize = label.font.CalculatePrintedSize(text.Substring(index, 1), true, UIFont.SymbolStyle.None);
            // The pixel width is the font's relative width times font.size, rounded up; for
            // example 0.52 at size 20 gives 10.4, which becomes 11.
            int charWidthReal = (int)System.Math.Ceiling(System.Convert.ToDecimal(charNextSize.x * label.font.size));

            currentlineWidth = currentlineWidth + charWidthReal;
            builder.Append(text[index]);
        }

        if (!IsSpaceString(builder.ToString()) && builder.Length != 0)
        {
            lines.Add(builder.ToString());
        }

        return lines; 
    }

    /// <summary>
    /// Returns the rounded-up width of the first visible character at or after offset, skipping [-]
    /// and valid color tags by the same rules as SplitStringByLength. It returns 0 when only tags
    /// remain.
    /// </summary>
    int GetNextCharLength(string text, int offset)
    {
        int charlength = 0;
        for (; offset < text.Length; offset++)
        {
            char c = text[offset];
            if (c == '[' && offset + 2 < text.Length)
            {
                #region [xx[-]yy][-]
                if (text[offset + 1] == '-' && text[offset + 2] == ']')
                {
                    offset += 2;
                    continue;
                }
                #endregion
                else
                {
                    if (offset + 7 < text.Length && text[offset + 7] == ']')
                    {
                        string tag = NGUITools.EncodeColor(NGUITools.ParseColor(text, offset + 1));
                        if (tag == text.Substring(offset + 1, 6).ToUpper())
                        {
                            offset = offset + 7;
                            continue;
                        }
                    }
                }
            }
            Vector2 charNextSize = label.font.CalculatePrintedSize(text.Substring(offset, 1), false, UIFont.SymbolStyle.None);
            charlength = (int)System.Math.Ceiling(System.Convert.ToDecimal(charNextSize.x * label.font.size));
            break;
        }
        return charlength;
    }

    int Length(string text)
    {
        Vector2 charNextSize = label.font.CalculatePrintedSize(text, true, UIFont.SymbolStyle.None);
        return (int)System.Math.Ceiling(System.Convert.ToDecimal(charNextSize.x * label.font.size));
    }

    bool IsSpaceString(string str)
    {
        str = NGUITools.StripSymbols(str);
        return str == " ";
    }

    /// <summary>
    /// Splits text at each '\n' after trimming its outer newlines, tracking color tags as
    /// SplitStringByLength does. A piece that ends inside a color gets [-], and the tag is inserted
    /// after the break. Text with no inner break is returned as one piece.
    /// </summary>
    List<string> ParseString(string text)
    {
        List<string> parseString = new List<string>();
        bool needEnd = false;
        string tag = string.Empty;
        int index_start = 0;
        int enterCount = 0;
        string tText = text.Trim('\n');
        text = tText;
        string[] enters = tText.Split('\n');

        if (enters.Length == 1)
        {
            parseString.Add(enters[0]);
            return parseString;
        }

        for (int index = 0; index < text.Length; index++)
        {
            char c = text[index];
            if (c == '\n')
            {
                enterCount++;
                StringBuilder builder = new StringBuilder();
                string tsource = text.Substring(index_start, index - index_start);
                tsource = tsource.Trim('\n');
                builder.Append(tsource);
                if (needEnd)
                {
                    builder.Append("[-]");
                    text = text.Insert(index + 1, tag);
                }
                // index_start points at the '\n' itself, and the Trim on the next piece removes
                // it.
                index_start = index;
                parseString.Add(builder.ToString());
                // After the last break, the rest of the text, including any inserted tag, becomes
                // the final piece without being scanned.
                if (enterCount == enters.Length - 1)
                {
                    parseString.Add(text.Substring(index + 1));
                    break;
                }
                else
                {
                    continue;
                }
            }
            else if (c == '[' && index + 2 < text.Length)
            {
                #region [xx[-]yy][-]
                if (text[index + 1] == '-' && text[index + 2] == ']')
                {
                    index += 2;
                    //处理没有结束标签的颜色字符。
                    if (needEnd)
                    {
                        needEnd = false;
                    }
                    continue;
                }
                #endregion
                else
                {
                    if (index + 7 < text.Length && text[index + 7] == ']')
                    {
                        //*检查非法颜色字符
                        tag = NGUITools.EncodeColor(NGUITools.ParseColor(text, index + 1));
                        if (tag == text.Substring(index + 1, 6).ToUpper())
                        {
                            tag = string.Format("[{0}]", tag);
                            index = index + 7;
                            needEnd = true;
                            continue;
                        }
                    }
                }
            }
        }
        return parseString; 
    }

    /// <summary>
    /// true subscribes ScrollBarChange to scrollbar.onChange and false unsubscribes it;
    /// ScrollBarChange has an empty body.
    /// </summary>
    public void Disabel(bool enable)
    {
        if (enable)
            scrollbar.onChange += ScrollBarChange;
        else
            scrollbar.onChange -= ScrollBarChange;
    }

    public void DisplayString()
    {
        currentIdx = (textData.textCache.Count > maxLineCount)
          ?(textData.textCache.Count - maxLineCount) : 0;
        string displayString = this.GetDisplayString(currentIdx);
        label.text = displayString;
        talbeNode.Reposition();
    }

    public string GetDisplayString(int startIdx)
    {
        List<string> text = new List<string>();
        StringBuilder builder = new StringBuilder();
        int cach_count = textData.textCache.Count;
        int length = Mathf.Min(maxLineCount, cach_count);
        // The range starts at currentIdx, and startIdx only matters when it is negative, which
        // resets currentIdx to 0. Up to maxLineCount lines are joined with '\n'.
        if (startIdx < 0)
        {
            currentIdx = 0;
        }
        text = textData.textCache.GetRange(currentIdx, length);
        for (int index = 0; index < text.Count; index++)
        {
            builder.Append(text[index]);
            if (index != text.Count - 1)
                builder.Append("\n");
        }
        return builder.ToString();
    }

    public void ScrollBar(bool bUp)
    {
        // Nothing happens while every cached line fits. Up moves toward the newest window and down
        // toward index 0, one line per call.
        if (textData.textCache == null || textData.textCache.Count == 0 || textData.textCache.Count <= maxLineCount)        
        {
            return;
        }
        if (bUp)
        {
            if (currentIdx != textData.textCache.Count - maxLineCount)
            {
                currentIdx = currentIdx + 1;
                label.text = GetDisplayString(currentIdx);
                talbeNode.Reposition();
            }
        }
        else
        {
            if (currentIdx != 0)
            {
                currentIdx = currentIdx - 1;
                label.text = GetDisplayString(currentIdx);
                talbeNode.Reposition();
            }
        }
    }

    void ScrollBarChange(UIScrollBar sb)
    {        
    }

    public void OnPressPanel()
    {
        // Stores the gap between this transform's y and the mouse y, so Update can measure the
        // drag from the press point.
        offestY = this.transform.localPosition.y - Input.mousePosition.y;
        curSize = 0;
        isPress = true;
    }

    public void OnReleasePanel()
    {
        isPress = false;
    }

    public void ClearLog()
    {
        currentIdx = 0;
        textData.textlist.Clear();
        textData.textCache.Clear();
    }

    public void ShowText(bool bshow)
    {
        // The view follows new text only when asked, when it already shows the newest window, or
        // when fewer than maxLineCount lines are cached; otherwise the reader's position is kept.
        // These checks use the cache as it was before CaclCache adds pending text.
        bshow = bshow || (currentIdx == (textData.textCache.Count - maxLineCount)) || textData.textCache.Count < maxLineCount;
        CaclCache();
        if (bshow && textData.textCache.Count > 0)
        {
            DisplayString();
        }
    }

    public void SetTextData(RichTextData texthander)
    {
        textData = texthander;
    }

    public void PushText(string str)
    {
        textData.PushText(str);
    }

    void CaclCache()
    {
        if (textData == null || textData.textlist.Count == 0)        
        {
            return;
        }
        foreach (string temp in textData.textlist)
        {
            textData.textCache.AddRange(SplitString(temp));
        }
        // When the cache reaches maxline lines, it is cut to half of maxline by removing the
        // oldest lines; for example maxline 100 with 110 lines removes 60 and leaves 50.
        // currentIdx moves back by the removed count when it is below maxline minus maxLineCount,
        // and it is then kept from going below 0.
        if (textData.textCache.Count >= textData.maxline)
        {

            //如果已经显示太多的字符，则对字符段做相应裁剪处理
            int delta = textData.textCache.Count - textData.maxline / 2;
            textData.textCache.RemoveRange(0, delta);
            if (currentIdx < textData.maxline - maxLineCount)
            {
                currentIdx = currentIdx - delta;
            }
                
            if (currentIdx <= 0)
            {
                currentIdx = 0;
            }
        }
        // Pending text is cleared only after all of it has been wrapped into the cache, so each
        // pushed string is added once.
        textData.textlist.Clear();
    }

    //按住滚动.
    void Update()
    {
        CaclCache();
        if (panel == null || boxCollider == null)        
        {
            return;
        }

        if (Input.GetMouseButton(0) && isPress)
        {
            float delta_t = Input.mousePosition.y + offestY - this.transform.localPosition.y;
            // Each font.size of drag beyond the last step scrolls one line, at most one step each
            // way per frame. For example, at size 20 a steady 45-unit upward drag scrolls up once
            // in each of two frames and leaves curSize at 40.
            if (delta_t > curSize + label.font.size)
            {
                curSize += label.font.size;
                this.ScrollBar(true);
            }
            if (delta_t < curSize - label.font.size)
            {
                curSize -= label.font.size;
                this.ScrollBar(false);
            }
        } 

        // When the panel moves, the collider center is shifted by the opposite y change; for
        // example, a panel that rises by 30 moves the center down by 30. planePos then stores the
        // new position.
        if (planePos.y != (panel.transform.localPosition).y)
        {
            float delta = panel.transform.localPosition.y - planePos.y;
            float y = boxCollider.center.y - delta;
            float x = boxCollider.center.x;
            float z = boxCollider.center.z;
            Vector3 vTmp = new Vector3(x, y, z);
            boxCollider.center = vTmp;
            planePos = panel.transform.localPosition;
        }
    }
}
