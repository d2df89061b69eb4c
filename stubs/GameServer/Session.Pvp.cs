// Stand-in for the game server: the escort search and the tower floors, which follow the floor or plot asked about, and the tower's cards.
using System;

/// <summary>
/// A caravan reaches the plot it asks about; the hunter of the FindEnemy_Resp data file waits on
/// the first plot only, so a search from there on runs to the route's end (plot 7). The tower's
/// floor list comes from the Tower_Resp data file: a floor's detail is its entry there, floors up
/// to the top one are taken (their guard may be challenged), and a won attack raises the top floor.
/// Auto-guard, once bought, is reported in every later list. A tower card must be in the bag and is
/// used up: the double card adds the time of the TowerDoublePoll_Resp data file to the double time
/// left, the health card adds the points of the TowerHealthPoll_Resp data file (up to 1000).
/// </summary>
public partial class Session
{
    Tower_Resp tower;
    long doubleEnd;

    void FindEnemy(FindEnemy_Req req, FindEnemy_Resp resp)
    {
        resp.curplot = req.plot;
        resp.havehunter = resp.havehunter && req.plot == 1;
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
        resp.topfloor = Tower().topfloor;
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

    void TowerCard(CmdRequest req, CmdResponse resp)
    {
        if (req is TowerAutoDef_Req)
        {
            Tower().autodefeat = 1;
        }
        else if (req is TowerDoublePoll_Req && UseCard(((TowerDoublePoll_Req)req).uid, 520, resp))
        {
            TowerDoublePoll_Resp r = (TowerDoublePoll_Resp)resp;
            doubleEnd = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + DoubleLeft() + r.doubleleft;
            r.doubleleft = DoubleLeft();
        }
        else if (req is TowerHealthPoll_Req && UseCard(((TowerHealthPoll_Req)req).uid, 521, resp))
        {
            TowerHealthPoll_Resp r = (TowerHealthPoll_Resp)resp;
            Tower().hppoint = Math.Min(1000, Tower().hppoint + r.hppoint);
            r.hppoint = Tower().hppoint;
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
}
