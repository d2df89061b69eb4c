// Stand-in for the game server: the world part (the list of players on a map, idle play, its boosts and the run-off reward).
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
        AddExp_Resp exp = (AddExp_Resp)GameServer.NewResponse(typeof(AddExp_Resp), (int)Resp.ADDEXP_RESP);
        exp.actors = Heroes().Select(a => GiveExp(a, reward.exp)).ToArray();
        Send(exp);
        Drop_Resp drop = (Drop_Resp)GameServer.NewResponse(typeof(Drop_Resp), (int)Resp.DROP_RESP);
        drop.coin_type = drop.coin_num = new int[0];
        drop.itemRsp = new ItemDrop[0];
        drop.equipRsp = new EquiptItem_Resp[0];
        drop.pracs = Heroes().Select(a => new DropActorPrac { id = a.id, prac = a.exercise }).ToArray();
        Send(drop);
    }
}
