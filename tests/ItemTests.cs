/*
 * Exercises each kind of Item inside a match scene. Match builds a 6 by 6 board and puts the
 * player and the scene. Bot adds AI avatars whose client does not hold focus. Each test then
 * creates items with a holder, advances frames or engine time, and checks the reqTriggerEnter
 * calls recorded for that item. Triggers flattens those calls into "target extra" strings, so one
 * assertion compares both the reported id and the JSON or list that follows it. Every test ends by
 * requiring that the engine logged no errors.
 */
using System.Linq;
using KBEngine;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Items (issue 8, job 4): each Item entity gets the view of its tid and reports to the server.</summary>
public class ItemTests : MatchTest
{
    /// <summary>
    /// Set by Match; every test must call Match before Bot or anything that uses the board or the
    /// player.
    /// </summary>
    GameBar bar;
    GameAvatar me;

    /// <summary>A board before its start time (no bots), with the player at (1, 0, 1) and the scene.</summary>
    void Match(params Vector2[] crashable)
    {
        // The start time lies 1000 past Start, far beyond the few seconds any test here runs, so
        // every test stays before the match begins; each crashable position becomes a breakable
        // tile.
        bar = Bar(6, 6, Start + 1000, crashable);
        me = Avatar(bar, new Vector3(1, 0, 1), player: true);
        PutMatchScene();
    }

    /// <summary>An AI as the player's client drives it: without focus, so the holder's client reports for it.</summary>
    GameAvatar Bot(Vector3 position, params (string name, object value)[] changes)
    {
        // hasFocus 0 is appended after the caller's changes; the (object)(byte) cast keeps the
        // tuple's value typed object while boxing a byte.
        return Avatar(bar, position, false, true, "bot", changes.Append(("hasFocus", (object)(byte)0)).ToArray());
    }

    /// <summary>
    /// Keeps only the given item's reqTriggerEnter calls and joins their first two arguments with a
    /// space; a null or empty second argument leaves just the id and a trailing space.
    /// </summary>
    static object[] Triggers(Item item)
    {
        return Calls("reqTriggerEnter").Where(c => c.Entity == item).Select(c => (object)(c.Args[0] + " " + c.Args[1])).ToArray();
    }

    [Fact]
    public void TrapTouchedByANonHolderSendsTriggerEnterAndTeleporterAndItem100ForTheHolderToo()
    {
        Match();
        var other = Bot(new Vector3(4, 0, 4));
        // The trap is held by the bot, so the player touching it is the non-holder case; types 8
        // and 100 report even though the player holds them, while type 7 held by the player stays
        // silent.
        var trap = Item(3, me.position, other);
        var own = Item(7, me.position, me);
        var teleporter = Item(8, me.position, me, "{\"x\":3,\"z\":4}");
        var item100 = Item(100, me.position, me);
        Frames(3);
        // Each reporting item sends exactly one touch, naming the player with no extra data.
        Assert.Equal(new object[] { me.id + " " }, Triggers(trap));
        Assert.Empty(Triggers(own));
        Assert.Equal(new object[] { me.id + " " }, Triggers(teleporter));
        Assert.Equal(new object[] { me.id + " " }, Triggers(item100));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThrownBombReportsTheBlastAfterSevenTenths()
    {
        Match();
        var bomb = Item(1, new Vector3(3, 0, 3), me);
        // Another player's bomb: its own client reports the blast, this one does not.
        var others = Item(1, new Vector3(4, 0, 4), Avatar(bar, new Vector3(5, 0, 5), nickname: "o"));
        // At 0.6 s the fuse of 0.7 s has not run out, so nothing is reported yet; the further 0.2
        // s crosses it.
        Engine.Run(0.6f);
        Assert.Empty(Triggers(bomb));
        Engine.Run(0.2f);
        // A blast is reported with 0 in place of an avatar id, and the bomb's view is deactivated
        // afterwards.
        Assert.Equal(new object[] { "0 " }, Triggers(bomb));
        Assert.Empty(Triggers(others));
        Assert.False(bomb.View.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThrownBombFromStage2AddsTheAvatarsWithin15()
    {
        Match();
        var holder = Bot(new Vector3(2, 0, 1));
        var near = Bot(new Vector3(1, 0, 2));
        Bot(new Vector3(4, 0, 4));
        // Where the bomb blows: thrown back and up by 1.6 (the stand-in has no gravity).
        var under = Bot(new Vector3(1, 0, -1));
        // Level 4 gives the stage-2 behaviour named by the test; the bomb starts on the player at
        // (1, 0, 1).
        var bomb = Item(16, me.position, holder, "{}", 0, ("level", (byte)4));
        Frames(2);
        // It starts on the player: the touch names the player and the others near, the holder left out.
        Assert.Equal(new object[] { me.id + " [" + near.id + "]" }, Triggers(bomb));
        Engine.Run(0.8f);
        // By 0.8 s the blast point is where under stands, so the last report lists only under; the
        // player is now 2 away and near is 3 away.
        Assert.Equal("0 [" + under.id + "]", Triggers(bomb).Last());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Item9BlastsAvatarsItemsAndCrashableTilesInItsRadius()
    {
        Match(new Vector2(3, 2));
        var other = Bot(new Vector3(1, 0, 2));
        var far = Bot(new Vector3(4, 0, 2));
        var trap = Item(3, new Vector3(2, 0, 3), other);
        // ActiveTime lies 0.2 s ahead and enableTime 1 s ahead; at 0.5 s ActiveTime has passed yet
        // nothing is reported, and the blast arrives by 1.5 s, after enableTime.
        var mine = Item(9, new Vector3(2, 0, 2), me, "{}", 0, ("ActiveTime", ServerTime.Tick + 0.2), ("enableTime", ServerTime.Tick + 1));
        Frames(2);
        var tile = Object.FindObjectsOfType<CrashableTile>().Single();
        Engine.Run(0.5f);
        Assert.Empty(Triggers(mine));
        Engine.Run(1f);
        // From the mine at (2, 0, 2): the player at about 1.41, the bot and the trap at 1, and the
        // tile at (3, 2) at 1 are hit. far, at 2, is not hit. Sorting makes the order of the
        // reports irrelevant.
        Assert.Equal(new[] { me.id, other.id, trap.id }.Select(id => (object)(id + " ")).OrderBy(s => s), Triggers(mine).OrderBy(s => s));
        // Unity's overloaded == treats a destroyed object as null, so this checks that the tile
        // was destroyed.
        Assert.True(tile == null);
        Assert.False(mine.View.gameObject.activeSelf);

        // From stage 2 the radius is 2.5.
        var big = Item(9, new Vector3(2, 0, 2), me, "{}", 0, ("level", (byte)4), ("ActiveTime", ServerTime.Tick + 0.2), ("enableTime", ServerTime.Tick + 1));
        Engine.Run(1.5f);
        // far, 2 from the mine, lies inside 2.5 though outside the first mine's reach.
        Assert.Contains(far.id + " ", Triggers(big));

        // One that enters the world already active blasts all the same.
        var late = Item(9, new Vector3(2, 0, 2), me, "{}", 0, ("ActiveTime", ServerTime.Tick - 0.1), ("enableTime", ServerTime.Tick + 1));
        Engine.Run(1.5f);
        // The player, about 1.41 from the mine, is inside either radius.
        Assert.Contains(me.id + " ", Triggers(late));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Item99ReportsAvatarsAndTilesAheadAsTheHolder()
    {
        Match(new Vector2(3, 3));
        var ahead = Bot(new Vector3(2, 0, 3));
        Bot(new Vector3(2, 0, 0));
        var item = Item(99, new Vector3(2, 0, 1), me);
        Frames(3);
        // Each report names the holder, then JSON: type 0 carries the bot at (2, 0, 3) by id, and
        // type 1 carries the tile at (3, 3) with x and z as strings. The bot at (2, 0, 0) is never
        // listed.
        Assert.Equal(new object[] { me.id + " {\"type\":0,\"id\":" + ahead.id + "}", me.id + " {\"type\":1,\"x\":\"3\",\"z\":\"3\"}" },
            Triggers(item).OrderBy(s => s).ToArray());
        // The reported tile is also gone from the scene.
        Assert.Empty(Object.FindObjectsOfType<CrashableTile>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Item2SlidesSixTilesInASecondHittingOthersButNotItsHolder()
    {
        Match();
        var holder = Bot(new Vector3(4, 0, 1));
        var item = Item(2, new Vector3(0, 0, 1), holder, "{}", 3, ("ActiveTime", ServerTime.Tick));
        Engine.Run(0.5f);
        // At six tiles a second, 0.5 s from x 0 puts it near x 3, within 0.2.
        Assert.Equal(3f, item.View.iso.Position.x, 0.2f);
        Engine.Run(0.6f);
        // It passed the player and its holder at x 4, and is gone.
        Assert.Equal(new object[] { me.id + " " }, Triggers(item));
        Assert.True(item.View == null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Item10TurnsTheAvatarStandingOnIt()
    {
        Match();
        Item(10, me.position, me, "{}", 3);
        Frames(3);
        // The item's 3 becomes the avatar's front, and its direction z becomes 90, the same
        // pairing the drag test in MatchTests checks.
        Assert.Equal(3, me.View.Front);
        Assert.Equal(90f, me.direction.z);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Item11SendsTheHolderAndTargetPositions()
    {
        Match();
        var holder = Bot(new Vector3(4, 0, 3));
        var item = Item(11, me.position, holder);
        Frames(2);
        var call = Calls("reqTriggerEnter").Single(c => c.Entity == item);
        Assert.Equal(me.id, call.Args[0]);
        var value = JsonMapper.ToObject((string)call.Args[1]);
        // The holder at (4, 3) and the target, the player at (1, 1), arrive as JSON numbers and
        // are read back as doubles.
        Assert.Equal(new[] { 4.0, 3.0, 1.0, 1.0 }, new[] { value["holder"]["x"], value["holder"]["z"], value["target"]["x"], value["target"]["z"] }.Select(v => (double)v));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Item12IsFaintForItsHolderOnly()
    {
        Match();
        var other = Bot(new Vector3(4, 0, 4));
        var own = Item(12, new Vector3(2, 0, 2), me);
        var others = Item(12, new Vector3(3, 0, 3), other);
        Frames(2);
        // Only the copy held by the player is drawn at alpha 0.3; the bot's copy stays opaque.
        Assert.Equal(0.3f, own.View.spriteRenderer.color.a);
        Assert.Equal(1f, others.View.spriteRenderer.color.a);
        Assert.Equal(new Vector3(-4, 6, -2), own.View.iso.Position);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Item101WalksToTheCrownCarrierAndGoesWhenItsHolderTakesTheCrown()
    {
        Match();
        var carrier = Bot(new Vector3(5, 0, 5), ("hasTreasure", (byte)1));
        var ghost = Item(101, new Vector3(0, 0, 0), me);
        // The server takes each reqFront as the ghost's front.
        Server.OnCall += c => { if (c.Method == "reqFront" && c.Entity == ghost) Server.SetProperty(ghost, "front", c.Args[0]); };
        float time = 0;
        Frames();
        // Steps one frame at a time, counting each as 1/60 s, until the ghost is within 1 of the
        // carrier or 4 s have passed.
        while (Vector3.Distance(ghost.View.iso.Position, carrier.View.iso.Position) > 1f && time < 4f)
        {
            Frames();
            time += 1f / 60f;
        }
        Assert.True(time < 4f);
        Assert.Contains(Calls("reqFront"), c => c.Entity == ghost);
        // Moving the crown from the carrier to the ghost's holder, the player, removes the ghost's
        // view within two frames.
        Server.SetProperty(carrier, "hasTreasure", (byte)0);
        Server.SetProperty(me, "hasTreasure", (byte)1);
        Frames(2);
        Assert.True(ghost.View == null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Item150BulletRunsAheadWrappingEvery8SecondsAndFollowsSetValue()
    {
        Match();
        var holder = Bot(new Vector3(5, 0, 5));
        var item = Item(150, new Vector3(0, 0, 2), holder, "{\"time\":" + (Start - 9.5).ToString("R") + "}", 3);
        Frames(2);
        var bullet = Object.FindObjectOfType<Item_150_Bullet>();
        // Setting the clock to Start puts the bullet 9.5 s past the time in its value.
        ServerTime.SetTime(Start);
        Frames();
        // 9.5 s after its time it is 1.5 s into its second run of 8 s: 4.5 ahead (give or take the clock's run).
        Assert.InRange(bullet.GetComponent<Assets.UltimateIsometricToolkit.Scripts.Core.IsoTransform>().Position.x, 4.5f, 4.8f);
        // A time 5.5 s in the future puts the bullet back at its start (0, 0, 2) instead of
        // leaving it running.
        Server.SetProperty(item, "value", "{\"time\":" + (Start + 5.5).ToString("R") + "}");
        Frames();
        Assert.Equal(new Vector3(0, 0, 2), bullet.GetComponent<Assets.UltimateIsometricToolkit.Scripts.Core.IsoTransform>().Position);
        Assert.Empty(Engine.Errors);
    }
}
