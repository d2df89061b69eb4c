/*
 * Forwards a click on a gem entry to GemMergeManager, passing the int carried by the button proxy
 * as the gem to select.
 */
using UnityEngine;

public class GemLevelItem : MonoBehaviour {
    public UIButtonIntProxy itemBtn;
    public UILabel itemName;
    public UITexture itemIcon;

    void ItemButtonClick(object sender) {
        GemMergeManager.Instance.SelectGemStone((int)sender);
    }
}
