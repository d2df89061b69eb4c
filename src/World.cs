/*
 * Bridges the game to the Android activity through JNI. InitJNI caches the current UnityPlayer
 * activity in a static object shared by every World. Most public methods are one-line calls or
 * field reads on that object, so InitJNI must run before any of them. The callback methods handle
 * resume, quit, payment results and signature exchange from the native side and pass the results
 * to the framework, login, gold and socket layers. The class also scales the world transform to
 * the screen and adjusts ground texture sampling.
 */
using UnityEngine;
using System.Collections;

public class World : MonoBehaviour
{
    public GameObject[] map;

    static protected AndroidJavaObject jo = null;
    protected void InitJNI()
    {
        // Only the first call looks the activity up; later instances reuse the static field.
        if (jo == null)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jo = cls.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
    }

    private void AppleJuiceLogout()
    {
        jo.Call("Logout");
    }

    public void ShowApplePayUI(string zoneId)
    {
        jo.Call("ShowApplyPayUI", zoneId);
    }

    public bool IsWIFIOpen()
    {
        return jo.Call<bool>("IsWIFIOpen");
    }

    public string GetSimProvider()
    {
        // With Wi-Fi on, the SimProvider field is read. An empty value falls back to the last
        // stored provider or a fixed default, and a non-empty value is stored for later. With
        // Wi-Fi off, the native method is asked directly.
        if(IsWIFIOpen())
        {
            string str = jo.Get<string>("SimProvider");
            if(str == string.Empty)//wifi
            {
                str = PlayerPrefs.GetString("Provider", "中国电信");
            }
            else
            {
                PlayerPrefs.SetString("Provider", str);
            }
            // Guards against an empty stored value, so this branch never returns an empty string.
            str = str == string.Empty ? "中国电信" : str ;
            return str;
        }

        return jo.Call<string>("GetSimProvider");
    }

    private void PayGameNeedLogin(string str)
    {
        MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
        box.Text = "登录票据过期，请重新登录";
    }

    public void InvitateFriends()
    {
        jo.Call("InvitateFriends");
    }

    public int GetChannelID()
    {
        return jo.Call<int>("GetChannelID");
    }
    public string GetVersion()
    {
        return jo.Call<string>("GetVersion");
    }

    public int GetVersionCode()
    {
        return jo.Call<int>("GetVersionCode");
    }

    public string GetNickName()
    {
        return jo.Get<string>("userName");
    }

    public bool IsNetOpen()
    {
        return jo.Call<bool>("IsNetOpen");
    }
    public void LuanchCenterView()
    {
        jo.Call("LuanchCenterView");
    }
    public void InStallApk(string path)
    {
        jo.Call("InstallApk", path);
    }

    public long GetAvaliableMemory()
    {
        return jo.Call<long>("GetAvaliableMemory");
    }

    public byte[] GetSKey()
    {
        return jo.Get<byte[]>("sKey");
    }

    void ExchangeSigSuccess()
    {
        // Reads the new key from the native field, logs it as hex and sends it to the server in an
        // UpdateSKey_Req.
        byte[] skey = GetSKey();
        Debugger.Log("Get new skey: " + UnGfx.BytesToHexString(skey));
        UpdateSKey_Req req = new UpdateSKey_Req(skey);
        SocketClient.Instance.Write(req);
    }

    public void ExchangeSig()
    {
        jo.Call("ExchangeSig");
    }

    //单位纳秒
    public long GetNanoTime()
    {
        return jo.Call<long>("GetNanoTime");
    }

    /// <summary>
    /// 单位为毫秒
    /// </summary>
    public long GetTimeMillis()
    {
        return jo.Call<long>("GetTimeMillis");
    }

    public string GetDeveiceInfo()
    {
        return jo.Call<string>("GetReportInfo");
    }

    public int GetCPUMinFrequency()
    {
        return jo.Call<int>("GetCPUMinFrequency");
    }

    public int GetCPUMaxFrequency()
    {
        return jo.Call<int>("GetCPUMaxFrequency");
    }

    public bool IsSDCardMount()
    {
        return jo.Call<bool>("IsSDCardMount");
    }

    /// <summary>
    /// unit MB
    /// </summary>
    /// <returns>The SD card free size.</returns>
    public long GetSDCardFreeSize()
    {
        return jo.Call<long>("GetSDCardFreeSize");
    }

    public string GetMacAddress()
    {
        return jo.Call<string>("GetMacAddress");
    }

    //JNI call back
    //正常流程的处理，回到该程序激活状态
    private void OnResume()
    {
        if (FrameWork.Instance != null)
        {
            FrameWork.Instance.OnResume();
        }
    }

    protected void EventLoadScene()
    {
        StartCoroutine(CoLoadEvent());
    }
    IEnumerator CoLoadEvent()
    {
        // Waits at least one frame, then polls every frame until FrameWork.Instance exists before
        // raising the level-load event.
        yield return null;
        if (FrameWork.Instance != null)
        {
            FrameWork.Instance.EventLevelLoad();
        }
        else
        {
            while (FrameWork.Instance == null)
            {
                yield return null;
            }
            FrameWork.Instance.EventLevelLoad();
        }

    }

    //内部函数==========================
    //退出
    int backCount = 0;
    private void OnQuitClick(string msg)
    {
        StartCoroutine(Quit());
    }
    IEnumerator Quit()
    {
        // backCount counts open quit prompts. A press while a prompt is showing (backCount 1) logs
        // out and quits at once, Ok does the same, and Cancel drops the count back to 0.
        if (backCount >= 1)
        {
            LoginSystem.Instance.SendLogOut();
            Application.Quit();
        }
        backCount++;
        MessageBox box = MessageBox.Create();
        box.Text = "您确定要退出游戏吗, 再按一次\n返回键退出当前游戏";

        while (box.status == MsgBoxClick.None)
        {
            yield return null;
        }
        if (box.status == MsgBoxClick.Ok)
        {
            Debugger.Log("Login quit ok");
            yield return null;
            LoginSystem.Instance.SendLogOut();
            Application.Quit();
        }
        else
        {
            Debugger.Log("Login quit cancel");
            backCount--;
        }
    }

    public static event System.Action<int> OnRecharge = delegate { };

    private void OnPayGameServiceSuccess(string money)
    {
        if (ActorManager.Instance != null)
        {
            // money must be an integer string or int.Parse throws. The amount is added to gold
            // locally and passed to OnRecharge subscribers.
            int count = int.Parse(money);
            ActorManager.Instance.Gold += count;
            OnRecharge(count);
        }
    }

    void ExchangeSigFailed(string str)
    {
        Debugger.Log("QQ Exchange Sig Failed: " + str);
    }

    public void PayGameServiceFailure(string str)
    {
        if (str == null || str == string.Empty) return;
        
        MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
        mb.Text = str;

        if (ActorManager.Instance != null)
        {
            int count = 0;
            int time = 5000;            //5秒
            // Polls gold every 5000 ms up to 180000 / 5000 = 36 times. The 37th tick, or any tick
            // after ActorManager is gone, removes the timer.
            int maxTime = (180000 / time);  //最多3分钟
            
            TimerProc tp = new TimerProc();
            TimerFunc func = delegate(object obj)
            {
                if (count < maxTime && ActorManager.Instance != null)
                {
                    ActorManager.Instance.ReqGold();
                    count++;
                }
                else {
                    Timer.Instance.Remove(tp);
                }
            };
            tp.Set(time, func, true, null);
            Timer.Instance.Add(tp);
        }
    }
    //=========================================

    protected void SetScale()
    {
        Vector3 s = transform.localScale;
        float scale = 1.0f;
        // Screens no larger than 1024 on both sides scale from a fixed 1024 base; larger ones
        // scale from the actual width. With orthographicSize 5, camSize is 10: 800x480 gives
        // 1024*10/(25*480) ≈ 0.85, and 1920x1080 gives 10*1920/(25*1080) ≈ 0.71. The y scale is
        // then forced to 1.
        float camSize = Camera.main.orthographicSize * 2;
        if (Screen.width <= 1024 && Screen.height <= 1024)
        {
            //这个算法算出来，一般要x2, 有时候没有x2就很小
            scale = 1024f * camSize / (25 * Screen.height);
        }
        else
        {
            scale = (float)(camSize * Screen.width) / (25 * Screen.height);
        }
        s *= scale;
        s.y = 1f;
        transform.localScale = s;
    }

    static public World GetWorld()
    {
        // Requires an active object tagged World that carries this component;
        // FindGameObjectWithTag returns null otherwise.
        GameObject obj = GameObject.FindGameObjectWithTag("World");
        return obj.GetComponent<World>();
    }

    public void SetGroundTex()
    {
        // Only screens wider than 1024 switch every child renderer's main texture to trilinear,
        // repeating sampling.
        if (Screen.width <= 1024) return;
        Renderer[] tex = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer render in tex)
        {
            Texture texture = render.material.mainTexture;
            texture.hideFlags = HideFlags.DontSave;
            texture.filterMode = FilterMode.Trilinear;
            texture.wrapMode = TextureWrapMode.Repeat;
        }
    }
}
