using UnityEngine;

/// <summary>
/// One caravan of the robbery view; clicking it asks to rob its owner.
/// </summary>
public class RobberyCar : MonoBehaviour
{
    public System.Action<int> Fight;

    /// <summary>
    /// x the caravan drives to.
    /// </summary>
    public float endpos;

    public HunterInfo prey;

    public UILabel actor;

    void OnClick()
    {
        if (Fight != null && prey != null)
        {
            Fight(prey.uin);
        }
    }
}
