/*
 * Fills one ranking row: the rank name is tinted with QualityColor.colors at data.intel and closed
 * with [-], next to the actor name and the count.
 */
using UnityEngine;

public class RankItem : MonoBehaviour
{
    public UILabel RankName;
    public UILabel ActorName;
    public UILabel Wuzi;

    public void InitView(RankItemData data)
    {
        RankName.text = string.Format("{0}{1}[-]", QualityColor.colors[data.intel], data.rankName);
        ActorName.text = data.actorName;
        Wuzi.text = data.count.ToString();
    }
}
