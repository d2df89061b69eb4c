/*
 * Keeps the battle formation state and turns formation choices into grid coordinates for both
 * sides. Start must run first: it builds the FormationData, fills the two ten-slot grid tables and
 * subscribes to the server reply and the actor-creation events. Study and upgrade requests go out
 * over the socket. RspFormat applies the reply to ActorManager's current formation, item counts
 * and player data, then refreshes the formation window if one is open. SetPlayerGrids maps each
 * actor's slot through the formation's property table to a grid cell, and CalcPosEffect applies
 * that slot's percentage property multipliers.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;

/**
 * 
 * 战斗阵型管理系统
 */
public class BattleFormationSys : ISystem
{
    /// <summary>
    /// Set by the constructor and cleared in ShutDown, so it is null before construction and after
    /// shutdown.
    /// </summary>
    public static BattleFormationSys Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// The open formation window, or null; Show creates it, and Show(false) or the window's own
    /// close event clears it.
    /// </summary>
    private UIBattleFormation formationUI = null;

    /// <summary>
    /// Own-side grid cells, indexed by the slot number read from a formation's property table; slot
    /// 0 holds (-1,-1) and slots 1 to 9 form a 3x3 block at x 3..5, y 6..8.
    /// </summary>
    public FormationGird[] actorGird = new FormationGird[10];
    /// <summary>
    /// Enemy-side cells for the same slot numbers, mirrored: slot 1 is (5,2) and slot 9 is (3,0),
    /// so the enemy block covers y 0..2.
    /// </summary>
    public FormationGird[] challengerGird = new FormationGird[10];

    private FormationData formationData;
    /// <summary>
    /// Formation id of the last study request; RspFormat reads it when the reply arrives, so a
    /// second request sent before the first reply overwrites it.
    /// </summary>
    private int curStudyfId;
    public int enemyFId;


    public BattleFormationSys()
    {
        Instance = this;
    }

    public void ReqStudy(int id)
    {
        Formation_Req req = new Formation_Req();
        // The request carries five slots; each player uid goes to the slot stored for it in
        // posMap, so slot values must lie in 0..4, and negative values mean the player is not
        // placed and are skipped.
        req.npos = new int[5];
        foreach(KeyValuePair<int,int> pos in formationData.posMap)
        {
            int uid = pos.Key;
            int futPos = pos.Value;
            if(futPos >= 0)
            {
                req.npos[futPos] = uid;
            }
        }
        // op 1 marks a study request; curStudyfId is recorded before the write so the reply
        // handler knows which formation was asked for.
        req.curformation = id;
        req.op = 1;
        curStudyfId = id;
        SocketClient.Instance.Write(req);
    }

    public void ReqUpgrade(int id)
    {
        Formation_Req req = new Formation_Req();
        // op 2 marks an upgrade; only the formation id is sent, no positions.
        req.op = 2;
        req.levelformation = id;
        SocketClient.Instance.Write(req);
    }

    public void RspFormat(object msg)
    {
        Formation_Resp resp = msg as Formation_Resp;
        // On any error the fight and upgrade buttons are re-enabled and the error is shown; the
        // only other state change is the removal done for code 7032.
        if (resp.errno != 0)
        {
            if (resp.errno == 7032)
            {
                // For code 7032 the requested formation id is removed from ActorManager's
                // formationId collection.
                ActorManager.Instance.formationId.Remove(curStudyfId);
            }
            if (formationUI)
            {
                formationUI.SetButtonEnable((int)ButtonStudyType.FightButton, true);
                formationUI.SetButtonEnable((int)ButtonStudyType.UpgradeButton, true);
            }
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        if (resp.op == 1)   //学习
        {
            // A successful study makes the requested formation current and reloads player slots,
            // and the grid cells are recomputed before each player is re-initialised.
            ActorManager.Instance.curFromationid = curStudyfId;
            formationData.LoadPlayerPos();
            SetPlayerGrids(ActorManager.Instance.playerList.ToArray(), ActorManager.Instance.curFromationid, true);

            foreach (PlayerData player in ActorManager.Instance.playerList)
            {
                player.InitData();
            }

            foreach (PlayerData player in ActorManager.Instance.playerList)
            {
                Debugger.Log("{0} Pos:{1}", player.actorName, player.pos);
            }
        }
        else if (resp.op == 2)  //升级
        {
            // Upgrade replies carry item changes, each passed to ItemManager as uid and num; a
            // null list is skipped.
            CosItem[] items = resp.items;
            if (items != null)
            {
                foreach (CosItem item in items)
                {
                    int uid = item.uid;
                    int num = item.num;
                    ItemManager.Instance.ModifyItemNum(uid, num);
                }
            }

            // The formation selected in the window is looked up by index in formationId. If it is
            // the current one, the current id moves to the next id (current 12 becomes 13) and
            // players are re-initialised; upgrading any other formation leaves the current id
            // alone.
            int futFid = ActorManager.Instance.formationId[formationData.curseleteFormation];
            if(futFid == ActorManager.Instance.curFromationid)
            {
                ActorManager.Instance.curFromationid = futFid + 1;

                foreach (PlayerData player in ActorManager.Instance.playerList)
                {
                    player.InitData();
                }
            }
        }

        // Both ops end with a refresh of the open window, and op tells it which action finished.
        if (formationUI)
        {
            formationUI.UpdateFormationData(resp.op);
        }
    }

    public void Start()
    {
        // FormationData must exist before any request, handler or Show call, since all of them
        // dereference it.
        formationData = new FormationData();
        InitFormationPos();
        SocketClient.Instance.AddListener(new Formation_Resp(), RspFormat);
        ActorManager.Instance.OnCreatePlayerOver += OnCreatePlayer;
        ActorManager.Instance.OnCreateChallengerOver += OnCreateChallenger;
    }

    /// <summary>
    /// After the player list is built, slots are reset from formationData and grid cells are
    /// computed for the current formation.
    /// </summary>
    private void OnCreatePlayer(ActorList_Resp resp)
    {
        formationData.InitPos();
        SetPlayerGrids(ActorManager.Instance.playerList.ToArray(), ActorManager.Instance.curFromationid, true);
    }

    private void OnCreateChallenger(int fId)
    {
        // Enemy actors are placed on the challenger grid with the formation id that the event
        // supplies.
        enemyFId = fId;
        SetPlayerGrids(ActorManager.Instance.enemyList.ToArray(), fId, false);
    }

    [UICommandHandler("ShowFormation")]
    public UIBase Show(bool flag)
    {
        // Show(false) closes and forgets the window. Show(true) creates it once, wires its study,
        // upgrade and close events, and returns the same instance on later calls.
        if (!flag)
        {
            if (formationUI != null)
            {
                formationUI.Close();
                formationUI = null;
            }
            return null;
        }

        if (formationUI == null)
        {
            formationUI = UIBase.CreateUI<UIBattleFormation>("Prefabs/UI/UIBattleFormation");
            formationUI.OnStudyClick += this.ReqStudy;
            formationUI.OnUpgradeClick += this.ReqUpgrade;
            formationUI.OnUIClosed += this.OnFormationUClosed;
            formationUI.SetFomationData(this.formationData);
        }

        return formationUI;
    }
    private void OnFormationUClosed(UIBase ui)
    {
        // Runs from the window's close event: it unloads the window's players, then drops the
        // reference so the next Show builds a new window.
        formationUI.UnloadAllPlayer();
        formationUI = null;
    }
    /// <summary>
    /// Unloads the window's players without closing it.
    /// </summary>
    public void OnFormationDestory()
    {
        if (formationUI)
        {
            formationUI.UnloadAllPlayer();
        }
    }

    public void AddPlayerPos(int id, int pos)
    {
        // Pass-through to formationData, so callers do not need to hold it.
        formationData.AddPlayerPos(id, pos);
    }

    public void RemovePlayerPos(int id)
    {
        formationData.RemovePalyerPos(id);
    }

    public void ShutDown()
    {
        if (formationUI)
        {
            formationUI.Close();
        }
        Instance = null;
    }

    /// <summary>
    /// 初始化阵型位置点
    /// </summary>
    private void InitFormationPos()
    {
        InitActorPos();
        InitChallengerPos();
    }

    private void InitActorPos()
    {
        FormationGird pos1 = new FormationGird();
        pos1.girdX = -1;
        pos1.girdY = -1;
        pos1.pos = 0;
        actorGird[0] = pos1;

        FormationGird pos2 = new FormationGird();
        pos2.girdX = 3;
        pos2.girdY = 6;
        pos2.pos = 1;
        actorGird[1] = pos2;


        FormationGird pos3 = new FormationGird();
        pos3.girdX = 4;
        pos3.girdY = 6;
        pos3.pos = 2;
        actorGird[2] = pos3;


        FormationGird pos4 = new FormationGird();
        pos4.girdX = 5;
        pos4.girdY = 6;
        pos4.pos = 3;
        actorGird[3] = pos4;


        FormationGird pos5 = new FormationGird();
        pos5.girdX = 3;
        pos5.girdY = 7;
        pos5.pos = 4;
        actorGird[4] = pos5;


        FormationGird pos6 = new FormationGird();
        pos6.girdX = 4;
        pos6.girdY = 7;
        pos6.pos = 5;
        actorGird[5] = pos6;


        FormationGird pos7 = new FormationGird();
        pos7.girdX = 5;
        pos7.girdY = 7;
        pos7.pos = 6;
        actorGird[6] = pos7;


        FormationGird pos8 = new FormationGird();
        pos8.girdX = 3;
        pos8.girdY = 8;
        pos8.pos = 7;
        actorGird[7] = pos8;


        FormationGird pos9 = new FormationGird();
        pos9.girdX = 4;
        pos9.girdY = 8;
        pos9.pos = 8;
        actorGird[8] = pos9;


        FormationGird pos10 = new FormationGird();
        pos10.girdX = 5;
        pos10.girdY = 8;
        pos10.pos = 9;
        actorGird[9] = pos10;
    }

    private void InitChallengerPos()
    {
        FormationGird pos1 = new FormationGird();
        pos1.girdX = -1;
        pos1.girdY = -1;
        pos1.pos = 0;
        challengerGird[0] = pos1;

        FormationGird pos2 = new FormationGird();
        pos2.girdX = 5;
        pos2.girdY = 2;
        pos2.pos = 1;
        challengerGird[1] = pos2;


        FormationGird pos3 = new FormationGird();
        pos3.girdX = 4;
        pos3.girdY = 2;
        pos3.pos = 2;
        challengerGird[2] = pos3;


        FormationGird pos4 = new FormationGird();
        pos4.girdX = 3;
        pos4.girdY = 2;
        pos4.pos = 3;
        challengerGird[3] = pos4;


        FormationGird pos5 = new FormationGird();
        pos5.girdX = 5;
        pos5.girdY = 1;
        pos5.pos = 4;
        challengerGird[4] = pos5;


        FormationGird pos6 = new FormationGird();
        pos6.girdX = 4;
        pos6.girdY = 1;
        pos6.pos = 5;
        challengerGird[5] = pos6;


        FormationGird pos7 = new FormationGird();
        pos7.girdX = 3;
        pos7.girdY = 1;
        pos7.pos = 6;
        challengerGird[6] = pos7;


        FormationGird pos8 = new FormationGird();
        pos8.girdX = 5;
        pos8.girdY = 0;
        pos8.pos = 7;
        challengerGird[7] = pos8;


        FormationGird pos9 = new FormationGird();
        pos9.girdX = 4;
        pos9.girdY = 0;
        pos9.pos = 8;
        challengerGird[8] = pos9;


        FormationGird pos10 = new FormationGird();
        pos10.girdX = 3;
        pos10.girdY = 0;
        pos10.pos = 9;
        challengerGird[9] = pos10;
    }

    /// <summary>
    /// Does nothing if fid has no entry in formationInfos. Each actor's pos indexes the formation's
    /// property table, and the pos stored there picks the grid cell; bright selects the own-side
    /// table, otherwise the enemy table. Example: actor pos 2 with properties[2].pos = 5 gives
    /// (4,7) when bright and (4,1) when not.
    /// </summary>
    public void SetPlayerGrids(ActorData[] players, int fid, bool bright)
    {
        BattleFormation info = formationData.formationInfos.GetMapValue(fid);
        if (info == null)
        {
            return;
        }

        BattleProperty[] properties = info.propertys;

        foreach (ActorData player in players)
        {
            // Actors with a negative pos keep their previous grid coordinates.
            if (player.pos >= 0)
            {
                int futPos = properties[player.pos].pos;
                if (bright)
                {
                    player.gridX = actorGird[futPos].girdX;
                    player.gridY = actorGird[futPos].girdY;
                }
                else
                {
                    player.gridX = challengerGird[futPos].girdX;
                    player.gridY = challengerGird[futPos].girdY;
                }
            }
        }
    }

    /// <summary>
    /// Applies the current formation's bonuses for the player's slot. Each effect entry names a
    /// property type, and the precent value at the same index is a percentage applied as a multiply
    /// by percent/100; precent 120 multiplies by 1.2. isBase true limits the pass to base-type
    /// properties, and false limits it to the rest.
    /// </summary>
    public void CalcPosEffect(PlayerData data, bool isBase)
    {
        if (data == null)
        {
            return;
        }
        BattleFormation info = formationData.formationInfos.GetMapValue(ActorManager.Instance.curFromationid);
        if (info == null)
        {
            return;
        }

        BattleProperty[] properties = info.propertys;

        int futPos = data.pos;
        if (futPos >= 0)
        {
            BattleProperty futProperty = properties[futPos];

            int[] effect = futProperty.effect;
            float[] precent = futProperty.precent;
            // Missing effect or percent arrays mean no bonus; the arrays are paired by index, so
            // precent must be at least as long as effect.
            if (effect == null || precent == null)
            {
                return;
            }

            for (int i = 0; i < effect.Length; ++i)
            {
                PropertyType type = (PropertyType)effect[i];
                if (isBase)
                {
                    if (data.IsBaseType(type))
                    {
                        float precentValue = (float)(precent[i] * 0.01);
                        data.SetProperty(type, precentValue, Operator.Mul);
                    }
                }
                else
                {
                    if (!data.IsBaseType(type))
                    {
                        float precentValue = (float)(precent[i] * 0.01);
                        data.SetProperty(type, precentValue, Operator.Mul);
                    }
                }
            }
        }
    }
}
