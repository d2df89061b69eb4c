/*
 * Lets the player pick gem stacks from the bag and combine every three into one gem of the next
 * level. On Start it looks up two spawn pools, copies each gem item (baseType 1, cType 7) from the
 * unbound and then the bound inventory into backPackStoneList, sorts them by level and then
 * goodId, and spawns one bag row per stack. Clicking a bag row opens a StoneSelectTip to pick a
 * count. Confirming the count moves those stones into mergeStoneList, shows them in the bound or
 * unbound slot, and shrinks or removes the bag stack. Remove clicks put slot stones back into the
 * bag, and curGoodId keeps all slots to a single goodId. The merge button sets targetGoodId and
 * invokes clickMergeEvent, and ClearMergeTable rebuilds everything from the inventory.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
 

public class MergeGemPanel : UIBase {

    /// <summary>
    /// Invoked by MergeButtonClick only after targetGoodId has been set, so handlers can read the
    /// target from this panel.
    /// </summary>
    public ClickMergeEvent clickMergeEvent;
    public UITable backPackGemTable; //背包里的宝石的表格控件
    public MergeSelectPanel selectPanel;  
    /// <summary>
    /// Holds both bag rows (itemTag 2, spawned from backPool) and rows with other tags, which
    /// ClearMergeTable despawns into mergePool.
    /// </summary>
    public List<MergeStoneItem> scriptList = new List <MergeStoneItem> ();
    
    /// <summary>
    /// Entries are separate ItemBase copies whose num is the count placed in the slots, matched to
    /// bag stacks by uId.
    /// </summary>
    public List<ItemBase> mergeStoneList = new List <ItemBase>();   //   可合成的宝石
    /// <summary>
    /// Copies of the inventory stacks; num drops as stones move into slots, so changing it leaves
    /// the inventory's own items untouched.
    /// </summary>
    public List<ItemBase> backPackStoneList = new List <ItemBase> ( ); //  背包中的宝石

    public int clickType;   //  1 按名字  2 按等级
    public StoneSelectTip selectTip;

    private string defaultIcon = "UI/Picture/ui_zhuangbei_back1";
    //合成选项
    public UISprite buttonNormal;   
    public UISprite buttonGray;   
   
    /// <summary>
    /// goodId of the first slot stack plus one, written just before clickMergeEvent fires.
    /// </summary>
    public int targetGoodId;
    /// <summary>
    /// Gem kind passed to MergeSelectPanel.CreateLevelItems when the level picker opens.
    /// </summary>
    public int type;

    //保护物
    public bool isProtected;
    /// <summary>
    /// Preview of the merge result; bindStone and unBindStone are the slots for bound and unbound
    /// stones.
    /// </summary>
    public MergeStoneIcons  targetLvStone;
    public MergeStoneIcons  bindStone;
    public MergeStoneIcons  unBindStone;
    public UICheckbox protectCheck;
    public UILabel protectNum;
    private SpawnPool backPool;
    private SpawnPool mergePool;
    private Transform baseTran; //  基础的宝石的背包Item
    /// <summary>
    /// goodId of the protection item; InitProtectorNumer adds its bound and unbound counts
    /// together.
    /// </summary>
    private int KGemProtect = 522;
    /// <summary>
    /// goodId of the stones now in the slots; 0 means the slots are empty and accept any gem.
    /// </summary>
    private int curGoodId;
    /// <summary>
    /// Stones at this level or higher are refused by OnClickGemStone.
    /// </summary>
    private int maxLevel = 12;

    void Start() {
        base.Start();
        InitMergeGemPanel();
    }

   
    void InitMergeGemPanel() {
        // If either pool is missing, the panel logs an error and stays empty, with no rows, slot
        // resets or protector count.
        if (!PoolManager.Pools.TryGetValue("backPool", out backPool)) {
            Debugger.LogError("can't find the back Pool!");
            return;
        }

        if (!PoolManager.Pools.TryGetValue("mergePool", out mergePool)) {
            Debugger.LogError("can't find the merge Pool!");
            return;
        }

        // Every bag row is spawned from this prefab, so gems must be gathered into
        // backPackStoneList before CreateBackPackList runs.
        baseTran = backPool.prefabs["MergeStoneItem"].transform;    
        GetStonesInBackPack();
        CreateBackPackList();
        
        InitMergeStoneIcons();
        InitProtectorNumer();
    }

    /// <summary>
    /// Sort order for bag stacks: lower Stone level first, and within the same level lower goodId
    /// first. Example: level 1 against level 3 gives -2, so level 1 comes first; two level-2 stacks
    /// with goodIds 105 and 103 give 2, so 103 comes first.
    /// </summary>
    private static int Compare(ItemBase l, ItemBase r) {
      
        Stone lv = GemMergeManager.Instance.stoneDic[l.goodsItem.logicid];
        Stone rv = GemMergeManager.Instance.stoneDic[r.goodsItem.logicid];
        if (lv.level == rv.level) { // 如果相同Type的 等级相同 比较GoodId
            return l.goodId - r.goodId;
        }
        else {        
            return lv.level - rv.level; //  比较level
        }
    }


    private void InitProtectorNumer() {
        int num = 0;
        // Adds the bound and unbound protector counts together, so the label shows the total
        // whatever the binding.
        num += ItemManager.Instance.GetConItemNumBygoodId(KGemProtect,true);
        num += ItemManager.Instance.GetConItemNumBygoodId(KGemProtect, false);
        protectNum.text =num.ToString();
    }


    //  将背包中的宝石全部创建出来 
    private void CreateBackPackList() {

        //  遍历背包中的宝石列表 显示   
        int count = 0;
        // Spawns one row per bag stack in the list's current sorted order.
        foreach (var stone in backPackStoneList) {
            count++;
            GameObject obj = backPool.Spawn(baseTran).gameObject;
            MergeStoneItem script = obj.GetComponent<MergeStoneItem>();
            // Tag 2 marks a bag row. Button data and stoneId both hold the stack uId, which is how
            // clicks lead back to the ItemBase.
            script.itemTag = 2;
            script.itemButton.data = stone.uId;
            script.stoneId = stone.uId;
            script.itemNumber.text = stone.num.ToString();
            NGUITools.SetActive(script.bindIcon, stone.isBind);
            SetUITexIcon(script.itemIcon, stone.icon);

            QualityItem q = stone.quality;
            script.itemFrame.color = QualityColor.GetEquipColor(q);
            script.itemName.text = stone.name + "\n";
            script.itemName.color = QualityColor.GetEquipColor(q);   
            
            scriptList.Add(script);
        }
        // Lays out the table after every row exists, so rows are placed in spawn order.
        backPackGemTable.Reposition();     
    }

    //  初始化已经合成的宝石的视图
    void InitMergeStoneIcons() {        
        // Button data 0 marks an empty slot, which OnRemoveButtonClick ignores.
        bindStone.button.data = 0;
        bindStone.stoneName.text = string.Empty;
        bindStone.stoneNum.text = string.Empty;
        SetUITexIcon(bindStone.stoneIcon, defaultIcon);
        NGUITools.SetActive(bindStone.bindIcon.gameObject, false);
        
        unBindStone.stoneNum.text = string.Empty;
        unBindStone.button.data = 0;
        unBindStone.stoneName.text = string.Empty;
        SetUITexIcon(unBindStone.stoneIcon,defaultIcon);
        NGUITools.SetActive(unBindStone.bindIcon.gameObject, false);
        
        targetLvStone.stoneNum.text = string.Empty;       
        targetLvStone.stoneName.text = string.Empty;     
        SetUITexIcon(targetLvStone.stoneIcon, defaultIcon);
        NGUITools.SetActive(targetLvStone.bindIcon.gameObject, false);
    }

    //清空合成Table
    public void ClearMergeTable() {

        MergeData[] mergeData = new MergeData[mergeStoneList.Count];
        for (int i = 0; i < mergeStoneList.Count; i++) {
            ItemBase item = mergeStoneList[i];
            MergeData data = new MergeData();
            data.num = item.num;
            data.uid = item.uId;
            mergeData[i] = data;
        }
        // Returns each row to the pool it came from, chosen by its tag.
        foreach (var script in scriptList) {  // 销毁所有的背包magegemItem 和合成栏目的MagegemItem
            if (script.itemTag == 2)
                backPool.Despawn(script.transform);
            else
                mergePool.Despawn(script.transform);
        }
        // Reset so the emptied slots accept any gem kind again.
        curGoodId = 0;
        scriptList.Clear(); //清楚缓存
        backPackStoneList.Clear();
        mergeStoneList.Clear();
        // Rebuilds from the current inventory rather than adding slot counts back, so the bag
        // matches what the inventory now holds.
        GetStonesInBackPack();
        CreateBackPackList();
        InitMergeStoneIcons();
        InitProtectorNumer();
    }



    /// <summary>
    /// Runs two passes, unbound items first and then bound, keeping only items that have a
    /// goodsItem and are gem-type. Each one is copied into a new ItemBase.
    /// </summary>
    private void GetStonesInBackPack() { // 从背包中找到所有可以合成的宝石
        List<ItemBase> listUnbidStones = ItemManager.Instance.GetItemByBind(false);   //  找到未绑定的宝石         
        foreach (var gp in listUnbidStones) {
            if (gp.goodsItem == null)
                continue;
            if (gp.goodsItem.baseType == 1 && gp.goodsItem.cType == 7) { //  如果是可以合成的宝石 
                ItemBase nItem = new ItemBase(ItemBaseType.FunctionItem);    //  生成新的itembase     塞入背包可合成的列表
                nItem.isBind = gp.isBind;
                nItem.name = gp.name;
                nItem.uId = gp.uId;
                nItem.goodId = gp.goodId;
                nItem.goodsItem = gp.goodsItem;
                nItem.icon = gp.icon;
                nItem.quality = gp.quality;
                nItem.num = gp.num;
                backPackStoneList.Add(nItem);
            }
        }
        listUnbidStones.Clear();

        List<ItemBase> listBidStones = ItemManager.Instance.GetItemByBind(true);   //  找到绑定的宝石 
        foreach (var gp in listBidStones) {
            if (gp.goodsItem == null)
                continue;
            if (gp.goodsItem.baseType == 1 && gp.goodsItem.cType == 7) {
                ItemBase nItem = new ItemBase(ItemBaseType.FunctionItem);    //  生成新的itembase     塞入背包可合成的列表
                nItem.isBind = gp.isBind;
                nItem.name = gp.name;
                nItem.uId = gp.uId;
                nItem.goodId = gp.goodId;
                nItem.goodsItem = gp.goodsItem;
                nItem.icon = gp.icon;
                nItem.quality = gp.quality;
                nItem.num = gp.num;
                backPackStoneList.Add(nItem);
            }
        }
       // Sorts with Compare only after both passes, so bound and unbound stacks are mixed by level
       // and goodId.
       backPackStoneList.Sort(Compare);
    }
    //  点击删除按钮 从合成的格子中将宝石放回背包中 同时销毁该GemItem    存的itembase - num  ---> ClearGem
    void OnRemoveButtonClick(object sender) {
        // sender is a slot button's data: the uId of the stack placed there, or 0 while the slot
        // is empty.
        int uid = (int)sender;

        if (uid == 0)
            return; // 如果送的是 0 则直接返回 不是第一个道具

        ItemBase item = mergeStoneList.Find((ItemBase temp) => {
            return temp.uId == uid;
        });

        ItemBase stoneItem = backPackStoneList.Find((ItemBase tem) => {
            return tem.uId== item.uId;
        });

        mergeStoneList.Remove(item);

        // No bag stack with this uId means the whole stack had been moved and removed in
        // OnSureBtnClick, so a new one is made with the slot's count. Otherwise the count is added
        // back onto the existing stack.
        if (stoneItem == null) {
            ItemBase nItem = new ItemBase(ItemBaseType.FunctionItem);    //  生成新的itembase     塞入背包可合成的列表
            nItem.isBind = item.isBind;
            nItem.name = item.name;
            nItem.uId = item.uId;
            nItem.goodId = item.goodId;
            nItem.goodsItem = item.goodsItem;
            nItem.icon = item.icon;
            nItem.quality = item.quality;
            nItem.num = item.num;
            backPackStoneList.Add(nItem);
        } else {
            stoneItem.num += item.num;
        }

        // Clears only the slot whose binding matches the removed stack.
        if (item.isBind) {
            bindStone.button.data = 0;
            bindStone.stoneName.text = string.Empty;
            bindStone.stoneNum.text = string.Empty;
            SetUITexIcon(bindStone.stoneIcon, defaultIcon);
            NGUITools.SetActive(bindStone.bindIcon.gameObject, false);
        } else {
            unBindStone.button.data = 0;
            unBindStone.stoneName.text = string.Empty;
            unBindStone.stoneNum.text = string.Empty;
            SetUITexIcon(unBindStone.stoneIcon, defaultIcon);
            NGUITools.SetActive(unBindStone.bindIcon.gameObject, false);
        }

        int stoneNum = 0;
        foreach (var gp in mergeStoneList) { 
            stoneNum += gp.num;
        }
        // One result per three stones, using integer division. Example: slots with 4 and 2 stones;
        // removing the 2 leaves 4, so the preview shows 1. Removing the 4 instead leaves 2, so the
        // preview is cleared.
        int nlv = stoneNum / 3;      
        if (nlv < 1 ) {
            targetLvStone.stoneName.text = string.Empty;
            targetLvStone.stoneNum.text = string.Empty;
            SetUITexIcon(targetLvStone.stoneIcon, defaultIcon);
            NGUITools.SetActive(targetLvStone.bindIcon.gameObject,!GetBindInfo());
        }

        if (nlv >= 1) {
            targetLvStone.stoneNum.text = nlv.ToString();           
            NGUITools.SetActive(targetLvStone.bindIcon.gameObject, !GetBindInfo());
        }
        // With the slots empty, any gem kind may be placed again.
        if (mergeStoneList.Count == 0) {
            curGoodId = 0;
        }
        // Updates the bag row's count label, or spawns the row again if it had been despawned.
        AddToBackPackStoneList(uid);       
    }

    /// <summary>
    /// Finds the bag stack and its tag-2 row by uId. If a row exists, only its count label is
    /// refreshed; if not, a full row is spawned like those in CreateBackPackList.
    /// </summary>
    void AddToBackPackStoneList(int uid) {
        ItemBase stoneItem = backPackStoneList.Find((ItemBase temp) =>{
            return temp.uId == uid;
        });

        MergeStoneItem script = null;
        foreach ( var stone in scriptList ) {
            if (stone.itemTag == 2 && stone.stoneId == uid) {
                script = stone;
                break;
            }
        }
        if (script != null) {
            script.itemNumber.text = stoneItem.num.ToString();
        } else {
            GameObject obj = backPool.Spawn(baseTran).gameObject;
            MergeStoneItem nscript = obj.GetComponent<MergeStoneItem>();
            nscript.itemTag = 2;
            nscript.itemButton.data = stoneItem.uId;
            nscript.stoneId = stoneItem.uId;
            nscript.itemNumber.text = stoneItem.num.ToString();
            NGUITools.SetActive(nscript.bindIcon, stoneItem.isBind);

            QualityItem q = stoneItem.quality;
            nscript.itemFrame.color = QualityColor.GetEquipColor(q);
            SetUITexIcon(nscript.itemIcon, stoneItem.icon);
            nscript.itemName.color = QualityColor.GetEquipColor(q);
            nscript.itemName.text = stoneItem.name + "\n";            
            scriptList.Add(nscript);
        }
        // Re-sorts the data list and then re-lays out the table.
        backPackStoneList.Sort(Compare);
        backPackGemTable.Reposition();
    }

    //   点击某一颗宝石下拉框 进行选择 个数  uid取得是 meragestonItem 的data 
    public void OnClickGemStone(int uniqueId) {
        
        //   从scriptList 找到对应的 MergegemItem
        MergeStoneItem script = scriptList.Find((MergeStoneItem s)=> {
            // uniqueId is matched against button data; the stack is then found through the row's
            // stoneId.
            return s.itemButton.data == uniqueId;
        });

        ItemBase stoneItem = backPackStoneList.Find((ItemBase tem) => {
            return tem.uId == script.stoneId;
        });

        Stone stone = GemMergeManager.Instance.stoneDic[stoneItem.goodsItem.logicid];
        // Stones at maxLevel (12) or higher cannot be merged, so a message is shown instead of the
        // count tip.
        if (stone.level >= maxLevel) {
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "当前宝石已经是最高等级宝石，没必要合成！";
            return;
        }

        // Only one goodId may sit in the slots. Example: slots hold goodId 103, so clicking a 104
        // stack shows this message.
        if (curGoodId != 0 && curGoodId != stoneItem.goodId) {
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "您已经放入了不同类型或等级的宝石,请先取下再放置新的宝石！";
            return;
        }
         ShowSelectTip(stoneItem); 
    }

    /// <summary>
    /// Must run before OnSureBtnClick removes the bag stack, because nothing is updated unless the
    /// uId is still found in backPackStoneList.
    /// </summary>
    void ResetMergeIcons(ItemBase item) { // 修改Merge的Icon显示 
       
        ItemBase stoneItem = backPackStoneList.Find((ItemBase tem) => {
            return tem.uId == item.uId;
        });

        if (stoneItem != null) {
            ItemBase mergeItem = mergeStoneList.Find((ItemBase temp) => {
                return temp.uId == item.uId;
            });
            // The first time this uId is placed, a slot entry is created with num equal to
            // selectNum and shown in the slot for its binding. Later placements add to that
            // entry's count.
            if (mergeItem == null) {
                mergeItem = new ItemBase(ItemBaseType.FunctionItem);    //  生成新的itembase     塞入背包可合成的列表
                mergeItem.isBind = item.isBind;
                mergeItem.name = item.name;
                mergeItem.uId = item.uId;
                mergeItem.goodId = item.goodId;
                mergeItem.goodsItem = item.goodsItem;
                mergeItem.icon = item.icon;
                mergeItem.quality = item.quality;
                mergeItem.num = selectTip.selectNum;
                mergeStoneList.Add(mergeItem);
                if (mergeItem.isBind) {
                    bindStone.button.data = mergeItem.uId;
                    bindStone.stoneName.text = mergeItem.name;
                    bindStone.stoneNum.text = mergeItem.num.ToString();
                    bindStone.stoneName.color = QualityColor.GetEquipColor(mergeItem.quality);
                    SetUITexIcon(bindStone.stoneIcon, mergeItem.icon);
                    NGUITools.SetActive(bindStone.bindIcon.gameObject, mergeItem.isBind);
                } else {
                    unBindStone.button.data = mergeItem.uId;
                    unBindStone.stoneName.text = mergeItem.name;
                    unBindStone.stoneNum.text = mergeItem.num.ToString();
                    unBindStone.stoneName.color = QualityColor.GetEquipColor(mergeItem.quality);
                    SetUITexIcon(unBindStone.stoneIcon, mergeItem.icon);
                    NGUITools.SetActive(unBindStone.bindIcon.gameObject, mergeItem.isBind);
                }
            } else {
                mergeItem.num += selectTip.selectNum;
                if (mergeItem.isBind) {
                    bindStone.stoneNum.text = mergeItem.num.ToString();
                } else {
                    unBindStone.stoneNum.text = mergeItem.num.ToString();
                }
            }

            int stoneNum = 0;                       
            foreach (var gp in mergeStoneList) {
                stoneNum += gp.num;
            }

            // Example: 7 stones in the slots gives nlv 2. The preview shows the goods after this
            // goodId in the goods table, with count 2, and its bind icon is on when any bound
            // stone is placed.
            int nlv = stoneNum / 3;            
            if (stoneNum >= 3) {
                Goods good = GetTargetGemStone(stoneItem.goodId);
                targetLvStone.stoneName.color = QualityColor.GetEquipColor((QualityItem)good.quality);        
                targetLvStone.stoneName.text = good.name;
                targetLvStone.stoneNum.text = nlv.ToString();
                SetUITexIcon(targetLvStone.stoneIcon, good.icon);
                NGUITools.SetActive(targetLvStone.bindIcon.gameObject, !GetBindInfo());
            }

            if (nlv > 1) {
                targetLvStone.stoneNum.text = nlv.ToString();
            }
        }
    }

    /// <summary>
    /// Scans the Stone values for a matching id and returns null when none matches.
    /// </summary>
    Stone GetStone( int logicId) {

        foreach (var stone in GemMergeManager.Instance.stoneDic.Values) {
            if (stone.id == logicId) {
                return stone;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs on the picker's OnUIClosed. Clearing the reference lets the selection buttons open a
    /// new picker and lets CloseMergeGemPanel close again.
    /// </summary>
    public void CloseSelectPanel(UIBase ui) {
        if ( selectPanel != null ) {
            selectPanel.Close();
            selectPanel = null;
        }
        SetLabels();
       
    }

    public void SetLabels( ) {
        
    }


    void SelectGemLevelButtonClick() {

        // Opens only when no picker is showing. It builds the level list for the current type and
        // then returns all slot stones to the bag.
        if (selectPanel == null ) {
            selectPanel = MergeGemPanel.CreateUI<MergeSelectPanel>("Prefabs/UI/MergeSelectPanel");
            selectPanel.OnUIClosed += CloseSelectPanel;
            clickType = 2;
            selectPanel.CreateLevelItems(type); //  传入相应的
            OnJudgeLevelClick();
        }
    }

    void SelectGemNameButtonClick() {
        if (selectPanel == null ) {
            // Opens only when no picker is showing, and lists the gem kinds instead of levels.
            selectPanel = MergeGemPanel.CreateUI<MergeSelectPanel>("Prefabs/UI/MergeSelectPanel");
            selectPanel.OnUIClosed += CloseSelectPanel;
            clickType = 1;
            selectPanel.CreateTypeItems();
        }
    }

    //  点击等级按钮时的操作 判定从Backpack中是否需要清除材料即可
    void OnJudgeLevelClick( ) {
        // Slot items go back into the bag list the same way as a remove click, merging with a
        // matching bag stack and updating the icons.
        if (mergeStoneList.Count > 0) {            
            // Iterates over a copy because each OnRemoveButtonClick removes its entry from
            // mergeStoneList.
            foreach( ItemBase item in mergeStoneList.ToArray() ) {
                OnRemoveButtonClick(item.uId);
            }
            mergeStoneList.Clear();
        }
    }

    /// <summary>
    /// Returns true when no bound stack is in the slots. Callers turn the preview's bind icon on
    /// when it returns false, so placing any bound stone shows the result as bound.
    /// </summary>
    bool GetBindInfo() {
        ItemBase item = mergeStoneList.Find((ItemBase temp) => {
            bool bindFlag = true;
            return temp.isBind == bindFlag;
        });

        if (item == null)
            return true;

        return false;
    }

    /// <summary>
    /// Looks up the goods for goodId, then scans for a goods whose id is one higher, returning null
    /// if none exists. Example: if goodId maps to goods id 2003, goods 2004 is returned.
    /// </summary>
    Goods GetTargetGemStone(int goodId) {
        Goods lvGoodId = GemMergeManager.Instance.goodDic[goodId];
        int index = lvGoodId.id + 1;

        foreach (var dic in GemMergeManager.Instance.goodDic) {
            if (dic.Value.id == index) {
                return dic.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// true shows the gray button and hides the normal one; false does the opposite.
    /// </summary>
    public void SetButtonStatus(bool status) {
        NGUITools.SetActive(buttonGray.gameObject, status);
        NGUITools.SetActive(buttonNormal.gameObject, !status);
    }
    //     合成操作
    void MergeButtonClick(object sender) {
        if (mergeStoneList.Count <= 0 ) {
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "请放置宝石，再进行合成！";
            return;
        }

        int stoneNum = 0;
        foreach (var gp in mergeStoneList ) {
            stoneNum += gp.num;
        }

        // Requires at least three stones in total. Example: slots with 2 and 1 stones give 3, so
        // merging goes ahead using the first slot stack's goodId plus one.
        if (stoneNum >= 3) {
            //  第一个宝石等级
            ItemBase gpItem = mergeStoneList[0];
            targetGoodId = gpItem.goodId+ 1;
            clickMergeEvent(); //   向服务器发送合成请求。
        }
        else {
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "请放置正确数量的宝石，三个相同级别的宝石才可以合成更高级的宝石!";
        }
    }

    //   使用保护符Check框
    void OnUseProtect() {
       isProtected = protectCheck.isChecked;
    }

    void ShowSelectTip(ItemBase item) {
        // The tip is created once and its sure and up buttons are wired by name to this panel's
        // handlers. While the tip stays open, later clicks only change the uid, icon and name.
        if (selectTip == null) {
            selectTip = StoneSelectTip.CreateUI<StoneSelectTip>("Prefabs/UI/StoneSelectTip");
            selectTip.OnUIClosed += OnSelectTipsClosed;
            selectTip.sureButton.target = this.gameObject;
            selectTip.sureButton.functionName = "OnSureBtnClick";
            selectTip.upButton.target = this.gameObject;
            selectTip.upButton.functionName = "OnUpBtnClick";
        }
        selectTip.selectUid = item.uId;
        SetUITexIcon(selectTip.stoneIcon,item.goodsItem.icon);
        selectTip.stoneName.text = item.name;
    }

    /// <summary>
    /// Dropping the reference makes the next ShowSelectTip create a fresh tip.
    /// </summary>
    void OnSelectTipsClosed(UIBase ui) {
        if (selectTip != null) {
            selectTip = null;
        }
    }

    void OnUpBtnClick(object sender) {
        ItemBase stoneItem = backPackStoneList.Find((ItemBase tem) => {
            return tem.uId == selectTip.selectUid;
        });
        // Sets the chosen count to the whole stack. Example: a stack of 8 sets 8; if 8 or more is
        // already chosen, nothing changes.
        if (selectTip.selectNum >= stoneItem.num) {
            return;
        }
        selectTip.selectNum = stoneItem.num;
        selectTip.inputNumber.text = selectTip.selectNum.ToString();
    }

    void OnSureBtnClick(object sender) {

        int num;
        bool parsed = int.TryParse(selectTip.inputNumber.text, out num);
        MergeStoneItem script = scriptList.Find((MergeStoneItem s) => {
            return s.itemButton.data == selectTip.selectUid;
        });
        ItemBase stoneItem = backPackStoneList.Find((ItemBase tem) => {
            return tem.uId == script.stoneId;
        });
        // Accepts counts from 1 to the stack size. Example: with a stack of 5, an input of 6 or 0
        // or non-numeric text shows this message.
        if (!parsed || num <= 0 || num > stoneItem.num) {
            MessageBox msgbox = MessageBox.Create(MsgBoxBtn.Single);
            msgbox.Text = "您输入的数量不正确";
            return;
        }

        selectTip.selectNum = num;
        // From now on the slots accept only this goodId.
        curGoodId = stoneItem.goodId;
        if (stoneItem != null) {
            // A partial count leaves the rest in the bag, e.g. 3 taken from 5 leaves 2. Taking the
            // whole stack removes the stack and despawns its row.
            if (stoneItem.num > selectTip.selectNum) {
                ResetMergeIcons(stoneItem);
                stoneItem.num -= selectTip.selectNum;
                script.itemNumber.text = stoneItem.num.ToString();
            } else {
                ResetMergeIcons(stoneItem);
                backPackStoneList.Remove(stoneItem);
                scriptList.Remove(script);
                backPool.Despawn(script.transform);

            }
        }
        backPackGemTable.Reposition();
        selectTip.Close();

    }

    /// <summary>
    /// The panel will not close while the picker is open.
    /// </summary>
    void CloseMergeGemPanel() {
        if (selectPanel != null) {
            return;
        }
        Close();
    }
}
