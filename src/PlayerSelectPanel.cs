/*
 * Popup that lays out one selectable icon per player, sized by player count, and reports the
 * chosen id. SetPlayer must supply the list before Start, because Start builds the whole grid at
 * once through UpdateUI. A click on an item returns its player id to ItemManager and closes the
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;


public class PlayerSelectPanel : UIBase
{
    public Transform[] playerNode;
    public GameObject playerItem;
    public Transform back;
    public UIPanel panel;
    public UITable tableNode;

    public int iconWidth;
    public int iconHeight;
    public int xstep;
    public int ystep;

    /// <summary>
    /// Set only by SetPlayer; UpdateUI reads its Count, so it must be assigned before Start.
    /// </summary>
    List<PlayerData> playerList;

    // Use this for initialization
    void Start()
    {
        base.Start();
        UpdateUI();

    }

    void UpdateUI()
    {
        Vector3 scale = back.transform.localScale;
        Vector3 pos = panel.transform.localPosition;
        Vector3 pos2 = tableNode.transform.localPosition;
        Vector4 range = panel.clipRange;

        int num = playerList.Count;
        float backWidth = 0;
        float backHeight = 0;
        int poshigh = 0;
        // Up to 3 players use one row with one column each; example num 2, iconWidth 80: width
        // 80*2 + 1*5 + 60 = 225.
        if (num <= 3)
        {
            pos.x = -num * xstep;
            backHeight = iconHeight + 44;
            backWidth = iconWidth * num + (num - 1) * 5 + 60;
            tableNode.columns = num;
            poshigh = ystep;
            pos2.x = pos.x - num * 4;
        }
        else if (num > 3 && num <= 6)
        {
            pos.x = -3 * xstep;
            backHeight = iconHeight * 2 + 44;
            backWidth = iconWidth * 3 + (num - 1) * 5 + 60;
            tableNode.columns = 3;
            poshigh = ystep * 2;
            pos2.x = pos.x - 12;
        }
        else
        {
            // Seven or more players use three rows of three with a taller margin.
            pos.x = -3 * xstep;
            backHeight = iconHeight * 3 + 60;
            backWidth = iconWidth * 3 + (num - 1) * 5 + 60;
            tableNode.columns = 3;
            poshigh = ystep * 3;
            pos2.x = pos.x - 12;
        }

        // Clip range is offset by the negated panel x, so the visible area follows the panel.
        range.x = -pos.x;
        range.z = backWidth;
        range.w = backHeight;
        scale.x = backWidth;
        scale.y = backHeight;
        back.transform.localScale = scale;
        panel.clipRange = range;
        panel.transform.localPosition = pos;
        pos2.y = poshigh;
        pos2.z = 0;
        tableNode.transform.localPosition = pos2;

        for (int i = 0; i < num; ++i)
        {
            GameObject o = Instantiate(playerItem) as GameObject;
            Transform t = o.transform;
     
            UnGfx.Attach(tableNode.transform, t);
            PlayerItem item = o.GetComponent<PlayerItem>();
            // The button carries the player id that OnClickActor receives.
            item.button.data = playerList[i].id;
            item.button.target = this.gameObject;
            SetUITexIcon(item.actorIcon, playerList[i].iconPath);
            StringBuilder sb = new StringBuilder();
            // Quality derived from intelligence picks the NGUI color prefix; "[-]" closes that
            // color tag after the name.
            int qual = (int)ActorManager.Instance.CalcQuality(playerList[i].intelligence);
            sb.Append(QualityColor.colors[qual]);
            sb.Append(playerList[i].actorName);
            sb.Append("[-]");
            item.actorName.text = sb.ToString();
        }
        tableNode.Reposition();
    }

    public void SetPlayer(List<PlayerData> playerList)
    {
        // Null or empty input is ignored, leaving any earlier list in place.
        if (playerList == null || playerList.Count == 0)
        {
            return;
        }
        this.playerList = playerList;
      
    }

    void OnClickActor(object e)
    {
        int id = (int)e;
        // The id is the player id set on the item button in UpdateUI.
        ItemManager.Instance.NotifySelectPlayerOver(id);
        Close();
    }


}
