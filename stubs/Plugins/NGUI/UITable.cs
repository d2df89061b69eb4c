// Replacement for NGUI's UITable (with the game's CallSort hook): lays its children out in rows and columns.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
    public delegate void OnReposition();
    /// <summary>Gives the children to lay out, in order.</summary>
    public delegate List<Transform> CustomSort();

    public enum Direction { Down, Up }

    /// <summary>Children per row; 0 puts all of them in one row.</summary>
    public int columns = 0;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;
    /// <summary>Orders gathered children by name.</summary>
    public bool sorted = false;
    public bool hideInactive = true;
    /// <summary>Set to lay the table out on the next LateUpdate.</summary>
    public bool repositionNow = false;
    public OnReposition onReposition;
    /// <summary>When set, Reposition lays out the list it returns instead of the table's children.</summary>
    public CustomSort CallSort;
    /// <summary>Children given by hand; when empty, the table's own child transforms are laid out.</summary>
    public List<Transform> children = new List<Transform>();

    private bool mStarted;

    void Start()
    {
        mStarted = true;
        Reposition();
    }

    void LateUpdate()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    private List<Transform> GatherChildren()
    {
        List<Transform> list = new List<Transform>();
        Transform myTrans = transform;
        for (int i = 0; i < myTrans.childCount; ++i)
            list.Add(myTrans.GetChild(i));
        if (sorted)
            list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        return list;
    }

    /// <summary>Lays the children out now, or on the first LateUpdate after Start when the table has not started.</summary>
    public void Reposition()
    {
        if (!mStarted)
        {
            repositionNow = true;
            return;
        }
        List<Transform> source;
        if (CallSort != null)
            source = CallSort();
        else if (children.Count > 0)
            source = children;
        else
            source = GatherChildren();

        List<Transform> ch = new List<Transform>();
        if (source != null)
        {
            foreach (Transform t in source)
            {
                if (t == null)
                    continue;
                if (hideInactive && !t.gameObject.activeSelf)
                    continue;
                ch.Add(t);
            }
        }
        if (ch.Count > 0)
            RepositionVariableSize(ch);
        if (onReposition != null)
            onReposition();
    }

    private void RepositionVariableSize(List<Transform> ch)
    {
        int rows = columns > 0 ? ch.Count / columns + 1 : 1;
        int cols = columns > 0 ? columns : ch.Count;
        WidgetRect[,] bounds = new WidgetRect[rows, cols];
        WidgetRect[] boundsCols = new WidgetRect[cols];
        WidgetRect[] boundsRows = new WidgetRect[rows];

        int x = 0;
        int y = 0;
        foreach (Transform t in ch)
        {
            WidgetRect b = WidgetRect.Of(t);
            Vector3 scale = t.localScale;
            b.Scale(scale.x, scale.y);
            bounds[y, x] = b;
            boundsCols[x].Encapsulate(b);
            boundsRows[y].Encapsulate(b);
            if (++x >= columns && columns > 0)
            {
                x = 0;
                ++y;
            }
        }

        x = 0;
        y = 0;
        float xOffset = 0f;
        float yOffset = 0f;
        foreach (Transform t in ch)
        {
            WidgetRect b = bounds[y, x];
            WidgetRect bc = boundsCols[x];
            WidgetRect br = boundsRows[y];

            Vector3 pos = t.localPosition;
            pos.x = xOffset - b.xMin + (b.xMin - bc.xMin) + padding.x;
            float centerInRow = (b.Height - br.Height) * 0.5f;
            if (direction == Direction.Down)
                pos.y = -yOffset - b.yMax + centerInRow - padding.y;
            else
                pos.y = yOffset - b.yMin + centerInRow - padding.y;
            t.localPosition = pos;

            xOffset += bc.Width + padding.x * 2f;
            if (++x >= columns && columns > 0)
            {
                x = 0;
                ++y;
                xOffset = 0f;
                yOffset += br.Height + padding.y * 2f;
            }
        }
    }
}

/// <summary>Rectangle covered by the widgets under a transform, in that transform's own space.</summary>
internal struct WidgetRect
{
    public float xMin, yMin, xMax, yMax;
    private bool set;

    public float Width { get { return xMax - xMin; } }
    public float Height { get { return yMax - yMin; } }

    /// <summary>Grows the rectangle to cover the other one (an unset rectangle starts as the origin point).</summary>
    public void Encapsulate(WidgetRect r)
    {
        if (!set)
        {
            set = true;
            xMin = yMin = xMax = yMax = 0f;
        }
        Encapsulate(r.xMin, r.yMin);
        Encapsulate(r.xMax, r.yMax);
    }

    private void Encapsulate(float x, float y)
    {
        if (!set)
        {
            set = true;
            xMin = xMax = x;
            yMin = yMax = y;
            return;
        }
        if (x < xMin) xMin = x;
        if (x > xMax) xMax = x;
        if (y < yMin) yMin = y;
        if (y > yMax) yMax = y;
    }

    public void Scale(float sx, float sy)
    {
        float x0 = xMin * sx, x1 = xMax * sx, y0 = yMin * sy, y1 = yMax * sy;
        xMin = Mathf.Min(x0, x1);
        xMax = Mathf.Max(x0, x1);
        yMin = Mathf.Min(y0, y1);
        yMax = Mathf.Max(y0, y1);
    }

    /// <summary>The rectangle of the active widgets under root, relative to root (its own transform not applied).</summary>
    public static WidgetRect Of(Transform root)
    {
        WidgetRect r = new WidgetRect();
        foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled)
                continue;
            Vector2 size = w.relativeSize;
            Vector2 offset = w.pivotOffset;
            float x0 = offset.x * size.x, x1 = (offset.x + 1f) * size.x;
            float y0 = (offset.y - 1f) * size.y, y1 = offset.y * size.y;
            Vector2 a = ToRoot(w.transform, root, x0, y0);
            Vector2 b = ToRoot(w.transform, root, x1, y1);
            r.Encapsulate(a.x, a.y);
            r.Encapsulate(b.x, b.y);
        }
        return r;
    }

    private static Vector2 ToRoot(Transform t, Transform root, float x, float y)
    {
        while (t != null && t != root)
        {
            Vector3 s = t.localScale;
            Vector3 p = t.localPosition;
            x = x * s.x + p.x;
            y = y * s.y + p.y;
            t = t.parent;
        }
        return new Vector2(x, y);
    }
}
