/*
 * Shows the battle result. Start hides the success or failure object depending on bWin and copies
 * FrameWork.Instance.backLevel into the FSM string "goLevel". A loss confirmed through OnOK sends
 * the player to "RegionalMap". Update blinks the OK sprite every blinkTime using real time, which
 * is not affected by Time.timeScale.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class FightingResult : UIBase
{
    // 胜利
    public GameObject succ;
    // 失败
    public GameObject fail;
    // 按钮
    public Collider btn;
    // 按钮亮暗
    public UISprite ok;
    public PlayMakerFSM fsm;
    public bool bWin = false;
    public float blinkTime = 1.0f;

    private float curTime;
    private int mask = 0;
    private bool beClick = false;

    private FsmString strLevel;

    void Awake()
    {
        curTime = Time.realtimeSinceStartup;
        // 设置窗口位置
        int boardSize = Screen.height / 4;
        Vector3 pos = transform.localPosition;
        pos.y = boardSize;
        transform.localPosition = pos;
    }

    void Start()
    {
        base.Start();
        strLevel = fsm.FsmVariables.GetFsmString("goLevel");
        strLevel.Value = FrameWork.Instance.backLevel;
        if (bWin == true)
        {
            fail.SetActive(false);
        }
        else
        {
            succ.SetActive(false);
        }

        if (Wizard.Instance.AutoClick == true)
        {
            // With auto click on, the result is confirmed after 0.2 s unless the player has
            // already clicked.
            Invoke("AutoClick", 0.2f);
        }
    }

    void AutoClick()
    {
        if (beClick == false)
        {
            OnOK();
            // Sends the FSM event itself, because no real button press happens.
            fsm.SendEvent("OnClick");
        }
    }

    public override void Close()
    {
        // beClose stops a second call from removing the window from the list or destroying it
        // twice.
        if (beClose == false)
        {
            beClose = true;
            OnUIClosed(this);
            RemoveFromList();
            DestroyObject(gameObject);
        }
    }

    void OnOK()
    {
        btn.enabled = false;
        beClick = true;
        if (bWin == false)
        {
            FrameWork.Instance.backLevel = "RegionalMap";
            FrameWork.Instance.battleMap = string.Empty;
            strLevel.Value = "RegionalMap";
        }
    }

    void Update()
    {
        float curStamp = Time.realtimeSinceStartup;
        if (curStamp - curTime > blinkTime)
        {
            curTime = curStamp;
            mask++;
            ok.spriteName = mask % 2 == 1 ? "ui_N_zhandouqueren_p" : "ui_N_zhandouqueren_un";
        }
    }
}
