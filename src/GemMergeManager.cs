/*
 * Runs the gem merge screen: it opens and closes a MergeGemPanel through the ShowGemStonePanel UI
 * command, checks the player's choices when the merge button is pressed, sends a Merge_Req and
 * applies the Merge_Resp to local item counts. A click passes through OnMergeButtonClick, then
 * possibly a confirm box awaited by StartMergeCheck, then BeforeRequestMerge, which trims the
 * chosen stones to a multiple of three, and finally RequestMerge, which sends them. The isMergIng
 * flag stays set from send until reply; it blocks further clicks and drives the panel's button
 * state. Start must run before any click, since it loads the Goods and Stone tables that the
 * checks index into.
 */
using System.Collections;
using System.Collections.Generic;

public class GemMergeManager : ISystem
{
    /// <summary>
    /// Set by the constructor and cleared by ShutDown; GetStoneLogicId and GetStoneGoodId reach the
    /// tables through it, so they need a live instance.
    /// </summary>
    public static GemMergeManager Instance { get; private set; }

    /// <summary>
    /// Non-null only while the panel is open; ShowGemStonePanel creates it, and
    /// OnMergeGemPanelClosed or a false flag drops it, so every handler checks it before use.
    /// </summary>
    public MergeGemPanel mergeGemPanel = null;

    /// <summary>
    /// Gem type handed to a newly created panel; Start sets it to GemType.Hp.
    /// </summary>
    public int curSelectType;

    /// <summary>
    /// Goods rows by goods id; OnMergeButtonClick indexes it with the panel's targetGoodId, so an
    /// id missing from the table throws.
    /// </summary>
    public Dictionary<int, Goods> goodDic;

    public Dictionary<int, Stone> stoneDic;

    /// <summary>
    /// Goods id of the protection item; counting and consuming protectors both look it up in its
    /// bound and unbound forms.
    /// </summary>
    int KGemProtect = 522;

    /// <summary>
    /// Target stone level from which an unprotected merge asks for confirmation; below it, a
    /// protected merge asks instead.
    /// </summary>
    int noticeLevel = 5; 

    public GemMergeManager()
    {
        Instance = this;
    }

    /// <summary>
    /// True from RequestMerge until OnReceiveRequestMerge; while set, OnMergeButtonClick returns at
    /// once.
    /// </summary>
    bool isMergIng = false;

    /// <summary>
    /// Goods id one below the merge target, stored at send time so the reply can update that gem's
    /// stacks in CogradientGemNum.
    /// </summary>
    int curGemGoodId;

    /// <summary>
    /// Last confirm or warning box created; StartMergeCheck reads its status after the modal ends.
    /// </summary>
    MessageBox noticeBox;

    public void Start()
    {
        curSelectType = (int)GemType.Hp;

        goodDic = TableMgr.Instance.GetConfig<Goods>();
        stoneDic = TableMgr.Instance.GetConfig<Stone>();

        // Replies arrive on OnReceiveRequestMerge whether or not the panel is open, so that
        // handler checks the panel before touching it.
        SocketClient.Instance.AddListener(new Merge_Resp(), OnReceiveRequestMerge);
    }

    /// <summary>
    /// With flag false, an open panel is closed and null is returned. With flag true, a panel is
    /// created only if none exists, wired to the close and merge events, given the current type and
    /// busy state, and returned. A true flag on an open panel returns it unchanged; false with no
    /// panel returns null.
    /// </summary>
    [UICommandHandler("ShowGemStonePanel")]
    UIBase ShowGemStonePanel(bool flag)
    {
        if(!flag && mergeGemPanel != null)
        {
            mergeGemPanel.Close();
            mergeGemPanel = null;
            return null;
        }

        if(flag && mergeGemPanel == null)
        {
            mergeGemPanel = UIBase.CreateUI<MergeGemPanel>("Prefabs/UI/MergeGemPanel");
            mergeGemPanel.OnUIClosed += OnMergeGemPanelClosed;
            mergeGemPanel.clickMergeEvent += OnMergeButtonClick;
            mergeGemPanel.type = curSelectType;
            mergeGemPanel.SetLabels();
            mergeGemPanel.SetButtonStatus(isMergIng);
        }

        return mergeGemPanel;
    }

    /// <summary>
    /// Closes the select panel and tip owned by the merge panel and forgets the panel, so the next
    /// ShowGemStonePanel builds a new one.
    /// </summary>
    void OnMergeGemPanelClosed(UIBase ui)
    {
        if (mergeGemPanel != null)
        {
            if(mergeGemPanel.selectPanel != null)
            {
                mergeGemPanel.selectPanel.Close();
                mergeGemPanel.selectPanel = null;
            }
            if(mergeGemPanel.selectTip != null)
            {
                mergeGemPanel.selectTip.Close();
                mergeGemPanel.selectTip = null;
            }
            mergeGemPanel = null;
        }
    }

    /// <summary>
    /// Validates a merge request. Unprotected merges of a target at noticeLevel or higher ask
    /// first; lower ones go straight on. Protected merges need at least one protector and one per
    /// three gems, so 7 gems need 7 / 3 = 2 protectors. If there are enough, a target below
    /// noticeLevel asks before going on, otherwise it proceeds. A declined confirmation sends
    /// nothing.
    /// </summary>
    void OnMergeButtonClick()
    {
        if(isMergIng)
            return;

        if (mergeGemPanel != null)
        {
            Goods goodTemp = goodDic[mergeGemPanel.targetGoodId];
            // The goods row's logicid keys the Stone table, giving the target stone level that
            // decides which confirmation applies.
            Stone stone = stoneDic[goodTemp.logicid];

            if (!mergeGemPanel.isProtected)
            {
                if(stone.level >= noticeLevel)
                {
                    noticeBox = MessageBox.Create(MsgBoxBtn.Both);
                    noticeBox.Text = "您选择的目标宝石合成概率较低，建议使用宝石保护符进行合成，使用保护符后即使合成失败，宝石也不会消失，是否继续？";
                    // The box is shown modally by the coroutine, so this method returns before the
                    // player answers.
                    Fiber.Instance.StartCoroutine(StartMergeCheck());

                }else
                {
                    BeforeRequestMerge();
                }
            }

            if (mergeGemPanel.isProtected)
            {
                // Protectors from the bound (true) and unbound (false) stacks of KGemProtect both
                // count toward the requirement.
                int protectNum = 0;
                //绑定
                protectNum += ItemManager.Instance.GetConItemNumBygoodId(KGemProtect, true);
                protectNum += ItemManager.Instance.GetConItemNumBygoodId(KGemProtect, false);


                int gemCount = 0;
                foreach(ItemBase item in mergeGemPanel.mergeStoneList)
                {
                    gemCount += item.num;
                }

                // Integer division gives one protector per full group of three gems; a remainder
                // needs none.
                int needProtectNum = gemCount / 3;

                if (protectNum <= 0)
                {
                    noticeBox = MessageBox.Create(MsgBoxBtn.Single);
                    noticeBox.Text = "您的宝石保护符不足,请前往商城购买";
                    return;
                }

                if (needProtectNum > protectNum)
                {
                    noticeBox = MessageBox.Create(MsgBoxBtn.Single);
                    noticeBox.Text = "您的宝石保护符和您要合成的宝石数目不一致，请减少宝石或者增加保护符！";
                    return;
                }

                if (stone.level < noticeLevel)
                {
                    noticeBox = MessageBox.Create(MsgBoxBtn.Both);
                    noticeBox.Text = "您选择的目标宝石合成概率较高，建议不使用宝石保护符,是否继续？";
                    Fiber.Instance.StartCoroutine(StartMergeCheck());
                }
                else
                {
                    BeforeRequestMerge();
                }
            }
        }
    }

    /// <summary>
    /// Waits for the noticeBox modal to end and starts BeforeRequestMerge only on Ok; any other
    /// result ends the coroutine with nothing sent.
    /// </summary>
    IEnumerator StartMergeCheck()
    {
        if (noticeBox != null)
        {
            yield return Fiber.Instance.StartCoroutine(noticeBox.DoModel());
            if (noticeBox.status == MsgBoxClick.Ok)
            {
                BeforeRequestMerge();
            }

            if(noticeBox.status == MsgBoxClick.Cancel)
                yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Builds the MergeData list from the first bound and first unbound entries in mergeStoneList
    /// and drops total % 3 stones so that only whole groups of three are sent, taking the dropped
    /// ones from the unbound entry first. An empty list sends nothing.
    /// </summary>
    void BeforeRequestMerge()
    {
        if (mergeGemPanel.mergeStoneList.Count == 0)
			return;
        MergeData[] datas;

        ItemBase bindItem = mergeGemPanel.mergeStoneList.Find(temp => temp.isBind == true);
        ItemBase unBindItem = mergeGemPanel.mergeStoneList.Find(temp => temp.isBind == false);

        int bindNum = 0;
        int unBindNum = 0;
        if (bindItem != null)
        {
            bindNum = bindItem.num;
        }

        if (unBindItem != null)
        {
            unBindNum = unBindItem.num;
        }

        // 记录总数
        int total = bindNum + unBindNum;
        // 记录余数
        int remainNum = total % 3;

        //有绑有不绑
        if (bindItem != null && unBindItem != null)
        {
            MergeData mergeBind = new MergeData();
            mergeBind.num = bindItem.num;
            mergeBind.uid = bindItem.uId;

            MergeData mergeUnbind = new MergeData();
            mergeUnbind.num = unBindItem.num;
            mergeUnbind.uid = unBindItem.uId;

            int bindNumCalc = 0;
            int unBindNumCalc = 0;

            // Worked: bound 2 and unbound 5 give total 7 and remainder 1; the unbound entry
            // exceeds the remainder, so 2 bound and 4 unbound are sent, 6 in all.
            if (unBindItem.num > remainNum)
            {
                datas = new MergeData[2];
                unBindNumCalc = unBindItem.num - remainNum;
                mergeUnbind.num = unBindNumCalc;

                // 记录不绑扣除，剩余绑定
                datas[0] = mergeBind;
                datas[1] = mergeUnbind;

                RequestMerge(datas);
                
            }
            else
            {
                // Worked: bound 4 and unbound 1 give total 5 and remainder 2; the unbound entry
                // cannot cover it, so it is left out and bound is cut by 2 - 1 = 1, sending 3
                // bound stones.
                datas = new MergeData[1];
                bindNumCalc = bindItem.num - (remainNum - unBindItem.num);
                mergeBind.num = bindNumCalc;

                // 记录绑定先扣除剩余不绑
                datas[0] = mergeBind;

                RequestMerge(datas);
                
            }
        }

        //只有不绑
        if (unBindItem != null && bindItem == null)
        {
            datas = new MergeData[1];
            MergeData mergeUnbind = new MergeData();
            // With a single kind, the remainder comes off that one stack, so 8 unbound stones send
            // 6.
            mergeUnbind.num = unBindItem.num - remainNum;
            mergeUnbind.uid = unBindItem.uId;

            datas[0] = mergeUnbind;
            RequestMerge(datas);
        }

        //只有绑定
        if (unBindItem == null && bindItem != null)
        {
            datas = new MergeData[1];
            MergeData mergeBind = new MergeData();
            mergeBind.num = bindItem.num - remainNum;
            mergeBind.uid = bindItem.uId;

            datas[0] = mergeBind;
            RequestMerge(datas);
        }

        // Runs after RequestMerge has set isMergIng, so the panel shows the busy state.
        mergeGemPanel.SetButtonStatus(isMergIng);
    }

    /// <summary>
    /// Sends the target goods id, the stone list and the protect flag as 1 or 0, and marks a merge
    /// as in flight.
    /// </summary>
    void RequestMerge(MergeData[] data)
    {
        int goodid = mergeGemPanel.targetGoodId;
        curGemGoodId = goodid - 1;

        Merge_Req msg = new Merge_Req();
        msg.gems = data;
        msg.goodid = goodid;
        msg.useProtect = mergeGemPanel.isProtected ? 1 : 0;
        SocketClient.Instance.Write(msg);
        isMergIng = true;
    }

    /// <summary>
    /// Clears the busy state first, so an error reply also unlocks the button. On success it
    /// reports the success and failure counts, consumes resp.protectNum protectors from the bound
    /// stack first, and writes the returned gem counts.
    /// </summary>
    void OnReceiveRequestMerge(object msg)
    {
        isMergIng = false;
        if (mergeGemPanel != null)
            mergeGemPanel.SetButtonStatus(isMergIng);

        Merge_Resp resp = msg as Merge_Resp;

        if( resp.errno != 0 )
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
        }
        else
        {
            Debugger.Log(string.Format("receive gem merge BindNum = {0} unBindNum = {1}", resp.bindNum , resp.unBindNum));
            string msgBoxText = string.Format("本次宝石合成成功{0}次, 失败{1}次",resp.successNum, resp.totalNum- resp.successNum);
            MessageBox msgBox = MessageBox.Create(MsgBoxBtn.Single);
            msgBox.Text = msgBoxText;
            // 如果物品没有合成成功 扣除保护符

            int protectUId = ItemManager.Instance.GetConsoumeCommonItemUid(KGemProtect, true);
            // Worked: protectNum 3 with 2 bound protectors uses both bound ones and 1 from the
            // unbound stack; with no bound stack, all 3 come from the unbound one.
            if (protectUId != 0)
            {
                int protectBindNum = ItemManager.Instance.GetItemNumByuId(protectUId);
                int protectCostNum = 0;
                if (protectBindNum >= resp.protectNum)
                {
                    ItemManager.Instance.UseItem(protectUId, resp.protectNum);
                }
                else
                {
                    ItemManager.Instance.UseItem(protectUId, protectBindNum);
                    protectCostNum = resp.protectNum - protectBindNum;
                    int protectUId2 = ItemManager.Instance.GetConsoumeCommonItemUid(KGemProtect, false);
                    ItemManager.Instance.UseItem(protectUId2, protectCostNum);
                }
            }
            else
            {
                int protectUId3 = ItemManager.Instance.GetConsoumeCommonItemUid(KGemProtect, false);
                ItemManager.Instance.UseItem(protectUId3, resp.protectNum);
            }
            

            CogradientGemNum(resp.bindNum, resp.unBindNum);

            if (mergeGemPanel != null)
            {
                mergeGemPanel.ClearMergeTable();
            }
        }

        
    }

    /// <summary>
    /// Finds the bound and unbound stacks of curGemGoodId and passes each the reply's matching
    /// count through ModifyItemNum.
    /// </summary>
    void CogradientGemNum(int bindNum, int UnBindNum)
    {
        //取全部
        int unBindItemUid = ItemManager.Instance.GetStoneItemUid(curGemGoodId, false);
        int bindItemUid = ItemManager.Instance.GetStoneItemUid(curGemGoodId, true);

        ItemManager.Instance.ModifyItemNum(bindItemUid, bindNum);
        ItemManager.Instance.ModifyItemNum(unBindItemUid, UnBindNum);
    }

    public void SelectGemStone(int temValue )
    {
        if (mergeGemPanel != null)
        {
            // Every clickType branch, including the default, closes the panel's select panel in
            // the same way.
            switch (mergeGemPanel.clickType)
            {
                case 1://点击材料表
                    mergeGemPanel.CloseSelectPanel(null);
                    break;
                case 2://点击背包宝石
                    mergeGemPanel.CloseSelectPanel(null);
                    break;
                default:
                    mergeGemPanel.CloseSelectPanel(null);
                    break;
            }
        }
    }

    public void ChooseGemStone(int id)
    {
        // Forwards a picked gem id to the open panel; without a panel the pick is dropped.
        if (mergeGemPanel != null)
            mergeGemPanel.OnClickGemStone(id);
    }
	
	// 取得宝石名字
    public string GetType(int type)
    {
        // Values outside the listed GemType members give an empty string.
        switch ((GemType)type)
        {
            case GemType.Action:
                return "力量";

            case GemType.Life:
                return "耐力";
                
            case GemType.Quick:
                return "敏捷";
                
            case GemType.Wit:
                return "智力";
                
            case GemType.Will:
                return "意志";
                
            case GemType.Shenfa:
                return "身法";
                
            case GemType.Discontent:
                return "命中";
                
            case GemType.Apai:
                return "物攻";
                
            case GemType.Aspell:
                return "技攻";
                
            case GemType.Dodge:
                return "闪避";
            case GemType.Bomb:
                    return "爆伤";
            case GemType.Resist:
                return "抵抗";

            case GemType.Hp:
                return "生命";

            case GemType.Critical:
                return "暴击";

            case GemType.Hit:
                return "破击";

            case GemType.Counter:
                return "反击";
        }
        return string.Empty;
    }
    public int GetEffectId(int gemType)
    {
        // Maps each listed GemType to the EffectType of the same name; unlisted values fall back
        // to EffectType.Action instead of failing.
        switch ((GemType)gemType)
        {
            case GemType.Action:
                return (int)EffectType.Action;

            case GemType.Life:
                return (int)EffectType.Life;

            case GemType.Quick:
                return (int)EffectType.Quick;

            case GemType.Wit:
                return (int)EffectType.Wit;

            case GemType.Will:
                return (int)EffectType.Will;

            case GemType.Shenfa:
                return (int)EffectType.Shenfa;

            case GemType.Discontent:
                return (int)EffectType.Discontent;

            case GemType.Apai:
                return (int)EffectType.Apai;

            case GemType.Aspell:
                return (int)EffectType.Aspell;

            case GemType.Dodge:
                return (int)EffectType.Dodge;

            case GemType.Bomb:
                return (int)EffectType.Bomb;

            case GemType.Resist:
                return (int)EffectType.Resist;

            case GemType.Hp:
                return (int)EffectType.Hp;

            case GemType.Critical:
                return (int)EffectType.Critical;

            case GemType.Hit:
                return (int)EffectType.Hit;

            case GemType.Counter:
                return (int)EffectType.Counter;
        }

        return (int)EffectType.Action;
    }

    //宝石等级
    public string GetLevel(int index)
    {
        // The index is compared with the int values of GemLevel.level1 to level20; any other value
        // yields an empty string.
        switch (index)
        {
            case ((int)GemLevel.level1):
                return "一级";

            case ((int)GemLevel.level2):
                return "二级";

            case ((int)GemLevel.level3):
                return "三级";

            case ((int)GemLevel.level4):
                return "四级";

            case ((int)GemLevel.level5):
                return "五级";

            case ((int)GemLevel.level6):
                return "六级";

            case ((int)GemLevel.level7):
                return "七级";

            case ((int)GemLevel.level8):
                return "八级";

            case ((int)GemLevel.level9):
                return "九级";

            case ((int)GemLevel.level10):
                return "十级";

            case ((int)GemLevel.level11):
                return "十一级";

            case ((int)GemLevel.level12):
                return "十二级";

            case ((int)GemLevel.level13):
                return "十三级";

            case ((int)GemLevel.level14):
                return "十四级";

            case ((int)GemLevel.level15):
                return "十五级";

            case ((int)GemLevel.level16):
                return "十六级";

            case ((int)GemLevel.level17):
                return "十七级";

            case ((int)GemLevel.level18):
                return "十八级";

            case ((int)GemLevel.level19):
                return "十九级";

            case ((int)GemLevel.level20):
                return "二十级";
        }

        return string.Empty;
    }

    public int GetStoneLogicId(int effectId, int level)
    {
        // Linear search for the first Stone row with both the given level and effect; -1 means no
        // match. Dictionary order decides which row is returned if several match.
        foreach (var info in Instance.stoneDic.Values)
        {
            if (info.level == level && info.effect == effectId)
            {
                return info.id;
            }
        }
        return -1;
    }

    public Goods GetStoneGoodId(int logicid)
    {
        // Returns the first gem goods row of the TreasureMerge sub-type whose logicid matches, or
        // null; this is the reverse of the goods-to-stone lookup in OnMergeButtonClick.
        foreach (var info in Instance.goodDic.Values)
        {
            if (info.baseType == (int)BaseMaterialType.Gem)
            {
                if (info.cType == (int)ItemCType.TreasureMerge)
                {
                    if (info.logicid == logicid)
                        return info;
                }
            }
        }
        return null;
    }

    public void ShutDown()
    {
        // Drops the static reference, after which GetStoneLogicId and GetStoneGoodId can no longer
        // reach the tables.
        Instance = null;
    }
}
