/// <summary>
/// Scene events the systems raise without knowing the current scene.
/// </summary>
public class EventMgr
{
    private static EventMgr instance;

    public static EventMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EventMgr();
            }
            return instance;
        }
    }

    /// <summary>
    /// Tells the current scene's state machine to go to the fight; the fight data must be ready in
    /// RecordCombat.
    /// </summary>
    public void GoFighting()
    {
        WorldMgr.Instance.FsmSceneEvent("GoFighting");
    }
}
