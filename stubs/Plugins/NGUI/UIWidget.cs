// Replacement for NGUI's UIWidget: the base of drawn UI elements (colour, pivot, panel membership).
using UnityEngine;

/// <summary>
/// Base of drawn widgets. Changing colour, alpha or pivot, or making the widget pixel perfect,
/// marks it changed. After Start, and on each later enable, a widget with no panel yet calls
/// AddWidget on the nearest UIPanel among its parents. On disable or destroy it calls RemoveWidget
/// on its panel.
/// </summary>
public abstract class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;

    internal UIPanel mPanel;
    private bool mStarted;

    /// <summary>Set when the widget must be rebuilt by its panel.</summary>
    public bool isChanged { get; set; }

    public Color color
    {
        get { return mColor; }
        set
        {
            if (mColor != value)
            {
                mColor = value;
                isChanged = true;
            }
        }
    }

    public float alpha
    {
        get { return mColor.a; }
        set
        {
            Color c = mColor;
            c.a = value;
            color = c;
        }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot != value)
            {
                mPivot = value;
                MarkAsChanged();
            }
        }
    }

    /// <summary>Size in the widget's own space before its transform's scale (a unit square for most widgets).</summary>
    public virtual Vector2 relativeSize
    {
        get { return Vector2.one; }
    }

    /// <summary>Where the pivot puts the widget's rectangle: (0,0) top-left, (-1,1) bottom-right, in relative sizes.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            Vector2 v = Vector2.zero;
            if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) v.x = -0.5f;
            else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) v.x = -1f;
            if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) v.y = 0.5f;
            else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) v.y = 1f;
            return v;
        }
    }

    public virtual void MarkAsChanged()
    {
        isChanged = true;
    }

    /// <summary>Puts the widget on whole pixels.</summary>
    public void MakePositionPerfect()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        pos.z = Mathf.Round(pos.z);
        transform.localPosition = pos;
    }

    public virtual void MakePixelPerfect()
    {
        Vector3 scale = transform.localScale;
        scale.x = Mathf.Max(1f, Mathf.Round(scale.x));
        scale.y = Mathf.Max(1f, Mathf.Round(scale.y));
        scale.z = 1f;
        transform.localScale = scale;
        MakePositionPerfect();
        MarkAsChanged();
    }

    internal void CreatePanel()
    {
        if (mPanel == null && enabled && gameObject.activeInHierarchy)
        {
            UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
            if (p != null)
                p.AddWidget(this);
        }
    }

    protected virtual void OnEnable()
    {
        isChanged = true;
        if (mStarted)
            CreatePanel();
    }

    protected virtual void Start()
    {
        mStarted = true;
        CreatePanel();
    }

    protected virtual void OnDisable()
    {
        if (mPanel != null)
            mPanel.RemoveWidget(this);
    }

    protected virtual void OnDestroy()
    {
        if (mPanel != null)
            mPanel.RemoveWidget(this);
    }
}
