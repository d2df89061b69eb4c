/*
 * Runs one fight scene: it loads the fighter models, builds the list of combat rounds and answers
 * the fight FSM's questions about the current round. SimulateActor fills ActorManager's fight
 * lists and starts CreateActors. CreateActors launches one DownLoadActor per fighter, waits until
 * each has started or failed, then calls FightingWorld.GoFighting. SimulateFighting either replays
 * rounds from RecordCombat or runs a local Combat, and it clears IsBattleType, so SimulateActor
 * must run before it for a replay to use the recorded fighters. The query methods read
 * datas[index], which SetIndex moves, and UnLoadAll returns every actor and the map to their
 * pools.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class FightingDataProxy : MonoBehaviour
{
    public CombatData[] datas;
    public int index;
    public PlayMakerFSM fsm;
    private bool bWin;
    /// <summary>
    /// Starts at 1 so the progress bar never divides by zero before CreateActors sets the real
    /// count.
    /// </summary>
    private float totalAct = 1;
    private GameObject template;
    private Dictionary<GameObject, string> obj2Name = new Dictionary<GameObject, string>();
    private List<Actor> actorList = new List<Actor>();
    private bool bLoading;
    /// <summary>
    /// The number of bundle instantiations allowed before Update resets yieldCount; this limits
    /// loading work per frame.
    /// </summary>
    private int maxLoadActors = 2;
    private CVar maxLoads;
    private float progress;
    private int yieldCount;
    /// <summary>
    /// Fighters whose bundle failed to load, so the wait loop in CreateActors can finish without
    /// them.
    /// </summary>
    private HashSet<ActorData> failedActors = new HashSet<ActorData>();
    //UI
    private FightingResult fightUI;
    private SkipUI skip;

    public static FightingDataProxy Instance { get; private set; }

    public FightingDataProxy()
    {
    }

    void Awake()
    {
        Instance = this;
        template = UnGfx.Load("Prefabs/PlayerTemplate") as GameObject;
        CmdTable.RegisterCommand("Busy", Busy);

        maxLoads = CVar.GetSafeCvar("MaxLoads", 2);
        // The MaxLoads cvar is floored at 2 and the floored value is written back to the cvar.
        maxLoads.Integer = maxLoads.Integer < 2 ? 2 : maxLoads.Integer;
        maxLoadActors = maxLoads.Integer;
    }

    void OnDestroy()
    {
        CmdTable.UnRegisterCommand("Busy");
    }

    public bool IsWin()
    {
        return bWin;
    }

    void SimulateFighting()
    {
        index = 0;
        // A battle-type fight replays rounds recorded by the server. Otherwise the fight is
        // simulated locally, and the Wizard may override the result. Either is saved for playVideo
        // while the manager still holds both sides.
        if (ActorManager.Instance.IsBattleType)
        {
            Debugger.Log("FightingDataProxy is battle");
            ActorManager.Instance.IsBattleType = false;
            datas = RecordCombat.Instance.combatList.ToArray();
            bWin = RecordCombat.Instance.bWin;
            RecordCombat.Instance.Save(datas);
            ActorManager.Instance.FightNationOver(bWin);
        }
        else
        {
            Debugger.Log("FightingDataProxy combat");
            Combat combat = new Combat();
            bWin = combat.Run();
            bWin = Wizard.Instance.Fight(bWin);
            datas = combat.combatList.ToArray();
            // The run lowered the fighters' health; the record starts from the health they show
            // until the rounds play, and keeps the result for the replay.
            actorList.ForEach(a => a.data.health = a.CurrentHealth);
            RecordCombat.Instance.bWin = bWin;
            RecordCombat.Instance.Save(datas);
            ActorManager.Instance.FightingOver(bWin);
        }
    }

    void SimulateActor()
    {
        ActorManager mgr = ActorManager.Instance;
        if (mgr.IsBattleType)
        {
            // In a replay, the player's side comes from the recorded right side and the enemies
            // from the recorded left side.
            mgr.fightList = RecordCombat.Instance.rightRecordActor;
            mgr.enemyList = RecordCombat.Instance.leftRecordActor;
        }
        else
        {
            // A local fight rebuilds fightList from players whose pos is not negative; enemyList
            // is used as it already stands.
            mgr.fightList.Clear();
            int count = mgr.playerList.Count;
            for (int i = 0; i < count; i++)
            {
                if (mgr.playerList[i].pos >= 0)
                {
                    mgr.fightList.Add(mgr.playerList[i]);
                }
            }
        }
        mgr.leftNode = this.transform.FindChild("Left");
        mgr.rightNode = this.transform.FindChild("Right");
        //生成所有角色模型
        StartCoroutine(CreateActors());
    }

    IEnumerator CreateActors()
    {
        LoadLevelProgress lp = LoadLevelProgress.Instance;
        lp.label.text = "加载角色";
        lp.bar.sliderValue = 0;
        bLoading = true;
        ActorManager mgr = ActorManager.Instance;
        actorList.Clear();
        failedActors.Clear();
        // At most five of the player's fighters plus all enemies. For example, 7 fighters and 3
        // enemies give count 5 and all 8, and the load cap becomes the smaller of MaxLoads and 8.
        int count = Mathf.Min(mgr.fightList.Count, 5);
        int all = count + mgr.enemyList.Count;
        totalAct = all;
        List<ActorData> startList = new List<ActorData>();
        maxLoadActors = Mathf.Min(maxLoads.Integer, all);

        for (int i = 0; i < count; i++)
        {
            if (mgr.fightList[i].pos >= 0)
            {
                string name = UnGfx.GetFileName(mgr.fightList[i].prefabPath);
                // The existence check only logs; DownLoadActor loads either way.
                if (!DownLoad.FileExists(name))
                {
                    Debugger.Log("DownLoad From www " + name);
                }
                StartCoroutine(DownLoadActor(name, mgr.fightList[i]));
                startList.Add(mgr.fightList[i]);
            }
        }

        foreach (var iter in mgr.enemyList)
        {
            string name = UnGfx.GetFileName(iter.prefabPath);
            if (!DownLoad.FileExists(name))
            {
                Debugger.Log("DownLoad From www " + name);
            }
            StartCoroutine(DownLoadActor(name, iter));
            startList.Add(iter);
        }

        bool noStart = true;
        Debugger.Log("Wait actor start");
        // Polls once per frame until every listed actor reports isStart or is in failedActors.
        while (noStart)
        {
            noStart = false;
            foreach (var data in startList)
            {
                if (!data.isStart && !failedActors.Contains(data))
                {
                    noStart = true;
                    break;
                }
            }
            yield return null;
        }
        // Forcing progress to the total makes the bar read full. The extra frame passes before
        // each actor's UI is reset.
        progress = totalAct;
        startList.Clear();
        bLoading = false;
        yield return null;
        foreach (var iter in actorList)
        {
            iter.ResetUI();
        }
        Debugger.Log("GoFighting");
        FightingWorld.Instance.GoFighting();
    }

    void PreCacheEffects(List<ActorData> actors)
    {
        // Collects the distinct non-zero active skill ids. Each skill's suffer effect is then
        // preloaded once into EffectPool, unless the pool already holds that prefab.
        HashSet<int> set = new HashSet<int>();
        SpawnPool pool = null;
        PoolManager.Pools.TryGetValue("EffectPool", out pool);
        foreach (var actor in actors)
        {
            for (int i = 0; i < actor.activeSkills.Length; i++)
            {
                if (actor.activeSkills[i] != 0)
                {
                    set.Add(actor.activeSkills[i]);
                }
            }
        }
        foreach (var sid in set)
        {
            var skillInfo = SkillManager.GetSkillInfo(sid);
            Debugger.Log("precache effect is {0}", skillInfo.sufferEffects);
            GameObject template = UnGfx.Load(skillInfo.sufferEffects) as GameObject;
            Transform templateTF = template.transform;
            if (pool.GetPrefab(templateTF) == null)
            {
                PrefabPool prefpool = new PrefabPool(templateTF);
                prefpool.preloadAmount = 1;
                pool.CreatePrefabPool(prefpool);
            }
        }
    }

    void AddObj2Name(GameObject go, string name)
    {
        string tmp = null;
        // The first name recorded for an object is kept; later calls leave it unchanged.
        if (!obj2Name.TryGetValue(go, out tmp))
        {
            obj2Name[go] = name;
        }
    }
    //call in GameObjPool
    public void GCActor(GameObject obj)
    {
        string name = null;
        // Returns the object to the pool under its recorded name, then closes the UI of the
        // matching actor.
        if (obj2Name.TryGetValue(obj, out name))
        {
            GameObjectPool.GcFightActor(obj, name);
        }
        var actor = actorList.Find((p) => { return p.gameObject == obj; });
        if (actor != null)
        {
            actor.CloseUI();
        }
    }

    IEnumerator DownLoadActor(string name, ActorData data)
    {
        GameObject obj = null;
        //cache
        var actor = GameObjectPool.AllocateFightActor(name, data);
        // A pooled actor counts toward progress and skips both the download and the throttle.
        if (actor != null)
        {
            progress++;
            AddObj2Name(actor.gameObject, name);
            actorList.Add(actor);
            yield break;
        }
        //fault,load
        var www = DownLoad.Load(name);
        yield return www;
        // The throttle: each load increments yieldCount, and once it reaches maxLoadActors the
        // rest wait here until Update resets it to 0. With a cap of 2, a third finished download
        // waits for the next Update.
        while (yieldCount >= maxLoadActors)
        {
            yield return null;
        }
        yieldCount++;
        AssetBundle bundle = www.assetBundle;
        obj = bundle != null ? bundle.mainAsset as GameObject : null;
        // A failure is recorded and still counted in progress, so the wait loop and the bar can
        // both complete.
        if (obj == null)
        {
            Debugger.LogWarning("FightingDataProxy load actor failed: {0}", name);
            failedActors.Add(data);
            progress++;
            yield break;
        }
        // Combines the player template with the bundle's main asset, attaches the data, and caches
        // the object in the FightActor pool under the bundle name.
        var go = UnGfx.CreateGemini(template, obj);
        actor = go.GetComponent<Actor>();
        actor.data = data;
        GameObjectPool.CacheObject(go, name, GOPoolType.FightActor);
        AddObj2Name(go, name);
        actorList.Add(actor);
        progress++;
    }

    void Update()
    {
        if (bLoading && LoadLevelProgress.Instance != null)
        {
            // Fraction loaded, for example 3 of 8 actors gives 0.375.
            float value = progress / totalAct;
            LoadLevelProgress.Instance.bar.sliderValue = value;

            if (yieldCount >= maxLoadActors)
            {
                yieldCount = 0;
            }
        }
    }

    #region FightingInterface

    public void FightingOver()
    {
        if (fightUI == null)
        {
            // The result UI is created once; later calls only update its win flag.
            fightUI = UIBase.CreateUI<FightingResult>("Prefabs/UI/FightResult", false);
        }
        fightUI.bWin = bWin;
    }

    public int GetTargetCount()
    {
        return datas[index].hurtDatas.Length;
    }

    public HurtData GetHurtData(int pos)
    {
        return datas[index].hurtDatas[pos];
    }

    public void SetIndex(int index)
    {
        this.index = index;
        // When index reaches Wizard.RoundCount, a skip UI is created unless one is already open.
        // Its close handler clears the reference so it can be shown again, and with AutoClick set
        // the result appears at once.
        if (index >= Wizard.Instance.RoundCount && skip == null)
        {
            skip = UIBase.CreateUI<SkipUI>("Prefabs/UI/SkipUI", false);
            skip.OnUIClosed += (obj) => { skip = null; };
            if (Wizard.Instance.AutoClick)
            {
                FightingOver();
            }
        }
    }

    public void SetFinish(GameObject obj)
    {
        // A negative index means there is no current round, and the call is ignored.
        if (index < 0) return;
        CombatData data = datas[index];
        // When the attacker finishes, the round is marked finished, and so is the attacker's own
        // hurt entry if it is among the targets.
        if (obj == data.attack.gameObject)
        {
            data.finish = true;
            HurtData hd = Array.Find(data.hurtDatas, (p) => { return p.target.gameObject == obj; });
            if (hd != null)
            {
                hd.finish = true;
            }
        }
        else
        {
            HurtData hd = Array.Find(data.hurtDatas, (p) => { return p.target.gameObject == obj; });
            if (hd != null)
            {
                hd.finish = true;
            }
            else
            {
                Debugger.LogWarning("FightingDataProxy SetFinish not find target: {0}", obj.name);
            }
        }
    }

    public bool IsPlayerDead(GameObject obj)
    {
        CombatData data = datas[index];
        // An attacker's death comes from the round's effect, a target's from its own hurt entry,
        // and any other object counts as alive.
        if (obj == data.attack.gameObject)
        {
            return data.effect == HurtEffect.Dead;
        }
        HurtData hurt = Array.Find(data.hurtDatas, (p) => { return p.target.gameObject == obj; });
        if (hurt != null)
        {
            return hurt.hurtEffect == HurtEffect.Dead;
        }
        return false;
    }

    public bool IsDodge(GameObject obj)
    {
        CombatData data = datas[index];
        HurtData hurt = Array.Find(data.hurtDatas, (p) => { return p.target.gameObject == obj; });
        if (hurt != null)
        {
            return hurt.act == ActionType.Dodge;
        }
        return false;
    }

    public bool NeedMoveToTarget()
    {
        CombatData data = datas[index];
        ActorData attack = data.attack;
        ActorData hurtTarget = data.hurtDatas[0].target;
        //两边均是远程
        if (attack.gridY < 5 && hurtTarget.gridY < 5)
        {
            return false;
        }

        //两边均是近程
        if (attack.gridY >= 5 && hurtTarget.gridY >= 5)
        {
            return false;
        }

        return true;
    }

    public bool IsAllFinished()
    {
        CombatData data = datas[index];
        if (data == null)
        {
            return true;
        }
        // A round is done when the attacker and every hurt entry have finished. An unfinished
        // attacker that is missing or inactive also counts as done, so a removed attacker cannot
        // stall the round.
        bool flag = data.finish;
        if (flag)
        {
            foreach (var iter in data.hurtDatas)
            {
                flag = flag && iter.finish;
            }
        }
        else
        {
            ActorData attacker = data.attack;
            if (attacker == null || attacker.gameObject == null)
            {
                return true;
            }
            if (!attacker.gameObject.activeSelf)
            {
                return true;
            }
        }
        return flag;
    }
    
    void Busy(params string[] args)
    {
        // Console command that logs which participants of the current round have not yet finished.
        CombatData data = datas[index];
        bool flag = data.finish;
        Debugger.Log("Combat data count is {0}", datas.Length);
        if (!flag)
        {
            Debugger.Log("Attack {0} is busy", data.attack.actorName);
        }
        foreach (var iter in data.hurtDatas)
        {
            if (!iter.finish)
            {
                Debugger.Log("Hurts {0} is busy", iter.target.actorName);
            }
        }
    }

    public bool IsTargetFinished()
    {
        CombatData data = datas[index];
        // Reports only the first target's state.
        return data.hurtDatas[0].finish;
    }

    public string GetCurSkillName()
    {
        CombatData data = datas[index];
        SkillInfo skill = SkillManager.GetSkillInfo(data.skillID);
        return skill.skillName;
    }

    public int GetCurPowerUp()
    {
        CombatData data = datas[index];
        return data.powerUp;
    }

    public GameObject GetSkillEffect()
    {
        CombatData data = datas[index];
        SkillInfo skill = SkillManager.GetSkillInfo(data.skillID);
        return UnGfx.Load(skill.sufferEffects) as GameObject;
    }

    public void OnConfirm()
    {
    }

    #endregion

    void ClearAllActor()
    {
        foreach (var actor in actorList)
        {
            actor.CloseUI();
            GCActor(actor.gameObject);
        }
        actorList.Clear();
    }

    void ClearUIPool()
    {
        SpawnPool pool = null;
        PoolManager.Pools.TryGetValue("UIPool", out pool);
        if (pool)
        {
            pool.ClearAll();
        }
    }

    public void UnLoadAll()
    {
        // Returns the map to its pool and collects all actors, empties the UI pool, and sends
        // FastJump to the FSM. It then destroys the result UI after 0.1 seconds and the skip UI at
        // once.
        GameObject map = FightingWorld.Instance.Map;
        GameObjectPool.GcMap(map, map.name, false);
        ClearAllActor();
        ClearUIPool();
        fsm.SendEvent("FastJump");
        Destroy(fightUI, .1f);
        Destroy(skip);
    }

    public bool GetActorReadyFlag()
    {
        bool flag = true;
        foreach (var actor in actorList)
        {
            // Returns false at the first actor that is not ready; an empty list gives true.
            flag = actor.IsReady();
            if (!flag)
                return false;
        }
        return flag;
    }
}
