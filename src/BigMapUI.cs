/*
 * Shows a world map that marks the current map among a set of place objects and lets the player
 * drag the map with the mouse. A short press on a place travels to that map. Start calls InitView,
 * which puts the marker beside places[MapId - 1]. On screens at least 1024 pixels wide, InitView
 * also scales the map content and widens the drag limits to the screen width. OnPress records the
 * map-to-cursor offset, then Update moves and clamps the map while button 0 is held and counts the
 * hold time. OnClickPos uses that time to tell a pan from a click, and during auto play it asks
 * before stopping it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BigMapUI : UIBase
{
    /// <summary>
    /// Indexed by map id minus one, so element 0 stands for map 1; a MapId of 0 or past the array
    /// end throws in InitView.
    /// </summary>
    public GameObject[] places;
    public UITexture point;
    public GameObject mapAll;
    public GameObject btnBack;

    public UITexture texture;

    /// <summary>
    /// isMap gates dragging in Update, time counts seconds of dragging since the last press, and
    /// offsetX/offsetY hold map position minus cursor position.
    /// </summary>
    bool isMap = false;
    float time = 0f;
    float offsetX = 0f;
    float offsetY = 0f;

    /// <summary>
    /// Size of the map content used for the drag limits; InitView replaces both with the screen
    /// width on wide screens.
    /// </summary>
    float maxX = 1024f;
    float maxY = 1024f;

	void Start () 
    {
        base.Start();

        InitView();
	}

    public void SetMap(Texture mapTexure)
    {
        texture.material.mainTexture = mapTexure;
    }

    void InitView()
    {
        Vector3 temp = places[WorldMgr.Instance.MapId - 1].transform.localPosition;
        // The marker sits 40 units right of the place and at z -15, in front of the map.
        temp.x += 40;
        temp.z = -15;

        point.transform.localPosition = temp;

        // Example: Screen.width 1280 gives multi 1.25, so a scale of (1,1,1) becomes (1.25,1.25,1)
        // and both limits become 1280; narrower screens keep the 1024 defaults and the unscaled
        // map.
        if (Screen.width >= 1024)
        {
            float multi = Screen.width / maxX;

            Vector3 temp2 = mapAll.transform.localScale;
            temp2 *= multi;
            temp2.z = 1f;

            mapAll.transform.localScale = temp2;

            maxX = maxY = Screen.width;
        }
    }

    void OnClickPos(int pos)
    {
        // Picking the map the player is already on does nothing.
        if (WorldMgr.Instance.MapId == pos)
        {
            return;
        }

        // A press that dragged for more than 0.2 seconds counts as a pan, not a selection.
        if (time > 0.2f)
        {
            return;
        }

        if (ActorManager.Instance.leftAutoTime > 0)
        {
            StartCoroutine(IsJumpMapTo(pos));
            return;
        }

        GoToMap(pos);
    }

    IEnumerator IsJumpMapTo(int pos)
    {
        MessageBox mb = MessageBox.Create(MsgBoxBtn.Both);
        mb.Text = "挂机中不能移动，是否取消挂机";
        // DoModel runs first, then the loop waits frame by frame until a button is chosen; only Ok
        // stops auto play and travels, and any other answer leaves the map open.
        yield return StartCoroutine(mb.DoModel());

        while (mb.status == MsgBoxClick.None)
        {
            yield return null;
        }

        if (mb.status == MsgBoxClick.Ok)
        {
            AutoOnLineManager.Instance.StopAutoOnLine();

            GoToMap(pos);
        }
    }

    void GoToMap(int pos)
    {
        // The target point name is the map number followed by "01", e.g. pos 3 gives "301".
        WorldMgr.Instance.GoMapPos(pos, string.Format("{0}01", pos));

        Close();
    }

    void OnMouseDown()
    {
        isMap = true;
        time = 0f;
    }

    void OnPress()
    {
        // Storing map minus cursor lets Update add the cursor back, so the point under the cursor
        // stays put instead of the map jumping.
        offsetX = mapAll.transform.localPosition.x - Input.mousePosition.x;
        offsetY = mapAll.transform.localPosition.y - Input.mousePosition.y;

        time = 0f;

        isMap = true;
    }

    void Update()
    {
        if (Input.GetMouseButton(0) && isMap)
        {
            Vector3 temp = new Vector3();
            temp.z = mapAll.transform.localPosition.z;

            // Each limit is half the map size minus half the screen, floored at 0. Example: maxX
            // 1024 on an 800-wide screen gives 112, so x stays in [-112, 112]; a map smaller than
            // the screen cannot move on that axis.
            float tempMaxY = maxY / 2f - Screen.height / 2f;
            tempMaxY = Mathf.Max(0f, tempMaxY);
            float tempMaxX = maxX / 2f - Screen.width / 2f;
            tempMaxX = Mathf.Max(0f, tempMaxX);

            temp.x = Mathf.Clamp(Input.mousePosition.x + offsetX, -tempMaxX, tempMaxX);
            temp.y = Mathf.Clamp(Input.mousePosition.y + offsetY, -tempMaxY, tempMaxY);

            mapAll.transform.localPosition = temp;

            // The collider center follows the map so the drag area stays over it; this needs a
            // BoxCollider on this object.
            BoxCollider bc = gameObject.collider as BoxCollider;
            bc.center = temp;

            time += Time.deltaTime;
        }
    }

    void OnClickQuit()
    {
        Close();
    }

    void OnPressQuit()
    {
        // Clearing isMap stops Update from moving the map.
        isMap = false;
    }
}
