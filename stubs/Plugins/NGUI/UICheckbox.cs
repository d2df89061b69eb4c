// Replacement for NGUI's UICheckbox: a toggle (or radio button) that tells its receiver when it changes.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);

    /// <summary>The checkbox whose change is being reported.</summary>
    public static UICheckbox current;

    public UISprite checkSprite;
    public bool startsChecked = true;
    /// <summary>Checkboxes under the same root with the same root form one radio group.</summary>
    public Transform radioButtonRoot;
    public bool optionCanBeNone = false;
    /// <summary>Gets functionName(bool) on each change; the checkbox's own object when not set.</summary>
    public GameObject eventReceiver;
    public string functionName = "OnActivate";
    public OnStateChange onStateChange;

    private bool mChecked = true;
    private bool mStarted;

    public bool isChecked
    {
        get { return mChecked; }
        set
        {
            if (radioButtonRoot == null || value || optionCanBeNone || !mStarted)
                Set(value);
        }
    }

    void Awake()
    {
        if (checkSprite != null)
            checkSprite.alpha = startsChecked ? 1f : 0f;
    }

    void Start()
    {
        if (eventReceiver == null)
            eventReceiver = gameObject;
        mChecked = !startsChecked;
        mStarted = true;
        Set(startsChecked);
    }

    void OnClick()
    {
        if (enabled)
            isChecked = !isChecked;
    }

    private void Set(bool state)
    {
        if (!mStarted)
        {
            mChecked = state;
            startsChecked = state;
            if (checkSprite != null)
                checkSprite.alpha = state ? 1f : 0f;
            return;
        }
        if (mChecked == state)
            return;

        mChecked = state;
        if (radioButtonRoot != null && state)
        {
            foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
            {
                if (cb != this && cb.radioButtonRoot == radioButtonRoot)
                    cb.Set(false);
            }
        }
        if (checkSprite != null)
            checkSprite.alpha = mChecked ? 1f : 0f;

        UICheckbox previous = current;
        current = this;
        if (onStateChange != null)
            onStateChange(mChecked);
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
        current = previous;
    }
}
