/*
 * Watches the robbery tab's caravans moving across the road and handing over to the next caravan.
 */
using UnityEngine;
using Xunit;

public class RegionTests
{
    static void Until(System.Func<bool> done)
    {
        // Each frame sleeps 2 ms before checking, for at most 2000 frames.
        Assert.True(EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(2); return done(); }, 2000), Game.Log.ToString());
    }

    [Fact]
    public void RobberyCaravanDrivesToItsTargetTurnsBackOrMakesWayForTheNextAndLeaves()
    {
        Game.Login();
        EscortUI ui = (EscortUI)EscortSys.Instance.Show(true);
        Until(() => ui.gameObject.activeSelf && EscortTempData.Instance.preys != null);
        ui.transform.Find("Tabs/Robbery").gameObject.SendMessage("OnClick");
        Robbery rob = ui.robUI;
        Until(() => rob.carList.Count == 1);
        Transform first = rob.carList[0].transform;
        // A new caravan starts at x = -420, and moving means passing -400.
        Assert.Equal(-420, first.localPosition.x);
        Until(() => first.localPosition.x > -400);
        // at its road's target Robbery sends the next caravan, or this one back (at most three times)
        Until(() => rob.carList.Count == 2);
        // The first caravan keeps moving right past 699 while the second has left its start.
        Until(() => first.localPosition.x > 699);
        Assert.True(rob.carList[1].transform.localPosition.x > -420);
    }
}
