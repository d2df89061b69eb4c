/*
 * Shows the big map window and manages the shared map texture bundle. Opening the window starts or
 * reuses the load of "map_all" and hands the texture over once it is loaded. Closing the window
 * schedules an unload twenty seconds later, and reopening it before then cancels that unload.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

public class BigMapSys : ISystem
{
    public static BigMapSys Instance
    {
        get;
        private set;
    }

    private BigMapUI bigMapUI = null;
    private WWW wwwMap;
    private TimerProc tp;

    public BigMapSys()
    {
        Instance = this;
    }


    public void Start()
    {
    }

    public void ShutDown()
    {
        Instance = null;
    }

    [UICommandHandler("ShowMap")]
    public UIBase Show(bool flag)
    {
        // Any running path search is stopped whenever the window is toggled, whether it is being
        // opened or closed.
        PathSearch.Instance.Stop();
        if (!flag)
        {
            if (bigMapUI != null)
            {
                bigMapUI.Close();
                bigMapUI = null;
            }
            return null;
        }

        if (bigMapUI == null)
        {
            bigMapUI = UIBase.CreateUI<BigMapUI>("Prefabs/UI/BigMapUI");
            bigMapUI.OnUIClosed += this.OnBigMapUIClose;

            DownloadTexture();
        }

        return bigMapUI;
    }

    private void OnBigMapUIClose(UIBase uibase)
    {
        Debugger.Log("create timer to unload map");
        // A 20000 ms one-shot timer; its handle is kept so DownloadTexture can remove it if the
        // map is reopened in time.
        tp = new TimerProc(20000, UnloadTexture, false);
        Timer.Instance.Add(tp);
        bigMapUI = null;
    }

    private void DownloadTexture()
    {
        // Only starts a new load when there is no bundle yet; the texture is taken from a finished load only.
        if (wwwMap == null || (wwwMap.isDone && wwwMap.assetBundle == null))
        {
            Debugger.Log("load map texture");
            wwwMap = DownLoad.Load("map_all");
        }

        if (bigMapUI != null && wwwMap != null)
        {
            // An unfinished load is looked at again on a later frame.
            if (!wwwMap.isDone)
            {
                Timer.Instance.Add(new TimerProc(0, msg => DownloadTexture(), false));
                return;
            }
            bigMapUI.SetMap(wwwMap.assetBundle.mainAsset as Texture);
            if (tp != null)
            {
                Debugger.Log("load again remove timer");
                Timer.Instance.Remove(tp);
                tp = null;
            }
        }
    }

    /// <summary>
    /// Runs when the close timer fires; it frees the bundle by name and forgets the timer.
    /// </summary>
    private void UnloadTexture(object msg)
    {
        Debugger.Log("unload map texture");
        DownLoad.UnLoad("map_all");
        Timer.Instance.Remove(tp);
        tp = null;
    }
}
