// Stand-in for the game server: a client's friends and workers, blacklist, mail box, quests, sign-in month and chests, ranks, daily activity, streak chests, online steps and treasure hunt.
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// State the social and quest replies keep between requests of one client. Starting data (mail,
/// quests, sign-in, ranks, activity, treasure) come from the Replies data files of the first reply.
/// </summary>
public partial class Session
{
    readonly List<FriendInfo> friends = new List<FriendInfo>();
    readonly List<FriendInfo> blacks = new List<FriendInfo>();
    readonly List<WorkInfo> workers = new List<WorkInfo>();
    readonly Dictionary<int, int> quests = new Dictionary<int, int>();
    readonly Random random = new Random();
    List<MailHead> mails;
    SignInData_Resp sign;
    RankData_Resp rank;
    Activity_Resp activity;
    TreasureInfo_Resp treasure;
    int conDayFlag = -1;
    int sevenDayInfo = -1;
    int onlineStep = -1;
    /// <summary>
    /// Rows claimed of the sign-in chests' tables: the streak's (ContinuousEntry) and the total's (CumulativeEntry).
    /// </summary>
    readonly int[] signClaimed = new int[2];
    int[] nations;
    int lastQuestId = 100;

    void HandleSocial(CmdRequest req, CmdResponse resp)
    {
        switch ((Req)req.cmd)
        {
            case Req.GET_FRIEND_REQ:
            {
                FetchFriend_Resp r = (FetchFriend_Resp)resp;
                r.total = friends.Count;
                r.friends = (r.page < 0 ? friends : friends.Skip(r.page * FriendData.friendPageNum).Take(FriendData.friendPageNum)).ToArray();
                break;
            }
            case Req.GET_BLACK_REQ:
                ((FetchBlack_Resp)resp).black = blacks.ToArray();
                ((FetchBlack_Resp)resp).total = blacks.Count;
                break;
            case Req.ADD_FRIEND_REQ:
            {
                FriendAdd_Req r = (FriendAdd_Req)req;
                FriendInfo f = Person(r.fuin, r.fname);
                if (f == null || friends.Any(p => p.fuin == f.fuin)) resp.errno = 1;
                else friends.Add(((FriendAdd_Resp)resp).friends = f);
                break;
            }
            case Req.DELETE_FRIEND_REQ:
                friends.RemoveAll(p => p.fuin == ((FriendDelete_Req)req).fuin);
                break;
            case Req.ADD_FRIEND_BLACK_REQ:
            {
                FriendAddBlack_Req r = (FriendAddBlack_Req)req;
                FriendInfo f = Person(r.fuin, r.fname);
                if (f == null) { resp.errno = 1; break; }
                friends.RemoveAll(p => p.fuin == f.fuin);
                blacks.Add(((FriendAddBlack_Resp)resp).blackinfo = f);
                break;
            }
            case Req.DELETE_BLACK_REQ:
                blacks.RemoveAll(p => p.fuin == ((FriendDeleteBlack_Req)req).fuin);
                break;
            case Req.ARREST_FRIEND_REQ:
            {
                // The capture is won at once: the friend works for an hour.
                ArrestFriend_Resp r = (ArrestFriend_Resp)resp;
                FriendInfo f = friends.Find(p => p.fuin == r.fuin);
                if (f == null || workers.Any(w => w.fuin == r.fuin)) { resp.errno = 1; break; }
                workers.Add(new WorkInfo { res = f.res, fuin = f.fuin, fname = f.fname, level = f.level, nation = f.nation, btime = 3600 });
                r.luin = uin;
                r.ruin = f.fuin;
                r.win = 1;
                r.end = true;
                break;
            }
            case Req.WORK_FRIEND_REQ:
                ((WorkFriend_Resp)resp).workers = workers.ToArray();
                break;
            case Req.COLLECT_SLAVE_REWARD_REQ:
                if (workers.RemoveAll(w => w.fuin == ((FriendCollectSlave_Req)req).fuin) == 0) resp.errno = 1;
                break;
            case Req.GET_OWNER_INFO_REQ:
            {
                Session owner = OwnerOf(((GetOwnerInfo_Req)req).fuin);
                if (owner == null) resp.errno = 1;
                else ((GetOwnerInfo_Resp)resp).owner = Person(owner.uin, null);
                break;
            }
            case Req.SAVE_FRIEND_REQ:
            {
                // The rescue is won at once: the friend leaves its owner's workers.
                SaveFriend_Resp r = (SaveFriend_Resp)resp;
                Session owner = OwnerOf(r.fuin);
                if (owner == null) { resp.errno = 1; break; }
                lock (owner.workers) owner.workers.RemoveAll(w => w.fuin == r.fuin);
                r.luin = uin;
                r.ruin = owner.uin;
                r.win = 1;
                r.end = true;
                break;
            }
            case Req.MAILLIST_REQ:
            {
                MailList_Resp r = (MailList_Resp)resp;
                MailList_Req q = (MailList_Req)req;
                if (mails == null) mails = new List<MailHead>(r.mails);
                r.mails = mails.Skip(mails.FindIndex(m => m.id == q.id) + 1).Take(q.num).ToArray();
                r.total = mails.Count;
                break;
            }
            case Req.MAILDETAIL_REQ:
            {
                MailDetail_Resp r = (MailDetail_Resp)resp;
                r.head = mails == null ? null : mails.Find(m => m.id == ((MailDetail_Req)req).id);
                if (r.head == null) resp.errno = 1;
                else if (r.head.empty) r.detail.items = new MailItem[0];
                break;
            }
            case Req.MAILDELETE_REQ:
                if (mails == null || mails.RemoveAll(m => m.id == ((MailDelete_Req)req).id) == 0) resp.errno = 1;
                break;
            case Req.MAILCOLLECT_REQ:
            {
                // The reply lists the mails that failed: those that have nothing left to collect.
                // The others' attachments (the MailDetail_Resp data file's items) go into the bag;
                // -1 collects every mail but wealth mail (type 2).
                int[] ids = ((MailCollect_Req)req).id ?? new int[0];
                ((MailCollect_Resp)resp).id = ids.Where(id => id != -1 && (mails == null || !mails.Any(m => m.id == id && !m.empty))).ToArray();
                if (mails == null) break;
                LoadBag();
                foreach (MailHead m in mails.Where(m => !m.empty && (ids.Contains(m.id) || ids.Contains(-1) && m.type != 2)))
                {
                    m.empty = true;
                    foreach (MailItem i in ((MailDetail_Resp)GameServer.Reply(new MailDetail_Req())).detail.items)
                    {
                        ItemBase_Resp item = NewItem(i.goodId, i.num);
                        item.isBind = i.bind;
                        PushDrop(0, 0, item);
                    }
                }
                break;
            }
            case Req.TASKLIST_REQ:
                foreach (TQuestData q in ((TaskList_Resp)resp).quests)
                    if (q.id != 0) quests[q.id] = q.taskid;
                break;
            case Req.ACCEPTTASK_REQ:
                quests[((AcceptTask_Resp)resp).id = ++lastQuestId] = ((AcceptTask_Req)req).taskid;
                break;
            case Req.SUBMITTASK_REQ:
            {
                SubmitTask_Resp r = (SubmitTask_Resp)resp;
                int taskid;
                if (quests.TryGetValue(r.id, out taskid)) { r.taskid = taskid; quests.Remove(r.id); }
                else resp.errno = 1;
                break;
            }
            case Req.NATIONTASK_REQ:
                nations = nations ?? ((NationTask_Resp)resp).nations;
                ((NationTask_Resp)resp).nations = nations;
                break;
            case Req.REFNATIONTASK_REQ:
            {
                RefNationTask_Resp r = (RefNationTask_Resp)resp;
                // A refresh costs 100 silver, or 10 gold (type 1).
                if (((RefNationTask_Req)req).type == 1 ? !Pay(1, 10, resp) : !Pay(2, 100, resp)) break;
                nations = (nations ?? new int[3]).Select(n => random.Next(1, 5)).ToArray();
                r.nations = nations;
                break;
            }
            case Req.FETCH_SIGNIN_DATA_REQ:
            {
                SignInData_Resp r = (SignInData_Resp)resp;
                sign = sign ?? r;
                r.signInfo = sign.signInfo;
                r.continueSign = sign.continueSign;
                r.totalSignCount = sign.totalSignCount;
                r.canColConRew = SignChest(0) != null;
                r.canColtotRew = SignChest(1) != null;
                r.rewards = sign.rewards;
                break;
            }
            case Req.UPDATE_SIGNIN_DATA_REQ:
            {
                SignReward_Resp r = (SignReward_Resp)resp;
                int day = DateTimeOffset.UtcNow.AddHours(8).Day - 1;
                if (sign == null || sign.signInfo[day] == 1) { resp.errno = 1; break; }
                sign.signInfo[day] = 1;
                r.continueSign = ++sign.continueSign;
                r.totalSignCount = ++sign.totalSignCount;
                r.canColConRew = SignChest(0) != null;
                r.canColtotRew = SignChest(1) != null;
                r.cardId = sign.rewards[random.Next(sign.rewards.Length)];
                // The card's goods (the Entry table).
                string[] card = Table("Entry").First(c => int.Parse(c[0]) == r.cardId);
                GiveGoods(card[1], card[2]);
                break;
            }
            case Req.COLLECT_SIGNIN_CHEST_REQ:
            {
                // The streak chest (type 0) gives its exp and silver, the total chest (type 1) its goods.
                int type = ((SignCollect_Req)req).collectType;
                string[] row = sign == null ? null : SignChest(type);
                if (row == null) { resp.errno = 1; break; }
                signClaimed[type]++;
                if (type == 1) { GiveGoods(row[2], row[3]); break; }
                LoadMoney();
                coin += int.Parse(row[3]);
                PushDrop(2, coin, null);
                PushExp(int.Parse(row[2]), Heroes()[0]);
                break;
            }
            case Req.FETCH_OFFICAL_REQ:
                rank = rank ?? (RankData_Resp)resp;
                CopyFields(rank, resp);
                break;
            case Req.DONATE_COIN_OFFICAL_REQ:
                if (rank == null) { resp.errno = 1; break; }
                if (!Pay(2, ((DonateMoney_Req)req).coin, resp)) break;
                rank.wendonate += ((DonateMoney_Req)req).coin;
                CopyFields(rank, resp);
                break;
            case Req.DONATE_EQUIP_OFFICAL_REQ:
                if (rank == null) { resp.errno = 1; break; }
                rank.wudonate += (((DonateEquip_Req)req).uidlist ?? new int[0]).Length;
                CopyFields(rank, resp);
                break;
            case Req.FETCH_ACTIVITY_REQ:
                activity = activity ?? (Activity_Resp)resp;
                ((Activity_Resp)resp).energy = activity.energy;
                ((Activity_Resp)resp).chest = activity.chest;
                ((Activity_Resp)resp).activity = activity.activity;
                break;
            case Req.UPDATE_ACTIVITY_REQ:
            {
                UpdateActivity_Req q = (UpdateActivity_Req)req;
                UpdateActivity_Resp r = (UpdateActivity_Resp)resp;
                if (activity == null) { resp.errno = 1; break; }
                DayActivity day = activity.activity.FirstOrDefault(d => d.mId == q.mId);
                if (day == null) activity.activity = activity.activity.Concat(new[] { day = new DayActivity { mId = q.mId } }).ToArray();
                // An activity reaching its daily count (the Activity table's 次数) adds its 活力 once.
                string[] row = Table("Activity").FirstOrDefault(c => int.Parse(c[0]) == q.mId);
                if (row != null && day.mNum < int.Parse(row[3]) && q.mNum >= int.Parse(row[3])) activity.energy += int.Parse(row[4]);
                day.mNum = q.mNum;
                r.id = q.mId;
                r.num = q.mNum;
                r.energy = activity.energy;
                break;
            }
            case Req.COLLECT_ACTIVITYCHEST_REQ:
            {
                // Opens the first chest not yet opened, when the energy reaches its 活力, and gives its
                // goods (the ActivityReward table).
                int bit = 0;
                while (activity != null && (activity.chest & (1 << bit)) != 0) bit++;
                string[] row = Table("ActivityReward").ElementAtOrDefault(bit);
                if (activity == null || row == null || activity.energy < int.Parse(row[1])) { resp.errno = 1; break; }
                ((CollectActivity_Resp)resp).chest = activity.chest |= 1 << bit;
                GiveGoods(row[2], row[3]);
                break;
            }
            case Req.GET_CURRDAY_REWARD_REQ:
            {
                // Today is the player's registered day: its SevenDay row, once (bit day-1 of sevenDayInfo).
                AcotorMgrResp a = server.Accounts.ActorList(uin);
                if (conDayFlag < 0) conDayFlag = a.conDayFlag;
                if (sevenDayInfo < 0) sevenDayInfo = a.sevenDayInfo;
                string[] row = Table("SevenDay").FirstOrDefault(c => int.Parse(c[0]) == a.registedDays);
                if (row == null || (sevenDayInfo & (1 << (a.registedDays - 1))) != 0) { resp.errno = 1; break; }
                sevenDayInfo |= 1 << (a.registedDays - 1);
                GiveGoods(row[1], row[2]);
                ((SevenDayReward_Resp)resp).continueInfo = conDayFlag;
                break;
            }
            case Req.GET_CONDAY_REWARD_REQ:
            {
                SevenDayConReward_Resp r = (SevenDayConReward_Resp)resp;
                if (conDayFlag < 0) conDayFlag = server.Accounts.ActorList(uin).conDayFlag;
                if ((conDayFlag & (1 << r.rewardId)) == 0) { resp.errno = 1; break; }
                r.continueInfo = conDayFlag &= ~(1 << r.rewardId);
                // Chests 0-3 are those of days 2, 4, 6 and 7: the SevenDay table's row of the day.
                string[] row = Table("SevenDay").First(c => int.Parse(c[0]) == new[] { 2, 4, 6, 7 }[r.rewardId]);
                GiveGoods(row[1], row[2]);
                break;
            }
            case Req.GET_ONLINE_REQ:
            {
                // Three steps of online time, as the reward table has them; 0 after the last. The
                // player's step gives its goods and exp (the OnLineReward table).
                GetOnLineReward_Resp r = (GetOnLineReward_Resp)resp;
                if (onlineStep < 0) onlineStep = server.Accounts.ActorList(uin).curOnLineStep;
                string[] row = Table("OnLineReward").FirstOrDefault(c => int.Parse(c[0]) == r.step);
                if (r.step != onlineStep || row == null) { resp.errno = 1; break; }
                GiveGoods(row[3], row[4]);
                PushExp(int.Parse(row[2]), Heroes()[0]);
                r.step = onlineStep = r.step < 3 ? r.step + 1 : 0;
                break;
            }
            case Req.TREASUREINFO_REQ:
                treasure = treasure ?? (TreasureInfo_Resp)resp;
                CopyFields(treasure, resp);
                break;
            case Req.BEGTREASURE_REQ:
            {
                // A hunt costs 10, 15 or 20 silver (type 1-3) a level of the main hero.
                int type = ((BeginTreasure_Req)req).type;
                if (treasure == null || treasure.leftCount <= 0 || treasure.leftTime > 0) { resp.errno = 1; break; }
                if (!Pay(2, type >= 1 && type <= 3 ? (5 + 5 * type) * Heroes()[0].level : 0, resp)) break;
                int left = treasure.leftCount;
                CopyFields(resp, treasure);
                treasure.leftCount = left - 1;
                CopyFields(treasure, resp);
                break;
            }
            case Req.DIGTREASURE_REQ:
                if (treasure == null || treasure.leftTime <= 0 || ((DigTreasure_Req)req).pos != treasure.treasurePoint) { resp.errno = 1; break; }
                treasure.leftTime = 0;
                treasure.treasurePoint = 0;
                treasure.mapPoints = new int[0];
                break;
        }
    }

    /// <summary>
    /// Copies the own fields of one reply into the fields of the same name of another.
    /// </summary>
    static void CopyFields(CmdResponse from, CmdResponse to)
    {
        foreach (System.Reflection.FieldInfo f in from.GetType().GetFields())
        {
            System.Reflection.FieldInfo g = to.GetType().GetField(f.Name);
            if (f.DeclaringType == from.GetType() && g != null && g.FieldType == f.FieldType) g.SetValue(to, f.GetValue(from));
        }
    }

    /// <summary>
    /// The next row of a sign-in chest's table (type 0 the streak, ContinuousEntry; 1 the total,
    /// CumulativeEntry) when the sign-in count has reached its days; null when it has not.
    /// </summary>
    string[] SignChest(int type)
    {
        string[] row = Table(type == 0 ? "ContinuousEntry" : "CumulativeEntry").ElementAtOrDefault(signClaimed[type]);
        return row != null && int.Parse(row[1]) <= (type == 0 ? sign.continueSign : sign.totalSignCount) ? row : null;
    }

    /// <summary>
    /// Puts the goods of a table's goods and count columns (lists parted by commas) into the bag, as one drop push.
    /// </summary>
    void GiveGoods(string goodIds, string nums)
    {
        LoadBag();
        int[] n = nums.Split(',').Select(int.Parse).ToArray();
        PushDrop(0, 0, goodIds.Split(',').Select((g, i) => NewItem(int.Parse(g), n[i])).ToArray());
    }

    /// <summary>
    /// The client whose player has the player fuin working for it, or null.
    /// </summary>
    Session OwnerOf(uint fuin)
    {
        return server.Sessions().FirstOrDefault(x => x != this && x.workers.Any(w => w.fuin == fuin));
    }

    /// <summary>
    /// The player with uin fuin (a known player or one the FetchSuggestFriend_Resp data file
    /// suggests), or when fuin is 0 the one of these named fname; null when there is none or it is
    /// this client's own player.
    /// </summary>
    FriendInfo Person(uint fuin, string fname)
    {
        SuggestFriendInfo[] suggestions = ((FetchSuggestFriend_Resp)GameServer.Reply(new FetchSuggestFriend_Req())).friends;
        if (fuin == 0) fuin = server.Accounts.UinOf(fname);
        if (fuin == 0) fuin = suggestions.Where(p => p.fname == fname).Select(p => p.fuin).FirstOrDefault();
        SuggestFriendInfo suggested = suggestions.FirstOrDefault(p => p.fuin == fuin);
        string name = server.Accounts.NameOf(fuin) ?? (suggested == null ? null : suggested.fname);
        if (name == null || fuin == uin) return null;
        if (suggested != null) return new FriendInfo { fuin = fuin, fname = name, res = suggested.res, level = suggested.level, battle = suggested.battle, status = 1, nation = suggested.nation, intel = 1 };
        return new FriendInfo { fuin = fuin, fname = name, res = 1, level = 1, status = 1, nation = 1, intel = 1 };
    }
}
