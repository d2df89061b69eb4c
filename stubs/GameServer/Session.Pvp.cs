// Stand-in for the game server: the arena's buffs and rivals, escorts, the tower's floors and cards, the honour ranking, the nation war's auto-battle and fights and the world boss's health, kept between requests; the timed events' pushes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

/// <summary>
/// The arena starts as the ArenaFetch_Resp data file has it: a buff (0-3 for energy, the rest for
/// anger) costs 25 of its kind and is bought once, and a challenge is fought against the fighter
/// chosen (the ArenaPK_Resp data file's fight under the fighter's name).
/// A caravan reaches the plot it asks about; the hunter of the FindEnemy_Resp data file waits on
/// the first plot only, so a search from there on runs to the route's end (plot 7). A caravan carries
/// the main hero's level times 100, 150 or 200 silver by its type, fleeing keeps it on its plot with
/// that silver, and the silver is paid on arrival. Each escort started takes one of the EscortCur_Resp
/// data file's escorts left, and each robbery one of its hunts; a robbery is fought against the prey
/// chosen among the RobberyCur_Resp data file's (the RobberyFight_Resp data file's fight under its name),
/// and a won robbery takes the prey's caravan: its level times 100 silver.
/// The tower's floor list comes from the Tower_Resp data file: a floor's
/// detail is its entry there, floors up to the top one are taken (their guard may be challenged, and
/// holds the floor until the daily reset), and a won attack raises the top floor. A challenge is fought
/// against the floor's guard (the TowerPK_Resp data file's fight under the guard's name); the winner
/// guards the floor at full health and leaves the floor it guarded empty.
/// Auto-guard, once bought, is reported in every later list. A tower card must be in the bag and is
/// used up: the double card adds the time of the TowerDoublePoll_Resp data file to the double time
/// left, the health card adds the points of the TowerHealthPoll_Resp data file (up to 1000).
/// The honour ranking is the list of the FameWord_Resp data file and the own rank that of FameMine_Resp:
/// a world page lists the ranks after the one asked for, challenge page n the ChallengePage ranks
/// that stand n pages above the own rank; each page further up than before costs 200 silver. A duel is
/// fought against the ranked player challenged (the FamePk_Resp data file's fight under the rival's name);
/// speeding up the duel cooldown costs 10 gold. The daily reward (the FameCol_Resp data file's honour for
/// the rank settled) is given once. The nation war's auto-battle (service 0) costs 5000 silver. A player
/// who has entered the nation war is pushed a fight (the NationVideo_Resp data file's) WarFightAfter
/// seconds after entering and after each fight confirmed, until it leaves or the war of the Events data
/// file ends. A boss fight is fought against the boss less the damage of the fights before; after it
/// the boss's begin push goes again with the boss's health left, in percent.
/// </summary>
public partial class Session
{
    int escortPlot, escortCoin, escortsStarted, robberies;
    bool escorting;
    ArenaFetch_Resp arena;
    Tower_Resp tower;
    RankInfo[] fameRanks;
    int famePaid;
    bool fameCollected;
    const int ChallengePage = 5;
    long doubleEnd;
    List<System.Threading.Timer> eventTimers;
    long warEnd;
    bool inWar;
    System.Threading.Timer warFight;
    const int WarFightAfter = 5;
    BossBegin_Resp bossBegin;
    int bossDamage;

    /// <summary>
    /// Starts the timed events of the Replies/Events.xml data file for the player logged in (once a
    /// client): each element is a push (the nation war's or the world boss's begin, the boss's end,
    /// a notice, the run-off reward), named after its reply class with its fields as children, sent "after" seconds
    /// after the login; its time fields (begtime, a notice's start and end) count from then.
    /// </summary>
    void StartEvents()
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Replies", "Events.xml");
        if (eventTimers != null || !File.Exists(file)) return;
        XmlDocument doc = new XmlDocument();
        doc.Load(file);
        eventTimers = doc.DocumentElement.ChildNodes.OfType<XmlElement>().Select(e => new System.Threading.Timer(
            _ => Send(TimedPush(e)), null, int.Parse(e.GetAttribute("after")) * 1000, System.Threading.Timeout.Infinite)).ToList();
    }

    CmdResponse TimedPush(XmlElement e)
    {
        Type t = typeof(CmdResponse).Assembly.GetType(e.Name);
        CmdResponse push = GameServer.NewResponse(t, 0);
        foreach (XmlElement f in e.ChildNodes.OfType<XmlElement>())
        {
            FieldInfo field = t.GetField(f.Name);
            if (!field.FieldType.IsArray)
            {
                field.SetValue(push, Convert.ChangeType(f.InnerText, field.FieldType, CultureInfo.InvariantCulture));
                continue;
            }
            XmlElement[] items = f.ChildNodes.OfType<XmlElement>().ToArray();
            Array array = Array.CreateInstance(field.FieldType.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++)
                array.SetValue(Convert.ChangeType(items[i].InnerText, field.FieldType.GetElementType(), CultureInfo.InvariantCulture), i);
            field.SetValue(push, array);
        }
        int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        if (push is BattleBeg_Resp b) { b.begtime = now; warEnd = now + b.lefttime; }
        if (push is BossBegin_Resp o) { o.begtime = now; bossBegin = o; }
        if (push is PushMsg_Resp m) { m.start += now; m.end += now; }
        if (push is RunOffReward_Resp r) runOff = r;
        push.uin = uin;
        return push;
    }

    ArenaFetch_Resp Arena()
    {
        if (arena == null)
        {
            arena = (ArenaFetch_Resp)GameServer.Reply(new ArenaFetch_Req());
        }
        return arena;
    }

    void ArenaState(ArenaFetch_Resp resp)
    {
        resp.energy = Arena().energy;
        resp.angry = Arena().angry;
        resp.bufs = Arena().bufs;
    }

    void ArenaBuff(ArenaUseBuf_Req req, ArenaUseBuf_Resp resp)
    {
        ArenaFetch_Resp a = Arena();
        bool energy = req.buf <= 3;
        if (req.buf < 0 || req.buf >= a.bufs.Length || a.bufs[req.buf] != 0 || (energy ? a.energy : a.angry) < 25)
        {
            resp.errno = 1;
            return;
        }
        if (energy) a.energy -= 25;
        else a.angry -= 25;
        a.bufs[req.buf] = 1;
        resp.energy = a.energy;
        resp.angry = a.angry;
        resp.bufs = a.bufs;
        resp.health = a.health;
    }

    void ArenaChallenge(ArenaPK_Req req, ArenaPK_Resp resp)
    {
        ArenaFighteInfo rival = Arena().fighters.FirstOrDefault(f => f.uin == req.fuin);
        if (rival == null)
        {
            resp.errno = 1;
            return;
        }
        resp.right[0].name = rival.name;
        resp.energy = Arena().energy;
        resp.angry = Arena().angry;
    }

    void FindEnemy(FindEnemy_Req req, FindEnemy_Resp resp)
    {
        resp.curplot = escortPlot = req.plot;
        resp.havehunter = resp.havehunter && req.plot == 1;
        if (req.plot == 7 && escorting)
        {
            escorting = false;
            LoadMoney();
            coin += escortCoin;
            PushDrop(2, coin, null);
        }
    }

    void EscortCur(EscortCur_Resp resp)
    {
        resp.guardleft -= escortsStarted;
        resp.huntleft -= robberies;
    }

    /// <summary>
    /// True when the robbery is won: its silver is added, to be pushed after the fight's reply.
    /// </summary>
    bool Rob(RobberyFight_Req req, RobberyFight_Resp resp)
    {
        HunterInfo prey = ((RobberyCur_Resp)GameServer.Reply(new RobberyCur_Req())).preys.FirstOrDefault(p => p.uin == req.attack_uin);
        if (prey == null || ((EscortCur_Resp)GameServer.Reply(new EscortCur_Req())).huntleft <= robberies)
        {
            resp.errno = 1;
            return false;
        }
        robberies++;
        resp.right[0].name = prey.name;
        if (resp.win != 1) return false;
        LoadMoney();
        coin += prey.level * 100;
        return true;
    }

    void EscortStart(EscortStart_Req req, CmdResponse resp)
    {
        EscortCur_Resp state = (EscortCur_Resp)GameServer.Reply(new EscortCur_Req());
        if (escorting || state.guardleft <= escortsStarted)
        {
            resp.errno = 1;
            return;
        }
        escorting = true;
        escortsStarted++;
        escortPlot = 0;
        escortCoin = Heroes()[0].level * (req.type == 1 ? 100 : req.type == 2 ? 150 : 200);
    }

    void EscortFight(EscortFight_Req req, EscortFight_Resp resp)
    {
        resp.curplot = escortPlot;
        if (req.fight == 0)
        {
            resp.leftcoin = escortCoin;
        }
    }

    Tower_Resp Tower()
    {
        if (tower == null)
        {
            tower = (Tower_Resp)GameServer.Reply(new Tower_Req());
        }
        return tower;
    }

    void TowerList(Tower_Resp resp)
    {
        resp.floors = Tower().floors;
        resp.topfloor = Tower().topfloor;
        resp.myfloor = Tower().myfloor;
        resp.autodefeat = Tower().autodefeat;
        resp.hppoint = Tower().hppoint;
        resp.doubleleft = DoubleLeft();
    }

    int DoubleLeft()
    {
        return (int)Math.Max(0, doubleEnd - DateTimeOffset.UtcNow.ToUnixTimeSeconds());
    }

    bool UseCard(int uid, int goodId, CmdResponse resp)
    {
        LoadBag();
        ItemBase_Resp card;
        if (!goods.TryGetValue(uid, out card) || card.goodId != goodId)
        {
            resp.errno = 1;
            return false;
        }
        if (--card.num == 0) goods.Remove(uid);
        return true;
    }

    void TowerDoubleCard(TowerDoublePoll_Req req, TowerDoublePoll_Resp resp)
    {
        if (UseCard(req.uid, 520, resp))
        {
            doubleEnd = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + DoubleLeft() + resp.doubleleft;
            resp.doubleleft = DoubleLeft();
        }
    }

    void TowerHealthCard(TowerHealthPoll_Req req, TowerHealthPoll_Resp resp)
    {
        if (UseCard(req.uid, 521, resp))
        {
            Tower().hppoint = Math.Min(1000, Tower().hppoint + resp.hppoint);
            resp.hppoint = Tower().hppoint;
        }
    }

    void TowerDetail(TowerDl_Req req, TowerDl_Resp resp)
    {
        FloorInfo f = Array.Find(Tower().floors, x => x.floor == req.floor);
        if (f != null)
        {
            resp.fuin = f.fuin;
            resp.name = f.name;
            resp.nation = f.nation;
            resp.lv = f.lv;
            resp.health = f.health;
            resp.chip = f.chip;
            resp.left = f.fuin != 0 ? SecondsToReset() : 0;
        }
        resp.defeat = req.floor <= Tower().topfloor ? 1 : 0;
    }

    /// <summary>
    /// The tower resets every day at 19:30 (UTC+8); a guard holds its floor until then.
    /// </summary>
    static int SecondsToReset()
    {
        DateTimeOffset now = DateTimeOffset.UtcNow.ToOffset(TimeSpan.FromHours(8));
        DateTimeOffset reset = new DateTimeOffset(now.Date, now.Offset).AddHours(19.5);
        return (int)((reset > now ? reset : reset.AddDays(1)) - now).TotalSeconds;
    }

    void TowerAttack(TowerDf_Req req, TowerDf_Resp resp)
    {
        if (resp.win == 1 && req.floor > Tower().topfloor)
        {
            Tower().topfloor = req.floor;
        }
    }

    void TowerChallenge(TowerPK_Req req, TowerPK_Resp resp)
    {
        FloorInfo f = Array.Find(Tower().floors, x => x.floor == req.floor);
        if (f == null)
        {
            resp.errno = 1;
            return;
        }
        resp.right[0].name = f.name;
        if (resp.win == 1)
        {
            FloorInfo mine = Array.Find(Tower().floors, x => x.floor == Tower().myfloor);
            if (mine != null)
            {
                mine.fuin = 0;
                mine.name = "";
                mine.lv = 0;
            }
            f.fuin = uin;
            f.name = server.Accounts.NameOf(uin);
            f.nation = server.Accounts.ActorList(uin).nation;
            f.lv = Heroes()[0].level;
            f.health = 100;
            Tower().myfloor = req.floor;
        }
    }

    RankInfo[] FameRanks()
    {
        if (fameRanks == null)
        {
            fameRanks = ((FameWord_Resp)GameServer.Reply(new FameWord_Req())).list;
        }
        return fameRanks;
    }

    void FameWorld(FameWord_Req req, FameWord_Resp resp)
    {
        resp.total = FameRanks().Length;
        resp.list = FameRanks().Where(r => r.rank > req.rank).Take(req.num).ToArray();
    }

    void FameChallengers(FamePage_Req req, FamePage_Resp resp)
    {
        if (req.turnp > famePaid)
        {
            if (!Pay(2, 200, resp)) return;
            famePaid = req.turnp;
        }
        int top = ((FameMine_Resp)GameServer.Reply(new FameMine_Req())).rank - ChallengePage * (req.turnp + 1);
        resp.total = FameRanks().Length;
        resp.list = FameRanks().Where(r => r.rank >= top && r.rank < top + ChallengePage).ToArray();
    }

    void FameDuel(FamePk_Req req, FamePk_Resp resp)
    {
        RankInfo rival = FameRanks().FirstOrDefault(r => r.uin == req.fuin && r.rank == req.frank);
        if (rival == null)
        {
            resp.errno = 1;
            return;
        }
        resp.right[0].name = rival.name;
    }


    void FameCollect(FameCol_Resp resp)
    {
        LoadMoney();
        if (fameCollected)
        {
            resp.errno = 1;
            return;
        }
        fameCollected = true;
        honor += resp.honor;
        PushDrop(3, honor, null);
    }

    /// <summary>
    /// Entering the war, or confirming a fight while in it, sets the next fight's timer; leaving ends the fights.
    /// </summary>
    void NationWar(CmdRequest req)
    {
        inWar = req.cmd == (int)Req.ENTERBATTLE_REQ || inWar && req.cmd == (int)Req.NATIONCONFIRM_REQ;
        if (inWar)
        {
            warFight = new System.Threading.Timer(_ => WarFight(), null, WarFightAfter * 1000, System.Threading.Timeout.Infinite);
        }
    }

    void WarFight()
    {
        if (!inWar || DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= warEnd) return;
        CmdResponse push = GameServer.FromData(typeof(NationVideo_Resp));
        push.uin = uin;
        Send(push);
    }

    /// <summary>
    /// The boss's begin push with its health left after this fight, or null without a boss.
    /// </summary>
    CmdResponse BossFight(PKBoss_Resp resp)
    {
        resp.boss.health -= bossDamage;
        bossDamage += resp.combat.SelectMany(c => c.hurtDatas).Where(h => h.id == resp.boss.id).Sum(h => h.damage);
        if (bossBegin == null) return null;
        bossBegin.health = (resp.boss.maxHealth - bossDamage) * 100 / resp.boss.maxHealth;
        return bossBegin;
    }

    /// <summary>
    /// Takes cost gold (1) or silver (2) and sends the new total; a player short of it is refused
    /// (errno 3 or 4, as the shop does).
    /// </summary>
    bool Pay(int coinType, int cost, CmdResponse resp)
    {
        LoadMoney();
        int have = coinType == 1 ? gold : coin;
        if (have < cost)
        {
            resp.errno = coinType == 1 ? 3 : 4;
            return false;
        }
        if (coinType == 1) gold -= cost;
        else coin -= cost;
        PushDrop(coinType, have - cost, null);
        return true;
    }
}
