/*
 * Checks how the match client handles spells. An avatar's spellInfo list decides which keys
 * OnUseSpell can use. A use by the player's own avatar or by an AI works out the hits and sends
 * one reqCastSpell per hit as JSON, while other avatars only render the spell. Board, Caster and
 * Use build the pieces. Use clears earlier calls, so each result holds only that use's hits, and
 * Crashed reports a tile as gone once no CrashableTile remains at its coordinates.
 */
using System.Collections.Generic;
using System.Linq;
using KBEngine;
using UnityEngine;
using Xunit;

/// <summary>Spells (issue 8, job 5): spellInfo builds the SpellBox, OnUseSpell renders and casts, hits go out as reqCastSpell.</summary>
public class SpellTests : MatchTest
{
    GameBar bar;

    static Dictionary<string, object> SpellInfo(byte key, byte tid, byte level = 1)
    {
        return new Dictionary<string, object> { { "key", key }, { "tid", tid }, { "level", level } };
    }

    /// <summary>A board before its start time (no bots), with crashable tiles at these coordinates.</summary>
    void Board(params Vector2[] crashable)
    {
        bar = Bar(6, 6, Start + 1000, crashable);
    }

    /// <summary>An avatar with these spells, facing +z.</summary>
    GameAvatar Caster(Vector3 position, bool player, bool ai, params Dictionary<string, object>[] spells)
    {
        return Avatar(bar, position, player, ai, "c", ("spellInfo", spells.Cast<object>().ToList()));
    }

    /// <summary>The server tells the caster's clients it used the spell; the JSON of each reqCastSpell sent.</summary>
    static string[] Use(GameAvatar caster, byte key)
    {
        Server.Calls.Clear();
        Server.Sent.Clear();
        Server.Call(caster, "OnUseSpell", key, caster.View.iso.Position);
        Frames(2);
        // The JSON strings are sorted, so expected arrays are written in sorted order.
        return Calls("reqCastSpell").Where(c => c.Entity == caster && (byte)c.Args[0] == key).Select(c => (string)c.Args[1]).OrderBy(s => s).ToArray();
    }

    static bool Crashed(float x, float z)
    {
        return !Object.FindObjectsOfType<CrashableTile>().Any(t => t.x == x && t.z == z);
    }

    [Fact]
    public void Spell5HitsTheAvatarsAndCrashableTilesAheadButNotTheCaster()
    {
        Board(new Vector2(3, 2));
        var me = Caster(new Vector3(2, 0, 1), true, false, SpellInfo(1, 5));
        var ahead = Avatar(bar, new Vector3(2, 0, 3));
        Avatar(bar, new Vector3(5, 0, 1));
        PutMatchScene();
        Frames(2);
        // Spell 5 from (2,1) hits the avatar at (2,3) and the tile at (3,2), but not the avatar at
        // (5,1) or the caster. A tile's x and z go out as strings.
        Assert.Equal(new[] { "{\"type\":0,\"id\":" + ahead.id + "}", "{\"type\":1,\"x\":\"3\",\"z\":\"2\"}" }, Use(me, 1));
        Assert.True(Crashed(3, 2));
        // The server sends a new spell list: its spells are the ones used.
        Server.SetProperty(me, "spellInfo", new List<object> { SpellInfo(2, 5) });
        // The tile at (3,2) was crashed by the first use, so only the avatar is hit again.
        Assert.Equal(new[] { "{\"type\":0,\"id\":" + ahead.id + "}" }, Use(me, 2));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OnUseSpellRendersForEveryoneButCastsOnlyForThePlayerOrAnAi()
    {
        Board(new Vector2(3, 2));
        Caster(new Vector3(0, 0, 5), true, false);
        var human = Caster(new Vector3(2, 0, 1), false, false, SpellInfo(1, 5));
        var ai = Caster(new Vector3(5, 0, 3), false, true, SpellInfo(1, 5));
        var target = Avatar(bar, new Vector3(5, 0, 5));
        PutMatchScene();
        Frames(2);
        // Particle systems counted before the two uses.
        int particles = Object.FindObjectsOfType<ParticleSystem>().Length;
        // An avatar that is neither the player's nor an AI sends nothing, and the tile it would
        // hit stays.
        Assert.Empty(Use(human, 1));
        Assert.False(Crashed(3, 2));
        // The AI at (5,3) hits the target at (5,5).
        Assert.Equal(new[] { "{\"type\":0,\"id\":" + target.id + "}" }, Use(ai, 1));
        // Each use adds one particle system, including the one that cast nothing.
        Assert.Equal(particles + 2, Object.FindObjectsOfType<ParticleSystem>().Length);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Spell2BlinksToTheFurthestWalkableTileUpTo3AheadAndWritesThePosition()
    {
        Board(new Vector2(1, 4));
        // (1, 4) holds a crashable tile, which blocks the way.
        var me = Caster(new Vector3(1, 0, 1), true, false, SpellInfo(1, 2));
        PutMatchScene();
        Frames(2);
        // From (1,1) three tiles ahead is (1,4), which is blocked, so the blink stops at (1,3).
        // Both the view and the entity position move, and no hit is sent.
        Assert.Empty(Use(me, 1));
        Assert.Equal(new Vector3(1, 0, 3), me.View.iso.Position);
        Assert.Equal(new Vector3(1, 0, 3), me.position);
        Assert.False(Crashed(1, 4));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Spell7BlinksOntoACrashableTileHittingWhatLiesOnTheWay()
    {
        Board(new Vector2(1, 4));
        var me = Caster(new Vector3(1, 0, 1), true, false, SpellInfo(1, 7));
        var other = Avatar(bar, new Vector3(1, 0, 3));
        var trap = Item(3, new Vector3(1, 0, 2), other);
        PutMatchScene();
        Frames(2);
        // Spell 7 lands on (1,4) and crashes it, hitting the avatar at (1,3) and the item at (1,2)
        // on the way. An item goes out as type 1 with its id.
        Assert.Equal(new[] { "{\"type\":0,\"id\":" + other.id + "}", "{\"type\":1,\"id\":" + trap.id + "}" }, Use(me, 1));
        Assert.True(Crashed(1, 4));
        Assert.Equal(new Vector3(1, 0, 4), me.View.iso.Position);
        Assert.Equal(new Vector3(1, 0, 4), me.position);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Spell4HitsItemsAndCrashableTilesAroundTheCasterWiderFromStage2()
    {
        Board(new Vector2(3, 2));
        // Key 1 is spell 4 at level 1, and key 2 is spell 4 at level 4.
        var me = Caster(new Vector3(2, 0, 2), true, false, SpellInfo(1, 4), SpellInfo(2, 4, 4));
        var near = Item(3, new Vector3(2, 0, 3), me);
        var far = Item(3, new Vector3(2, 0, 4), me);
        PutMatchScene();
        Frames(2);
        // At level 1 from (2,2) the spell reaches the item at (2,3) and the tile at (3,2). The
        // tile goes out as type 2 with the board's id and numeric x and z.
        Assert.Equal(new[] { "{\"type\":1,\"id\":" + near.id + "}", "{\"type\":2,\"id\":" + bar.id + ",\"x\":3,\"z\":2}" }, Use(me, 1));
        Assert.True(Crashed(3, 2));
        // At level 4 it also reaches the item at (2,4). The tile is absent because the first use
        // crashed it.
        Assert.Equal(new[] { "{\"type\":1,\"id\":" + near.id + "}", "{\"type\":1,\"id\":" + far.id + "}" }, Use(me, 2));
        Assert.Empty(Engine.Errors);
    }
}
