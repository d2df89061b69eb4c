/*
 * Boots the game, then checks that the framework, the Goods table and the console's ListSystem
 * command work.
 */
using UnityEngine;
using Xunit;

public class FrameWorkTests
{
    [Fact]
    public void BootLoadsTablesAndSystemsAndAnswersTheConsole()
    {
        Game.Boot();
        Assert.NotNull(FrameWork.Instance);
        Assert.NotNull(TableMgr.Instance.GetConfig<Goods>());
        LoginScene.Type("ListSystem");
        Assert.Contains("LoginSystem", Game.Log.ToString());
    }
}
