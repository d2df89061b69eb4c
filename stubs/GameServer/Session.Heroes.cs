// Stand-in for the game server: the player's heroes kept between requests (exp, gold, tavern, hire and dismiss, pills).
using System;
using System.Collections.Generic;
using System.IO;

public partial class Session
{
    /// <summary>
    /// Exp every hero gets from one AddExp; a level needs level * 10 exp, as the game's
    /// UpgradeExperience table says.
    /// </summary>
    const int ExpPerKill = 400;
    const int PaidRefreshGold = 10;
    const int MaxHeroes = 8;

    List<ActorDataResp> heroes;
    int gold;
    int paidRefreshes;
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
                List<Exp> exps = new List<Exp>();
                foreach (ActorDataResp a in list)
                {
                    a.exp += ExpPerKill;
                    while (a.exp >= a.level * 10)
                    {
                        a.exp -= a.level * 10;
                        a.level++;
                    }
                    exps.Add(new Exp { id = a.id, exp = a.exp, lv = a.level });
                }
                ((AddExp_Resp)resp).actors = exps.ToArray();
                break;
            }
            case Req.GOLD_REQ:
                ((Gold_Resp)resp).gold = gold;
                break;
            case Req.HEROLIST_REQ:
            {
                HeroList_Resp r = (HeroList_Resp)resp;
                r.heroes = (tavern ?? NextTavern()).ToArray();
                r.nextFree = now;
                r.paid = paidRefreshes;
                break;
            }
            case Req.HEROREFREH_REQ:
            {
                HeroRefreh_Resp r = (HeroRefreh_Resp)resp;
                if (((HeroRefreh_Req)req).type == 1)
                {
                    if (gold < PaidRefreshGold)
                    {
                        r.errno = 1;
                        break;
                    }
                    gold -= PaidRefreshGold;
                    paidRefreshes++;
                    r.resetTime = now + 3600;
                }
                else
                {
                    r.nextFree = now + 3600;
                }
                r.heroes = NextTavern().ToArray();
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
        }
    }
}
