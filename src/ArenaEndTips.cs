/// <summary>
/// Shows the arena result (team, rank, points) when it is created; confirming hides the arena and
/// opens the mail UI.
/// </summary>
public class ArenaEndTips : UIBase {

    public UILabel team;
    public UILabel rank;
    public UILabel score;

    void Start () {
        base.Start();
        InitUI();
    }

    void InitUI() {
        ArenaData data= ArenaManager.Instance.GetArenaData();
        score.text=data.point.ToString();
        rank.text=data.rank.ToString();
        team.text=data.GetTeamName((TeamType)data.group);
    }

    void OnOk() {
        Close();
        ArenaManager.Instance.Show(false);
        MailManager.Instance.Show(true);
    }
}
