/*
 * Main-screen chat ticker. Start runs SetPanel, which sizes the background and button to the
 * screen width, waits a frame, then fills the text list through SetMsg. SetMsg takes its messages
 * from ChatDataManager.Instance.currentList. After each SetMsg, Update fades the background
 * starting at 20 seconds and the text starting at 30, each over 5 seconds. The timer stops
 * counting after 60 seconds. Clicking opens the chat dialog on the world tab through OnShowDialog.
 */
using UnityEngine;
using System.Collections;

public class ChatMainUI : UIBase
{
    public delegate void OnGetInitDataHandler();

    public delegate void OnShowDialogHandler(int pri);

    public OnShowDialogHandler OnShowDialog;

    public UILabel lblMsg;
    public UISlicedSprite back;

    public UIButtonMessage btnMsg;

    public UITextList list;

    PlayerData data;

    public static ChatMainUI instance;

    /// <summary>
    /// Pixel offsets from the screen width for the background width and button x; lOffest is
    /// subtracted from the background width to get the label's line width.
    /// </summary>
    public int bOffest = 165;
    public int mOffest = 162;
    public int lOffest = 20;

    #region 消息时间

    /// <summary>
    /// Seconds of fade left for the background (tempa) and label (tempb); InitMsgView resets both
    /// to 5.
    /// </summary>
    float tempa;
    float tempb;

    float waitTime = 0.0f;

    #endregion

	// Use this for initialization
	void Start () 
    {
        base.Start();

        StartCoroutine(SetPanel());

	}

    IEnumerator SetPanel()
    {
        // Example: Screen.width 960 gives a background 795 wide, the button at x 798 and a line
        // width of 775.
        back.transform.localScale = new Vector3(Screen.width - bOffest, back.transform.localScale.y, 0);
        btnMsg.transform.localPosition = new Vector3(Screen.width - mOffest, btnMsg.transform.localPosition.y, 0);

        lblMsg.lineWidth = (int)back.transform.localScale.x - lOffest;

        yield return null;

        lblMsg.text = string.Empty;
        list.maxWidth = lblMsg.lineWidth;
        SetMsg();
    }

    void OnClickDialog()
    {
        OnShowDialog(ChatType.WORD);
    }

    void InitMsgView()
    {
        lblMsg.alpha = 1.0f;
        back.alpha = 1.0f;

        waitTime = 0.0f;

        tempa = 5f;
        tempb = 5f;


        list.Clear();
    }

    public void SetMsg()
    {
        InitMsgView();

        foreach (ChatData item in ChatDataManager.Instance.currentList)
        {
            SetMsgList(item);
        }
    }

    void SetMsgList(ChatData msg)
    {
        // The wrap limit is lineWidth divided by font size in integer math, e.g. 775 / 20 = 38.
        string full = lblMsg.font.WrapText(msg.str, lblMsg.lineWidth / lblMsg.font.size, 0, true, UIFont.SymbolStyle.None);

        string[] msgarray = full.Split(new string[] { "\n" }, System.StringSplitOptions.None);

         if (msgarray.Length > 1)
        {
            for (int i = 0; i < msgarray.Length; i++)
            {
                // The first line is just closed with [-]. Later lines are prefixed with the color
                // for the message's colortype, so each list entry carries its own color.
                if (i == 0)
                {
                    list.Add(string.Format("{0}[-]", msgarray[i]));
                }
                else
                {
                    list.Add(string.Format("{0}{1}[-]", ChatDataManager.Instance.typeColor[msg.colortype], msgarray[i]));
                }
            }
        }
        else
        {
            list.Add(msg.str);
        }
    }

    void Update()
    {
        // After 60 seconds Update does nothing until SetMsg resets waitTime.
        if (waitTime > 60f)
        {
            return;
        }

        waitTime += Time.deltaTime;

        if (tempa > 0)
        {
            if (waitTime >= 20f)
            {
                SetAlpha(back, ref tempa);
            }
        }

        if (tempb > 0)
        {
            if (waitTime >= 30f)
            {
                SetAlpha(lblMsg, ref tempb);
            }
        }
    }

    void SetAlpha(object obj, ref float temp)
    {
        UIWidget ui = obj as UIWidget;

        temp = temp - Time.deltaTime;

        if (temp > 0)
        {
            // Alpha is the fraction of the 5 seconds left, e.g. 2.5 seconds left gives 0.5.
            ui.alpha = temp / 5f;
        }
        else if (temp <= 0f)
        {
            ui.alpha = 0.0f;
        }
    }
}
