/*
 * Drives the player's avatar on the regional map. On Start it binds the PlayMaker FSM's "target"
 * variable, registers a "MoveTo" console command and a rank-change handler, and then places the
 * avatar at the world's spawn node. Movement works by pointing that variable at a named world node
 * and sending "Target Set" to the FSM. A floating 3D label shows the name and an optional rank,
 * and it is rebuilt when the rank changes. While camera follow is on, Update recentres the camera
 * rig on the avatar each frame, clamped to the map's size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using HutongGames.PlayMaker;

public class RegionalRole : MonoBehaviour {

    public static RegionalRole Instance
    {
        get;
        private set;
    }

    public PlayMakerFSM fsm;

    UILabel3D uiName;

    FsmGameObject target;

	PlayerData player;

    Transform world;

    bool beFollow;

    public void MoveTo(string pos)
    {
        NpcDialogPopupManager.Instance.CloseDialog();

        var node = UnGfx.FindNode(world, pos);

        if (node != null)
        {
            // The FSM reads its "target" variable when it gets "Target Set", so the variable must
            // be set before the event is sent. Names not found under the world are ignored.
            target.Value = node.gameObject;
            fsm.SendEvent("Target Set");
        }
    }

    public void SetCameraFollow(bool flag)
    {
        beFollow = flag;
    }

	void Awake()
	{
		// Set in Awake so that other objects' Start methods can reach the avatar; OnDestroy clears
		// it.
		Instance = this;
	}

	// Use this for initialization
	void Start () 
	{
        Debugger.Log("Create Regional Role");

		player = ActorManager.Instance.GetMainPlayer();

        UnGfx.SetRenderQueue(gameObject, "Custom/TextureOpaque", 2000);

        UnGfx.ClearTrail(transform);

        target = fsm.FsmVariables.GetFsmGameObject("target");

        CmdTable.RegisterCommand("MoveTo", CmdMoveTo);

        ActorManager.Instance.OnRankChanage += OnRankChange;

        Reset();
	}

    public void SetUIName()
    {
		if (uiName == null)
		{
        	uiName = UIBase.CreateUI<UILabel3D>("Prefabs/UI/UILabel3D");

            // Clearing the reference when the label is closed elsewhere lets the next SetUIName
            // call create a fresh one.
            uiName.OnUIClosed += (ui) =>
            {
                uiName = null;
            };

			
		}

		SetPlayerName();
        
        uiName.followNode = transform.FindChild("Name");
        uiName.deltaPos = Vector3.zero;
    }
	
	void SetPlayerName()
	{
		var name = player.actorName;
		var inte = player.intelligence;
		
		var rank = RankSys.Instance.GetRankName();

        var cvar = CVar.GetSafeCvar("hideTitle", false);

        // The title form is used only when a rank name exists and the "hideTitle" setting is off.
        // For example, rank R, colour code Q and name N give "RQN[-]", where "[-]" ends the
        // colour. Otherwise the plain name is coloured through the label's colour.
        if (rank != string.Empty && !cvar.Boolean)
		{
			uiName.label.supportEncoding = true;
			
			var qua = QualityColor.GetNameEncodeColor(inte);
			uiName.label.text = string.Format("{0}{1}{2}[-]", rank, qua, name);
		}
		else
        {
            uiName.label.supportEncoding = false;
            uiName.label.text = name;
            uiName.label.color = QualityColor.GetPlayerColor(inte);
		}
	}
	
	void OnRankChange()
	{
		// Rank changes that arrive before the label exists are skipped, because SetUIName fills in
		// the name when it creates the label.
		if (uiName == null)
		{
			return;
		}
		
		SetPlayerName();
	}

    public void Reset()
    {
        SetUIName();
        StartCoroutine(SetPos());
    }

    IEnumerator SetPos()
    {
        // Resumes on the next frame, so the world and spawn name are read one frame after Reset.
        yield return null;
        
        world = WorldMgr.Instance.world.transform;

        var name = WorldMgr.Instance.SpawnPos;

        Transform node = UnGfx.FindNode(world, name);

        if (node != null)
        {
            // Places the avatar 1.2 units along z from the spawn node while keeping its own
            // height.
            Vector3 v = node.position + new Vector3(0, 0, 1.2f);
            v.y = transform.position.y;

            transform.position = v;
        }

        UpdateCamera();
    }

    void UpdateCamera()
    {
        // Moves the camera's parent rather than the camera itself, keeping the rig's current
        // height.
        Transform cameraNode = Camera.main.transform.parent;

        float y = cameraNode.position.y;
        var pos = ClampCamera(transform.position);
        pos.y = y;
        cameraNode.position = pos;
    }

    Vector3 ClampCamera(Vector3 v)
    {
        var world = GameObject.FindGameObjectWithTag("World");

        var scale = world.transform.localScale;

        float size = Camera.main.orthographicSize;
        float width = scale.x * 25;
        float height = scale.z * 25;

        float xMax = width/2 - size;
        // Each limit is floored at 0, so when the view is wider than the map the camera stays
        // centred. For example, an x scale of 2 gives a width of 50, and an orthographic size of
        // 10 leaves a limit of 25 - 10 = 15.
        xMax = Mathf.Max(0, xMax);

        float zMax = Mathf.Abs(height/2 - size * Screen.width / Screen.height);
        zMax = Mathf.Max(0, zMax);

        Vector3 pos = v;

        pos.z = Mathf.Clamp(pos.z, -xMax, xMax);
        pos.x = Mathf.Clamp(pos.x, -zMax, zMax);

        return pos;
    }

    void CmdMoveTo(params string[] args)
    {
        // Takes the node name from the second argument.
        string nodeName = args[1];

        MoveTo(nodeName);
    }

    public void EnterNpcSpawn(int posId)
    {
        // Follow is switched off before the map change is sent.
        SetCameraFollow(false);
        WorldMgr.Instance.SendMapChange(posId);

        NpcDialogPopupManager.Instance.ShowNpcDialog(posId);
    }

    void OnDestroy()
    {
        Instance = null;

        CmdTable.UnRegisterCommand("MoveTo");

        // ActorManager may already be gone during teardown, so the unsubscribe is guarded.
        if (ActorManager.Instance != null)
        {
            ActorManager.Instance.OnRankChanage -= OnRankChange;
        }

        if (uiName)
        {
            uiName.Close();
        }
    }

    void Update()
    {
        if (beFollow)
        {
            UpdateCamera();
        }
    }

	public void Stop()
	{
		fsm.SendEvent("StopRun");
	}

    public void OnMapDestroy()
    {
		// Returns this object to the pool rather than destroying it, so the label is closed here
		// explicitly.
		GameObjectPool.GcActor(gameObject, gameObject.name, GOPoolType.RegionActor);

        if (uiName != null) uiName.Close();
    }
}
