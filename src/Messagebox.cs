/*
 * Modal message dialog built from a prefab by Create, with either one button or two. All open
 * boxes share a static stack: each new box goes to the front with a z two units below the current
 * front box. OK, Cancel and Close record a status and Set fbEvent, which DoModel yields. Close
 * then unregisters the box and destroys it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MessageBox : UIBase {
    public const int minHight = 100;

    private const int zPos = -320;
    private const int zDistance = 2;

    public GameObject both;
    public GameObject single;
    public Transform back;

    public MsgBoxClick status;
    public BoxCollider boxCollider;
    public UILabel text;
    public UILabel singleText;
    public UILabel bothLText;
    public UILabel bothRText;
    public Transform okButton;

    public Transform upleft;
    public Transform upright;
    public Transform buttomleft;
    public Transform buttomright;
    public Transform buttonback;

    private FbEvent fbEvent;
    private MsgBoxBtn btnType = MsgBoxBtn.Both;
	/// <summary>
	/// Newest box is at index 0; shared by every MessageBox.
	/// </summary>
	private static List<Transform> boxList = new List<Transform>();

    public string Text {
        get { return text.text; }
        set {
            // Texts longer than 30 characters are set as they are. Shorter ones are wrapped to at
            // most three lines, and a single-line result is top-pivoted and centered at x 0.
            if (value.Length > 30) {
                text.text = value;
                return;
            }

            UIFont font = text.font;
            string wrapText = font.WrapText(value, text.lineWidth / font.size, 3, text.supportEncoding);
            Vector2 size = font.CalculatePrintedSize(wrapText, false, UIFont.SymbolStyle.None);
            if (size.y == 1) {
                text.pivot = UIWidget.Pivot.Top;
                Transform t = text.transform;
                Vector3 pos = t.localPosition;
                pos.x = 0;
                t.localPosition = pos;
            }

            text.text = value;
        }
    }

    void Awake() {
      
    }

    public void SetHeight() {
      
        UIFont font = text.font;
        string wrapText = font.WrapText(text.text, text.lineWidth / font.size, 10, false, UIFont.SymbolStyle.None);
        Vector2 size = font.CalculatePrintedSize(wrapText,false,UIFont.SymbolStyle.None);

        // Height is the text lines times the font size, plus the button background height, plus
        // 60. Example: 2 lines at size 20 with a 50-high button background gives 150. Corners then
        // sit at plus and minus ceil((150 - corner height) / 2).
        int h = (int)(size.y * font.size + buttonback.localScale.y+60 );
        Debugger.LogWarning(size.y.ToString());

        Transform t = text.transform;
        Vector3 pos = t.localPosition;
        Vector3 lscale = back.localScale;
        Vector3 uleftscale = upleft.localScale;
        lscale.y = h;
        back.localScale = lscale;
        Vector3 upos = upleft.localPosition;
        int y = (int)Math.Ceiling(((h - uleftscale.y) / 2));
        upos.y = y +0;
        upleft.localPosition = upos;
        pos.y -= 20;
        t.localPosition = pos;

        upos = upright.localPosition;
        upos.y = y +0;
        upright.localPosition = upos;

        upos = buttomleft.localPosition;
        upos.y = -y;
        buttomleft.localPosition = upos;
        upos = buttomright.localPosition;
        upos.y = -y;
        buttomright.localPosition = upos;

        Vector3 bpos = both.transform.localPosition;
        uleftscale = buttonback.localScale;
        // Places both button rows at the same negative y, worked out from the new height, the
        // button background height and the OK button's offset.
        y = (int)((h - uleftscale.y) / 2 + okButton.localPosition.y-10);
        bpos.y = -y;
        both.transform.localPosition = bpos;

        bpos = single.transform.localPosition;
        bpos.y = -y;
        single.transform.localPosition = bpos;
    }

    public static MessageBox Create(MsgBoxBtn btn) {
        MessageBox t = MessageBox.CreateUI<MessageBox>("Prefabs/UI/Messagebox");
        t.beKeepZ = true;
        t.AddBoxToList();

        t.fbEvent = new FbEvent();
        t.btnType = btn;
        if (btn == MsgBoxBtn.Both) {
            // The two-button form covers the whole screen with its collider; the one-button form
            // is marked as a mask window instead.
            t.boxCollider.size = new Vector3(Screen.width, Screen.height, 1f);
            NGUITools.SetActive(t.single, false);
        } else if (btn == MsgBoxBtn.Single) {
            t.beMaskWin = true;
            NGUITools.SetActive(t.both, false);
        }
        return t;
    }

    public static MessageBox Create() {
        return Create(MsgBoxBtn.Both);
    }

    /// <summary>
    /// Iterates over a copy because Close removes entries from boxList. Entries without a
    /// MessageBox component are destroyed directly.
    /// </summary>
    public static void CloseAll() {
        foreach (var box in boxList.ToArray()) {
            MessageBox msgBox = box.GetComponent<MessageBox>();
            if (msgBox != null)
                msgBox.Close();
            else
                UnityEngine.Object.Destroy(box.gameObject);
        }
        boxList.Clear();
    }

    /// <summary>
    /// Yields fbEvent, which OnOk, OnCancel and Close each Set.
    /// </summary>
    public IEnumerator DoModel() {
        yield return fbEvent;
    }

    void OnOk() {
        status = MsgBoxClick.Ok;
        fbEvent.Set();
        Close();

    }

    void OnCancel() {
        status = MsgBoxClick.Cancel;
        fbEvent.Set();
        Close();
    }

    public override void Close() {
        // beClose makes the teardown run once. A box closed without a button click gets
        // SingleClose or BothClose as its status, depending on its form.
        if (!beClose) {
            beClose = true;
            if (status == MsgBoxClick.None)
                status = btnType == MsgBoxBtn.Single ? MsgBoxClick.SingleClose : MsgBoxClick.BothClose;
			
            fbEvent.Set();
            OnUIClosed(this);
            RemoveFromList();
			RemoveBoxFromList();
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    public void SetButtonText(string text) {
        if (btnType == MsgBoxBtn.Single) {
            singleText.text = text;
        } else {
            bothLText.text = text;
        }
    }

    /// <summary>
    /// Works only for the two-button form; on a one-button box it just logs an error.
    /// </summary>
    public void SetButtonText(string left, string right) {
        if (btnType == MsgBoxBtn.Both) {
            bothLText.text = left;
            bothRText.text = right;
        }
        else
            Debugger.LogError("Use error SetButtonText");
    }



    public void SetText(string str) {
        Text = str;
    }

    public void SetText(string str, bool encoding) {
        text.supportEncoding = true;
        Text = str;
    }
	
	private void AddBoxToList() {
		// A transform already in the list is not added again. Example: the first box gets z -320,
		// the next -322, then -324.
		if (boxList.Count > 0) {
			if (boxList.Find(p => p == transform) != null) return;
			float z = boxList[0].localPosition.z - zDistance;
			Vector3 pos = transform.localPosition;
			pos.z = z;
			transform.localPosition = pos;
			boxList.Insert(0, transform);
		} else {
			Vector3 pos = transform.localPosition;
			pos.z = zPos;
			transform.localPosition = pos;
			boxList.Add(transform);
		}
	}
	
	private void RemoveBoxFromList() {
		if (boxList.Count == 0)
			return;
		
		// Removing the front box leaves the others' z as it was. Removing any other box restacks
		// the rest so the last is at -320 and each one before it is two units lower.
		if (transform == boxList[0]) {
			boxList.Remove(transform);
		} else if (boxList.Remove(transform)) {
			if (boxList.Count <= 0)
				return;
			Vector3 pos = Vector3.zero;
			int n = boxList.Count - 1;
			foreach (var box in boxList) {
				pos = box.localPosition;
				pos.z = zPos - (n * 2);
				box.localPosition = pos;
				--n;
			}
		}
	}
}

/// <summary>
/// Serializable so Unity can show and assign its fields inside other components.
/// </summary>
[System.Serializable]
public class FloorBn {
    public GameObject unpress;
    public GameObject press;
    public GameObject parent;
    public BoxCollider collider;
}
