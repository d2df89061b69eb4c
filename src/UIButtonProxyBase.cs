using UnityEngine;

/// <summary>
/// Button that, when clicked, sends functionName to target (itself when none) with customData as
/// the argument; subclasses fill customData in SetData just before sending.
/// </summary>
public class UIButtonProxy : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    [System.NonSerialized]
    public object customData;

    protected virtual void SetData()
    {
    }

    protected void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName))
        {
            return;
        }
        SetData();
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, customData, SendMessageOptions.DontRequireReceiver);
    }
}
