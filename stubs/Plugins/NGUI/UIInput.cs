// Replacement for NGUI's UIInput (with the game's SubString): an editable text field shown through a label; typed Enter sends its text to eventReceiver's functionName.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;
    /// <summary>Gets functionName(string text) when the text is submitted; the input's own object when not set.</summary>
    public GameObject eventReceiver;
    public string functionName = "OnSubmit";

    private string mText;
    private bool mSelected;

    /// <summary>The typed text (at first the label's text).</summary>
    public string text
    {
        get
        {
            if (mText == null)
                mText = label != null ? label.text : "";
            return mText;
        }
        set
        {
            if (value == null)
                value = "";
            mText = value;
            if (label != null)
                label.text = value;
        }
    }

    /// <summary>Whether the field has the keyboard focus.</summary>
    public bool selected
    {
        get { return mSelected; }
        set { mSelected = value; }
    }

    void OnSelect(bool isSelected)
    {
        selected = isSelected;
    }

    /// <summary>Typed characters: added to the text; Enter submits it and the field loses the keyboard.</summary>
    void OnInput(string input)
    {
        foreach (char c in input)
        {
            if (c != '\r' && c != '\n')
            {
                text += c;
                continue;
            }
            if (eventReceiver == null)
                eventReceiver = gameObject;
            eventReceiver.SendMessage(functionName, text, SendMessageOptions.DontRequireReceiver);
            selected = false;
            return;
        }
    }

    /// <summary>The first maxLength characters of the text (all of it when shorter).</summary>
    public string SubString(string text, int maxLength)
    {
        if (text == null)
            return "";
        if (maxLength < 0 || text.Length <= maxLength)
            return text;
        return text.Substring(0, maxLength);
    }
}
