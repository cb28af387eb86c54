/*
 * Tests the match client's crown handling, the live score rows and the bots and ghosts that walk
 * the board. Each test builds a board with Bar and avatars with Avatar, opens the scene with
 * PutMatchScene, then advances time with Engine.Run or Frames. It judges the client by the calls
 * the scripted server records, read through Calls and CallsBy, and by the views and rank rows.
 * ServerMoves adds an OnCall handler that answers movement requests, so bots and ghosts only move
 * in tests that install it before the scene opens. Every test ends by requiring Engine.Errors to
 * be empty.
 */
using System.Collections.Generic;
using System.Linq;
using KBEngine;
using Assets.UltimateIsometricToolkit.Scripts.Core;
using UltimateIsometricToolkit.physics;
using UnityEngine;
using Xunit;

/// <summary>Issue 8 jobs 7 and 8: the crown, deprivation and live score; bots and ghosts.</summary>
public class CrownBotTests : MatchTest
{
    /// <summary>
    /// A property change for Avatar's changes argument that starts the avatar in the Walking
    /// control state. The value is cast to byte because that is the type the client reads it as.
    /// </summary>
    static readonly (string, object) Walking = ("controlState", (byte)GameAvatar.ControlState.Walking);

    /// <summary>The scene's coin prefab: a trigger box (the asset kept off the board).</summary>
    static void CoinPrefab(GameManager manager)
    {
        var prefab = new GameObject("Coin");
        // Placed at (-100, 0, -100), far off any board, so the prefab's own trigger box can never
        // overlap an avatar's tile.
        prefab.AddComponent<IsoTransform>().Position = new Vector3(-100, 0, -100);
        prefab.AddComponent<IsoBoxCollider>().IsTrigger = true;
        prefab.AddComponent<SpriteRenderer>();
        // Writes the manager's private coinPrefab field by reflection. The tests call this on the
        // manager PutMatchScene returned, before spawning any Crown.
        Engine.SetField(manager, "coinPrefab", prefab);
    }

    /// <summary>The server starts an avatar walking on reqMove and turns an entity on reqFront.</summary>
    static void ServerMoves()
    {
        // The handler stays subscribed for the rest of the test. Each reply goes through
        // Server.Post, so the property change reaches the client after the request instead of
        // inside the call. Only reqMove and reqFront are answered; all other calls are only
        // recorded.
        Server.OnCall += c =>
        {
            if (c.Method == "reqMove")
            {
                Server.Post(() => Server.SetProperty(c.Entity, "controlState", (byte)GameAvatar.ControlState.Walking));
            }
            else if (c.Method == "reqFront")
            {
                // The first argument is converted to byte whatever numeric type the client packed
                // it as, because front is stored as a byte.
                Server.Post(() => Server.SetProperty(c.Entity, "front", System.Convert.ToByte(c.Args[0])));
            }
        };
    }

    /// <summary>
    /// Narrows the recorded calls of one method to those made for a single entity, so a test can
    /// tell which avatar asked. It returns an empty list when there are none.
    /// </summary>
    static List<ServerCall> CallsBy(Entity entity, string method)
    {
        return Calls(method).Where(c => c.Entity == entity).ToList();
    }

    [Fact]
    public void ThePlayerWalkingOntoTheCrownSendsReqEatAndOthersDoNot()
    {
        var bar = Bar();
        var me = Avatar(bar, new Vector3(1, 0, 1), player: true, changes: Walking);
        var other = Avatar(bar, new Vector3(4, 0, 2), nickname: "o");
        CoinPrefab(PutMatchScene());
        var crown = Crown(new Vector3(1, 0, 3));
        // A second crown sits exactly on the other avatar's tile. Yet only the walking player,
        // heading from (1,1) towards the crown at (1,3), may send reqEat.
        Crown(new Vector3(4, 0, 2));
        Engine.Run(1);

        // Single requires exactly one reqEat in the whole run. Its first argument is the crown's
        // id.
        var eat = Calls("reqEat").Single();
        Assert.Same(me, eat.Entity);
        Assert.Equal(crown.id, System.Convert.ToInt32(eat.Args[0]));
        Assert.Empty(CallsBy(other, "reqEat"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCrownShowsOnItsCarrierWithAMarkerForOthers()
    {
        var bar = Bar();
        var me = Avatar(bar, new Vector3(1, 0, 1), player: true);
        var other = Avatar(bar, new Vector3(60, 0, 60), nickname: "o");
        PutMatchScene();
        var rows = Object.FindObjectOfType<RankContainer>().ranks;

        Server.SetProperty(other, "hasTreasure", (byte)1);
        // Two frames let the view and the rank row react to hasTreasure before they are checked.
        Frames(2);
        Assert.True(other.View.HasCrown);
        var marker = other.View.animator.GetComponent<OffScreenIndicator>();
        Assert.NotNull(marker);
        // The UI root must have exactly one child whose name ends in " indicator", and that child
        // must be active.
        Assert.True(GameObject.Find("UI").transform.Cast<Transform>().Single(t => t.name.EndsWith(" indicator")).gameObject.activeSelf);
        Assert.True(rows.Single(r => r.avatar == other).crowIcon.gameObject.activeSelf);

        Server.SetProperty(other, "hasTreasure", (byte)0);
        Server.SetProperty(me, "hasTreasure", (byte)1);
        Frames(2);
        Assert.False(other.View.HasCrown);
        // The == here is Unity's overloaded equality, which is true once the component has been
        // destroyed. Assert.Null would still see the live C# reference.
        Assert.True(marker == null);
        Assert.True(me.View.HasCrown);
        // The player's own avatar never gets an off-screen marker, even while it carries the
        // crown.
        Assert.Null(me.View.animator.GetComponent<OffScreenIndicator>());
        Assert.False(rows.Single(r => r.avatar == other).crowIcon.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>The carrier's view meets the other avatar's trigger child, as the physics reports it.</summary>
    static void Touch(GameAvatar carrier, GameAvatar other)
    {
        // Every call adds a new trigger child under the other avatar's view and never removes it.
        // Its tag is what marks it as an avatar's trigger.
        var trigger = new GameObject("trigger");
        trigger.tag = "GameAvatarTrigger";
        trigger.transform.SetParent(other.View.transform, false);
        // DontRequireReceiver keeps SendMessage from logging an error when no component handles
        // the message. A missing handler would then show up only as absent calls.
        carrier.View.gameObject.SendMessage("OnIsoTriggerEnter", trigger.AddComponent<IsoBoxCollider>(), SendMessageOptions.DontRequireReceiver);
    }

    [Fact]
    public void TheCarrierTouchingAnotherSendsReqDeprivationUnderTheFocusRules()
    {
        var bar = Bar();
        var me = Avatar(bar, new Vector3(1, 0, 1), player: true, changes: ("hasTreasure", (byte)1));
        var other = Avatar(bar, new Vector3(1, 0, 2), nickname: "o");
        var bot = Avatar(bar, new Vector3(2, 0, 2), ai: true, nickname: "b", changes: ("hasFocus", (byte)0));
        PutMatchScene();

        Touch(me, other);
        // The argument is the touched avatar's id. Convert.ToInt32 accepts whatever integer type
        // the client packed.
        Assert.Equal(other.id, System.Convert.ToInt32(CallsBy(me, "reqDeprivation").Single().Args[0]));

        // Another client's carrier with focus reports itself; without focus this client reports for the player.
        Server.SetProperty(me, "hasTreasure", (byte)0);
        Server.SetProperty(other, "hasTreasure", (byte)1);
        Touch(other, me);
        Assert.Empty(CallsBy(other, "reqDeprivation"));
        Server.SetProperty(other, "hasFocus", (byte)0);
        Touch(other, me);
        Assert.Equal(me.id, System.Convert.ToInt32(CallsBy(other, "reqDeprivation").Single().Args[0]));

        // An unfocused AI carrier reports; a carrier never takes from another carrier; nothing after time up.
        Server.SetProperty(other, "hasTreasure", (byte)0);
        Server.SetProperty(bot, "hasTreasure", (byte)1);
        Touch(bot, other);
        Assert.Single(CallsBy(bot, "reqDeprivation"));
        Server.SetProperty(other, "hasTreasure", (byte)1);
        Touch(bot, other);
        // The other avatar drops the crown before TimeUp is set, so the carrier-to-carrier rule
        // cannot block the third touch; only the time-up rule can.
        Server.SetProperty(other, "hasTreasure", (byte)0);
        Server.SetProperty(bot, "controlState", (byte)GameAvatar.ControlState.TimeUp);
        Touch(bot, other);
        // Still exactly one call, which shows that the touches while both carried and after time
        // up added nothing.
        Assert.Single(CallsBy(bot, "reqDeprivation"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RowsShowTheLiveScoreAndSortEveryHalfSecond()
    {
        var bar = Bar();
        var me = Avatar(bar, new Vector3(1, 0, 1), player: true, changes: ("MaxSurvivalTime", 13f));
        var other = Avatar(bar, new Vector3(3, 0, 3), nickname: "o", changes: new (string, object)[] {
            ("MaxSurvivalTime", 4f), ("hasTreasure", (byte)1), ("Gift", ServerTime.Tick - 5) });
        PutMatchScene();
        var ranks = Object.FindObjectOfType<RankContainer>();
        var mine = ranks.ranks.Single(r => r.avatar == me);
        var theirs = ranks.ranks.Single(r => r.avatar == other);
        // 0.6 s passes the half-second sort at least once.
        Engine.Run(0.6f);
        // 13 -> 2 and 1/6; 4 + 5 s held -> 1 and 3/6.
        Assert.Equal("2", mine.score.text);
        Assert.Equal(1 / 6f, mine.fillImage.fillAmount, 2);
        Assert.Equal("1", theirs.score.text);
        // The held time counts up to the current server time, so 9 s gives 3/6 = 0.5 plus whatever
        // the run adds. A range is used rather than an exact value.
        Assert.InRange(theirs.fillImage.fillAmount, 0.5f, 0.7f);
        // Mine sorts first because its 13 s beats the other's 9 s.
        Assert.Equal(0, mine.transform.GetSiblingIndex());

        // Six seconds on, the other has 4 + 11 = 15 s, which shows as "2" and ranks above mine's
        // 13 s. The next sort swaps the rows.
        ServerTime.SetTime(ServerTime.Tick + 6);
        Engine.Run(0.6f);
        Assert.Equal("2", theirs.score.text);
        Assert.Equal(0, theirs.transform.GetSiblingIndex());
        Assert.Equal(1, mine.transform.GetSiblingIndex());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABotWithTheCrownRunsFromItsChaser()
    {
        var bar = Bar(9, 9);
        var me = Avatar(bar, new Vector3(4, 0, 3), player: true);
        var bot = Avatar(bar, new Vector3(4, 0, 4), ai: true, nickname: "b", changes: ("hasTreasure", (byte)1));
        ServerMoves();
        PutMatchScene();
        Engine.Run(2.5f);

        Vector2 from = me.View.NowCoodinate, to = bot.View.NowCoodinate;
        // The larger of the two axis gaps (Chebyshev distance), which was 1 at the start and must
        // have grown to at least 3.
        Assert.True(Mathf.Max(Mathf.Abs(from.x - to.x), Mathf.Abs(from.y - to.y)) >= 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABotChasesTheCrownAroundWallsAndEatsIt()
    {
        // (1,2) lies on the straight column from the bot at (1,1) to the crown at (1,4). The final
        // check that the bot never stood there shows it went around.
        var bar = Bar(6, 6, Start, new Vector2(1, 2), new Vector2(2, 2));
        Avatar(bar, new Vector3(5, 0, 5), player: true, changes: ("elo", (ushort)1500));
        var bot = Avatar(bar, new Vector3(1, 0, 1), ai: true, nickname: "b");
        ServerMoves();
        CoinPrefab(PutMatchScene());
        var crown = Crown(new Vector3(1, 0, 4));
        var visited = new HashSet<Vector2>();
        // The loop stops at the first reqEat, or after 300 frames, which makes Single fail below.
        for (int i = 0; i < 300 && CallsBy(bot, "reqEat").Count == 0; i++)
        {
            Frames();
            visited.Add(bot.View.NowCoodinate);
        }
        Assert.Equal(crown.id, System.Convert.ToInt32(CallsBy(bot, "reqEat").Single().Args[0]));
        Assert.DoesNotContain(new Vector2(1, 2), visited);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABotChasesTheCarrier()
    {
        var bar = Bar(9, 9);
        var me = Avatar(bar, new Vector3(7, 0, 7), player: true, changes: ("hasTreasure", (byte)1));
        var bot = Avatar(bar, new Vector3(1, 0, 1), ai: true, nickname: "b");
        ServerMoves();
        PutMatchScene();
        Engine.Run(2.5f);
        Vector2 from = me.View.NowCoodinate, to = bot.View.NowCoodinate;
        // The Manhattan gap starts at 6 + 6 = 12 and must close to 5 or less within 2.5 s.
        Assert.True(Mathf.Abs(from.x - to.x) + Mathf.Abs(from.y - to.y) <= 5);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABotUsesAReadyCardOnAChaserInRangeAfterItsDelay()
    {
        var bar = Bar(9, 9);
        // Attack card: item 3, RangeIn 3.
        var cards = new List<object> { HandCard(1, 4, 1), HandCard(0, 3, 2) };
        var me = Avatar(bar, new Vector3(4, 0, 6), player: true, changes: ("elo", (ushort)1500));
        var bot = Avatar(bar, new Vector3(4, 0, 4), ai: true, nickname: "b", changes: ("cards", cards));
        PutMatchScene();
        // No card use by 1.9 s but one by 2.4 s, so the bot's delay ends between the two.
        Engine.Run(1.9f);
        Assert.Empty(CallsBy(bot, "reqUseCard"));
        Engine.Run(0.5f);
        var use = CallsBy(bot, "reqUseCard").Single();
        // The first argument matches the last value passed to the second HandCard. The target
        // position is the bot's own tile.
        Assert.Equal(2, System.Convert.ToInt32(use.Args[0]));
        Assert.Equal(new Vector3(4, 0, 4), (Vector3)use.Args[1]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABotHoldsItsCardWhenOutOfRangeCoolingDownOrSilenced()
    {
        var bar = Bar(9, 9);
        var cards = new List<object> { HandCard(1, 4, 1), HandCard(0, 3, 2) };
        Avatar(bar, new Vector3(8, 0, 8), player: true);
        var other = Avatar(bar, new Vector3(4, 0, 8), nickname: "o");
        var bot = Avatar(bar, new Vector3(4, 0, 4), ai: true, nickname: "b", changes: ("cards", cards));
        PutMatchScene();
        // The player is 4 tiles away on both axes and the other is 4 tiles up the column, so
        // neither is within the card's range.
        Engine.Run(3);
        Assert.Empty(CallsBy(bot, "reqUseCard"));

        // Stamps slot 1 with the current tick just before the other avatar steps to (4,6), two
        // tiles from the bot.
        Server.Call(bot, "OnUpdateCardTimestamp", (byte)1, ServerTime.Tick);
        Server.SetPosition(other, new Vector3(4, 0, 6));
        Engine.Run(3);
        Assert.Empty(CallsBy(bot, "reqUseCard"));

        Server.Call(bot, "OnAddState", new Dictionary<string, object> { { "id", (byte)9 }, { "level", (byte)1 }, { "startTime", ServerTime.Tick }, { "duration", 30.0 } });
        Frames();
        // Ten seconds on, state 9 still has 20 of its 30 s to run. The test expects that state to
        // be what holds the card.
        ServerTime.SetTime(ServerTime.Tick + 10);
        Engine.Run(3);
        Assert.Empty(CallsBy(bot, "reqUseCard"));

        // 40 s after it started, state 9 is over, and the bot must now use the card.
        ServerTime.SetTime(ServerTime.Tick + 30);
        Engine.Run(3);
        Assert.NotEmpty(CallsBy(bot, "reqUseCard"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AGhostWithNoCarrierHeadsForTheCrown()
    {
        var bar = Bar(9, 9);
        var me = Avatar(bar, new Vector3(6, 0, 6), player: true);
        ServerMoves();
        PutMatchScene();
        Crown(new Vector3(1, 0, 6));
        var ghost = Item(101, new Vector3(6, 0, 4), me);
        // A ghost whose holder is not on this client walks too.
        var orphan = Item(101, new Vector3(2, 0, 2), me, "{}", 0, ("GameAvatarId", 9999));
        var visited = new HashSet<Vector2>();
        // The run is a fixed 150 frames with no early exit; every tile the ghost stands on is
        // recorded.
        for (int i = 0; i < 150; i++)
        {
            Frames();
            visited.Add(ghost.View.NowCoodinate);
        }
        Assert.Contains(new Vector2(1, 6), visited);
        // At least one reqFront from the ghost carried front value 1.
        Assert.Contains(CallsBy(ghost, "reqFront"), c => System.Convert.ToByte(c.Args[0]) == 1);
        Assert.NotEqual(new Vector2(2, 2), orphan.View.NowCoodinate);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APathSearchedBackFromAnEarlierEndStopsAtItsStart()
    {
        Avatar(Bar(6, 6), new Vector3(5, 0, 5), player: true);
        PutMatchScene();
        // One frame so the scene's tiles exist before FetchTileMap reads them.
        Frames();
        var map = new AStarAlgorithm.NodeMap();
        map.FetchTileMap();
        // 7 nodes: the start plus six single-tile steps, three along each axis.
        Assert.Equal(7, map.FindPath(new Vector2(0, 0), new Vector2(3, 3)).Count);
        // The reverse search reuses the same map after the first search. It runs on a task so that
        // a search that never ends fails the 2 s wait instead of hanging the test.
        var back = System.Threading.Tasks.Task.Run(() => map.FindPath(new Vector2(3, 3), new Vector2(0, 0)));
        Assert.True(back.Wait(2000));
        Assert.Equal(new[] { new Vector2(3, 3), new Vector2(0, 0) }, new[] { back.Result.First().coordinate, back.Result.Last().coordinate });
        Assert.Equal(7, back.Result.Count);
    }
}
