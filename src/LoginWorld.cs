using UnityEngine;

/// <summary>
/// Login scene: binds the native activity once for every World, raises the level-load event and
/// opens the login screen. ReConnect brings a dropped Login scene back to the login server.
/// </summary>
public class LoginWorld : World
{
    public static LoginWorld Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        InitJNI();
    }

    void Start()
    {
        EventLoadScene();
        LoginSystem.Instance.ShowLogin();
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Connects again to a login server from Login.xml and shows the login screen anew.
    /// </summary>
    public void ReConnect()
    {
        FrameWork.Instance.ReConnectTo(Config.GetServerAddress(), Config.GetPort());
        LoginSystem.Instance.ShowLogin();
    }
}
