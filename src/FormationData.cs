/*
 * Keeps the party's formation state: posMap maps each player id to a slot. It also looks up
 * BattleFormation config rows by id, by name and level, and by slot property. InitPos loads slots
 * from ActorManager's player list, the Add, Set and Remove methods edit them, and LoadPlayerPos
 * writes them back to each PlayerData. Missing entries give -1 or null rather than throwing.
 */
using System;
using System.Collections.Generic;

public class FormationGird
{
    public int girdX;
    public int girdY;
    public int pos;
}
public class FormationData
{
    public const int maxPos = 9;
    public const int maxLevel = 9;
    //阵位置
    public Dictionary<int, int> posMap = new Dictionary<int, int>();
    //开启阵法个数
    public List<int> formationID = new List<int>();

    public const int maxActivePos = 5;
    public Dictionary<int, BattleFormation> formationInfos;
    public int curseleteFormation = 0;

    public FormationData()
    {
        formationInfos = TableMgr.Instance.GetConfig<BattleFormation>();
        // This assigns ActorManager's list reference, so both share one list and the empty
        // initializer list is replaced.
        formationID = ActorManager.Instance.formationId;
    }
    /// <summary>
    /// 创建主角加载玩家信息，初始化设置位置
    /// </summary>
    public void InitPos()
    {
        // Cleared first so ids of players no longer in the list do not remain. If an id repeats,
        // the indexer keeps the last slot.
        posMap.Clear();
        foreach (PlayerData data in ActorManager.Instance.playerList)
        { 
         int id = data.id;
         int pos = data.pos;
         posMap[id] = pos;
        }
    }
    public int GetPlayerPos(int id)
    {
        int pos;
        // An unknown id is logged and returns -1.
        if (posMap.TryGetValue(id, out pos))
        {
            return pos;
        }
        Debugger.LogError("player do not have pos,playerId :" + id);
        return -1;
    }
    /// <summary>
    /// 玩家退出地图时加载位置信息
    /// </summary>
    public void LoadPlayerPos()
    {

        // Any player missing from posMap is written back with pos -1.
        foreach (PlayerData data in ActorManager.Instance.playerList)
        { 
         int id = data.id;
         data.pos = GetPlayerPos(id);

        }
    }
    public void AddPlayerPos(int id, int pos)
    {

        // Duplicates are refused with an error log. SetPlayerPos adds or overwrites instead.
        if (posMap.ContainsKey(id))
        {
            Debugger.LogError("player is already exist,id is:" + id);
            return;
        }
        posMap.Add(id, pos);
    }
    public void RemovePalyerPos(int id)
    {
        if (posMap.ContainsKey(id))
            posMap.Remove(id);
    }
    public void SetPlayerPos(int id, int pos)
    {
        posMap[id] = pos;
    }
    public bool IsPlayerPosed(int id)
    {
        int pos = -1;
        // True only when an entry exists and its slot is 0 or more, so an entry of -1 counts as
        // unplaced.
        return posMap.TryGetValue(id, out pos) && pos >= 0;
    }
    /// <summary>
    /// 根据阵名称和等级找对应Id
    /// </summary>
    /// <param name="name"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public int GetFormationID(string name, int level)
    {
        // Linear scan that returns the first key whose name and level both match, or -1 if none
        // does.
        foreach (KeyValuePair<int, BattleFormation> kv in formationInfos)
        {

            BattleFormation form = kv.Value;
            int id = kv.Key;
            string formName = form.name;
            int formLevel = form.level;
            if (formName.Equals(name) && formLevel == level)
            {
                return id;

            }

        }
        return -1;
    }
    /// <summary>
    /// 根据阵Id获取当前阵信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public BattleFormation GetFormation(int id)
    {
        BattleFormation info = null;
        formationInfos.TryGetValue(id, out info);
        return info;
    }

    /// <summary>
    /// 根据阵ID和位置获取对应阵属性加成
    /// </summary>
    /// <param name="id"></param>
    /// <param name="npos"></param>
    /// <returns></returns>
    public int[] GetPosEffect(int id, int npos)
    {
        // Returns null both for an unknown formation id and for a slot that has no property row.
        if (formationInfos.ContainsKey(id) == true)
        {
            BattleProperty proper = GetBattleProperty(id, npos);
           
            if (proper == null)
            {
                return null;
            }
            return proper.effect;
            
        }
        return null;
    }
    /// <summary>
    /// 根据阵ID和位置获取对应阵属性加成率
    /// </summary>
    /// <param name="id"></param>
    /// <param name="npos"></param>
    /// <returns></returns>
    public float[] GetPosPrecent(int id, int npos)
    {
        if (formationInfos.ContainsKey(id) == true)
        {
            BattleProperty proper = GetBattleProperty(id, npos);
           
            if (proper == null)
            {
                return null;
            }
            return proper.precent;
            
        }
        
        return null;
    }

    public BattleProperty GetBattleProperty(int id,int pos)
    {
        BattleProperty pro = null;
        BattleFormation form;
        if (formationInfos.TryGetValue(id, out form))
        {
            BattleProperty[] propers = form.propertys;
            // Array.Find returns the first property whose pos equals the slot, or null when none
            // matches.
            pro = Array.Find<BattleProperty>(propers, delegate(BattleProperty p) { return (p.pos == pos) ; });
        }
        return pro;
    }
}
