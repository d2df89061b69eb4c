using UnityEngine;

/// <summary>
/// 护送界面: choose a caravan, then watch it travel plot by plot; a hunter stops it until the
/// player fights or flees. Each caravan button carries its type (1 to 3) as data.
/// </summary>
public class Escort : MonoBehaviour
{
    public event System.Action InitSelUI;
    public event System.Action<int> EscortStart;
    public event System.Action<int> EscortFightOrGo;
    public event System.Action EndEscort;
    public event System.Action OnComplete;

    public EscortItem[] items;
    public GameObject selectNode;
    public GameObject goNode;
    public GameObject enemyNode;
    public UILabel lblLeftCoin;
    public UILabel lblCount;
    public UILabel lblPlot;
    public UILabel lblEnemy;

    /// <summary>
    /// A tip opened over this panel; closed together with it.
    /// </summary>
    public UIBase tipJs;

    private int plot;
    public int curplot
    {
        get { return plot; }
        set
        {
            plot = value;
            lblPlot.text = string.Format("{0}/7", plot);
        }
    }

    /// <summary>
    /// Caravan types 1 to 3 pay 100, 150 and 200 silver per level.
    /// </summary>
    public void InitEscortData()
    {
        int lv = ActorManager.Instance.GetMainPlayerLevel();
        int[] rates = new int[] { 100, 150, 200 };
        for (int i = 0; i < items.Length && i < rates.Length; i++)
        {
            items[i].lblReward.text = (rates[i] * lv).ToString();
            items[i].btnmsg.data = i + 1;
            items[i].btnmsg.target = gameObject;
            items[i].btnmsg.functionName = "OnSelect";
        }
        if (InitSelUI != null)
        {
            InitSelUI();
        }
    }

    void SetView(bool select, bool go, bool enemy)
    {
        NGUITools.SetActive(selectNode, select);
        NGUITools.SetActive(goNode, go);
        NGUITools.SetActive(enemyNode, enemy);
    }

    public void SetInitSelectItemUI()
    {
        SetView(true, false, false);
        if (InitSelUI != null)
        {
            InitSelUI();
        }
    }

    public void SetStartGoState()
    {
        SetView(false, true, false);
    }

    public void SetFindRunState()
    {
        SetView(false, true, false);
    }

    public void SetStandState(HunterInfo hunter)
    {
        SetView(false, true, true);
        if (hunter != null)
        {
            lblEnemy.text = string.Format("Lv.{0} {1}\n战力：{2}", hunter.level, hunter.name, hunter.fc);
        }
    }

    public void EnemyGoIn(HunterInfo hunter)
    {
        SetStandState(hunter);
    }

    /// <summary>
    /// After fleeing the caravan runs on; from plot 6 it goes on to the end.
    /// </summary>
    public void NoFightRunLop(int plot)
    {
        curplot = plot;
        SetFindRunState();
        if (plot == 6 && OnComplete != null)
        {
            OnComplete();
        }
    }

    /// <summary>
    /// The caravan reaches the end of the route and asks for the last plot.
    /// </summary>
    public void PlayEndAmin()
    {
        SetFindRunState();
        if (EndEscort != null)
        {
            EndEscort();
        }
    }

    public void OnClose()
    {
        StopAllCoroutines();
    }

    void OnSelect(int type)
    {
        if (EscortStart != null)
        {
            EscortStart(type);
        }
    }

    void OnFight()
    {
        NGUITools.SetActive(enemyNode, false);
        if (EscortFightOrGo != null)
        {
            EscortFightOrGo(1);
        }
    }

    void OnRun()
    {
        NGUITools.SetActive(enemyNode, false);
        if (EscortFightOrGo != null)
        {
            EscortFightOrGo(0);
        }
    }
}
