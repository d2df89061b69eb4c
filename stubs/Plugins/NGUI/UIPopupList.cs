// Replacement for NGUI's UIPopupList: a drop-down choice that reports the chosen item.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unlike NGUI's UIPopupList, this stub opens no list when clicked, so the selection changes only
/// when code sets it or when Start runs.
/// </summary>
public class UIPopupList : MonoBehaviour
{
    public delegate void OnSelectionChange(string item);

    public static UIPopupList current;

    public List<string> items = new List<string>();
    /// <summary>Shows the chosen item.</summary>
    public UILabel textLabel;
    /// <summary>Gets functionName(string item) when the selection changes.</summary>
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";
    public OnSelectionChange onSelectionChange;

    [SerializeField] private string mSelectedItem;

    public string selection
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem != value)
            {
                mSelectedItem = value;
                if (textLabel != null)
                    textLabel.text = value;
                UIPopupList previous = current;
                current = this;
                if (onSelectionChange != null)
                    onSelectionChange(mSelectedItem);
                if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                    eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
                current = previous;
            }
        }
    }

    void Start()
    {
        if (string.IsNullOrEmpty(mSelectedItem))
        {
            if (items.Count > 0)
                selection = items[0];
        }
        else
        {
            string s = mSelectedItem;
            mSelectedItem = null;
            selection = s;
        }
    }
}
