/*
 * Checks how states sent by the server act on match avatars: speed bonuses and slows, stun,
 * casting, silence, invisibility, reverse, immunity, dash, dig tags and overlapping durations.
 * States arrive in the avatar's state list or through OnAddState and OnRemoveState. They end by
 * server time, so tests move the clock with ServerTime.SetTime. Walker sets up a player walking
 * along +z in a started match, and Moved measures how far it goes along z over a stretch of engine
 * time.
 */
using System.Collections.Generic;
using System.Linq;
using KBEngine;
using UnityEngine;
using Xunit;

/// <summary>Issue 8 job 6: states on avatars (StateBox, State_1 … State_14, State_50, AttributeContainer).</summary>
public class StateTests : MatchTest
{
    static Dictionary<string, object> StateInfo(byte id, double startTime, double duration, byte level = 1, string tag = "")
    {
        // A state as the server sends it, with level 1 and an empty tag unless given.
        return new Dictionary<string, object> { { "id", id }, { "level", level }, { "startTime", startTime }, { "duration", duration }, { "tag", tag } };
    }

    /// <summary>The player walking along +z in a started match, with these states from the server.</summary>
    static GameAvatar Walker(params Dictionary<string, object>[] states)
    {
        var bar = Bar(8, 8);
        // The Walking control state keeps the avatar moving, so Moved measures speed.
        var me = Avatar(bar, new Vector3(1, 0, 1), player: true, changes: new (string, object)[] {
            ("state", states.Cast<object>().ToList()), ("controlState", (byte)GameAvatar.ControlState.Walking) });
        // As in a match, the player's avatar and its states come before the GameBar scene.
        Frames(2);
        PutMatchScene();
        Frames(2);
        return me;
    }

    static float Moved(GameAvatar avatar, float seconds)
    {
        float z = avatar.View.iso.Position.z;
        Engine.Run(seconds);
        return avatar.View.iso.Position.z - z;
    }

    [Fact]
    public void StatesFromTheServerChangeTheSpeedUntilTheyEnd()
    {
        double now = ServerTime.Tick;
        var me = Walker(StateInfo(1, now, 1, level: 3), StateInfo(3, now, 1, level: 1));
        // Role 1 runs 3.5: bonus 0.3, slow 0.2.
        Assert.Equal(3.6f, me.View.FinalSpeed, 3);
        // At 3.6 per second, half a second covers about 1.8, inside the 1.6 to 2 range.
        Assert.InRange(Moved(me, 0.5f), 1.6f, 2f);

        // Two seconds on, both one-second states have ended, so speed is back to 3.5 with no bonus
        // or slow left.
        ServerTime.SetTime(now + 2);
        Frames(2);
        Assert.Equal(3.5f, me.View.FinalSpeed, 3);
        Assert.Equal(0f, me.attrContainer.BonusSpeed, 3);
        Assert.Equal(0f, me.attrContainer.SlowSpeed, 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StunAndCastingStopTheAvatarAndSilenceStopsCards()
    {
        double now = ServerTime.Tick;
        // State 8 for 30 seconds holds the walker still.
        var me = Walker(StateInfo(8, now, 30));
        Assert.Equal(0f, Moved(me, 0.5f), 2);

        // Removing by the stun's startTime ends it, and walking resumes.
        Server.Call(me, "OnRemoveState", new Dictionary<string, object> { { "startTime", now } });
        Frames(2);
        Assert.True(Moved(me, 0.5f) > 1f);

        // State 50 also holds the avatar still.
        Server.Call(me, "OnAddState", StateInfo(50, ServerTime.Tick, 30));
        Frames(2);
        Assert.Equal(0f, Moved(me, 0.5f), 2);

        Server.Call(me, "OnAddState", StateInfo(9, ServerTime.Tick, 30));
        Frames(2);
        // Under state 9, creating an item sends no reqUseCard.
        me.View.CreateItem(1);
        Assert.Empty(Calls("reqUseCard"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void InvisibleOthersVanishWhileThePlayerSeesItselfHalf()
    {
        var bar = Bar();
        var me = Avatar(bar, new Vector3(1, 0, 1), player: true);
        var other = Avatar(bar, new Vector3(3, 0, 3), nickname: "o");
        PutMatchScene();
        Frames(2);
        Server.Call(me, "OnAddState", StateInfo(4, ServerTime.Tick, 30));
        Server.Call(other, "OnAddState", StateInfo(4, ServerTime.Tick, 30));
        Engine.Run(1);

        // Under state 4 the player's own sprite is at half alpha, while the other avatar's is
        // fully clear.
        Assert.Equal(0.5f, Self(me).color.a, 2);
        Assert.Equal(0f, Self(other).color.a, 2);
        Assert.Empty(Engine.Errors);
    }

    static SpriteRenderer Self(GameAvatar avatar)
    {
        return Field<SpriteRenderer>(avatar.View, "Self");
    }

    [Fact]
    public void ReverseTurnsTheOtherWayAndImmunityHolds()
    {
        var bar = Bar();
        var me = Avatar(bar, new Vector3(1, 0, 1), player: true);
        PutMatchScene();
        Server.Call(me, "OnAddState", StateInfo(5, ServerTime.Tick, 30));
        Server.Call(me, "OnAddState", StateInfo(7, ServerTime.Tick, 30));
        Frames(2);

        // With state 5, turning to 1 faces 3 and sends one reqMove. State 7 makes the avatar
        // immune.
        me.ChangeFront(1);
        Assert.Equal(3, me.View.Front);
        Assert.Single(Calls("reqMove"));
        Assert.True(me.attrContainer.IsImmunity);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DashBreaksTheCrashableTileAhead()
    {
        var bar = Bar(6, 6, Start, new Vector2(1, 2));
        var me = Avatar(bar, new Vector3(1, 0, 1), player: true);
        PutMatchScene();
        // The tile at (1,2) lies directly ahead of the avatar at (1,1).
        Assert.Contains(TilesMap.GetDecorationList(new Vector2(1, 2)), d => d is CrashableTile);

        Server.Call(me, "OnAddState", StateInfo(10, ServerTime.Tick, 30));
        Frames(3);
        // State 10 breaks it, leaving no decoration list at that tile.
        Assert.Null(TilesMap.GetDecorationList(new Vector2(1, 2)));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DigTagsTheAvatarUntilItsTagIsRemoved()
    {
        var bar = Bar();
        var me = Avatar(bar, new Vector3(1, 0, 1), player: true);
        PutMatchScene();
        Server.Call(me, "OnAddState", StateInfo(13, ServerTime.Tick, 30, tag: "dig"));
        Frames(2);
        // State 13 with tag "dig" gives the view the Dig tag.
        Assert.Equal("Dig", me.View.gameObject.tag);

        // An empty tag matches nothing; the state's own tag removes it.
        Server.Call(me, "OnRemoveState", new Dictionary<string, object> { { "tag", "" } });
        Frames(2);
        Assert.Equal("Dig", me.View.gameObject.tag);
        Server.Call(me, "OnRemoveState", new Dictionary<string, object> { { "tag", "dig" } });
        Frames(2);
        Assert.Equal("GameAvatar", me.View.gameObject.tag);

        // An avatar that joins mid-match brings its states, which wait for its view.
        var late = Avatar(bar, new Vector3(3, 0, 3), ai: true, nickname: "late", changes: ("state", new List<object> {
            StateInfo(13, ServerTime.Tick, 30, tag: "dig"), StateInfo(3, ServerTime.Tick, 30, 2) }));
        Frames(2);
        Assert.Equal("Dig", late.View.gameObject.tag);
        // State 3 at level 2 gives a slow of 0.4, that is 0.2 per level, matching the 0.2 at level
        // 1 above.
        Assert.Equal(0.4f, late.attrContainer.SlowSpeed, 3);
        Assert.True(late.attrContainer.hasState(3));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OverlappingStatesKeepTheLatestEnd()
    {
        double now = ServerTime.Tick;
        // A long stun, then a shorter one that ends first.
        var me = Walker(StateInfo(8, now, 30), StateInfo(8, now + 1, 2));
        // At five seconds on, the second stun has ended, but the first lasts until thirty, so the
        // walker stays still.
        ServerTime.SetTime(now + 5);
        Frames(2);
        Assert.Equal(0f, Moved(me, 0.5f), 2);
        Assert.Empty(Engine.Errors);
    }
}
