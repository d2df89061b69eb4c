/*
 * Holds the references for one item slot in a grid: labels, icon, lock sprite, button proxy and
 * the shown item, plus uid and gridId. It has no behavior of its own.
 */
using UnityEngine;

public class GoodsTrough : MonoBehaviour {
    public UILabel lblName;
    public UISlicedSprite back;
    public UITexture texture;
    public GameObject obj;
    public int uid;
    public int gridId;
    public UIButtonIntProxy btnMsg;
    public EquipmentItemWrap equiptItem;
    public UITable table;
    public UILabel actorName;
    public bool isEquipt;
    public UISprite lockSprite;
    public UILabel lblLevel;
}
