// Replacement for NGUI's UIButtonOffset: nudges the button while it is hovered or pressed.
using UnityEngine;

public class UIButtonOffset : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 hover = Vector3.zero;
    public Vector3 pressed = new Vector3(2f, -2f, 0f);
    public float duration = 0.2f;

    private Vector3 mPos;
    private bool mStarted;
    private bool mHighlighted;

    void Start()
    {
        if (!mStarted)
        {
            mStarted = true;
            if (tweenTarget == null)
                tweenTarget = transform;
            mPos = tweenTarget.localPosition;
        }
    }

    void OnDisable()
    {
        if (mStarted && tweenTarget != null)
        {
            TweenPosition tc = tweenTarget.GetComponent<TweenPosition>();
            if (tc != null)
            {
                tc.position = mPos;
                tc.enabled = false;
            }
        }
    }

    void OnPress(bool isPressed)
    {
        if (enabled)
        {
            if (!mStarted)
                Start();
            // On release, this stub returns to the hover offset only if its last OnHover was true,
            // whereas NGUI asks UICamera whether the button is highlighted.
            Vector3 to = isPressed ? mPos + pressed : (mHighlighted ? mPos + hover : mPos);
            TweenPosition.Begin(tweenTarget.gameObject, duration, to).method = UITweener.Method.EaseInOut;
        }
    }

    void OnHover(bool isOver)
    {
        if (enabled)
        {
            if (!mStarted)
                Start();
            TweenPosition.Begin(tweenTarget.gameObject, duration, isOver ? mPos + hover : mPos).method = UITweener.Method.EaseInOut;
            mHighlighted = isOver;
        }
    }
}
