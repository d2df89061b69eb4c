using UnityEngine;

/// <summary>
/// Moves a button by pressed while it is held and back to its rest position mPos when let go.
/// Unlike NGUI's UIButtonOffset the rest position can be set again after the button was laid
/// out anew (Hud does so after repositioning its table).
/// </summary>
public class UIButtonOffsetPro : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 pressed = new Vector3(2f, -2f, 0f);
    public float duration = 0.2f;
    [System.NonSerialized]
    public Vector3 mPos;

    private bool started = false;

    void Start()
    {
        if (!started)
        {
            started = true;
            if (tweenTarget == null)
            {
                tweenTarget = transform;
            }
            mPos = tweenTarget.localPosition;
        }
    }

    void OnPress(bool isPressed)
    {
        if (!enabled)
        {
            return;
        }
        if (!started)
        {
            Start();
        }
        TweenPosition.Begin(tweenTarget.gameObject, duration, isPressed ? mPos + pressed : mPos).method = UITweener.Method.EaseInOut;
    }
}
