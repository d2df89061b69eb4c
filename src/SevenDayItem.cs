/*
 * One day's row in the seven-day panel: InitItem looks up each reward id in the Goods table and
 * shows its name, quality color, count and icon. The first reward is written onto the template
 * object, and each further reward is a positioned clone attached under itemNode. Icons go through
 * SetUITexIcon, SetIcon, LoadTexture and CorrectPath, which turn the configured path into a loaded
 * texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class SevenDayItem : MonoBehaviour
{
    public UILabel buttonName;
    public GameObject itemNode;
    public GameObject baseObj;
    public UIButtonIntProxy button;
    public UILabel curDay;
    public BoxCollider buttonCollider;
    public GameObject grayStatus;

    private Dictionary<int, Goods> goodDic;

    /// <summary>
    /// items and num are parallel arrays, so num[i] is the count shown for items[i]; an id absent
    /// from the Goods table throws on the dictionary lookup.
    /// </summary>
    public void InitItem(int[] items, int[] num)
    {
        goodDic = TableMgr.Instance.GetConfig<Goods>();

        // Starts at 1 because index 0 is written onto baseObj after the loop; the clones are taken
        // before that, and their fields are then overwritten.
        for (int i = 1; i < items.Length; i++)
        {
            Goods goods = goodDic[items[i]];

            GameObject go = Instantiate(baseObj) as GameObject;

            SevenDayRewardItem tempItem = go.GetComponent<SevenDayRewardItem>();

            tempItem.itemName.color = QualityColor.GetEquipColor((QualityItem)goods.quality);

            tempItem.itemName.text = goods.name;

            tempItem.itemNum.text = string.Format("X {0}", num[i]);

            Vector3 tempV = new Vector3();

            // Clones sit in a row by index: on HD, i = 1 lands at x = -224 and i = 2 at x = -88;
            // otherwise i = 1 lands at x = -130.
            if (Hud.IsHD())
            {
                tempV.x = -360 + 136 * i;
                tempV.y = 80;
                tempV.z = 0;
            }
            else
            {
                tempV.x = -220 + 90 * i;
                tempV.y = 60;
                tempV.z = 0;
            }

            go.transform.localPosition = tempV;

            // attach obj
            UnGfx.Attach(itemNode.transform, go.transform);
            SetUITexIcon(tempItem.itemIcon, goods.icon);
        }

        Goods firstGoods = goodDic[items[0]];

        SevenDayRewardItem firstGo = baseObj.GetComponent<SevenDayRewardItem>();

        SetUITexIcon(firstGo.itemIcon, firstGoods.icon);

        firstGo.itemName.color = QualityColor.GetEquipColor((QualityItem)firstGoods.quality);

        firstGo.itemName.text = firstGoods.name;

        firstGo.itemNum.text = string.Format("X {0}", num[0]);
    }

    public void SetIcon(Material source, string iconPath)
    {
        // When no texture loads, the material keeps its current texture.
        Texture icon = LoadTexture(iconPath);

        if (icon != null)
        {
            source.mainTexture = icon;
        }
    }

    // 设置图标
    private Texture LoadTexture(string path)
    {
        path = CorrectPath(path);

        Texture texture = UnGfx.Load(path, typeof(Texture)) as Texture;

        if (!texture)
        {
            Debugger.LogError(string.Format("Texture {0} does not exists!!!!", path));

            return null;
        }

        return texture;
    }

    public void SetUITexIcon(UITexture tex, string iconPath)
    {
        // A dynamic material is dropped first; the texture then goes on the widget's own copy of
        // the material, so other widgets sharing it keep theirs.
        if (tex.hasDynamicMaterial)
        {
            tex.material = null; // delete old clone
        }

        Material ownMaterial = new Material(tex.material);
        tex.material = ownMaterial;
        SetIcon(ownMaterial, iconPath);
    }

    /// <summary>
    /// Strips any extension and turns backslashes into forward slashes, e.g. "Icons/sword.png"
    /// becomes "Icons/sword".
    /// </summary>
    public string CorrectPath(string path)
    {
        if (System.IO.Path.HasExtension(path))
        {
            path = System.IO.Path.GetDirectoryName(path) + "/"
                + System.IO.Path.GetFileNameWithoutExtension(path);
        }

        path = path.Replace('\\', '/');

        return path;
    }
}
