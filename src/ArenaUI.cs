/*
 * Arena screen. It asks for arena data on Start through OnFetchArenaInfo, and RefreshUI later
 * redraws fighters, ranks, buff counters and buttons, team scores, cooldown and health from
 * arenaData. Fighter models come from the actor pool or an asset bundle download and are attached
 * to attachNode slots; the player map keeps each spawned model with its resource name so
 * ClearPlayer can return it to the pool. User actions such as PK, buffs, refresh and leave are
 * passed to the delegates, which must be assigned before they are used. A repeating timer raises
 * displayed health by one per tick until it passes 100.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// One buff button's visuals: pressed and unpressed states, its collider, and a marker for a buff
/// that is already active.
/// </summary>
[Serializable]
public class ArenaButtonNode {
    public GameObject press;
    public GameObject unpress;
    public BoxCollider boxCollider;
    public GameObject selected;
}
public class ArenaUI : UIBase {

    public PlayerNode[] attachNode;
    public ArenaButtonNode[] arenaButton;

    public UILabel arrogance;
    public UILabel anger; //inflame
    public UISlider healthProgressBar;
    public UIRichLabel richLabel;
    public UILabel cd;
    public UILabel mineScore;
    public UILabel minerank;
    public UILabel[] lbteamScore;

    public GameObject refreshpress;
    public GameObject refreshunpress;
    public GameObject refreshboxCollider;

    public ArenaData arenaData;
    /// <summary>
    /// Every spawned fighter model mapped to its model file name, used to return the models to the
    /// pool in ClearPlayer.
    /// </summary>
    public Dictionary<GameObject, string> player= new Dictionary<GameObject,string>();

    public delegate void FetchArenaInfo();
    public FetchArenaInfo OnFetchArenaInfo;
    public delegate void ArenaPK(uint luin);
    public ArenaPK OnArenaPK;
    public delegate void ArenaLeave();
    public ArenaLeave OnArenaLeave;
    public delegate void ArenaUseBuf(int id);
    public ArenaUseBuf OnArenaUseBuf;
    public delegate void ArenaRefresh();
    public ArenaRefresh OnArenaRefresh;


    private TimerProc healthTimer;
    private CostTips costtip;
    
    void Start () {
        base.Start();
        // The delegate is called without a null check, so it must be assigned before Start runs.
        OnFetchArenaInfo();
        InitUI();

        // The mask is moved to x = 0, and its collider centre is shifted by the panel's own x
        // offset to make up for the panel not being centred; mask clicks go to ShieldCloseEvent,
        // which does nothing.
        if(beMaskWin) {
            maskWin.target = gameObject;
            maskWin.functionName = "ShieldCloseEvent";
            var pos = maskWin.transform.localPosition;
            pos.x=0;
            maskWin.transform.localPosition = pos;
            var col= UnGfx.FindNode(transform, "UIMask(Clone)");
            GameObject obj=col.gameObject;
            var boxcol = obj.GetComponent<BoxCollider>();
            var centver = boxcol.center;
            centver.x -= transform.localPosition.x;
            boxcol.center = centver;
        }
    }

    void ShieldCloseEvent() {
    }

    void InitUI() {
        // All eight buff buttons start disabled until RefreshBufButton sees arena data;
        // arenaButton needs at least eight entries.
        SetButtonEnable(0, false, false);
        SetButtonEnable(1, false, false);
        SetButtonEnable(2, false, false);
        SetButtonEnable(3, false, false);
        SetButtonEnable(4, false, false);
        SetButtonEnable(5, false, false);
        SetButtonEnable(6, false, false);
        SetButtonEnable(7, false, false); 
    }

    void ArenaClose() {
        StartCoroutine(IsClose());
    }
    
    IEnumerator IsClose() {
        MessageBox mb = MessageBox.Create(MsgBoxBtn.Both);
        mb.Text="确定要退出擂台?";
        // The dialog runs modally, then the loop waits frame by frame until the user picks a
        // button; only OK closes the screen and reports leaving.
        yield return StartCoroutine(mb.DoModel());
        while(mb.status == MsgBoxClick.None) yield return null;
        if(mb.status == MsgBoxClick.Ok) {
            Close();
            OnArenaLeave();
        }
    }


    public void RefreshUI() {
        RefreshPlayer();
        RefreshRankInfo();
        RefreshBuf();
        RefreshTeamScore();
        RefreshTime(arenaData.pkcd);
        RefreshBufButton();  
        RefreshHealth(arenaData.health);
    }

    public void RefreshRankInfo() {
        mineScore.text=arenaData.point.ToString();
        minerank.text = string.Format("{0} 第{1}", arenaData.GetTeamName((TeamType)arenaData.group),arenaData.rank);
    }

    //////arena refresh function///////
    public void RefreshBuf() {
        // Both counters are shown out of a fixed maximum of 100.
        arrogance.text = string.Format("{0}/{1}", arenaData.energy,100);
        anger.text = string.Format("{0}/{1}", arenaData.angry, 100);
    }

    public void RefreshBufButton() {
        for(int i=0; i<arenaData.bufs.Length; i++) {
            // A buf value of 0 means the buff is not active. Buttons 0 to 3 cost energy and the
            // others cost anger, each needing at least 25: with energy 30, buttons 0 to 3 are
            // enabled. Active buffs are shown selected and locked.
            bool bbuf = arenaData.bufs[i]==0 ? true : false;
            bool bprice=false;
            if(i<=3) {
                bprice = arenaData.energy >= 25;
            } else {
                bprice = arenaData.angry >= 25;
            }
            if(bbuf) {
                SetButtonEnable(i, bprice, false);
            } else {
                SetButtonEnable(i, true, true);
            }
        }
    }

    //////////actor show function////////////////
    IEnumerator LoadPlayer(string resPath , int idx) {
        string resname=UnGfx.GetFileName(resPath);
        // A missing local file is only logged here; the download happens in DownLoadActor.
        if(!DownLoad.FileExists(resname)) {
            Debugger.Log("DownLoad From www "+resname);
        }
        yield return StartCoroutine(DownLoadActor(resname,idx));
    }
    IEnumerator DownLoadActor(string resname,int idx) {
        // A pooled actor is reused and reset when one is free; otherwise the bundle is downloaded,
        // its main asset is instantiated and the copy is registered with the pool.
        GameObject obj=GameObjectPool.AllocateNormalActor(resname);
        if(obj!=null) {
            obj.transform.transform.localPosition = Vector3.zero;
            obj.transform.transform.localScale =Vector3.one;
            obj.transform.localRotation=new Quaternion(0,0,0,0);
            SetPlayerNode(obj.transform, idx);
            yield break;
        }
        WWW www = DownLoad.Load(resname);
        yield return www;
        AssetBundle bundle = www.assetBundle;
        
        obj = bundle.mainAsset as GameObject;
        GameObject role = UnityEngine.Object.Instantiate(obj) as GameObject;
        GameObjectPool.CacheObject(role,resname,GOPoolType.NormalActor);
        SetPlayerNode(role.transform, idx);
    }

    public void SetPlayerNode(Transform role,int idx) {
        // Indexes beyond the available slots are dropped without showing the fighter.
        if(idx >= attachNode.Length) {
            return ;
        }
        StringBuilder sb=new StringBuilder();
        UnGfx.DisableRoleParticle(role);
        // Layer 9 is set on the whole hierarchy so the model renders with this UI.
        NGUITools.SetLayer(role.gameObject, 9);
        UnGfx.Attach(attachNode[idx].node, role);
        // The trail is turned off one frame later, after the freshly attached model has been set
        // up.
        StartCoroutine(DisableNode(role.gameObject));
        ArenaFighteInfo info= arenaData.fighters[idx];
        attachNode[idx].power.text = string.Format("战力 {0}",info.fc);
        // The name is wrapped in the fighter's nation colour, and the closing [-] ends the NGUI
        // colour tag; status 0, 1 and 2 add a waiting, fighting or left tag.
        sb.Append(QualityColor.nationColor[info.nation]);
        ActorResource res = UnGfx.GetMapValue<ActorResource>(arenaData.actorTable, info.resid);
        string path = UnGfx.GetFileName(res.model);
        // Recording the model here lets ClearPlayer return it to the pool with the same resource
        // name.
        player.Add(role.gameObject, path);          
        switch(info.status) {
            case 0:
                sb.Append("[待]");
            break;
            case 1:
                sb.Append("[战]");
            break;
            case 2:
                sb.Append("[离]");
            break;
        }
        sb.Append(info.name);
        sb.Append("[-]");
        attachNode[idx].actorName.text = sb.ToString();
        attachNode[idx].team.text = string.Format("{0} {1}", arenaData.GetTeamName((TeamType)info.group), info.rank);
        // The slot index is stored as click data so that OnClickPlayer receives which fighter was
        // pressed.
        attachNode[idx].msg.data = idx;
        attachNode[idx].boxCollider.enabled = true;
    }
    IEnumerator DisableNode(GameObject player) {
        yield return null;
        DisableNodeImpl(player, "Trail");
    }
    void DisableNodeImpl(GameObject obj,string name) {
        
        // Searches depth first; a matching direct child is deactivated and the rest of that level
        // is skipped, while subtrees of earlier siblings have already been searched.
        foreach(Transform val in obj.transform) {
            if(val.name==name) {
                NGUITools.SetActive(val.gameObject,false);
                return;
            }
            DisableNodeImpl(val.gameObject, name);
        } 
    }
    ////////////////////

    void OnChange() {
        // The refresh button stays disabled until SetRefreshButton(true) is called from elsewhere.
        SetRefreshButton(false);
        OnArenaRefresh();
    }

    IEnumerator IsRefresh() {
        costtip = CostTips.Create();
        // Confirmation shows a fixed coin cost of 100; on OK the checkbox state is kept in
        // arenaData before the refresh request.
        costtip.Text = string.Format("x{0}",100);
        costtip.SetIcon(MoneyType.Coin);
        yield return StartCoroutine(costtip.DoModel());
        while(costtip.status==MsgBoxClick.None) yield return null;
        if(costtip.status==MsgBoxClick.Ok) {
            arenaData.isChecked = costtip.ischecked;
            SetRefreshButton(false);
            OnArenaRefresh();
        }
    }
    public void CloseCostTips() {
        if(costtip!=null) {
            costtip.Close();
            costtip = null;
        }
    }

    //player
    public void RefreshPlayer() {
        ClearPlayer();
        for(int i= 0; i< arenaData.fighters.Length; i++) {
            ActorResource res = UnGfx.GetMapValue<ActorResource>(arenaData.actorTable, arenaData.fighters[i].resid);
            StartCoroutine(LoadPlayer(res.model,i));
        }
    }

    public void ClearPlayer() {
        foreach(KeyValuePair<GameObject, string> pr in player) {
            // Models go back to the pool before labels and the map are cleared, so RefreshPlayer
            // can reload without duplicate keys in player.
            GameObjectPool.GcActor(pr.Key,pr.Value,GOPoolType.NormalActor);
        }
        ClearUI();
        player.Clear();
    }

    void ClearUI() {
        foreach(PlayerNode p in attachNode) {
            p.power.text = string.Empty;
            p.team.text = string.Empty;
            p.actorName.text = string.Empty;
        }
    }

    public void SetButtonEnable(int id,bool benable, bool bselectd) {
        // A selected button is shown pressed with its marker and cannot be clicked; otherwise
        // benable controls both the visual and the collider.
        if(bselectd) {
            arenaButton[id].boxCollider.collider.enabled = false;
            NGUITools.SetActive(arenaButton[id].press, true);
            NGUITools.SetActive(arenaButton[id].unpress, false);
            NGUITools.SetActive(arenaButton[id].selected.gameObject, true);
        } else {
            arenaButton[id].boxCollider.collider.enabled = benable;
            NGUITools.SetActive(arenaButton[id].press, benable);
            NGUITools.SetActive(arenaButton[id].unpress, !benable);
            NGUITools.SetActive(arenaButton[id].selected.gameObject, false);
        }
    }


    void OnClickPlayer(int id) {
        // Clicks before any fighter data arrives are ignored.
        if(arenaData.fighters.Length==0) {
            return;
        }

        if(arenaData.fighters[id].status==1) {//正在战斗
            MessageBox box=MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "对方在战斗冷却中";
            return;
        }
        if(arenaData.fighters[id].status == 2) {//离开擂台
            MessageBox box=MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "对方已经离开擂台";
            return;
        }
        if(arenaData.pkcd>0) {//cd
            MessageBox box=MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "您还在战斗冷却中";
            return;
        }

        // The slot's collider is disabled before the request so the same fighter cannot be
        // challenged twice while it is pending.
        attachNode[id].boxCollider.enabled=false;
        OnArenaPK(arenaData.fighters[id].uin);
    }

    public void SetAngerVal(int num) {
        num = Math.Max(0, num);
        anger.text = string.Format("{0}/100", num);
    }
    public void SetArrogance(int num) {
        num = Math.Max(0, num);
        arrogance.text = string.Format("{0}/100", num);
    }

    //health
    public void RefreshHealth(int val) {
        // Values are capped at 100 and scaled to the slider range: 75 gives 0.75.
        val=Math.Min(100,val);
        healthProgressBar.sliderValue= (float)(val*0.01);
    }
    public void BeginBloodTimer() {
        // Only one health timer exists at a time; repeated calls while it runs do nothing.
        if(healthTimer == null) {
            healthTimer = new TimerProc(1000, OnHealthRefresh, true);
            Timer.Instance.Add(healthTimer);
        }
    }
    public void EndBloodTimer() {
        if(healthTimer == null) return;
        Timer.Instance.Remove(healthTimer);
        healthTimer = null;
    }
    void OnHealthRefresh ( object obj) {
        // Health is raised before display; from 100 the next tick stores 101, still shows a full
        // bar, and then stops the timer.
        RefreshHealth(arenaData.health+=1);
        if(arenaData.health>100) {
            EndBloodTimer();
        }
    }

    public void RefreshTime(int val) {
        // Negative cooldowns are shown as zero.
        val = Math.Max(0,val);
        cd.text = UnixTime.ConvertoStringTime(val);;
    }

    void OnBufButtonClick(int id) {
        int type=0;
        // Ids 0 to 3 are energy buffs and higher ids are anger buffs, matching RefreshBufButton's
        // 25-point cost.
        if(id<=3) {
            type=0;
        } else {
            type=1;
        }
        if(type==0 &&  arenaData.energy<25) {//energy
            return;
        }
        if(type==1 && arenaData.angry<25) {//angry
            return;
        }
        // The button is disabled before the request and stays disabled until RefreshBufButton runs
        // again.
        SetButtonEnable(id,false,false);
        OnArenaUseBuf(id);
    }


    public void RefreshTeamScore() {
        // Labels are filled by group index, so lbteamScore must have at least as many entries as
        // groupPoint.
        if(arenaData.groupPoint == null) return;
        for(int i = 0; i< arenaData.groupPoint.Length; i++) {
            lbteamScore[i].text = arenaData.groupPoint[i].ToString();
        }
    }

    public void ShowText(bool bshow) {
        richLabel.ShowText(bshow);
    }
    public void SetRefreshButton(bool benable) {
        refreshboxCollider.collider.enabled=benable;
        NGUITools.SetActive(refreshpress, benable);
        NGUITools.SetActive(refreshunpress, !benable);
    }

    void OnPressPanel() {
        if(richLabel) {
            richLabel.OnPressPanel();
        }
    }
    void OnReleasePanel() {
        if(richLabel) {
            richLabel.OnReleasePanel();
        }
    }

}
