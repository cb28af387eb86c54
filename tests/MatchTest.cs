using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using KBEngine;
using UnityEngine;

/// <summary>
/// A match: the GameBar scene's objects put in as the scene holds them, and the GameBar, the
/// avatars, items and coins made through the server stand-in.
/// </summary>
public abstract class MatchTest : GameTest
{
    protected const double Start = 1000000;

    /// <summary>A GameBar of rows x columns floor tiles (id 1), with tile id 5 (crashable) where asked.</summary>
    protected static GameBar Bar(int rows = 6, int columns = 6, double startTime = Start, params Vector2[] crashable)
    {
        var tiles = new List<object>();
        for (int r = 0; r < rows; r++)
        {
            var row = new List<object>();
            for (int i = 0; i < columns; i++)
            {
                int id = System.Array.IndexOf(crashable, new Vector2(r, i)) >= 0 ? 5 : 1;
                row.Add(new Dictionary<string, object> { { "id", id }, { "value", "{}" } });
            }
            tiles.Add(row);
        }
        return (GameBar)Server.Create("GameBar", new Dictionary<string, object> { { "tid", (byte)1 }, { "tiles", tiles }, { "startTime", startTime } });
    }

    /// <summary>A card in a GameAvatar's hand: type 0 item, 1 spell, slot from 1.</summary>
    protected static Dictionary<string, object> HandCard(byte type, byte id, byte slot)
    {
        return LobbyData.Card(type, id, 1, 0, slot);
    }

    protected static GameAvatar Avatar(GameBar bar, Vector3 position, bool player = false, bool ai = false, string nickname = "p", params (string name, object value)[] changes)
    {
        var properties = new Dictionary<string, object>
        {
            { "tid", (byte)1 }, { "front", (byte)0 }, { "ActiveTime", 0.0 }, { "GameBarId", bar.id }, { "nickname", nickname },
            { "isAi", (byte)(ai ? 1 : 0) }, { "elo", (ushort)1000 }, { "hasTreasure", (byte)0 }, { "controlState", (byte)0 },
            { "hasFocus", (byte)1 }, { "state", new List<object>() }, { "MaxSurvivalTime", 0f }, { "Gift", 0.0 },
            { "playerCount", (byte)2 }, { "onSkillTime", 0.0 }, { "cardIndex", (byte)0 },
            { "cards", new List<object> { HandCard(1, 4, 1), HandCard(0, 1, 2) } },
            { "cardsTimestamp", new List<object> { 0.0, 0.0 } }, { "spellInfo", new List<object>() }
        };
        foreach (var change in changes)
        {
            properties[change.name] = change.value;
        }
        return (GameAvatar)Server.Create("GameAvatar", properties, player, position);
    }

    protected static Item Item(byte tid, Vector3 position, GameAvatar holder, string value = "{}", byte front = 0, params (string name, object value)[] changes)
    {
        var properties = new Dictionary<string, object> { { "tid", tid }, { "front", front }, { "ActiveTime", 0.0 },
            { "GameAvatarId", holder.id }, { "level", (byte)1 }, { "value", value }, { "enableTime", 0.0 } };
        foreach (var change in changes)
        {
            properties[change.name] = change.value;
        }
        return (Item)Server.Create("Item", properties, false, position);
    }

    protected static Coin Crown(Vector3 position)
    {
        return (Coin)Server.Create("Coin", new Dictionary<string, object> { { "tid", (byte)0 }, { "front", (byte)0 }, { "ActiveTime", 0.0 } }, false, position);
    }

    /// <summary>The GameBar scene: camera, effects, UI root, board, timer, ranks, opening, controller and GameManager.</summary>
    protected static GameManager PutMatchScene()
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<BlurCamera>();
        camera.AddComponent<ProCamera2D>();
        camera.AddComponent<ProCamera2DSpeedBasedZoom>();
        Put<Effect>();
        new GameObject("UI").AddComponent<RectTransform>();
        Put<BoardManager>();
        Put<GameTimer>();
        Put<RankContainer>();
        Put<OpennigAnimation>();
        // Disabled in the scene: it wakes (and registers) but is not enabled until the game starts.
        var controller = new GameObject("AvatarController");
        controller.SetActive(false);
        controller.AddComponent<AvatarController>().enabled = false;
        controller.SetActive(true);
        var manager = Put<GameManager>();
        Frames(2);
        return manager;
    }
}
