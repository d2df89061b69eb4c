using UnityEngine;

/// <summary>
/// Report panel of the fame window: the newest duel's winner and loser.
/// </summary>
public class FameReport : MonoBehaviour
{
    public UILabel winner;
    public UILabel falied;
    public UISprite result;
}
