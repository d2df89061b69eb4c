/*
 * Connects the skill panel, the server and the player's skill data. Each request method records
 * what was asked in a SkillData, stores it under the request's seq and sends a SkillList_Req.
 * RspSkillList then routes the reply by op to a handler, which reads that SkillData back and
 * applies it to the matching PlayerData. Only one request may be pending: isRequest is set by each
 * request and cleared by any reply. Show wires the panel's events to the request methods, and
 * OnUIClose drops the reference, so handlers refresh the panel only while it is open on the
 * matching tab.
 */
using System;
using System.Collections.Generic;


/// <summary>
/// A snapshot of one request's intent. Each request method fills only the fields its reply handler
/// reads, and the rest keep their defaults.
/// </summary>
public class SkillData
{
    public int caveExercise;                    //the player's exercise
    public int caveIndex;                       //the player's cave you equipt
    public int bookSkillId;                     //the player's skill book skill id
    public int bookNextId;                      //the player's nextLevel skillbook index
    public int bookId;
    /// <summary>
    /// In SetCave, -1 in cave or caveBookIndex and 0 in caveExercise mean that value is left
    /// unchanged.
    /// </summary>
    public int cave = -1;                       //the player's cave index
    public int skillIndex = -1;
    public int caveBookIndex = -1;
    public SkillBookInfo bookInfo = null;
    public SkillPanel skillUI = null;           //the skillUI get frome skillManger
    public List<int> practiceSkillList;
    public int[] practiceArrayBook;
    public int practiceSkillId;                 //practice Skill id
    public bool practiceEquip = false;          //check this book be equip of not
    public int practiceBookIndex = 0;           //practice skillbook
    public int practiceBookId = 0;              //equip or remove book's id
    /// <summary>
    /// Holds active skills at 0-2, passive skills at 3-5 and the limit skill at 6, as SetEquipSkill
    /// copies them.
    /// </summary>
    public int[] skillArray = null;             //the player skillId array
    public int skillType;
}








/// <summary>
/// Instance is set by the constructor and cleared by ShutDown.
/// </summary>
public class SkillDataManager : ISystem
{
    #region Instance
    public SkillDataManager() { Instance = this; }
    
    /// <summary>
    /// other system get SkillSys use Instance.
    /// </summary>
    public static SkillDataManager Instance { get; private set; }
    #endregion

    #region Data

    /// <summary>
    /// Each request method adds one entry under its request seq, and the handler for the reply with
    /// that seq reads it.
    /// </summary>
    private Dictionary<int, SkillData> skillDataMap = new Dictionary<int, SkillData>(); //request seq as key to save the request data

    public SkillPanel skillUI = null;                                       //the skill ui by skill data

    /// <summary>
    /// True from sending a request until a reply, success or error, reaches RspSkillList. While it
    /// is set, request methods return without sending.
    /// </summary>
    public bool isRequest = false;
    #endregion

    #region ISystem
    public void Start()
    {
        SocketClient.Instance.AddListener(new SkillList_Resp(), RspSkillList);
    }

    public void ShutDown() { Instance = null; }

    #endregion

    #region OpenUI
    /// <summary>
    /// SkillUI controll
    /// </summary>
    [UICommandHandler("ShowSkillPanel")]
    public UIBase Show(bool flag)
    {
        // flag false closes an open panel and returns null, and flag true creates and wires the
        // panel only once. In every other case the current panel, possibly null, is returned
        // unchanged.
        if (!flag && skillUI != null)
        {
            skillUI.Close();
            skillUI = null;
            return null;
        }

        if (flag && skillUI == null)
        {
            skillUI = UIBase.CreateUI<SkillPanel>("Prefabs/UI/SkillPanel");
            skillUI.OnUIClosed += OnUIClose;
            skillUI.acupunctureItem.OnUpgradeCave += ReqCave;
            skillUI.ReqSkillData += ReqSkillList;
            skillUI.practiceItem.OnEquipBook += ReqEquipBook;
            skillUI.practiceItem.OnUpgrate += ReqUpgrateSkill;
            skillUI.ReqForgetData += ReqForgetSkill;
            skillUI.practiceItem.OnRemoveBook += ReqRemoveBook;
        }

        return skillUI;
    }

    private void OnUIClose(UIBase ui)
    {
        // Sub-windows opened from the panel's tabs are closed with it. Clearing skillUI afterwards
        // makes the reply handlers skip their UI updates.
        if (skillUI.acupunctureItem.fw != null)
        {
            skillUI.acupunctureItem.fw.Close();
        }

        if (skillUI.practiceItem.fwc != null)
        {
            skillUI.practiceItem.fwc.Close();
        }

        if (skillUI.skillItem.fw != null)
        {
            skillUI.skillItem.fw.Close();
        }

        skillUI = null;
    }
    #endregion

    #region response
    public void RspSkillList(object msg)
    {
        SkillList_Resp r = msg as SkillList_Resp;

        // Cleared before errno is checked, so a failed request also unblocks the next one.
        isRequest = false;

        if (r.errno == 0)
        {
            // The reply's id picks the player from ActorManager's list, and only op values 1 to 5
            // reach a handler. ReqEquipBook and ReqRemoveBook always send 2; the other request
            // methods send the caller's op.
            PlayerData playerData = ActorManager.Instance.playerList.Find(ad => ad.id == r.id);

            if (r.op == 1) //cave
            {
                SetCave(r, playerData);
            }
            else if (r.op == 2) //equip skill books
            {
                SetEquipBook(r, playerData);
            }
            else if (r.op == 3) //set skill
            {
                SetEquipSkill(r, playerData);
            }

            else if (r.op == 4) //upgrade skill books
            {
                SetUpgradeSkillBook(r, playerData);
            }
            else if (r.op == 5) //forget skill
            {
                SetForgetSkill(r, playerData);
            }
        }
        else
        {
            ErrorTips.Instance.ShowErrorInfo(r.errno);
        }
    }

    private void SetEquipSkill(SkillList_Resp r, PlayerData currentPlayer)
    {
        SkillData data = skillDataMap[r.seq];

        // With a requested array {1,2,3,4,5,6,7}, activeSkills becomes {1,2,3}, passiveSkills
        // becomes {4,5,6} and limitSkill becomes 7.
        Array.Copy(data.skillArray, currentPlayer.activeSkills, 3);
        Array.Copy(data.skillArray, 3, currentPlayer.passiveSkills, 0, 3); //because of skillarray is length 7
        currentPlayer.limitSkill = data.skillArray[6];

        if (skillUI != null && skillUI.status == TabItemEnum.Skill)
        {
            // A positive skillType refreshes the icon for a newly set skill. Otherwise skillIndex
            // names the slot whose icon is cleared.
            if (data.skillType > 0)
            {
                skillUI.skillItem.SetRspSkillIcon(data.skillType, currentPlayer);
            }
            else
            {
                skillUI.skillItem.SetRemoveSkillIcon(data.skillIndex, currentPlayer);
            }
        }

        skillDataMap.Remove(r.seq);

        Synchronous(currentPlayer);
    }

    /// <summary>
    /// Upgrade cave acpuncture
    /// </summary>
    /// <param name="r"></param>
    /// <param name="currentPlayer"></param>
    private void SetCave(SkillList_Resp r, PlayerData currentPlayer)
    {
        SkillData data = skillDataMap[r.seq];


        // caveBookIndex, when set, empties that equipped-book slot. The new exercise value is
        // taken from the reply, not from the request.
        if (data.cave != -1)
        {
            currentPlayer.cave = data.cave;
        }

        if (data.caveBookIndex != -1)
        {
            currentPlayer.equiptBooks[data.caveBookIndex] = 0;
        }

        if (data.caveExercise != 0)
        {
            currentPlayer.exercise = r.exercise;
        }

        if (skillUI != null && skillUI.status == TabItemEnum.Acupuncture)
        {
            skillUI.acupunctureItem.SetUpgradeCave(currentPlayer, data);
        }

        skillDataMap.Remove(r.seq);

        Synchronous(currentPlayer);
    }
    
    private void SetUpgradeSkillBook(SkillList_Resp r, PlayerData currentPlayer)
    {
        SkillData data = skillDataMap[r.seq];
        SkillBookInfo nextBook = SkillBookManager.GetSkillBook(data.bookNextId);

        int index = 0;
        int indexBook = 0;

        // Only the first of the six equipped slots that holds the old book is replaced.
        for (int i = 0; i < 6; i++)
        {
            if (currentPlayer.equiptBooks[i] == data.bookId)
            {
                currentPlayer.equiptBooks[i] = data.bookNextId;

                if (data.bookSkillId > 0)
                {
                    // The new skill takes the old skill's position in skills. With [101, 205,
                    // 300], old skill 205 and new skill 206, index is 1 and the list becomes [101,
                    // 206, 300].
                    index = currentPlayer.skills.IndexOf(data.bookSkillId);                   

                    currentPlayer.skills.Remove(data.bookSkillId);
                    currentPlayer.skills.Insert(index, nextBook.skillId);
                }

                //change equipt skill (if skill had be equip, the skill had be equip in active)
                for (int k = 0; k < 3; k++)
                {
                    // Any active slot holding the old skill gets the new one; passive slots are
                    // not touched.
                    if (currentPlayer.activeSkills[k] == data.bookSkillId)
                    {
                        currentPlayer.activeSkills[k] = nextBook.skillId;
                    }
                }

                break;
            }
        }

        // The owned-books list gets the same in-place replacement, even when the book was not
        // equipped.
        indexBook = currentPlayer.books.IndexOf(data.bookId);

        currentPlayer.books.Remove(data.bookId);
        currentPlayer.books.Insert(indexBook, nextBook.id);

        currentPlayer.exercise = r.exercise;

        if (skillUI != null && skillUI.status == TabItemEnum.Pratice)
        {
            skillUI.practiceItem.SetUpgradeBook(currentPlayer, data.bookId, data.bookNextId);
        }

        // InitData is called only after every list and the exercise value have been updated.
        currentPlayer.InitData();
        skillDataMap.Remove(r.seq);
        Synchronous(currentPlayer);
    }
    
    private void SetForgetSkill(SkillList_Resp r, PlayerData currentPlayer)
    {
        SkillData data = skillDataMap[r.seq];
        SkillBookInfo bookInfo = data.bookInfo;

        if (bookInfo != null)
        {
            // Each store is cleared on its own. The active slot holding the book's skill is set to
            // 0, the skill leaves skills, the equipped slot is set to 0 and the book leaves books.
            int index = Array.FindIndex(currentPlayer.activeSkills, id => id == bookInfo.skillId);

            if (index != -1)
            {
                currentPlayer.activeSkills[index] = 0;
            }

            // List<int>.Find returns 0 when nothing matches, so the > 0 tests mean "found".
            int skillId = currentPlayer.skills.Find(id => id == bookInfo.skillId);

            if (skillId > 0)
            {
                currentPlayer.skills.Remove(skillId);
            }

            int equiptBookId = Array.FindIndex(currentPlayer.equiptBooks, id => id == bookInfo.id);

            if (equiptBookId != -1)
            {
                currentPlayer.equiptBooks[equiptBookId] = 0;
            }

            int bookId = currentPlayer.books.Find(id => id == bookInfo.id);

            if (bookId > 0)
            {
                currentPlayer.books.Remove(bookInfo.id);
            }

            currentPlayer.exercise = r.exercise;
        }

        currentPlayer.InitData();

        if (skillUI != null && skillUI.status == TabItemEnum.Pratice)
        {
            skillUI.SetForgetSkill(currentPlayer);
        }

        Synchronous(currentPlayer);
    }

    private void SetEquipBook(SkillList_Resp r, PlayerData currentPlayer)
    {
        SkillData data = skillDataMap[r.seq];

        // On equip, the arrays stored by ReqEquipBook replace the player's equiptBooks and skills
        // by reference.
        if (data.practiceEquip)
        {
            currentPlayer.equiptBooks = data.practiceArrayBook;
            currentPlayer.skills = data.practiceSkillList;

            if (skillUI != null && skillUI.status == TabItemEnum.Pratice)
            {
                skillUI.practiceItem.SetRspEquipBook(currentPlayer, data.practiceBookId, data.practiceBookIndex);
            }
        }
        else
        {
            // On remove, the book's skill is cleared from any active slot and from skills, and the
            // slot at practiceBookIndex is set to 0.
            int index = Array.FindIndex(currentPlayer.activeSkills, a => a == data.practiceSkillId);

            if (index != -1)
            {
                currentPlayer.activeSkills[index] = 0;
            }

            currentPlayer.skills.Remove(data.practiceSkillId);
            currentPlayer.equiptBooks[data.practiceBookIndex] = 0;

            if (skillUI != null && skillUI.status == TabItemEnum.Pratice)
            {
                skillUI.practiceItem.SetRspRemoveBook(currentPlayer, data.practiceBookIndex, data.practiceBookId);
            }
        }

        currentPlayer.InitData();
        skillDataMap.Remove(r.seq);

        Synchronous(currentPlayer);
    }
#endregion

    #region tongbu
    private void Synchronous(PlayerData currentPlayer)
    {

    }
    #endregion

    #region ReqUpgradeBook
    public void ReqEquipBook(List<int> skillList, int[] booksId, PlayerData data, int bookId, int index)
    {
        // While a request is pending this call does nothing, and the caller is not told.
        if (isRequest)
            return;

        isRequest = true;

        SkillList_Req r = new SkillList_Req();

        SkillData skillPropertyData = new SkillData();
        skillPropertyData.practiceSkillList = skillList;
        skillPropertyData.practiceArrayBook = booksId;
        skillPropertyData.practiceEquip = true;
        skillPropertyData.practiceBookIndex = index;
        skillPropertyData.practiceBookId = bookId;

        // r.seq is read from the new request and used as the key, so the reply's handler can find
        // this SkillData.
        skillDataMap.Add(r.seq, skillPropertyData);

        r.op = 2;
        r.id = data.id;
        // booksId is sent as the whole new equipped array; it is the same array stored in
        // practiceArrayBook.
        r.books = booksId;

        SocketClient.Instance.Write(r);

        // The log shows the books and equipped books as they stand before the reply; nothing here
        // changes them.
        System.Text.StringBuilder haveBooks = new System.Text.StringBuilder();
        System.Text.StringBuilder haveEquiptBooks = new System.Text.StringBuilder();

        foreach (int id in data.books)
        {
            haveBooks.Append(string.Format(" [{0}] ", id));
        }

        foreach (int id in data.equiptBooks)
        {
            haveEquiptBooks.Append(string.Format(" [{0}] ", id));
        }

        Debugger.Log("[equip book] have books is {0}, have equiptBooks is {1}, playerId is {2}, playerName is {3}, ",
            haveBooks.ToString(),
            haveEquiptBooks.ToString(),
            data.id,
            data.actorName);

    }

    public void ReqRemoveBook(int bookIndex, int skillId, PlayerData data, int bookId)
    {
        if (isRequest)
            return;

        isRequest = true;

        SkillList_Req r = new SkillList_Req();

        SkillData skillPropertyData = new SkillData();
        skillPropertyData.practiceSkillId = skillId;
        skillPropertyData.practiceBookIndex = bookIndex;
        skillPropertyData.practiceEquip = false;
        skillPropertyData.practiceBookId = bookId;

        skillDataMap.Add(r.seq, skillPropertyData);

        r.op = 2;
        r.id = data.id;
        // r.books is a copy of the player's equip array, so the player's data changes only when
        // the server replies.
        r.books = (int[])data.equiptBooks.Clone();
        // Only the copy has the slot cleared. For example, equipped {11, 12, 13} with bookIndex 1
        // sends {11, 0, 13}.
        r.books[bookIndex] = 0;

        SocketClient.Instance.Write(r);

        System.Text.StringBuilder haveBooks = new System.Text.StringBuilder();
        System.Text.StringBuilder haveEquiptBooks = new System.Text.StringBuilder();

        foreach (int id in data.books)
        {
            haveBooks.Append(string.Format(" [{0}] ", id));
        }

        foreach (int id in data.equiptBooks)
        {
            haveEquiptBooks.Append(string.Format(" [{0}] ", id));
        }

        Debugger.Log("[remove book] have books is {0}, have equiptBooks is {1}, playerId is {2}, playerName is {3} ",
            haveBooks.ToString(),
            haveEquiptBooks.ToString(),
            data.id,
            data.actorName);
    }
    #endregion

    #region ReqSkillList

    /// <summary>
    /// equip skill
    /// </summary>
    /// <param name="skills"></param>
    /// <param name="op"></param>
    /// <param name="data"></param>
    /// <param name="index"></param>
    public void ReqSkillList(int[] skills, int op, PlayerData data, int type, int index)
    {
        if (isRequest)
            return;

        isRequest = true;

        SkillList_Req r = new SkillList_Req();

        SkillData skillPropertyData = new SkillData();
        skillPropertyData.skillArray = skills;
        skillPropertyData.skillType = type;
        skillPropertyData.skillIndex = index;

        skillDataMap.Add(r.seq, skillPropertyData);

        // The same array goes to the server and is kept for SetEquipSkill to split into active,
        // passive and limit skills.
        r.skills = skills;
        r.op = op;
        r.id = data.id;

        SocketClient.Instance.Write(r);

        System.Text.StringBuilder active = new System.Text.StringBuilder();
        System.Text.StringBuilder passive = new System.Text.StringBuilder();

        foreach (int id in data.activeSkills)
        {
            active.Append(string.Format(" [{0}] ", id));
        }

        foreach (int id in data.passiveSkills)
        {
            passive.Append(string.Format(" [{0}] ", id));
        }

        Debugger.Log("[equip skill] activeSkills is {0}, passiveSkills is {1}, limitSkill is {2} playerId is {3}, playerName is {4} ",
            active.ToString(),
            passive.ToString(),
            data.limitSkill,
            data.id,
            data.actorName);
    }

    /// <summary>
    /// 修炼穴位
    /// </summary>
    /// <param name="caveId"></param>            the selected cave index
    /// <param name="op"></param>                optype 1 cave, 2 update book
    /// <param name="data"></param>              playerData, equipt currentCave
    /// <param name="practice"></param>          add exercise
    /// <param name="bookIndex"></param>
    public void ReqCave(int caveId, int op, PlayerData data, int practice, int bookIndex, int caveIndex)
    {
        //use to request data, if has signed the data again.
        if (isRequest)
            return;

        isRequest = true;

        SkillList_Req r = new SkillList_Req();

        SkillData skillPropertyData = new SkillData();
        // practice, caveId, bookIndex and caveIndex are kept for the reply, while only caveId, op
        // and id are sent.
        skillPropertyData.caveExercise = practice;
        skillPropertyData.cave = caveId;
        skillPropertyData.caveBookIndex = bookIndex;
        //set skilldata cave index
        skillPropertyData.caveIndex = caveIndex;

        skillDataMap.Add(r.seq, skillPropertyData);

        r.cave = caveId;
        r.op = op;
        r.id = data.id;

        SocketClient.Instance.Write(r);
    }

    public void ReqUpgrateSkill(PlayerData player, int op, int currentId, int qBookId, int qSkillId)
    {
        if (isRequest)
            return;

        Debugger.Log("request data");

        isRequest = true;

        SkillList_Req r = new SkillList_Req();

        SkillData skillPropertyData = new SkillData();
        // The old book id, the next book id (currentId) and the old book's skill are what
        // SetUpgradeSkillBook needs to swap them in place.
        skillPropertyData.bookId = qBookId;
        skillPropertyData.bookNextId = currentId;
        skillPropertyData.bookSkillId = qSkillId;

        skillDataMap.Add(r.seq, skillPropertyData);

        // books always has exactly one entry, which holds currentId only when op is 4 and stays 0
        // otherwise.
        r.books = new int[1];

        if (op == 4)
        {
            r.books[0] = currentId;
        }

        r.op = op;
        r.id = player.id;

        SocketClient.Instance.Write(r);
    }

    public void ReqForgetSkill(PlayerData player, int op, SkillBookInfo info)
    {
        if (isRequest)
            return;

        isRequest = true;

        SkillList_Req r = new SkillList_Req();

        SkillData skillPropertyData = new SkillData();
        // The whole SkillBookInfo is kept so SetForgetSkill can find both the book and its skill.
        skillPropertyData.bookInfo = info;

        skillDataMap.Add(r.seq, skillPropertyData);
        // Same shape as the upgrade request: one entry, set to the book id only when op is 5.
        r.books = new int[1];

        if (op == 5)
        {
            r.books[0] = info.id;
        }

        r.op = op;
        r.id = player.id;

        SocketClient.Instance.Write(r);
    }
    #endregion
}
