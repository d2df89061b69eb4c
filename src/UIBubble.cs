/*
 * Shows a message in a label and scales a background transform to fit the wrapped text.
 */
using UnityEngine;


public class UIBubble : UIBase3D
{
    public UILabel lblMsg;
    public int ySpace = 42;
    public int xSpace = 1;
    public int minX;
    public Transform backGround;

    /// <summary>
    /// Wraps to at most four lines, measures in font units, adds xSpace, scales by font size, pads
    /// width by one font size, clamps to minX and adds ySpace to height.
    /// </summary>
    public void SetPopup(string msg)
    {
        lblMsg.text = msg;
        UIFont ft = lblMsg.font;
        string wrapped = ft.WrapText(msg, lblMsg.lineWidth / ft.size, 4, false, UIFont.SymbolStyle.None);
        Vector2 size = ft.CalculatePrintedSize(wrapped, false, UIFont.SymbolStyle.None);
        size.x = Mathf.Max(size.x, 1f);
        size.x = Mathf.FloorToInt(size.x) + xSpace;
        size *= ft.size;
        size.x += ft.size;
        size.x = Mathf.Max(minX, size.x);
        Vector3 scale = backGround.localScale;
        scale.x = size.x;
        scale.y = ySpace + size.y;
        backGround.localScale = scale;
    }
}
