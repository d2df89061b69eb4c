// Replacement for NGUI's UIScrollBar: a 0..1 scroll position that reports its changes.
using UnityEngine;

/// <summary>
/// Clamps scrollValue to 0..1 and calls onChange only when it changes.
/// </summary>
public class UIScrollBar : MonoBehaviour
{
    public delegate void OnScrollBarChange(UIScrollBar sb);

    public OnScrollBarChange onChange;

    [SerializeField] private float mScroll = 0f;

    public float scrollValue
    {
        get { return mScroll; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (mScroll != val)
            {
                mScroll = val;
                if (onChange != null)
                    onChange(this);
            }
        }
    }
}
