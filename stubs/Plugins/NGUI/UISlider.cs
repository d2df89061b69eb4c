// Replacement for NGUI's UISlider: a 0..1 value shown by stretching its foreground.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public enum Direction { Horizontal, Vertical }

    /// <summary>Stretched along the direction to show the value.</summary>
    public Transform foreground;
    public Direction direction = Direction.Horizontal;

    [SerializeField] private float rawValue = 1f;
    private Vector3 mFullScale;
    private bool mHasFullScale;

    /// <summary>
    /// Unlike NGUI's UISlider, this stub takes no drag input and notifies no receiver when the
    /// value changes; only the foreground's scale changes.
    /// </summary>
    public float sliderValue
    {
        get { return rawValue; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (rawValue != val)
            {
                rawValue = val;
                UpdateForeground();
            }
        }
    }

    void Start()
    {
        UpdateForeground();
    }

    private void UpdateForeground()
    {
        if (foreground == null)
            return;
        if (!mHasFullScale)
        {
            mFullScale = foreground.localScale;
            mHasFullScale = true;
        }
        Vector3 scale = mFullScale;
        if (direction == Direction.Horizontal)
            scale.x = mFullScale.x * rawValue;
        else
            scale.y = mFullScale.y * rawValue;
        foreground.localScale = scale;
    }
}
