// Stand-in for the game server: the escort search and the tower floors, which follow the floor or plot asked about.
using System;

/// <summary>
/// A caravan reaches the plot it asks about; the hunter of the FindEnemy_Resp data file waits on
/// the first plot only, so a search from there on runs to the route's end (plot 7). The tower's
/// floor list comes from the Tower_Resp data file: a floor's detail is its entry there, floors up
/// to the top one are taken (their guard may be challenged), and a won attack raises the top floor.
/// </summary>
public partial class Session
{
    Tower_Resp tower;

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
        }
        resp.defeat = req.floor <= Tower().topfloor ? 1 : 0;
    }

    void TowerAttack(TowerDf_Req req, TowerDf_Resp resp)
    {
        if (resp.win == 1 && req.floor > Tower().topfloor)
        {
            Tower().topfloor = req.floor;
        }
    }
}
