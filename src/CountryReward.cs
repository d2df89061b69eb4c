using UnityEngine;

/// <summary>
/// Nation war results: the three nations' scores, the top killer and the player's own points.
/// </summary>
public class CountryReward : UIBase
{
    public UILabel[] lbScore;
    public UILabel lbKiller;
    public UILabel lbPoint;

    void Start()
    {
        base.Start();

        CountryBattleData data = CountryBattleManager.Instance.GetBattleData();
        int[] scores = new int[] { data.weiScore, data.shuScore, data.wuScore };
        for (int i = 0; i < lbScore.Length && i < scores.Length; i++)
        {
            lbScore[i].text = scores[i].ToString();
        }
        lbKiller.text = string.IsNullOrEmpty(data.killer) ? string.Empty :
            string.Format("{0}{1}[-] {2}连杀", QualityColor.nationColor[data.killerNation], data.killer, data.killNum);
        lbPoint.text = data.score.ToString();
    }

    void OnOk()
    {
        Close();
    }
}
