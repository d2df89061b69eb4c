using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void KnownAccountLogsInThroughTheServerListToTheRegionalMap()
    {
        Game.Login();
        Assert.Equal("桃园客", ActorManager.Instance.GetMainPlayer().actorName);
        Assert.Contains("Heart beat", Game.Log.ToString());
    }
}
