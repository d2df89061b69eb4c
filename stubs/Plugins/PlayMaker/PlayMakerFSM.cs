// Replacement for PlayMaker's PlayMakerFSM: the component that runs an Fsm on its GameObject.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    private Fsm fsm;

    public Fsm Fsm
    {
        get
        {
            if (fsm == null)
                fsm = new Fsm(this);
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
