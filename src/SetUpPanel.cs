/*
 * A settings panel that loads stored options, reflects them in checkboxes and selectors, and
 * writes each change back as it happens. Awake reads every setting first; Start then applies the
 * frame-rate step and the screen orientation. Toggle handlers save the new value and refresh
 * music, nearby players or name titles only while the matching level is loaded. Each frame, a
 * needle is turned to match the measured frame rate, and the log-clearing and cache-clearing
 * actions wait for a confirmation box before deleting files.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SetUpPanel : UIBase {
    
    /// <summary>
    /// Degrees the needle turns for each perFPS frames per second; six steps cover 90 fps across
    /// 270 degrees.
    /// </summary>
    const float perAngle = 45.0f;
    const int perFPS = 15;
    /// <summary>
    /// Channel ID compared with the world's channel; for any other channel, anzhiBtn is hidden.
    /// </summary>
    const int anzhiID = 2004;

    public UILabel version;
    public UICheckbox effCheck;
    public UICheckbox musCheck;
    public UICheckbox shaCheck;
    public UICheckbox chaCheck;
    public UICheckbox hideTitleCheck;
    public UICheckbox shieldCheck;

    public GameObject indicatorObj;

    public GameObject selectAngleObj1;
    public GameObject selectAngleObj2;
    public GameObject selectAngleObj3;

    public GameObject rotaLeftObj;
    public GameObject rotaRightObj;

    public GameObject anzhiBtn;

    private CVar effectVar;
    private CVar musicVar;
    private CVar shakeVar;
    private CVar chatVar;
    private CVar rotateVar;
    private CVar fpsVar;
    private CVar fpsLimitVar;
    private CVar shieldVar;
    private CVar hideTitleVar;

    private int selectedFPS;
    /// <summary>
    /// Step added to selectedFPS on each click, either +1 or -1; its sign flips at the ends of the
    /// 1..3 range.
    /// </summary>
    private int range = 1;

    void Awake() 
    {
        InitStatus();
    }

    void Start ()
    {
        // SetSelectedObjValue runs after Awake has already set targetFrameRate from fpsVar, so the
        // rate tied to the selectedFPS step is what finally applies.
        base.Start();
        
        SetSelectedObjValue();
        SetRotationSprite();
    }

    /// <summary>
    /// Reads named settings, each given a default value of matching type, then copies the stored
    /// values into the checkboxes and the frame-rate target.
    /// </summary>
    private void InitStatus()
    {
        GameObject go = GameObject.FindGameObjectWithTag("World");
        World world = go.GetComponent<World>();

        version.text = "v" + world.GetVersion();

        if (world.GetChannelID() != anzhiID)
        {
            NGUITools.SetActive(anzhiBtn, false);
        }

        effectVar = CVar.GetSafeCvar("effect", true);
        musicVar = CVar.GetSafeCvar("music", true);
        shakeVar = CVar.GetSafeCvar("shake", true);
        chatVar = CVar.GetSafeCvar("chat", true);
        rotateVar = CVar.GetSafeCvar("rotate", 1);
        fpsVar = CVar.GetSafeCvar("fps", "60");
        fpsLimitVar = CVar.GetSafeCvar("fpsLimit", 3);
        shieldVar = CVar.GetSafeCvar("hidePlayer", false);
        hideTitleVar = CVar.GetSafeCvar("hideTitle", false);

        selectedFPS = fpsLimitVar.Integer;
        Application.targetFrameRate = fpsVar.Integer;

        effCheck.isChecked = effectVar.Boolean;
        musCheck.isChecked = musicVar.Boolean;
        shaCheck.isChecked = shakeVar.Boolean;
        chaCheck.isChecked = chatVar.Boolean;
        shieldCheck.isChecked = shieldVar.Boolean;
        hideTitleCheck.isChecked = hideTitleVar.Boolean;
    }

    /// <summary>
    /// Clamps the measured fps to 0..90 and maps it to an angle from 135 down to -135. At 60 fps,
    /// factor is 60/15 = 4 and the angle is 135 - 180 = -45.
    /// </summary>
    protected void Update()
    {
        float fps = ShowFps.Instance.fps;

        if (fps > perFPS * 6 ) { fps = perFPS * 6; }
        if (fps < 0) { fps = 0; }

        float factor = 0;

        factor = fps / perFPS;

        float angle = 135.0f - (perAngle * factor);

        // The rotation is overwritten each frame before Rotate is called, so the angle is set
        // absolutely rather than added onto last frame's turn.
        Quaternion q = new Quaternion(0, 0, 0, 0);
        indicatorObj.transform.rotation = q;
        indicatorObj.transform.Rotate(Vector3.forward, angle);
    }
        
    void OnEffectChecked()
    {
        effectVar.Boolean = effCheck.isChecked;
    }
    
    /// <summary>
    /// Returns early when the stored value already matches, so repeated notices don't restart or
    /// stop the music. Turning music on starts the track that belongs to the loaded level and plays
    /// nothing in any other level.
    /// </summary>
    void OnMusicChecked()
    {
        bool newValue = musCheck.isChecked;

        if (musicVar.Boolean == newValue)
            return;

        musicVar.Boolean = newValue;

        if (newValue)
        {
            if (Application.loadedLevel == (int)GameDefine.GameLevel.Region)
            {
                SoundMgr.Instance.PlayMusic("RegionMp3");
            }
            else if (Application.loadedLevel == (int)GameDefine.GameLevel.Fighting)
            {
                SoundMgr.Instance.PlayMusic("FightingMp3");
            }
        }
        else
        {
            SoundMgr.Instance.StopMusic();
        }

    }
    
    void OnShakeBtnClick()
    {
        shakeVar.Boolean = shaCheck.isChecked;
    }
    
    void OnChatChecked()
    {
        chatVar.Boolean = chaCheck.isChecked;
    }
    
    /// <summary>
    /// The sender is unboxed as an int orientation code; a value of 1 means LandscapeLeft and any
    /// other value means LandscapeRight.
    /// </summary>
    void OnRotateBtnClick(System.Object sender)
    {
        int curRotate = (int)sender;

        if (rotateVar.Integer == curRotate)
            return;

        rotateVar.Integer = curRotate;

        SetRotationSprite();
    }

    /// <summary>
    /// In the Region level, every other player is cleared. They are requested from the server again
    /// only when they become visible once more.
    /// </summary>
    void OnShieldOtherChecked()
    {
        bool newValue = shieldCheck.isChecked;

        if (shieldVar.Boolean == newValue)
            return;

        shieldVar.Boolean = newValue;

        if (Application.loadedLevel == (int)GameDefine.GameLevel.Region)
        {
            RegionWorld regionWorld = World.GetWorld() as RegionWorld;
            regionWorld.ClearPlayers();

            if (shieldVar.Boolean == false)
                WorldMgr.Instance.RequestMapPlayers();
        }
    }

    /// <summary>
    /// Refreshes both the player's own name display and the titles of the other players in the
    /// Region level.
    /// </summary>
    void OnHideTitleChecked()
    {
        bool newValue = hideTitleCheck.isChecked;

        if (hideTitleVar.Boolean == newValue)
            return;

        hideTitleVar.Boolean = newValue;

        if (Application.loadedLevel == (int)GameDefine.GameLevel.Region)
        {
            RegionalRole.Instance.SetUIName();

            RegionWorld regionWorld = World.GetWorld() as RegionWorld;
            regionWorld.ResetPlayerTitle();
        }
    }

    void OnLogOutBtnClick(System.Object sender)
    {
        LoginSystem.Instance.Logout();
    }
    
    /// <summary>
    /// Sends the logout message and saves data before the application quits.
    /// </summary>
    void OnQuitGameBtnClick(System.Object sender)
    {
        LoginSystem.Instance.SendLogOut();

        GameDataCenter.Instance.Save();

        Application.Quit();

    }

    void OnClearCacheBtnClick(System.Object sender)
    {  
        Resources.UnloadUnusedAssets();
        System.GC.Collect(0); 
        System.GC.WaitForPendingFinalizers();
    }
    
    void OnClearLogBtnClick(System.Object sender)
    {
        StartCoroutine(ClearLog(0));
    }

    /// <summary>
    /// Moves back and forth over 1..3, using two separate checks. Starting at 3 with range +1, the
    /// first click gives 4, which is clamped to 3 with range flipped to -1. Later clicks give 2,
    /// then 1 (flipping range back), then 2, then 3.
    /// </summary>
    void OnClickFPSClick(System.Object sender)
    {
        selectedFPS += range;

        if (selectedFPS >= 3)
        {
            selectedFPS = 3;
            range = 0 - range;
        }
        if (selectedFPS <= 1)
        {
            selectedFPS = 1;
            range = 0 - range;
        }

        fpsLimitVar.Integer = selectedFPS;

        SetSelectedObjValue();
    }
    
    /// <summary>
    /// Maps step 1, 2 or 3 to 30, 45 or 60 fps, shows only the matching marker, and stores the
    /// rate. Any other value hides all markers and stores -1.
    /// </summary>
    void SetSelectedObjValue()
    {
        switch (selectedFPS)
        {
            case 1:
                NGUITools.SetActive(selectAngleObj1, true);
                NGUITools.SetActive(selectAngleObj2, false);
                NGUITools.SetActive(selectAngleObj3, false);

                Application.targetFrameRate = 30;
                fpsVar.Integer = 30;
                break;
            case 2:
                NGUITools.SetActive(selectAngleObj1, false);
                NGUITools.SetActive(selectAngleObj2, true);
                NGUITools.SetActive(selectAngleObj3, false);

                Application.targetFrameRate = 45;
                fpsVar.Integer = 45;
                break;
            case 3:
                NGUITools.SetActive(selectAngleObj1, false);
                NGUITools.SetActive(selectAngleObj2, false);
                NGUITools.SetActive(selectAngleObj3, true);

                Application.targetFrameRate = 60;
                fpsVar.Integer = 60;
                break;
            default:
                NGUITools.SetActive(selectAngleObj1, false);
                NGUITools.SetActive(selectAngleObj2, false);
                NGUITools.SetActive(selectAngleObj3, false);

                Application.targetFrameRate = -1;
                fpsVar.Integer = -1;
                break;
            
        }
    }


    void SetRotationSprite()
    {
        if (rotateVar.Integer == 1)
        {
            NGUITools.SetActive(rotaLeftObj, true);
            NGUITools.SetActive(rotaRightObj, false);
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else
        {
            NGUITools.SetActive(rotaLeftObj, false);
            NGUITools.SetActive(rotaRightObj, true);
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
    }

    /// <summary>
    /// Shows a confirmation box and polls it once per frame until a button is pressed. Only Ok
    /// clears the cache and deletes the stored file lists and version file.
    /// </summary>
    IEnumerator ClearCache(int i)
    {

        MessageBox mBox = MessageBox.Create(MsgBoxBtn.Both);
        mBox.Text = "下载的缓存文件将被清空,清空后,需要重新下载资源";
        yield return StartCoroutine(mBox.DoModel());

        while (mBox.status == MsgBoxClick.None)
        {
            yield return null;
        }

        if (mBox.status == MsgBoxClick.Ok)
        {
            Caching.CleanCache();

            DeletePersistentFile("FileWindowsData.xml");

            DeletePersistentFile("FileAndroidData.xml");

            DeletePersistentFile("version.xml");
        }
    }

	/// <summary>
	/// The name is taken as relative to persistentDataPath, and a file that doesn't exist is
	/// skipped silently.
	/// </summary>
	private void DeletePersistentFile(string path)
	{
		path = string.Format("{0}/{1}", Application.persistentDataPath, path);
        if (System.IO.File.Exists(path))
        {
            System.IO.File.Delete(path);
        }
	}

	void OnCloseBtnClick(System.Object sender)
	{
		this.Close();
	}

    /// <summary>
    /// Works the same way as ClearCache. After Ok, only Debug.Log in persistentDataPath is deleted.
    /// </summary>
    IEnumerator ClearLog(int i)
    {

        MessageBox mBox = MessageBox.Create(MsgBoxBtn.Both);
        mBox.Text = "您将要清除游戏日志，清除日志不会影响游戏操作";
        yield return StartCoroutine(mBox.DoModel());

        while (mBox.status == MsgBoxClick.None)
        {
            yield return null;
        }

        if (mBox.status == MsgBoxClick.Ok)
        {
            DeletePersistentFile("Debug.Log");
        }
    }


    private void GoAnZhi()
    {
        Debugger.Log("go anzhi");
        string url = "http://bbs.anzhi.com/forum-1039-1.html";
        Application.OpenURL(url);
    }
}
