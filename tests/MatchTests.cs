/*
 * Plays through a match in the scene. The first test loads the map from the client, builds the
 * board, ranks and timer, and checks that control and bots switch on only at the start time. The
 * other tests use Started, a match with the player at a chosen position, to exercise dragging,
 * walking, falling and revival, the card and emoji buttons, the countdown, the score panel and
 * tile updates. Drag feeds the controller one begin and one drag event, offset from a fixed press
 * point. Button builds a card button the way the scene wires one.
 */
using System.Collections.Generic;
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MatchTests : MatchTest
{
    [Fact]
    public void EnteringAMatchLoadsTheMapBuildsTheBoardAndStartsAtStartTime()
    {
        PlayerPrefs.SetInt("HasTraining", 1);
        var loaded = new List<string>();
        // Records each loaded scene and puts a LoadScene component into Loading when it arrives;
        // the list must end as Loading, Map_1, GameBar.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            loaded.Add(scene.name);
            if (scene.name == "Loading")
            {
                Put<LoadScene>();
            }
        };
        Put<Client>("Client");
        Frames(2);
        // The start lies 5 s ahead, leaving room to inspect the board before the match begins; the
        // tile at (2, 3) is crashable.
        var bar = Bar(startTime: Start + 5, crashable: new Vector2(2, 3));
        var me = Avatar(bar, new Vector3(1, 0, 1), player: true, changes: ("elo", (ushort)1500));
        Frames(5);
        Assert.Equal(new[] { "Loading", "Map_1", "GameBar" }, loaded);

        PutMatchScene();
        var bot = Avatar(bar, new Vector3(4, 0, 4), ai: true, nickname: "bot");
        var item = Item(1, new Vector3(2, 0, 2), me);
        var crown = Crown(new Vector3(3, 0, 3));
        Frames(2);
        Assert.IsType<Item_1>(item.View);
        Assert.IsType<CoinUnit>(crown.View);
        var board = Object.FindObjectOfType<BoardManager>();
        // board.tiles is indexed x then z: tiles[2][3] is the crashable Tiles_5 at (2, 0, 3) and
        // blocks walking, while tiles[0][0] is empty.
        Assert.Equal(new Vector3(2, 0, 3), board.tiles[2][3].iso.Position);
        Assert.IsType<Tiles_5>(board.tiles[2][3]);
        Assert.Null(board.tiles[0][0]);
        Assert.False(TilesMap.IsCoodinateWalkable(new Vector2(2, 3)));
        Assert.True(TilesMap.IsCoodinateWalkable(new Vector2(5, 5)));
        Assert.IsType<GameAvatarUnit>(me.View);
        Assert.Equal(new Vector3(4, 0, 4), bot.View.iso.Position);
        Assert.Equal(new[] { me, bot }, Object.FindObjectOfType<RankContainer>().ranks.Select(r => r.avatar));
        // Half a second before the start, the timer already shows the full 2:00, the game has not
        // started, the controller is off, and the bot has no move behaviour.
        ServerTime.SetTime(Start + 4.5);
        Frames(1);
        Assert.Equal("2:00", ((Text)Field<object>(Object.FindObjectOfType<GameTimer>(), "timeText")).text);
        Assert.False(GameManager.IsGameStart);
        Assert.False(Object.FindObjectOfType<AvatarController>().enabled);
        Assert.Empty(bot.View.GetComponents<BotMoveBehavior>());

        // At the start time the controller switches on, and only the AI avatar gets
        // BotMoveBehavior, with its CardAgent's actionDelayMin at 0.1.
        ServerTime.SetTime(Start + 5);
        Frames(2);
        Assert.True(GameManager.IsGameStart);
        Assert.True(Object.FindObjectOfType<AvatarController>().enabled);
        Assert.Single(bot.View.GetComponents<BotMoveBehavior>());
        Assert.Equal(0.1f, (float)Field<object>(bot.View.GetComponents<CardAgent>().Single(), "actionDelayMin"), 3);
        Assert.Empty(me.View.GetComponents<BotMoveBehavior>());
        var opening = Object.FindObjectOfType<OpennigAnimation>();
        // The opening animation fades below alpha 0.6 within 0.2 s and is destroyed by 0.4 s.
        Engine.Run(0.2f);
        Assert.True(opening.GetComponentsInChildren<Graphic>().All(g => g.color.a < 0.6f));
        Engine.Run(0.2f);
        Assert.True(opening == null);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>A started match with the player at the position; more avatar properties as changes.</summary>
    private static GameAvatar Started(Vector3 position, params (string name, object value)[] changes)
    {
        var bar = Bar();
        var me = Avatar(bar, position, player: true, changes: changes);
        PutMatchScene();
        return me;
    }

    private static void Drag(AvatarController controller, float x, float y)
    {
        // Both points are placed around (200, 200), so only the offset x, y decides the turn;
        // OnBeginDrag is called before OnDrag, as in a real drag.
        var data = new PointerEventData(null) { pressPosition = new Vector2(200, 200), position = new Vector2(200 + x, 200 + y) };
        controller.OnBeginDrag(data);
        controller.OnDrag(data);
    }

    [Fact]
    public void DragTurnsThePlayerByTheDominantIsoAxisAndAsksToMoveFromIdle()
    {
        var me = Started(new Vector3(1, 0, 1));
        var controller = Object.FindObjectOfType<AvatarController>();
        // An offset of (6, 3) is too small to act: front stays 0 and no reqMove is sent.
        Drag(controller, 6, 3);
        Assert.Equal(0, me.View.Front);
        Assert.Empty(Calls("reqMove"));

        // (40, 20) turns to front 3 with direction z 90 and, from idle, sends one reqMove.
        Drag(controller, 40, 20);
        Assert.Equal(3, me.View.Front);
        Assert.Single(Calls("reqMove"));
        Assert.Equal(90, me.direction.z);

        // Once the player is walking, turning to front 1 sends no further reqMove.
        Server.SetProperty(me, "controlState", (byte)GameAvatar.ControlState.Walking);
        Drag(controller, -40, -20);
        Assert.Equal(1, me.View.Front);
        Assert.Single(Calls("reqMove"));

        // While Confused, a (-40, 20) drag gives front 2.
        me.AddState(State.type.Confused, 1, 10);
        Frames(1);
        Drag(controller, -40, 20);
        Assert.Equal(2, me.View.Front);

        // Under Imbalance, a (40, 20) drag leaves front at 2.
        me.AddState(State.type.Imbalance, 1, 10);
        Frames(1);
        Drag(controller, 40, 20);
        Assert.Equal(2, me.View.Front);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WalkingMovesAtFinalSpeedInItsLaneAndWritesThePosition()
    {
        var me = Started(new Vector3(0, 0, 1.3f), ("front", (byte)3), ("controlState", (byte)GameAvatar.ControlState.Walking));
        var view = me.View;
        Engine.Run(1f);
        // In 1 s the player moves about 3.5 along x from 0, z settles from 1.3 to the lane centre
        // 1, and the entity position trails the view by at most 0.6.
        Assert.InRange(view.iso.Position.x, 3.4f, 3.6f);
        Assert.InRange(view.iso.Position.z, 0.95f, 1.05f);
        Assert.InRange(me.position.x, view.iso.Position.x - 0.6f, view.iso.Position.x);

        // Carrying the crown, another 0.5 s adds only about 1 along x, a speed near 2.
        Server.SetProperty(me, "hasTreasure", (byte)1);
        Engine.Run(0.5f);
        Assert.InRange(view.iso.Position.x, 4.4f, 4.6f);
        me.AddState(State.type.SpeedBonus, 40, 10);
        Frames(1);
        // SpeedBonus 40 gives FinalSpeed 6, and adding SlowSpeed 40 on top gives 0.5.
        Assert.Equal(6f, view.FinalSpeed);
        me.AddState(State.type.SlowSpeed, 40, 10);
        Frames(1);
        Assert.Equal(0.5f, view.FinalSpeed);

        // Stun stops movement: x stays unchanged over 0.5 s.
        me.AddState(State.type.Stun, 1, 10);
        Frames(1);
        float x = view.iso.Position.x;
        Engine.Run(0.5f);
        Assert.Equal(x, view.iso.Position.x);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FallingHidesThePlayerSendsReqDieAndTheDieUiCountsToActiveTime()
    {
        var me = Started(new Vector3(1, 0, 1));
        var controller = Object.FindObjectOfType<AvatarController>();
        var dieUi = new GameObject("dieUi");
        dieUi.SetActive(false);
        var die = dieUi.AddComponent<DieUi>();
        // The controller's dieUi is swapped for an inactive object, so its activation on a fall
        // can be seen.
        Engine.SetField(controller, "dieUi", dieUi);
        var view = me.View;

        // Dropping the view to y -1.5 counts as a fall.
        view.iso.Position = new Vector3(1, -1.5f, 1);
        Frames(2);
        Assert.False(view.gameObject.activeSelf);
        Assert.Single(Calls("reqDie"));
        Assert.True(dieUi.activeSelf);

        // The server's answer: a new position, then the time to come back.
        Server.SetPosition(me, new Vector3(4, 0, 4));
        Server.SetProperty(me, "ActiveTime", ServerTime.Tick + 3);
        Frames(2);
        // ActiveTime 3 s ahead shows 3; 1.5 s later the remaining 1.5 s shows as 2, and no second
        // reqDie is sent.
        Assert.Equal("3", die.oreTime.text);
        ServerTime.SetTime(ServerTime.Tick + 1.5);
        Frames(1);
        Assert.Equal("2", die.oreTime.text);
        Assert.Single(Calls("reqDie"));

        // After the wait, up to 60 more frames allow the revival. The view returns at the server's
        // new position (4, 0, 4), the die UI closes, and still only one reqDie has been sent.
        Engine.Run(2.8f);
        for (int i = 0; i < 60 && !view.gameObject.activeSelf; i++)
        {
            Frames(1);
        }
        Frames(3);
        Assert.True(view.gameObject.activeSelf);
        Assert.Equal(new Vector3(4, 0, 4), view.iso.Position);
        Assert.Single(Calls("reqDie"));
        Assert.False(dieUi.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>The first card button under the controller, wired as the scene wires it.</summary>
    private static CardButton Button(AvatarController controller)
    {
        // The fields are set while the object is inactive and only then activated; the
        // controller's SwitchToCard and SwitchToEmoji events get the button's icon setters as
        // listeners.
        var button = new GameObject("CardButton");
        button.transform.SetParent(controller.transform, false);
        button.SetActive(false);
        var card = button.AddComponent<CardButton>();
        Engine.SetField(card, "avatarController", controller);
        Engine.SetField(card, "index", 0);
        button.SetActive(true);
        ((UnityEngine.Events.UnityEvent)Field<object>(controller, "SwitchToCard")).AddListener(card.SetCardIcon);
        ((UnityEngine.Events.UnityEvent)Field<object>(controller, "SwitchToEmoji")).AddListener(card.SetEmojiIcon);
        return card;
    }

    [Fact]
    public void ACardCountsDownThenAClickSendsReqUseCardAndTheCrownSwitchesToDefence()
    {
        // The player starts at (1.2, 0, 0.9), with the second cardsTimestamp entry 1.2 s in the
        // past.
        var me = Started(new Vector3(1.2f, 0, 0.9f), ("cardsTimestamp", new List<object> { 0.0, ServerTime.Tick - 1.2 }));
        var controller = Object.FindObjectOfType<AvatarController>();
        var button = Button(controller);
        Frames(2);
        var timeText = (Text)Field<object>(button, "timeText");
        // Just after setup, the button counts down from 3 and a click sends nothing.
        Assert.Equal("3", timeText.text);
        button.OnPointerClick();
        Assert.Empty(Calls("reqUseCard"));

        // Three seconds later the countdown text hides and the frame sprite shows.
        ServerTime.SetTime(ServerTime.Tick + 3);
        Frames(1);
        Assert.False(timeText.gameObject.activeSelf);
        Assert.True(((GameObject)Field<object>(button, "frameSprite")).activeSelf);
        // A tap: the press uses the card, the release's click finds it cooling down.
        button.OnPointerDown();
        Frames(1);
        button.OnPointerClick();
        // reqUseCard carries 2, the player's position (1.2, 0, 0.9) rounded to (1, 0, 1), and 0.
        Assert.Equal(new object[] { (byte)2, new Vector3(1, 0, 1), (byte)0 }, Calls("reqUseCard").Single().Args);

        // Carrying the crown switches the icon to the first defence card, and the next click sends
        // 1 first.
        Server.SetProperty(me, "hasTreasure", (byte)1);
        Frames(2);
        Assert.Same(me.defCards[0].resource.Icon, ((Image)Field<object>(button, "icon")).sprite);
        button.OnPointerClick();
        Assert.Equal((byte)1, Calls("reqUseCard").Last().Args[0]);

        // Silence shows X and blocks the click, so the count stays at 2.
        me.AddState(State.type.Silence, 1, 10);
        Frames(2);
        Assert.Equal("X", timeText.text);
        button.OnPointerClick();
        Assert.Equal(2, Calls("reqUseCard").Count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void InEmojiModeAClickSendsReqEmojiAndGoesBackToCardsAndOnEmojiShowsIt()
    {
        var me = Started(new Vector3(1, 0, 1));
        var other = Avatar(me.Gamebar, new Vector3(3, 0, 3), nickname: "o");
        var controller = Object.FindObjectOfType<AvatarController>();
        var button = Button(controller);
        Frames(2);
        // Emoji mode shows emoji/0 as the first button's icon.
        controller.SwitchButtonMode();
        Assert.Equal(AvatarController.Mode.Emoji, controller.ButtonMode);
        Assert.Same(me.View.resource.Load<Sprite>("emoji/0"), ((Image)Field<object>(button, "icon")).sprite);
        // One click sends reqEmoji 0, returns the buttons to Card mode and uses no card.
        button.OnPointerClick();
        Assert.Equal(new object[] { (byte)0 }, Calls("reqEmoji").Single().Args);
        Assert.Equal(AvatarController.Mode.Card, controller.ButtonMode);
        Assert.Empty(Calls("reqUseCard"));

        // OnEmoji 3 from the server on another avatar shows emoji/3 over it. After 0.3 s it is at
        // full scale and opacity, and 1.6 s later it has faded to alpha 0.
        Server.Call(other, "OnEmoji", (byte)3);
        Frames(1);
        var emoji = (Image)Field<object>(other.View, "emoji");
        Assert.Same(other.View.resource.Load<Sprite>("emoji/3"), emoji.sprite);
        Engine.Run(0.3f);
        Assert.Equal(Vector3.one, emoji.transform.parent.localScale);
        Assert.Equal(1f, emoji.color.a);
        Engine.Run(1.6f);
        Assert.Equal(0f, emoji.color.a);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTimerCountsTwoMinutesDownAndAtZeroFreezesThePlayer()
    {
        var me = Started(new Vector3(1, 0, 1), ("controlState", (byte)GameAvatar.ControlState.Walking));
        var timer = Object.FindObjectOfType<GameTimer>();
        var timeText = (Text)Field<object>(timer, "timeText");
        var timeInfo = (Text)Field<object>(timer, "timeInfo");
        // The match lasts 120 s and whole seconds are dropped. At 0.5 s in, 119.5 s remain and
        // show 1:59. At 89.5 s, 30.5 remain and show 0:30 with 30 SEC. At 115.5 s, 4.5 remain and
        // show 0:04 with a bare 4.
        ServerTime.SetTime(Start + 0.5);
        Frames(1);
        Assert.Equal("1:59", timeText.text);
        ServerTime.SetTime(Start + 89.5);
        Frames(1);
        Assert.Equal("0:30", timeText.text);
        Assert.Equal("30 SEC", timeInfo.text);
        ServerTime.SetTime(Start + 115.5);
        Frames(1);
        Assert.Equal("0:04", timeText.text);
        Assert.Equal("4", timeInfo.text);
        Assert.True(me.View.enabled);

        // Past 120 s the text stays at 0:00, the info clears, the view is disabled, and the
        // walking player no longer moves.
        ServerTime.SetTime(Start + 120.5);
        Frames(1);
        Assert.Equal("0:00", timeText.text);
        Assert.Equal("", timeInfo.text);
        Assert.False(me.View.enabled);
        float z = me.View.iso.Position.z;
        Engine.Run(0.5f);
        Assert.Equal(z, me.View.iso.Position.z);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ScoreInfoOpensTheScorePanelAndBackLobbySendsReqBackLobby()
    {
        var me = Started(new Vector3(1, 0, 1));
        // The panel starts inactive, three player icons go under playerTrafrom, and GameManager's
        // score field is pointed at this panel.
        var panel = new GameObject("Score");
        panel.SetActive(false);
        var score = panel.AddComponent<Score.Score>();
        var icons = new[] { "a", "b", "c" }.Select(n =>
        {
            var icon = new GameObject(n).AddComponent<Score.PlayerIcon>();
            icon.transform.SetParent(score.playerTrafrom, false);
            return icon;
        }).ToArray();
        score.rewards = new[] { Put<Score.RewardUI>(), Put<Score.RewardUI>() };
        Engine.SetField(Object.FindObjectOfType<GameManager>(), "score", score);

        // Setting scoreInfo with two players and one reward opens the panel; the third icon and
        // the second reward stay hidden.
        Server.SetProperty(me, "scoreInfo", "{\"player\":[{\"id\":" + me.id + ",\"roleId\":1,\"name\":\"me\",\"level\":3,\"score\":12.5,\"rank\":1},"
            + "{\"id\":99,\"roleId\":2,\"name\":\"you\",\"level\":5,\"score\":4.0,\"rank\":2}],"
            + "\"reward\":[{\"type\":0,\"id\":1,\"amount\":50}]}");
        Frames(1);
        Assert.True(panel.activeSelf);
        Assert.Equal("me", ((Text)Field<object>(icons[0], "nameText")).text);
        Assert.Equal("LV 5", ((Text)Field<object>(icons[1], "levelText")).text);
        Assert.False(icons[2].gameObject.activeSelf);
        // After 3 s of animation, the score 12.5 shows as 12 and the fill reads 0.5.
        Engine.Run(3f);
        Assert.Equal("12", ((Text)Field<object>(icons[0], "scoreText")).text);
        Assert.Equal(0.5f, ((Image)Field<object>(icons[0], "scoreFill")).fillAmount, 2);
        Assert.Equal("x50", score.rewards[0].amount.text);
        Assert.False(score.rewards[1].gameObject.activeSelf);

        score.BackLobby();
        Assert.Single(Calls("reqBackLobby"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TilesAreMadeWithTheirValueUpdatedOnTheBoardAndACrashBreaksOne()
    {
        // Tile id 5 with hp 2 is the crashable one; rows are lists of tiles, and the second row is
        // longer than the first.
        var tile = new Dictionary<string, object> { { "id", 5 }, { "value", "{\"hp\":2}" } };
        var floor = new Dictionary<string, object> { { "id", 1 }, { "value", "{}" } };
        var bar = (GameBar)Server.Create("GameBar", new Dictionary<string, object> { { "tid", (byte)1 }, { "startTime", Start },
            { "tiles", new List<object> { new List<object> { floor, floor }, new List<object> { floor, tile, floor } } } });
        Avatar(bar, Vector3.zero, player: true);
        PutMatchScene();
        var board = Object.FindObjectOfType<BoardManager>();
        var crashable = (CrashableTile)board.tiles[1][1];
        // tiles[1][1] sits at (1, 0, 1), and each row keeps its own length: row 1 has 3.
        Assert.Equal(new Vector3(1, 0, 1), crashable.iso.Position);
        Assert.Equal(2, (int)crashable.value["hp"]);
        Assert.Equal(3, board.tiles[1].Length);

        var errors = new List<string>();
        // Collects every logged message, so the out-of-range updates can be shown to log nothing.
        Application.logMessageReceived += (text, trace, type) => errors.Add(text);
        // Only (1, 1) holds a crashable tile: (9, 1) and (1, 9) lie outside the board and (0, 0)
        // is a plain floor. They are ignored without logging, while (1, 1) drops to hp 1.
        Server.Call(bar, "OnUpdateTiles", (byte)1, (byte)1, "{\"hp\":1}");
        Server.Call(bar, "OnUpdateTiles", (byte)9, (byte)1, "{\"hp\":0}");
        Server.Call(bar, "OnUpdateTiles", (byte)1, (byte)9, "{\"hp\":0}");
        Server.Call(bar, "OnUpdateTiles", (byte)0, (byte)0, "{\"hp\":0}");
        Frames(1);
        Assert.Equal(1, (int)crashable.value["hp"]);
        Assert.Empty(errors);

        Assert.False(TilesMap.IsCoodinateWalkable(new Vector2(1, 1)));
        int sent = Server.Calls.Count;
        // Crash destroys the tile and frees (1, 1) for walking without sending any server call.
        crashable.Crash();
        Frames(1);
        Assert.True(crashable == null);
        Assert.True(TilesMap.IsCoodinateWalkable(new Vector2(1, 1)));
        Assert.Equal(sent, Server.Calls.Count);
        Assert.Empty(Engine.Errors);
    }
}
