/*
 * Popup grid of gem choices: each entry instantiates gemItem, attaches it under this panel, sets
 * its button data, label and icon from GemMergeManager, and places it by its index. The level list
 * shows twelve levels of one gem kind, with data 1 to 12. The kind list shows maxType kinds, with
 * data 0 upward and the icon of each kind's top-level stone. On HD screens positions are scaled by
 * 1.5.
 */
using UnityEngine;
using System.Text;

public class MergeSelectPanel : UIBase {

    public GameObject gemItem;

    private int maxLevel = 12;
    public int maxType =16;

    void Start() {
        base.Start();
      
    }

    public void CreateLevelItems(int type) {
 
        for (int i = 0; i < maxLevel; i++) {            
            StringBuilder sb = new StringBuilder();
            string suffix = "石";
            GameObject obj = Instantiate(gemItem) as GameObject;
            UnGfx.Attach(this.transform, obj.transform);
            GemLevelItem script =obj.GetComponent<GemLevelItem>();
            // Button data is the 1-based level, matching the level passed to GetLevel and
            // GetStoneLogicId.
            script.itemBtn.data = i +1; 
            sb.Append(GemMergeManager.Instance.GetLevel(i+1));
            sb.Append(GemMergeManager.Instance.GetType(type));
            sb.Append(suffix);
            script.itemName.text = sb.ToString();
            int effectId = GemMergeManager.Instance.GetEffectId(type);
            int stoneLogicId =GemMergeManager.Instance.GetStoneLogicId(effectId,i+1);
            Goods good =GemMergeManager.Instance.GetStoneGoodId(stoneLogicId);
            // If no goods entry is found, the item keeps its prefab icon.
            if (good != null) {
                
                SetUITexIcon(script.itemIcon, good.icon);
            }

            // Four columns, 115 apart horizontally and 140 apart vertically. Example: i = 5 gives
            // column 1 and row 1, so x = -60 and y = -40; on HD that becomes -90 and -60.
            int xpos = i % 4;
            int ypos = i / 4;
            Vector3 pos = new Vector3();
            pos.x = -175 + 115 * xpos;
            pos.y = 100 - 140 * ypos;
            pos.z = -3f;
            if (Hud.IsHD()) {
                pos.x = (int)(pos.x * 1.5f);
                pos.y = (int)(pos.y * 1.5f);
            }
            obj.transform.localPosition = pos;  
        }
    }

    public void CreateTypeItems() {
     
        for (int i = 0 ; i < maxType ; i++) {           
            StringBuilder sb = new StringBuilder();
            string suffix = "宝石";
            GameObject obj = Instantiate(gemItem) as GameObject;
            UnGfx.Attach(this.transform, obj.transform);
            GemLevelItem script = obj.GetComponent<GemLevelItem>();
            // Button data is the 0-based kind index.
            script.itemBtn.data = i ;
            sb.Append(GemMergeManager.Instance.GetType(i));
            sb.Append(suffix);
            script.itemName.text = sb.ToString();
            int effectId = GemMergeManager.Instance.GetEffectId(i);
            // Each kind is shown with the icon of its maxLevel stone.
            int stoneLogicId = GemMergeManager.Instance.GetStoneLogicId(effectId, maxLevel);
            Goods good = GemMergeManager.Instance.GetStoneGoodId(stoneLogicId);
            if (good != null) {
                SetUITexIcon(script.itemIcon, good.icon);
            }

            // Five columns, 95 apart horizontally and 100 apart vertically. Example: i = 7 gives
            // column 2 and row 1, so x = 0 and y = 15; on HD y becomes 22, because the int cast
            // truncates 22.5.
            int xpos = i % 5;
            int ypos = i / 5;
            Vector3 pos = new Vector3();
            pos.x = -190 + 95 * xpos;
            pos.y = 115 - 100 * ypos;
            pos.z = -3f;
            if (Hud.IsHD()) {
                pos.x =(int)(pos.x *1.5f);
                pos.y =(int)(pos.y*1.5f);
            }
            obj.transform.localPosition = pos;
        }
    }

    public void ShutDown() {
       
    }

}
