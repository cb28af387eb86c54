using KBEngine;
using UnityEngine;
using Xunit;

public class MatchTests : MatchTest
{
    [Fact]
    public void EnteringAMatchGivesEachEntityItsView()
    {
        var bar = Bar();
        var me = Avatar(bar, new Vector3(1, 0, 1), player: true);
        PutMatchScene();
        var other = Avatar(bar, new Vector3(3, 0, 3), ai: true);
        Frames(3);
        Assert.NotNull(me.View);
        Assert.NotNull(other.View);
        Assert.True(GameManager.IsGameStart);
        Assert.Empty(Engine.Errors);
    }
}
