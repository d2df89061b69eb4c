/*
 * Drives a non-player figure on the map. It shows a name label, spawns at a random world node and,
 * every five seconds, has a one-in-seven chance of sending its PlayMaker FSM toward another random
 * node. Reset can be called again later to reuse the figure with a new name, rank and
 * intelligence.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;

public class RobotPlayer : MonoBehaviour {

    public PlayMakerFSM fsm;

    public string actorName;

    public float intelligence;

    public string path;

    public string rank;

    UILabel3D uiName;

    float time;

    Transform world;

    FsmGameObject target;

    bool isStart;

    void Start()
    {
        target = fsm.FsmVariables.GetFsmGameObject("target");

        UnGfx.ClearTrail(transform);

        time = 0;

        isStart = true;

        Reset(actorName, intelligence, rank);
    }

    public void Reset(string name, float intel, string rank)
    {
        // Calls made before Start are ignored; Start then runs Reset with the inspector values.
        if (!isStart)
        {
            return;
        }
        
        this.rank = rank;
        
        gameObject.name = name;
        actorName = name;
        intelligence = intel;
        time = 0;

        SetUI();

        SetPos();
    }

    public void SetUI()
    {
        // The label is created and attached to the "Name" child only once; later calls update just
        // its text and colour.
        if (uiName == null)
        {
            uiName = UIBase.CreateUI<UILabel3D>("Prefabs/UI/UILabel3D");

            uiName.followNode = transform.FindChild("Name");
            uiName.deltaPos = Vector3.zero;
        }
        
        var cvar = CVar.GetSafeCvar("hideTitle", false);

        if (rank != string.Empty && !cvar.Boolean)
        {
            uiName.label.supportEncoding = true;

            var qua = QualityColor.GetNameEncodeColor(intelligence);
            uiName.label.text = string.Format("{0}{1}{2}[-]", rank, qua, actorName);
        }
        else
        {
            uiName.label.supportEncoding = false;
            uiName.label.text = actorName;
            uiName.label.color = QualityColor.GetPlayerColor(intelligence);
        }
    }

    public void CloseUI()
    {
        if (uiName != null)
        {
            uiName.Close();
            uiName = null;
        }

        // Setting the timer to -60 delays the next random move check to about 65 seconds instead
        // of 5.
        time = -60;
    }

    void OnDestroy()
    {
        CloseUI();   
    }

    void SetPos()
    {
        var spawn = WorldMgr.Instance.GetRandPos();

        world = WorldMgr.Instance.world.transform;

        Transform node = UnGfx.FindNode(world, spawn);

        if (node != null)
        {
            Vector3 v = node.position + new Vector3(0, 0, 1.2f);
            v.y = transform.position.y;

            transform.position = v;
        }
        else
        {
            Debugger.LogWarning("Robot role not find spawn pos: " + spawn);
        }
    }

    public void RandMove()
    {
        // The int overload excludes the upper bound, so rand is from 1 to 7 and only 1 goes on: a
        // one-in-seven chance per check.
        int rand = UnityEngine.Random.Range(1, 8);

        if (rand > 1)
        {
            return;
        }

        string pos = WorldMgr.Instance.GetRandPos();

        // Uses the world stored by SetPos.
        Transform node = UnGfx.FindNode(world, pos);

        if (node != null)
        {
            target.Value = node.gameObject;
            fsm.SendEvent("Target Set");
        }
    }

    void Update()
    {
        time += Time.deltaTime;

        if (time >= 5.0f)
        {
            time = 0;
            RandMove();
        }
    }
}
