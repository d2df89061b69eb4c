// Replacement for NGUI's UIPanel: keeps the widgets drawn under it and its clipping rectangle.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    [SerializeField] private Vector4 mClipRange = Vector4.zero;

    private readonly List<UIWidget> mWidgets = new List<UIWidget>();

    /// <summary>Clipping rectangle: x, y centre and z, w size, in the panel's space.</summary>
    public Vector4 clipRange
    {
        get { return mClipRange; }
        set
        {
            if (mClipRange != value)
            {
                mClipRange = value;
                foreach (UIWidget w in mWidgets)
                    w.MarkAsChanged();
            }
        }
    }

    public void AddWidget(UIWidget w)
    {
        if (w == null)
            return;
        if (w.mPanel != null && w.mPanel != this)
            w.mPanel.RemoveWidget(w);
        if (!mWidgets.Contains(w))
            mWidgets.Add(w);
        w.mPanel = this;
        w.MarkAsChanged();
    }

    public void RemoveWidget(UIWidget w)
    {
        if (w == null)
            return;
        mWidgets.Remove(w);
        if (w.mPanel == this)
            w.mPanel = null;
    }

    void OnDestroy()
    {
        foreach (UIWidget w in mWidgets.ToArray())
            RemoveWidget(w);
    }
}
