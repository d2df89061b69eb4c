// Stand-in for the game server: the player's heroes kept between requests (exp, gold, tavern, hire and dismiss, pills taken from the bag, practice and exercise, officer training).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public partial class Session
{
    /// <summary>
    /// Exp every hero gets from one AddExp; a hero's exp is its running total, and a level ends at
    /// the total (expall) of the game's UpgradeExperience table.
    /// </summary>
    const int ExpPerKill = 400;
    const int PaidRefreshGold = 10;
    const int MaxHeroes = 8;
    /// <summary>
    /// Officer training lasts 8 hours and gives 1 exp a second trained; it costs 50000 silver or
    /// 20 gold (by its type, 1 or 2), and finishing it at once with the rest of its exp 20 gold.
    /// </summary>
    const int TrainingSeconds = 8 * 3600;
    const int TrainingExpPerSecond = 1;
    const int TrainingCoin = 50000;
    const int TrainingGold = 20;

    List<ActorDataResp> heroes;
    int gold;
    int paidRefreshes;
    int nextFree, resetTime;
    /// <summary>
    /// The heroes at practice gain the place's rate (PracticeData) in exercise every minute, until
    /// the period ends or it is cancelled.
    /// </summary>
    int[] practising = new int[0];
    long practiceStart, practiceEnd;
    float practiceRate;
    readonly Dictionary<int, long> trainedFrom = new Dictionary<int, long>();
    int tavernTurn;
    List<int> tavern;
    static List<HeroTable> heroTable;

    List<ActorDataResp> Heroes()
    {
        if (heroes == null)
        {
            AcotorMgrResp list = server.Accounts.ActorList(uin);
            heroes = new List<ActorDataResp>(list.actors);
            gold = list.gold;
        }
        return heroes;
    }

    /// <summary>
    /// Rows of the game's hero table (Resources/Config/HeroTable.txt beside the program).
    /// </summary>
    static List<HeroTable> HeroTableRows()
    {
        if (heroTable == null)
        {
            List<HeroTable> rows = new List<HeroTable>();
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Config", "HeroTable.txt"));
            for (int i = 3; i < lines.Length; i++)
            {
                string[] c = lines[i].Split('\t');
                if (c.Length < 7) continue;
                rows.Add(new HeroTable { id = int.Parse(c[0]), name = c[1], career = int.Parse(c[2]), quality = int.Parse(c[3]),
                    rsid = int.Parse(c[4]), practice = int.Parse(c[5]), intelligence = float.Parse(c[6]) });
            }
            heroTable = rows;
        }
        return heroTable;
    }

    /// <summary>
    /// The next four table heroes, turning round the table on every refresh.
    /// </summary>
    List<int> NextTavern()
    {
        List<HeroTable> rows = HeroTableRows();
        tavern = new List<int>();
        for (int i = 0; i < 4 && i < rows.Count; i++)
        {
            tavern.Add(rows[(tavernTurn + i) % rows.Count].id);
        }
        tavernTurn += 4;
        return tavern;
    }

    void HandleHeroes(CmdRequest req, CmdResponse resp)
    {
        List<ActorDataResp> list = Heroes();
        int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        switch ((Req)req.cmd)
        {
            case Req.ADDEXP_REQ:
            {
                ((AddExp_Resp)resp).actors = list.Select(a => GiveExp(a, ExpPerKill)).ToArray();
                break;
            }
            case Req.GOLD_REQ:
                ((Gold_Resp)resp).gold = gold;
                break;
            case Req.HEROLIST_REQ:
            {
                HeroList_Resp r = (HeroList_Resp)resp;
                r.heroes = (tavern ?? NextTavern()).ToArray();
                r.nextFree = nextFree;
                r.resetTime = resetTime;
                r.paid = paidRefreshes;
                break;
            }
            case Req.HEROREFREH_REQ:
            {
                HeroRefreh_Resp r = (HeroRefreh_Resp)resp;
                if (((HeroRefreh_Req)req).type == 1)
                {
                    if (!Pay(1, PaidRefreshGold, resp)) break;
                    paidRefreshes++;
                    resetTime = now + 3600;
                }
                else
                {
                    nextFree = now + 3600;
                }
                r.heroes = NextTavern().ToArray();
                r.nextFree = nextFree;
                r.resetTime = resetTime;
                r.paid = paidRefreshes;
                r.gold = gold;
                break;
            }
            case Req.HEROHIRE_REQ:
            {
                int heroid = ((HeroHire_Req)req).heroid;
                HeroTable h = HeroTableRows().Find(t => t.id == heroid);
                if (h == null || tavern == null || !tavern.Contains(heroid) || list.Count >= MaxHeroes)
                {
                    resp.errno = 1;
                    break;
                }
                int id = 0;
                foreach (ActorDataResp a in list) id = Math.Max(id, a.id);
                ActorDataResp actor = new ActorDataResp { id = id + 1, resId = h.rsid, name = h.name, level = 1, career = h.career,
                    intel = h.intelligence, prac = h.practice, limitSkill = 10, skills = new int[0], books = new int[0], equipnum = 6 };
                list.Add(actor);
                tavern.Remove(heroid);
                ((HeroHire_Resp)resp).actor = actor;
                break;
            }
            case Req.HEROFIRE_REQ:
            {
                int id = ((HeroFire_Req)req).id;
                if (id == 1 || list.RemoveAll(a => a.id == id) == 0)
                {
                    resp.errno = 1;
                }
                break;
            }
            case Req.POTENTIALSPRO_REQ:
            case Req.QUALIFICATIONPRO_REQ:
            {
                PotentialsPro_Req p = req as PotentialsPro_Req;
                QualificationPro_Req q = req as QualificationPro_Req;
                int id = p != null ? p.id : q.id;
                ActorDataResp a = list.Find(t => t.id == id);
                if (a == null)
                {
                    resp.errno = 1;
                    break;
                }
                int pill = p != null ? (p.advance == 0 ? 4020 : 4021) : (q.advance == 0 ? 4018 : 4019);
                if (!TakeGoods(pill, p != null ? p.num : q.num))
                {
                    resp.errno = 5;
                    break;
                }
                if (p != null)
                {
                    a.intel = Math.Min(2.0f, a.intel + 0.1f * p.num);
                    PotentialsPro_Resp r = (PotentialsPro_Resp)resp;
                    r.intel = a.intel;
                    r.success = p.num;
                }
                else
                {
                    a.prac = Math.Min(5.0f, a.prac + 0.1f * q.num);
                    QualificationPro_Resp r = (QualificationPro_Resp)resp;
                    r.prac = a.prac;
                    r.success = q.num;
                }
                break;
            }
            case Req.EXERCISE_REQ:
            {
                Exercise_Req e = (Exercise_Req)req;
                string[] place = Table("PracticeData").FirstOrDefault(c => int.Parse(c[0]) == e.placeid + 1);
                if (place == null)
                {
                    resp.errno = 1;
                    break;
                }
                EndPractice(list);
                practising = e.ids;
                practiceStart = now;
                practiceEnd = now + e.period * 3600L;
                practiceRate = float.Parse(place[1]);
                ((Exercise_Resp)resp).speed = practiceRate;
                break;
            }
            case Req.CANCELEXER_REQ:
            {
                int[] ids = practising;
                EndPractice(list);
                Drop_Resp drop = (Drop_Resp)GameServer.NewResponse(typeof(Drop_Resp), (int)Resp.DROP_RESP);
                drop.coin_type = drop.coin_num = new int[0];
                drop.itemRsp = new ItemDrop[0];
                drop.equipRsp = new EquiptItem_Resp[0];
                drop.pracs = list.Where(a => ids.Contains(a.id)).Select(a => new DropActorPrac { id = a.id, prac = a.exercise }).ToArray();
                Send(drop);
                break;
            }
            case Req.ACTORPRA_REQ:
                ((ActorPra_Resp)resp).pracs = list.Select(a => new ActorPrac { id = a.id, prac = Exercise(a) }).ToArray();
                break;
            case Req.SKILLLIST_REQ:
            {
                SkillList_Req k = (SkillList_Req)req;
                ActorDataResp a = list.Find(t => t.id == k.id);
                string[] row = k.op == 1 ? Table("Acupuncture").FirstOrDefault(c => int.Parse(c[0]) == k.cave)
                    : k.op == 4 ? Table("SkillBook").FirstOrDefault(c => int.Parse(c[0]) == k.books[0]) : null;
                int cost = row == null ? 0 : int.Parse(row[k.op == 1 ? 3 : 6]);
                if (a == null || Exercise(a) < cost)
                {
                    resp.errno = 1;
                    break;
                }
                a.exercise -= cost;
                ((SkillList_Resp)resp).exercise = Exercise(a);
                break;
            }
            case Req.PRACTICE_REQ:
            {
                Training_Req t = (Training_Req)req;
                ActorDataResp a = list.Find(h => h.id == t.actorId);
                if (a == null)
                {
                    resp.errno = 1;
                    break;
                }
                if (!Pay(t.traningType == 2 ? 1 : 2, t.traningType == 2 ? TrainingGold : TrainingCoin, resp)) break;
                if (trainedFrom.ContainsKey(a.id)) EndTraining(a, now - trainedFrom[a.id]);
                trainedFrom[a.id] = now;
                ((Training_Resp)resp).beginTime = TrainingSeconds;
                break;
            }
            case Req.CLOSE_PRACTICE_REQ:
            case Req.QUCKLY_FINISH_REQ:
            {
                StopTraining_Req stop = req as StopTraining_Req;
                int id = stop != null ? stop.actorId : ((QuicklyTraining_Req)req).actorId;
                ActorDataResp a = list.Find(h => h.id == id);
                if (a == null || !trainedFrom.ContainsKey(id))
                {
                    resp.errno = 1;
                    break;
                }
                if (stop != null)
                {
                    ((StopTraining_Resp)resp).exp = EndTraining(a, now - trainedFrom[id]);
                }
                else if (Pay(1, TrainingGold, resp))
                {
                    ((QuicklyTraining_Resp)resp).exp = EndTraining(a, TrainingSeconds);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Takes num of a goods id from the bag, bound stacks first as the client does; takes nothing
    /// and answers false when the bag holds fewer.
    /// </summary>
    bool TakeGoods(int goodId, int num)
    {
        LoadBag();
        List<ItemBase_Resp> stacks = goods.Values.Where(g => g.goodId == goodId).OrderBy(g => !g.isBind).ToList();
        if (stacks.Sum(g => g.num) < num) return false;
        foreach (ItemBase_Resp g in stacks)
        {
            int n = Math.Min(num, g.num);
            num -= n;
            if ((g.num -= n) == 0) goods.Remove(g.uId);
        }
        return true;
    }

    /// <summary>
    /// Adds exp to the hero's running total and raises its level past every level total reached.
    /// </summary>
    static Exp GiveExp(ActorDataResp a, long exp)
    {
        string[][] levels = Table("UpgradeExperience");
        a.exp += exp;
        while (levels.Any(c => int.Parse(c[0]) == a.level && a.exp >= long.Parse(c[1])))
        {
            a.level++;
        }
        return new Exp { id = a.id, exp = a.exp, lv = a.level };
    }

    /// <summary>
    /// The hero's exercise with what its practice has gained so far.
    /// </summary>
    int Exercise(ActorDataResp a)
    {
        if (!practising.Contains(a.id)) return a.exercise;
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return a.exercise + (int)((Math.Min(now, practiceEnd) - practiceStart) / 60 * practiceRate);
    }

    void EndPractice(List<ActorDataResp> list)
    {
        foreach (ActorDataResp a in list) a.exercise = Exercise(a);
        practising = new int[0];
    }

    /// <summary>
    /// Ends the hero's training after the seconds trained (at most the whole training) and gives
    /// their exp, sent as the game's exp reply.
    /// </summary>
    int EndTraining(ActorDataResp a, long seconds)
    {
        trainedFrom.Remove(a.id);
        int exp = (int)Math.Min(seconds, TrainingSeconds) * TrainingExpPerSecond;
        PushExp(exp, a);
        return exp;
    }

    /// <summary>
    /// Gives exp to each hero named, sent as the game's exp push.
    /// </summary>
    void PushExp(long exp, params ActorDataResp[] to)
    {
        AddExp_Resp push = (AddExp_Resp)GameServer.NewResponse(typeof(AddExp_Resp), (int)Resp.ADDEXP_RESP);
        push.actors = to.Select(a => GiveExp(a, exp)).ToArray();
        Send(push);
    }
}
