/*
 * Covers the lobby's mission window, mission units, arena page and training window by driving a
 * fake server and checking the UI afterwards. Each test first builds the lobby player with
 * LobbyPlayer. It then adds the scene objects the code under test finds, such as a tagged main
 * camera with BlurCamera and an Effect, before putting the window or page. Server calls and
 * property sets queue events that only reach the UI once Frames or Engine.Run advances the engine,
 * so every assertion comes after one of those. Most tests end by requiring Engine.Errors to be
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MissionArenaTests : GameTest
{
    /// <summary>
    /// Collects every ShowPrompt out-event in order. It is registered with KBEngine.Event by object
    /// and method name, so ShowPrompt can stay private and is never called here directly.
    /// </summary>
    class PromptListener
    {
        public readonly List<string> Prompts = new List<string>();

        void ShowPrompt(string prompt)
        {
            Prompts.Add(prompt);
        }
    }

    /// <summary>
    /// Builds a mission as the server sends it: a string-keyed dictionary whose numbers are cast to
    /// byte or ushort to match the wire types. The trigger is always GameEnd, the target an empty
    /// JSON object, and the award fixed at type 10, tid 0 and amount 50. amount is the progress and
    /// frequency the goal, so Mission(1, Daily, 1, 3) shows as "1 / 3".
    /// </summary>
    static Dictionary<string, object> Mission(byte id, KBEngine.Mission.MissionType type, byte amount, byte frequency, string info = "")
    {
        return new Dictionary<string, object>
        {
            { "id", id }, { "missionType", (byte)type }, { "triggerType", (byte)KBEngine.Mission.TriggerType.GameEnd }, { "target", "{}" },
            { "amount", amount }, { "frequency", frequency }, { "awardType", (byte)10 }, { "awardTid", (byte)0 },
            { "awardAmount", (ushort)50 }, { "info", info }
        };
    }

    static void LobbyScene()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<BlurCamera>();
        Put<Effect>();
    }

    /// <summary>The mission window as the scene holds it: the two titles in the grid, a "Window" child.</summary>
    static MissionWindow PutMissionWindow()
    {
        var window = Put<MissionWindow>();
        // Parenting the titles into missionGrid makes them ordinary grid children. With one daily
        // and one level mission the grid then reads daily title, daily unit, level title, level
        // unit, and with no missions it holds only the two titles.
        window.dailyTitle.SetParent(window.missionGrid, false);
        window.LevelTitle.SetParent(window.missionGrid, false);
        new GameObject("Window").transform.SetParent(window.transform, false);
        return window;
    }

    static List<Transform> Grid(MissionWindow window)
    {
        // Takes a snapshot of the grid's children in sibling order; it does not follow later
        // changes, so it is called again after each server update.
        return Enumerable.Range(0, window.missionGrid.childCount).Select(i => window.missionGrid.GetChild(i)).ToList();
    }

    [Fact]
    public void MissionWindowListsMissionsUnderTheirTitlesAndFollowsTheServer()
    {
        // The daily mission's info has two JSON placeholders, which the unit must replace with the
        // named role's and item's display names.
        var avatar = LobbyPlayer(("mission", new List<object>
        {
            Mission(1, KBEngine.Mission.MissionType.Daily, 1, 3, "Win with {\"role\":2} and {\"item\":1}"),
            Mission(2, KBEngine.Mission.MissionType.Level, 7, 5),
        }));
        LobbyScene();
        var window = PutMissionWindow();
        window.Open(avatar.missions.ToArray());
        Frames();

        var grid = Grid(window);
        var daily = grid[1].GetComponent<MissionUnit>();
        var level = grid[3].GetComponent<MissionUnit>();
        Assert.Same(window.dailyTitle, grid[0]);
        Assert.Same(window.LevelTitle, grid[2]);
        Assert.Equal("1 / 3", daily.amountText.text);
        Assert.Equal("Win with 大力士 and 炸彈", daily.infoText.text);
        // The level mission was sent with amount 7 and frequency 5, yet it reads "5 / 5", so shown
        // progress is capped at the goal.
        Assert.Equal("5 / 5", level.amountText.text);
        Assert.False(window.emptyText.activeSelf);

        // A new daily mission, id 3, is placed at index 1, right under the daily title and ahead
        // of mission 1.
        Server.Call(avatar, "OnAddMission", Mission(3, KBEngine.Mission.MissionType.Daily, 0, 2));
        Frames();
        Assert.Equal(3, Grid(window)[1].GetComponent<MissionUnit>().KBMission.id);

        // The amount update changes the existing unit in place, since the same daily reference
        // then reads "2 / 3". Removing mission 2 empties the level section, so its title hides
        // while the daily title stays.
        Server.Call(avatar, "OnUpdateMissionAmount", (byte)1, (byte)2);
        Server.Call(avatar, "OnRemoveMission", (byte)2);
        Frames();
        Assert.Equal("2 / 3", daily.amountText.text);
        Assert.False(window.LevelTitle.gameObject.activeSelf);
        Assert.True(window.dailyTitle.gameObject.activeSelf);

        Server.Call(avatar, "OnRemoveMission", (byte)1);
        Server.Call(avatar, "OnRemoveMission", (byte)3);
        Frames();
        // With every mission removed only the two hidden titles remain, and the empty text shows.
        Assert.Equal(2, window.missionGrid.childCount);
        Assert.False(window.dailyTitle.gameObject.activeSelf);
        Assert.True(window.emptyText.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MissionWindowShowsTheEmptyTextWhenThereAreNone()
    {
        var avatar = LobbyPlayer();
        LobbyScene();
        var window = PutMissionWindow();
        // The empty text is switched off first, so the assertion proves Open turns it on rather
        // than it starting active.
        window.emptyText.SetActive(false);
        window.Open(avatar.missions.ToArray());
        Frames();
        Assert.True(window.emptyText.activeSelf);
        Assert.Equal(2, window.missionGrid.childCount);
    }

    [Fact]
    public void OkClaimsOnlyACompleteMission()
    {
        var avatar = LobbyPlayer(("mission", new List<object>
        {
            Mission(4, KBEngine.Mission.MissionType.Daily, 1, 3), Mission(5, KBEngine.Mission.MissionType.Level, 3, 3),
        }));
        var listener = new PromptListener();
        KBEngine.Event.registerOut("ShowPrompt", listener, "ShowPrompt");
        var unit = Put<MissionUnit>();

        unit.SetMission(avatar.missions[0]);
        // Mission 4 is at 1 of 3, so OK gives exactly one prompt and sends no reqCompleteMission.
        unit.OKButtonClick();
        Frames();
        Assert.Equal(new[] { "任務尚未完成!" }, listener.Prompts);
        Assert.Empty(Calls("reqCompleteMission"));

        // Mission 5 is at 3 of 3, so OK sends its id and adds no second prompt.
        unit.SetMission(avatar.missions[1]);
        unit.OKButtonClick();
        Frames();
        Assert.Equal((byte)5, Assert.Single(Calls("reqCompleteMission")).Args[0]);
        Assert.Single(listener.Prompts);
    }

    [Fact]
    public void ArenaTipFollowsTheMissions()
    {
        var avatar = LobbyPlayer();
        LobbyScene();
        var page = Put<ArenaPage>();
        // ArenaButton gets an Animator before Start runs in the first Frames call.
        page.ArenaButton.gameObject.AddComponent<Animator>();
        Frames();
        Assert.False(page.missionTip.gameObject.activeSelf);

        // An unfinished mission (0 of 2) shows the tip with the exclamation sprite. The next check
        // confirms the two sprites differ, so the identity checks mean something.
        Server.Call(avatar, "OnAddMission", Mission(1, KBEngine.Mission.MissionType.Daily, 0, 2));
        Frames();
        Assert.True(page.missionTip.gameObject.activeSelf);
        Assert.Same(Field<Sprite>(page, "ExclamationMark"), page.missionTip.sprite);
        Assert.NotSame(Field<Sprite>(page, "ExclamationMark"), Field<Sprite>(page, "QuestionMark"));

        // Reaching 2 of 2 swaps the tip to the question sprite.
        Server.Call(avatar, "OnUpdateMissionAmount", (byte)1, (byte)2);
        Frames();
        Assert.Same(Field<Sprite>(page, "QuestionMark"), page.missionTip.sprite);

        var window = PutMissionWindow();
        window.Open(avatar.missions.ToArray());
        Frames();
        // While the mission window is open, removing the last mission still leaves the tip
        // visible. The tip hides only once the window has closed and been destroyed, which the
        // null comparison checks through Unity's destroyed-object equality.
        Server.Call(avatar, "OnRemoveMission", (byte)1);
        Frames();
        Assert.True(page.missionTip.gameObject.activeSelf);
        window.Close();
        Engine.Run(1f);
        Assert.True(window == null);
        Assert.False(page.missionTip.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ArenaButtonQueuesAndSwapsItsSprites()
    {
        var avatar = LobbyPlayer();
        LobbyScene();
        var page = Put<ArenaPage>();
        var audio = page.gameObject.AddComponent<AudioSource>();
        page.ArenaButton.gameObject.AddComponent<Animator>();
        Frames();
        var image = page.ArenaButton.GetComponent<Image>();
        // The standby and cancel sprites are distinct objects, so each Same check tells which one
        // the button shows.
        Assert.NotSame(Field<Sprite>(page, "stanbySprite"), Field<Sprite>(page, "cancelSprite"));
        Assert.Same(Field<Sprite>(page, "stanbySprite"), image.sprite);

        // A click from the Nothing state plays JoinArenaSound and sends reqArena with 0. The
        // button sprite does not change until the server sets arenaState.
        page.OnClickArenaButton();
        Assert.Same(page.JoinArenaSound, audio.clip);
        Assert.True(audio.isPlaying);
        Assert.Equal((byte)0, Assert.Single(Calls("reqArena")).Args[0]);

        Server.SetProperty(avatar, "arenaState", (byte)ArenaAvatar.State.Standby);
        Frames();
        Assert.Same(Field<Sprite>(page, "cancelSprite"), image.sprite);
        Assert.Same(Field<Sprite>(page, "cancelPressSprite"), page.ArenaButton.spriteState.pressedSprite);

        // A click while in Standby plays LeaveArenaSound and sends a second reqArena.
        page.OnClickArenaButton();
        Assert.Same(page.LeaveArenaSound, audio.clip);
        Assert.Equal(2, Calls("reqArena").Count);

        Server.SetProperty(avatar, "arenaState", (byte)ArenaAvatar.State.Nothing);
        Frames();
        Assert.Same(Field<Sprite>(page, "stanbySprite"), image.sprite);
        Assert.Same(Field<Sprite>(page, "stanbyPressSprite"), page.ArenaButton.spriteState.pressedSprite);

        // A page made in the frame, whose state event comes before its Start.
        var late = Put<ArenaPage>();
        late.ArenaButton.gameObject.AddComponent<Animator>();
        Server.SetProperty(avatar, "arenaState", (byte)ArenaAvatar.State.Standby);
        // Processing the out-events directly, without a frame, delivers the state before the late
        // page's Start has run. The cancel sprite still shows, so the page applies a state that
        // arrives that early.
        KBEngine.Event.processOutEvents();
        Assert.Same(Field<Sprite>(late, "cancelSprite"), late.ArenaButton.GetComponent<Image>().sprite);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TrainingWindowJoinsTrainingOrLoadsTheTutorial()
    {
        LobbyPlayer();
        LobbyScene();
        var window = Put<TrainingWindow>();
        window.Join();
        Frames();
        // Joining training sends reqArena with 1, unlike the arena button's 0, and destroys the
        // window.
        Assert.Equal((byte)1, Assert.Single(Calls("reqArena")).Args[0]);
        Assert.True(window == null);

        // JoinToturial makes the Tutorial scene the active scene.
        Put<TrainingWindow>().JoinToturial();
        Frames();
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }
}
