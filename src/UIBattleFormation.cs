/*
 * Runs a two-tab formation screen: one tab lists formations to pick and upgrade, the other lists
 * players to assign to the chosen formation's slots, with their models shown on grid positions.
 * Rows are spawned from the "fPool" pool and report clicks back through UIButtonIntProxy to the
 * On...Click methods. Slot assignments live in the FormationData given to SetFomationData, which
 * must happen before Start. currentPos, activePos and posItems hold the shared slot state. Saving
 * and upgrading are raised as the OnStudyClick and OnUpgradeClick events, and the outer code
 * reports completion through UpdateFormationData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;

public class UIBattleFormation : UIBase {

    public UILabel[] labelNodes;
    public UITable tabNode;
    public PosItem[] posItems;
    public TabPage[] tabItems;
    public SelectItem[] seleteItems;
    public FormationButtonNode[] buttonNode;
    public AudioClip[] audioClip;
    public Transform sortBackNode;
    public Transform seleteformationFrame;
    public Transform sortFrame;
    public Transform posNode;

    const int maxActivePos = 5;
    List<PlayerData> playerList;
    SpawnPool itemPool;
    int curTabindex;
    /// <summary>
    /// Free slot numbers, 1-based, so slot n refers to currentPos[n - 1]; kept sorted so
    /// SetPlayerPos fills the lowest free slot first.
    /// </summary>
    List<int> activePos = new List<int>();
    /// <summary>
    /// Sort-tab rows keyed by player id; rebuilt by InitSortData and cleared in ResetSortData.
    /// </summary>
    Dictionary<int, SortItem> sortNode = new Dictionary<int, SortItem>();
    Dictionary<int, BattleFormation> formationInfos = new Dictionary<int, BattleFormation>();
    /// <summary>
    /// Model transforms whose particles were already turned off, so DisablePsys does this once per
    /// object even when a pooled model is placed again.
    /// </summary>
    Dictionary<Transform, bool> roleParticle = new Dictionary<Transform, bool>();
    /// <summary>
    /// Placed model objects mapped to the resource name they were loaded from, which GameObjectPool
    /// needs to take them back.
    /// </summary>
    public Dictionary<GameObject, string> cachPlayer = new Dictionary<GameObject, string>();
    FormationData formationData;
    string[] posIconName = { "ui_zhenfa_zi_01", "ui_zhenfa_zi_02", "ui_zhenfa_zi_03", "ui_zhenfa_zi_04", "ui_zhenfa_zi_05" };
    List<int> formationID = new List<int>();
    /// <summary>
    /// Maps slot index 0 to 4 to the grid position number 1 to 5 used by the current formation;
    /// posItems is indexed by that number minus one, and 0 marks a slot with no grid.
    /// </summary>
    int[] currentPos = new int[] { 0, 0, 0, 0, 0 };

    /// <summary>
    /// Per-slot prefixes for the description built in SetFormationDescription, indexed by slot.
    /// </summary>
    string[] locationName = new string[] { "阵位一:", "阵位二:", "阵位三:", "阵位四:", "阵位五:"};
    public event OnReqStudy OnStudyClick;
    public event OnReqFormation OnUpgradeClick;

    protected override void Start()
    {
        base.Start();
        playerList = ActorManager.Instance.playerList;
        // Sorts ActorManager's own list in place, since playerList is the same List reference.
        playerList.Sort(SortPlayerByID);
        formationID = ActorManager.Instance.formationId;
        // formationData has to be set through SetFomationData before Start runs, as it is
        // dereferenced here.
        formationInfos = formationData.formationInfos;
        PoolManager.Pools.TryGetValue("fPool", out itemPool);
		InitUI();
    }

    /// <summary>
    /// Ascending id order: for ids 3 and 7 it returns -4, so 3 sorts first.
    /// </summary>
    int SortPlayerByID(PlayerData left, PlayerData right)
    {
        return left.id - right.id;
    }

    public void SetFomationData(FormationData data)
    {
        formationData = data;
    }

    void InitUI()
    {
        InitSeleteData();
        // The select tab starts active, so its tab button is lit and the sort one reset.
        SetBtnHlightState((int)ButtonType.Selete);
        SetBtnNormalState((int)ButtonType.Sort);
        tabNode.Reposition();
    }

    void InitSeleteData()
    {
        int nNum = formationID.Count;
        seleteItems = new SelectItem[nNum];
        Transform item = itemPool.prefabs["seleteItem"];
        for (int i = 0; i < nNum; i++)
        {
            var fInfo = formationData.GetFormation(formationID[i]);
            int level = fInfo.level;
            Transform node = itemPool.Spawn(item);
            UIButtonIntProxy proxy = node.GetComponent<UIButtonIntProxy>();
            proxy.target = gameObject;
            // The proxy hands back the list index i, not the formation id; curseleteFormation
            // holds the same kind of index.
            proxy.data = i;
            proxy.functionName = "OnSeleteItemClick";
            FormationSelect fSelect = node.GetComponent<FormationSelect>();
            fSelect.formationName.text = fInfo.name;
            fSelect.level.text = level.ToString();
            SetUITexIcon(fSelect.icon, fInfo.iconName);
            seleteItems[i] = new SelectItem();
            seleteItems[i].formationName = fSelect.formationName;
            seleteItems[i].level = fSelect.level;
            seleteItems[i].press = fSelect.back;
            // Rows start unlit; SetCurrentSelectFormation then lights the active one.
            NGUITools.SetActive(seleteItems[i].press, false);
            seleteItems[i].node = node;
            UnGfx.Attach(tabNode.transform, node);
        }
        SetCurrentSelectFormation();
        NGUITools.SetActive(seleteformationFrame.gameObject, true);
        SetSortPanelVisivle(false);
    }

    void InitSortData()
    {
        Transform item = itemPool.prefabs["sortItem"];
        ResetSortData();
        for (int i = 0; i< playerList.Count; i++)
        {
            Transform node = itemPool.Spawn(item);
            UIButtonIntProxy proxy = node.GetComponent<UIButtonIntProxy>();
            proxy.target = gameObject;
            proxy.functionName = "OnSortItemClick";
            FormationSort fSort = node.GetComponent<FormationSort>();
            string iconPath = playerList[i].iconPath;
            SetUITexIcon(fSort.playerIcon, iconPath);
            StringBuilder name = new StringBuilder();
            int iQuality = (int)ActorManager.Instance.CalcQuality(playerList[i].intelligence);
            // The name is wrapped in the quality colour tag and closed by [-], followed by a green
            // level line, all in NGUI colour markup.
            name.Append(QualityColor.colors[iQuality]);
            name.Append(playerList[i].actorName);
            name.Append("[-]\n[00ff00]");
            name.Append("等级:");
            name.Append(playerList[i].level.ToString());
            name.Append("[-]");
            fSort.info.text = name.ToString();
            // A player counts as deployed when its stored pos is 0 or more.
            fSort.state.text = playerList[i].pos >= 0 ? "已出战" : "未出战";
            SortItem sItem = new SortItem();
            sItem.node = node;
            sItem.playerIcon = fSort.playerIcon;
            sItem.posEffect = fSort.posEffect;
            sItem.state = fSort.state;
            sItem.press = fSort.press;
            sItem.unpress = fSort.unpress;
            if (playerList[i].pos < 0)
            {
                sItem.posEffect.text = string.Empty;
            }
            NGUITools.SetActive(sItem.unpress, true);
            NGUITools.SetActive(sItem.press, false);
            CareerType cType = playerList[i].careerType;
            // Careers other than these three keep the prefab's sprite.
            if (cType == CareerType.Tank)
            {
                fSort.careerType.spriteName = "ui_main_professionmark_wei";
            }
            else if (cType == CareerType.Berserker)
            {
                fSort.careerType.spriteName = "ui_main_professionmark_dou";
            }
            else if (cType == CareerType.Priest)
            {
                fSort.careerType.spriteName = "ui_main_professionmark_ce";
            }
            int id = playerList[i].id;
            sortNode[id] = sItem;
            // Sort rows hand back the player id, which OnSortItemClick passes to SetPlayerPos.
            proxy.data = id;
            UnGfx.Attach(tabNode.transform, node);
        }
        // SetCurrentPos has to run before InitPlayerPos, which reads the currentPos and activePos
        // it builds.
        SetCurrentPos();
        NGUITools.SetActive(seleteformationFrame.gameObject, false);
        SetSortPanelVisivle(true);
    }

    void ResetSortData()
    {
        // Clears the row and model lookups and unbinds every grid before the rows are spawned
        // again.
        sortNode.Clear();
        cachPlayer.Clear();
        ResetPosItem();
        // currentPos still holds the previous formation's grids here; their model references are
        // dropped and 0 entries skipped.
        foreach (var item in currentPos)
        {
            if (item <= 0)
            {
                continue;
            }
            var role = posItems[item - 1].role;
            if (role != null)
            {
                posItems[item - 1].role = null;
            }
        }
    }

    void ResetPosItem()
    {
        foreach (var item in posItems)
        {
            // -1 marks a grid with no player, which OnPosItemClick ignores and SetPlayerNode
            // treats as a stale load.
            item.msgButton.data = -1;
            item.attachid = -1;
        }
    }

    void SetCurrentSelectFormation()
    {
        int id = ActorManager.Instance.curFromationid;
        // When ActorManager's current formation is not in formationID, nothing is lit and
        // curseleteFormation keeps its value.
        int index = formationID.FindIndex((int p) => { return p == id; });
        if (index >=0 )
        {
            formationData.curseleteFormation = index;
            int level = formationInfos[id].level;
            bool bCanUpdate = CanUpdate(level);
            SetButtonEnable((int)ButtonStudyType.UpgradeButton, bCanUpdate);
            SetSeleteItemHlight(formationData.curseleteFormation, true);
            SetFormationDescription(id);
        }
    }

    bool SetTabButtonState(int id)
    {
        // Returns false for the tab already shown so a repeated click does not rebuild its rows.
        if (id == curTabindex)
        {
            return false;
        }
        SetBtnNormalState(curTabindex);
        SetBtnHlightState(id);
        curTabindex = id;
        return true;
    }

    public void OnButtonClick(object e)
    {
        // e is the int the tab button's proxy carries, read as a ButtonType value.
        int id = (int)e;
        if (!SetTabButtonState(id))
        {
            return;
        }
        SetCurrentTab(id);
    }

    void SetCurrentTab(int id)
    {
        var btnType = (ButtonType)id;
        switch (btnType)
        {
            case ButtonType.Selete:
                SelectButtonClick(id);
                break;
            case ButtonType.Sort:
                SortButtonClick(id);
                break;
            default:
                break;
        }
    }

    void CloseFormationUI()
    {
		
        // Player id 1 must hold a slot before the screen may close.
        if (!IsMainHeroPosed()) {
			MessageBox box = MessageBox.Create( MsgBoxBtn.Single );
			box.Text = "主角必须在阵位上";
			return;
			}
		
        // The save prompt appears only when the chosen formation differs from the active one or
        // some player's slot changed; otherwise the screen closes directly.
        if (ActorManager.Instance.curFromationid != formationID[formationData.curseleteFormation]
	        || IsPosChanged())
        {
            StartCoroutine(IsSaveFormation());
        }
        else
        {
            Close();
        }
    }

    bool IsMainHeroPosed()
    {
        int pos = formationData.GetPlayerPos(1);
        return pos >= 0;
    }

    public void OnOk()
    {
        if (!IsMainHeroPosed()) {
			MessageBox box = MessageBox.Create( MsgBoxBtn.Single );
			box.Text = "主角必须在阵位上";
			return;
			}
		
        if (ActorManager.Instance.curFromationid != formationID[formationData.curseleteFormation]
	        || IsPosChanged())
        {
            // The fight button stays disabled until the save result arrives as
            // UpdateFormationData(1); if nothing changed, no request is raised.
            SetButtonEnable((int)ButtonStudyType.FightButton, false);
            OnStudyClick(formationID[formationData.curseleteFormation]);                
        }
    }

    bool IsPosChanged()
    {
        bool isChanged = false;
        foreach (var item in playerList)
        {
            // posMap holds the edited slots and item.pos the stored ones; the first difference
            // settles the result.
            int pos = formationData.posMap[item.id];
            if (pos != item.pos)
            {
                isChanged = true;
                break;
            }
        }
        return isChanged;
    }

    IEnumerator IsSaveFormation()
    {
        var mb = MessageBox.Create(MsgBoxBtn.Both);
        mb.Text = "是否保存当前阵型？";
        // DoModel is awaited, then the status is polled each frame until a button is pressed; the
        // screen closes either way, saving first on Ok.
        yield return StartCoroutine(mb.DoModel());
        while (mb.status == MsgBoxClick.None)
            yield return null;

        if (mb.status == MsgBoxClick.Ok)
        {
            OnStudyClick(formationID[formationData.curseleteFormation]);
        }
        Close();
    }

    public void UpdateFormationData(int op)
    {
        // op 1 reports a finished save, op 2 a finished upgrade; other values do nothing.
        if (op == 1)
        {
            SetButtonEnable((int)ButtonStudyType.FightButton, true);
        }
        else if (op == 2)
        {
            // The next level of a formation is stored under its id plus one, e.g. 101 becomes 102,
            // whose level and description are then shown.
            int id = formationID[formationData.curseleteFormation] + 1;
            int level = formationInfos[id].level;
            bool bCanUpdate = CanUpdate(level);
            seleteItems[formationData.curseleteFormation].level.text = level.ToString();
            
            SetFormationDescription(id);
            SetButtonEnable((int)ButtonStudyType.UpgradeButton, bCanUpdate);
            // This check against the active id must run before formationID is overwritten below,
            // or it would compare the new id.
            if (formationID[formationData.curseleteFormation] == ActorManager.Instance.curFromationid)
            {
                ActorManager.Instance.curFromationid = id;
            }
            formationID[formationData.curseleteFormation] = id;
        }
    }

    public void SetButtonEnable(int id, bool bshow)
    {
        // An enabled button shows its press sprite and keeps its collider; a disabled one shows
        // unpress and loses its collider so it takes no clicks.
        NGUITools.SetActive(buttonNode[id].press, bshow);
        NGUITools.SetActive(buttonNode[id].unpress, !bshow);
        buttonNode[id].collider.enabled = bshow;
    }

    void SelectButtonClick(int id)
    {
        InitSeleteData();
        ClearSortItem();
        curTabindex = id;
        tabNode.Reposition();
    }

    void SortButtonClick(int id)
    {
        formationData.InitPos();
        InitSortData();
        ClearSelectItem();
        InitPlayerPos();
        curTabindex = id;
        tabNode.Reposition();
    }

    void UpgradeClick()
    {
        var fInfo = formationData.GetFormation(formationID[formationData.curseleteFormation]);
        // Level 9 is the top level, matching CanUpdate.
        if (fInfo.level == 9)
        {
            return;
        }
        int nId = formationID[formationData.curseleteFormation] + 1;
        // The remnant count is read back from labelNodes[5], which SetFormationDescription fills
        // from ItemManager, so it has to hold a number.
        int residue = int.Parse(labelNodes[5].text);
        int consume = formationInfos[nId].consume;
        if (residue < consume)
        {
            NGUITools.PlaySound(audioClip[1], 1.0f, 1.0f);
            MessageBox mbox = MessageBox.Create(MsgBoxBtn.Single);
            mbox.Text = "阵法残页不够";
            return;
        }
        // The upgrade button stays disabled until UpdateFormationData(2) reports the result.
        SetButtonEnable((int)ButtonStudyType.UpgradeButton, false);
        OnUpgradeClick(nId);
    }

    #region
    public void OnSeleteItemClick(object e)
    {
        int iseletePress = (int)e;
        if (formationData.curseleteFormation == iseletePress)
        {
            return;
        }
        // The new row is lit before the old one is dimmed; if formationInfos lacks the id, the
        // index still changes but description and upgrade button stay as they were.
        SetSeleteItemHlight(iseletePress, true);
        SetSeleteItemHlight(formationData.curseleteFormation, false);
        formationData.curseleteFormation = iseletePress;
        int id = formationID[formationData.curseleteFormation];
        if (formationInfos.ContainsKey(id))
        {
            int level = formationInfos[id].level;
            bool bup = CanUpdate(level);
            SetButtonEnable((int)ButtonStudyType.UpgradeButton, bup);
            SetFormationDescription(id);
        }
    }

    public void OnSortItemClick(object e)
    {
        int id = (int)e;
        SetPlayerPos(id);
    }

    public void OnPosItemClick(object e)
    {
        int nPos = (int)e;
        // e is the player id bound to the clicked grid, -1 when empty, so values of 0 or less are
        // ignored.
        if (nPos <= 0)
        {
            return;
        }
        RemovePlayerPos(nPos);
    }

    bool IsPosUsed(int pos)
    {
        // True when the slot holding grid pos is not free; a grid absent from currentPos gives
        // slot 0, never in activePos, so it also reads as used.
        int npos = GetPosIndex(pos) + 1;
        var index = activePos.FindIndex((int p) => { return p == npos; });
        return index >= 0 ? false : true;
    }


    void RemovePlayerPos(int playerid)
    {      
        // oldpos is a 0-based slot index, so slot oldpos + 1 is freed and sorted in: with slots 4
        // and 5 free, freeing slot 2 gives 2, 4, 5 and the next player goes to slot 2.
        int oldpos = formationData.GetPlayerPos(playerid);
        if (oldpos < 0)
        {
            return;
        }
        ClearEffectText(playerid);
        UnloadPosPlayer(playerid);
        formationData.SetPlayerPos(playerid, -1);
        activePos.Add(oldpos + 1);
        activePos.Sort();
        SetSortItemHlight(playerid, false);
    }

    void ClearEffectText(int playerid)
    {
        SortItem item = null;
        if (sortNode.TryGetValue(playerid, out item))
        {
            item.posEffect.text = string.Empty;
            item.state.text = "未出战";
        }
    }
    #endregion

    void InitPlayerPos()
    {
        for (int i = 0, n = playerList.Count; i < n; i++)
        {
            // pos is the stored slot index; currentPos turns it into the grid where the model
            // goes.
            int pos = playerList[i].pos;
            if (pos >= 0)
            {
                int npos = currentPos[pos];
                SetPlayerGirds(playerList[i].id, pos, npos);
            }
        }
    }

    void SetPlayerPos( int playeid)
    {
        // Skipped when every slot is taken or the player already holds one.
        if (activePos.Count <= 0
            || formationData.IsPlayerPosed(playeid))
        {
            return;
        }

        // Takes the lowest free slot and maps it to its grid.
        int pos = activePos[0] - 1;
        int npos = currentPos[pos];
        if (npos == 0 || pos < 0)
        {
            return;
        }
        SetPlayerGirds(playeid, pos, npos);
    }

    void SetPlayerGirds(int playerid, int pos, int npos)
    {
        var player = playerList.Find((PlayerData p) => { return p.id == playerid; });
        string resPath = player.prefabPath;

        // Marks the slot taken in formationData and removes its 1-based number from the free list.
        formationData.SetPlayerPos(playerid, pos);
        activePos.Remove(pos + 1);
        // The model loads asynchronously. attachid and data are set before the load starts, as a
        // cached model is placed at once; posItems role is assigned only when the load finishes.
        posItems[npos - 1].attachid = playerid;
        posItems[npos - 1].msgButton.data = playerid;
        StartCoroutine(LoadPosPlayer(npos, resPath));
        SetSortItemHlight(playerid, true);

        // SetPosEffect receives the grid number npos, not the slot index.
        SetPosEffect(playerid, npos, true);
    }

    IEnumerator LoadPosPlayer(int npos, string resPath)
    {
        // Only the file name of the prefab path is used as the resource name; a missing local file
        // is just logged and loading goes on.
        string resname = UnGfx.GetFileName(resPath);
        if (!DownLoad.FileExists(resname))
        {
            Debugger.Log("DownLoad From www " + resname);
        }
        yield return StartCoroutine(DownLoadActor(resname, npos));       
    }

    IEnumerator DownLoadActor(string resName, int npos)
    {
        // A pooled instance is placed in the same frame; otherwise the bundle is downloaded, its
        // main asset instantiated and registered with the pool under the same name.
        var obj = GameObjectPool.AllocateNormalActor(resName);
        if (obj != null)
        {
            SetPlayerNode(obj.transform, npos, resName);
            yield break;
        }
        WWW www = DownLoad.Load(resName);
        yield return www;
        var bundle = www.assetBundle;
        obj = bundle.mainAsset as GameObject;
        GameObject role = Instantiate(obj) as GameObject;
        GameObjectPool.CacheObject(role, resName, ObjectFlag.CacheActor);
        SetPlayerNode(role.transform, npos, resName);
    }

    void SetPlayerNode(Transform role, int npos, string resName)
    {
        int attached = posItems[npos - 1].attachid;
        var owner = playerList.Find((PlayerData p) => { return p.id == attached; });
        // By the time a load finishes the grid may be empty, bound to a player with another
        // prefab, or already hold a model; the new model then goes back to the pool, e.g. a player
        // removed before its bundle arrives finds no owner.
        if (owner == null || UnGfx.GetFileName(owner.prefabPath) != resName || posItems[npos - 1].role != null)
        {
            GameObjectPool.GcActor(role.gameObject, resName, ObjectFlag.CacheActor);
            return;
        }
        DisablePsys(role);
        Transform posNode = posItems[npos - 1].playerNode;
        posItems[npos - 1].role = role;
        // Layer 9 and reset local position and scale are applied before the model is attached
        // under the grid's player node.
        NGUITools.SetLayer(role.gameObject, 9);
        role.localPosition = Vector3.zero;
        role.localScale = Vector3.one;
        role.localRotation = new Quaternion(0, 0, 0, 0);
        // Recorded so UnloadPosPlayer and UnloadAllPlayer can return it to the pool under its
        // resource name.
        cachPlayer.Add(role.gameObject, resName);
        UnGfx.Attach(posNode, role);
        StartCoroutine(DisableNode(role.gameObject));
    }

    IEnumerator DisableNode(GameObject player)
    {
        // Waits one frame before hiding the Trail child.
        yield return null;
        DisableNodeImpl(player, "Trail");
    }

    void DisablePsys(Transform node)
    {
        bool value = false;
        // Keyed by transform, so a model taken from the pool again skips the particle call.
        if (!roleParticle.TryGetValue(node, out value))
        {
            roleParticle.Add(node, true);
            UnGfx.DisableRoleParticle(node);
        }
    }

    void SetPosEffect(int playerid, int pos, bool bshow)
    {
        int formationid = formationID[formationData.curseleteFormation];
        // effect and precent are parallel arrays for that formation and grid; the state reads
        // deployed even when either is null.
        int[] effect = formationData.GetPosEffect(formationid, pos);
        float[] precent = formationData.GetPosPrecent(formationid, pos);
        sortNode[playerid].state.text = "已出战";
        if (effect == null || precent == null)
        {
            return;
        }
        StringBuilder str = new StringBuilder();
        // Each effect becomes "name:+x%" in green on its own line; effects of 5 and 10 percent
        // give two lines with no trailing newline.
        for (int i = 0; i < effect.Length; i++)
        {
            int id = effect[i];
            float per = precent[i];
            string name = ActorProperty.GetPropertyName(id);
            str.Append(name);
            str.Append("[00ff00]");
            str.Append(":");
            str.Append("+");
            str.Append(per.ToString());
            str.Append("%");
            str.Append("[-]");
            if (i != effect.Length - 1)
            {
                str.Append("\n");
            }
        }
        sortNode[playerid].posEffect.text = str.ToString();
    }

    void UnloadPosPlayer(int playerid)
    {
        // Clearing attachid here also makes an unfinished load for this player be discarded in
        // SetPlayerNode.
        int index = Array.FindIndex(posItems, (PosItem p) => { return p.attachid == playerid; });
        if (index < 0)
        {
            return;
        }
        var find = playerList.Find((PlayerData p) => { return p.id == playerid; });
        if (find == null)
        {
            return;
        }
        Transform node = posItems[index].role;
        posItems[index].msgButton.data = -1;
        posItems[index].attachid = -1;
        if (node != null)
        {
            foreach (var item in cachPlayer)
            {
                if (item.Key == node.gameObject)
                {
                    GameObjectPool.GcActor(item.Key, item.Value, ObjectFlag.CacheActor);
                    cachPlayer.Remove(item.Key);
                    posItems[index].role = null;
                    // Returns right after removing the entry, since continuing to enumerate a
                    // Dictionary after it changed throws InvalidOperationException.
                    return;
                }
            }
        }           
    }

    public void UnloadAllPlayer()
    {
        foreach (var item in cachPlayer)
        {
            // A destroyed object compares equal to null in Unity and is only logged; the
            // dictionary is cleared after the loop, not during it.
            if (item.Key == null)
            {
                Debugger.LogWarning(" UIBattleFormation:GameObject named:{0} is null", item.Value);
            }
            else
            {
                GameObjectPool.GcActor(item.Key, item.Value, ObjectFlag.CacheActor);
            }
        }
        cachPlayer.Clear();
    }

    void DisableNodeImpl(GameObject obj, string name)
    {
        if (obj == null)
        {
            return;
        }
        // Depth-first: the first child with the name is hidden and ends the search at that level,
        // while the caller's later siblings are still searched.
        foreach (Transform child in obj.transform)
        {
            if (child.name == name)
            {
                NGUITools.SetActive(child.gameObject, false);
                return;
            }
            DisableNodeImpl(child.gameObject, name);
        }
    }

    void ClearSelectItem()
    {
        foreach (var item in seleteItems)
        {
            // seleteItems keeps the despawned references until InitSeleteData builds a new array.
            itemPool.Despawn(item.node);
        }
    }

    void SetSeleteItemHlight(int id, bool press)
    {
        NGUITools.SetActive(seleteItems[id].press, press);
    }

    void ClearSortItem()
    {
        // Models go back to the pool before rows are despawned; sortNode keeps its entries until
        // ResetSortData.
        UnloadAllPlayer();
        foreach (var item in sortNode)
        {
            item.Value.posEffect.text = string.Empty;
            itemPool.Despawn(item.Value.node);
        }
    }

    void SetSortItemHlight(int id, bool press)
    {
        NGUITools.SetActive(sortNode[id].press.gameObject, press);
        NGUITools.SetActive(sortNode[id].unpress.gameObject, !press);
    }

    void SetCurrentPosVisible(bool bshow)
    {
        foreach (var item in posItems)
        {
            // All grid markers are hidden first, then only grids used by the current formation are
            // set to bshow.
            NGUITools.SetActive(item.parentNode.gameObject, false);
        }
        for (int i = 0; i < currentPos.Length; i++)
        {
            int node = currentPos[i];
            if (node > 0)
            {
                Transform obj = posItems[node - 1].parentNode;
                NGUITools.SetActive(obj.gameObject, bshow);
            }
        }
    }

    void SetFormationDescription(int id)
    {
        if (!formationInfos.ContainsKey(id))
        {
            return;
        }
        BattleProperty[] p = formationInfos[id].propertys;
        if (p == null)
        {
            return;
        }
        string name = formationInfos[id].name;
        labelNodes[0].text = name;
        labelNodes[1].text = formationInfos[id].description;
        // level is the next level, e.g. current level 4 shows 5 with the consume of id + 1; past 9
        // both labels are blank.
        int level = formationInfos[id].level + 1;
        int residue = ItemManager.Instance.GetRemnants();
        StringBuilder posDesp = new StringBuilder();
        // One line per slot: its prefix, then " name+x% " for each effect.
        for (int i = 0; i < p.Length; i++)
        {
            posDesp.Append(locationName[i]);
            if (p[i].effect != null && p[i].precent != null)
            {
                for (int j = 0, k = p[i].effect.Length; j < k; j++)
                {
                    int effect = p[i].effect[j];
                    float percent = p[i].precent[j];
                    string name2 = ActorProperty.GetPropertyName(effect);
                    posDesp.Append(" ");
                    posDesp.Append(name2);
                    posDesp.Append("[0ff000]");
                    posDesp.Append("+");
                    posDesp.Append(percent.ToString());
                    posDesp.Append("%");
                    posDesp.Append("[-]");
                    posDesp.Append(" ");
                }
            }
            posDesp.Append("\n");
        }     
        // Drops the final two characters, which for a last slot with effects are the trailing
        // space and newline.
        posDesp.Remove(posDesp.Length - 2, 2);
        labelNodes[4].text = posDesp.ToString();
        labelNodes[5].text = residue.ToString();
        if (level > 9)
        {
            labelNodes[2].text = string.Empty;
            labelNodes[3].text = string.Empty;
        }
        else
        {
            int nConsume = formationInfos[id + 1].consume;
            labelNodes[2].text = level.ToString();
            labelNodes[3].text = nConsume.ToString();
        }
    }

    bool CanUpdate(int level)
    {
        // Any level below 9 can be upgraded; 9 is the top.
        return level < 9 ? true : false;
    }

    void SetSortPanelVisivle(bool bshow)
    {
        NGUITools.SetActive(sortBackNode.gameObject, bshow);
        // The fight button's parent is shown only together with the sort panel.
        NGUITools.SetActive(buttonNode[(int)ButtonStudyType.FightButton].parentNode, bshow);
        SetCurrentPosVisible(bshow);
    }

    void SetCurrentPos()
    {
        activePos.Clear();
        int id = formationID[formationData.curseleteFormation];
        var posArr = formationInfos[id].propertys;
        // For each slot i, record its grid, give that grid slot i's icon and mark slot i + 1 free;
        // grids 3, 1, 5 give currentPos starting 3, 1, 5, activePos 1, 2, 3, and grid 3 gets the
        // first icon.
        for (int i = 0; i < posArr.Length; i++)
        {
            int pos = posArr[i].pos;
            currentPos[i] = pos;
            posItems[pos - 1].pos.spriteName = posIconName[i];
            activePos.Add(i + 1);
        }
    }

    int GetPosIndex(int pos)
    {
        // Slot index holding grid pos, or -1 when none.
        int index = Array.FindIndex(currentPos, (int p) => { return p == pos; });
        return (index < 0) ? -1 : index;
    }

    void SetBtnNormalState(int id)
    {
        // tabItems is indexed by ButtonType value.
        NGUITools.SetActive(tabItems[id].press.gameObject, false);
        NGUITools.SetActive(tabItems[id].unpress.gameObject, true);
    }

    void SetBtnHlightState(int id)
    {
        NGUITools.SetActive(tabItems[id].press.gameObject, true);
        NGUITools.SetActive(tabItems[id].unpress.gameObject, false);
    }

    /// <summary>
    /// OnUpgradeClick receives the next-level formation id; OnStudyClick receives the selected
    /// formation id to save.
    /// </summary>
    public delegate void OnReqFormation(int id);
    public delegate void OnReqStudy(int id);
}
