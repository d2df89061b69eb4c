// Stand-in for the game server: the world part (the list of players on a map, idle play, its boosts, the run-off reward and the auto-dungeon).
using System;
using System.Linq;
using System.Threading;

public partial class Session
{
    /// <summary>
    /// Seconds of boost one boost item gives.
    /// </summary>
    const int BoostSeconds = 3600;
    long idleEnd, boostEnd;
    int boostType, quickens = -1;
    RunOffReward_Resp runOff;
    /// <summary>
    /// An auto-dungeon costs 1000 silver; the one swept (0 none) ends at autoDungeonEnd, which is 0
    /// while it is paused with autoDungeonLeft seconds to go.
    /// </summary>
    const int AutoDungeonCoin = 1000;
    int autoDungeon, autoDungeonLeft;
    long autoDungeonEnd;

    /// <summary>
    /// The player list names the map it was asked for; the players on it come from the reply's data file.
    /// </summary>
    static void MapPlayers(Players_Req req, Players_Resp resp)
    {
        resp.map = req.mapid;
    }

    static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// Idle play runs for the AutoOnLine_Resp data file's time from its start, or goes on from
    /// where it is; that file also gives the day's quickenings.
    /// </summary>
    void IdleStart(AutoOnLine_Resp resp)
    {
        if (quickens < 0) quickens = resp.accCount;
        if (idleEnd <= Now()) idleEnd = Now() + resp.autoLeft;
        resp.autoLeft = (int)(idleEnd - Now());
        resp.accType = boostType;
        resp.accLeftTime = (int)Math.Max(0, boostEnd - Now());
        resp.accCount = quickens;
    }

    /// <summary>
    /// A quickening costs 5 gold and one of the day's quickenings, and takes an hour off the idle time left.
    /// </summary>
    void IdleQuicken(AccAnHour_Resp resp)
    {
        if (idleEnd <= Now() || quickens <= 0)
        {
            resp.errno = 1;
            return;
        }
        if (!Pay(1, 5, resp)) return;
        quickens--;
        idleEnd -= 3600;
        resp.autoLeft = (int)Math.Max(0, idleEnd - Now());
        resp.type = boostType;
        resp.accLeftTime = (int)Math.Max(0, boostEnd - Now());
    }

    /// <summary>
    /// A boost item (4030 lower, 4031 higher) is used up and adds BoostSeconds to the boost left,
    /// or starts anew when it is of the other kind.
    /// </summary>
    void IdleBoost(AccelerateAuto_Req req, AccelerateAuto_Resp resp)
    {
        LoadBag();
        ItemBase_Resp item;
        int type = !goods.TryGetValue(req.uid, out item) ? 0 : item.goodId == 4030 ? 1 : item.goodId == 4031 ? 2 : 0;
        if (type == 0)
        {
            resp.errno = 1;
            return;
        }
        UseCard(req.uid, item.goodId, resp);
        boostEnd = (type == boostType ? Math.Max(boostEnd, Now()) : Now()) + BoostSeconds;
        boostType = type;
        resp.leftTime = (int)(boostEnd - Now());
    }

    /// <summary>
    /// The run-off reward pushed (a timed event) is collected once: its exp goes to every hero (a
    /// level needs level * 10 exp) as an exp push, its practice to every hero as a drop push.
    /// </summary>
    void RunOffCollect(CmdResponse resp)
    {
        RunOffReward_Resp reward = Interlocked.Exchange(ref runOff, null);
        if (reward == null)
        {
            resp.errno = 1;
            return;
        }
        foreach (ActorDataResp a in Heroes())
            a.exercise += reward.prac;
        PushExp(reward.exp, Heroes().ToArray());
        Drop_Resp drop = (Drop_Resp)GameServer.NewResponse(typeof(Drop_Resp), (int)Resp.DROP_RESP);
        drop.coin_type = drop.coin_num = new int[0];
        drop.itemRsp = new ItemDrop[0];
        drop.equipRsp = new EquiptItem_Resp[0];
        drop.pracs = Heroes().Select(a => new DropActorPrac { id = a.id, prac = a.exercise }).ToArray();
        Send(drop);
    }

    /// <summary>
    /// Exp of sweeping a dungeon: its fights' lineups (NpcMapPos) from its first NPC along their next
    /// ones (DungeonData); dungeon n is the n-th chain of the table. 0 for a dungeon the table lacks.
    /// </summary>
    static int DungeonExp(int id)
    {
        string[][] npcs = Table("DungeonData");
        string[] npc = npcs.Where(c => !npcs.Any(n => n[3] == c[0])).ElementAtOrDefault(id - 1);
        int exp = 0;
        for (; npc != null; npc = npcs.FirstOrDefault(n => n[0] == npc[3]))
            exp += int.Parse(Table("NpcMapPos").First(c => c[0] == npc[1])[1]);
        return exp;
    }

    /// <summary>
    /// A new sweep is paid for and runs for the AutoDungeon_Resp data file's time; a paused one
    /// goes on, unpaid, with the time it had left. One sweep at a time.
    /// </summary>
    void AutoDungeonStart(AutoDungeon_Req req, AutoDungeon_Resp resp)
    {
        if (autoDungeon == req.dungeonId && autoDungeonEnd == 0)
        {
            autoDungeonEnd = Now() + autoDungeonLeft;
        }
        else if (autoDungeon != 0 || DungeonExp(req.dungeonId) == 0)
        {
            resp.errno = 1;
            return;
        }
        else
        {
            if (!Pay(2, AutoDungeonCoin, resp)) return;
            autoDungeon = req.dungeonId;
            autoDungeonEnd = Now() + resp.timeLeft;
        }
        resp.timeLeft = (int)(autoDungeonEnd - Now());
    }

    void AutoDungeonPause(PauseAutoDgn_Resp resp)
    {
        if (autoDungeon != resp.dungeonId || autoDungeonEnd == 0)
        {
            resp.errno = 1;
            return;
        }
        resp.timeLeft = autoDungeonLeft = (int)Math.Max(0, autoDungeonEnd - Now());
        autoDungeonEnd = 0;
    }

    /// <summary>
    /// A sweep whose time is over is collected once: the dungeon's exp goes to every hero as an exp push.
    /// </summary>
    void AutoDungeonCollect(AutoDgnReward_Req req, CmdResponse resp)
    {
        if (autoDungeon != req.dugeonId || autoDungeonEnd == 0 || autoDungeonEnd > Now())
        {
            resp.errno = 1;
            return;
        }
        PushExp(DungeonExp(autoDungeon), Heroes().ToArray());
        autoDungeon = 0;
    }
}
