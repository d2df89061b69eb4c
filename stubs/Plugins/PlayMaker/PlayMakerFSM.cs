// Replacement for PlayMaker's PlayMakerFSM: the component that runs an Fsm on its GameObject.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    private Fsm fsm;
    private bool restart;

    /// <summary>
    /// Called once an FSM is made, where PlayMaker reads its graph from the scene or prefab: the host
    /// gives it its states, transitions and variables.
    /// </summary>
    public static event System.Action<PlayMakerFSM> Created;

    public Fsm Fsm
    {
        get
        {
            if (fsm == null)
            {
                fsm = new Fsm(this);
                if (Created != null)
                    Created(this);
            }
            return fsm;
        }
    }

    public string FsmName
    {
        get { return Fsm.Name; }
        set { Fsm.Name = value; }
    }

    public FsmVariables FsmVariables
    {
        get { return Fsm.Variables; }
    }

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }

    void Start()
    {
        Fsm.Start();
    }

    /// <summary>As PlayMaker restarts an FSM on enable: one stopped by a disable (a pooled object) begins again at its start state.</summary>
    void OnEnable()
    {
        if (restart)
        {
            restart = false;
            fsm.Start();
        }
    }

    void OnDisable()
    {
        if (fsm != null && fsm.Started)
        {
            fsm.Stop();
            restart = true;
        }
    }

    void Update()
    {
        Fsm.Update();
    }

    void LateUpdate()
    {
        Fsm.LateUpdate();
    }

    void OnDestroy()
    {
        Fsm.Stop();
    }
}
