/*
 * Drives the tutorial and loading flows through a test harness. The constructor builds a small
 * tutorial scene, and the facts then step its lesson window with Close calls, feed synthetic drags
 * to the avatar controller, advance frames and assert titles, positions and active states. Each
 * object is created inactive, wired through private fields and then activated, so its startup code
 * sees every link already set. LoadingTests records each scene load and checks which scenes a
 * LoadScene component brings in for a lobby player, a game player and no player.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.UltimateIsometricToolkit.Scripts.Core;
using KBEngine;
using UltimateIsometricToolkit.physics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// Held for the assertions: blur shows whether the lesson window is open, and crow is the crown
    /// object the window shows and hides.
    /// </summary>
    private readonly Blur blur;
    private readonly TutorialWindow window;
    private readonly Tutorial.GameAvatar avatar;
    private readonly Tutorial.AvatarController controller;
    private readonly IsoTransform avatarIso, pointIso;
    private readonly GameObject crow;

    /// <summary>Sets a field as the scene links it, dropping the stand-in's filler child for that field.</summary>
    private static void Link(Component component, string field, object value)
    {
        // A component found on a direct child of this object is destroyed before the new value is
        // set, while a value held elsewhere is left alone.
        var filler = Field<object>(component, field) as Component;
        if (filler != null && filler.transform.parent == component.transform)
        {
            UnityEngine.Object.DestroyImmediate(filler.gameObject);
        }
        Engine.SetField(component, field, value);
    }

    /// <summary>
    /// Every such object is inactive, has a box collider and an audio source, and sits at the given
    /// isometric position until the caller activates it.
    /// </summary>
    private static IsoTransform IsoObject(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var iso = go.AddComponent<IsoTransform>();
        iso.Position = position;
        go.AddComponent<IsoBoxCollider>();
        go.AddComponent<AudioSource>();
        return iso;
    }

    /// <summary>The Tutorial scene: camera, lesson window with its first title, avatar, checkpoint, crown.</summary>
    public TutorialTests()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        blur = camera.AddComponent<Blur>();

        var windowObject = new GameObject("TutorialWindow");
        windowObject.SetActive(false);
        new GameObject("Window").transform.SetParent(windowObject.transform, false);
        window = windowObject.AddComponent<TutorialWindow>();
        Field<Text>(window, "title").text = "開始教學!";

        // The starting z of 0.45 is what the first drag pulls 0.35 back toward its lane, leaving
        // the 0.1 the tutorial fact asserts.
        avatarIso = IsoObject("GameAvatar", new Vector3(0, 0, 0.45f));
        avatarIso.gameObject.tag = "GameAvatar";
        avatarIso.gameObject.AddComponent<IsoRigidbody>();
        avatar = avatarIso.gameObject.AddComponent<Tutorial.GameAvatar>();
        Link(avatar, "window", window);

        pointIso = IsoObject("Point", Vector3.zero);
        Link(pointIso.gameObject.AddComponent<Tutorial.Point>(), "window", window);

        crow = IsoObject("Crow", new Vector3(0, 0, 5)).gameObject;
        Engine.SetField(window, "crow", crow);
        Engine.SetField(window, "hideObject", new[] { avatarIso.gameObject, pointIso.gameObject });
        // Sprite has no public constructor here, so two empty instances are made through Activator
        // with nonpublic access.
        Engine.SetField(window, "sprites", new[] { (Sprite)Activator.CreateInstance(typeof(Sprite), true), (Sprite)Activator.CreateInstance(typeof(Sprite), true) });

        var controllerObject = new GameObject("Controller");
        controllerObject.SetActive(false);
        controller = controllerObject.AddComponent<Tutorial.AvatarController>();
        Link(controller, "gameAvatar", avatar);
        // All four objects are activated only after every field is linked, and Frames then lets
        // their startup code run.
        foreach (var go in new[] { controllerObject, avatarIso.gameObject, pointIso.gameObject, windowObject })
        {
            go.SetActive(true);
        }
        Frames();
    }

    private string Title
    {
        get { return Field<Text>(window, "title").text; }
    }

    /// <summary>
    /// The press is always at (100,100); the first move goes to that point plus (x,y), the second
    /// to that point plus (thenX,thenY). With the defaults the second move returns to the press
    /// point, so Drag(-30,-20) moves once and comes back.
    /// </summary>
    private void Drag(float x, float y, float thenX = 0, float thenY = 0)
    {
        var e = new PointerEventData(null) { pressPosition = new Vector2(100, 100) };
        controller.OnBeginDrag(e);
        e.position = new Vector2(100 + x, 100 + y);
        controller.OnDrag(e);
        e.position = new Vector2(100 + thenX, 100 + thenY);
        controller.OnDrag(e);
    }

    [Fact]
    public void TutorialRunsFromTheFirstTitleToLoading()
    {
        Assert.True(blur.enabled);
        Assert.False(avatarIso.gameObject.activeSelf);
        // Each Close advances the lesson: the first shows the movement title and its finger, and
        // the second hides the window, turns off the blur and shows the avatar.
        window.Close();
        Assert.Equal("移動操作!", Title);
        Assert.True(Field<GameObject>(window, "Finger").activeSelf);
        window.Close();
        Assert.False(window.gameObject.activeSelf);
        Assert.False(blur.enabled);
        Assert.True(avatarIso.gameObject.activeSelf);

        Drag(5, 5, 30, 20);                      // a short move does nothing; the next move past 10 px turns
        Assert.Equal(3, avatar.front);
        Assert.Equal(0f, avatarIso.Position.x);
        Assert.Equal(0.1f, avatarIso.Position.z, 4);          // nudged 0.35 toward its lane
        Frames(30);
        // After 30 frames the avatar has covered about 1.4 along x and has come back near z 0.
        Assert.InRange(avatarIso.Position.x, 1.38f, 1.42f);
        Assert.InRange(avatarIso.Position.z, 0f, 0.03f);
        Frames(30);                               // the point at (3,0,0) is touched
        Assert.Equal(Vector3.zero, pointIso.Position);

        Drag(-30, -20);                           // -x
        Assert.Equal(1, avatar.front);
        Frames(60);
        Assert.Equal(new Vector3(0, 0, 3), pointIso.Position);
        // The drag turns once toward +z, and the later move in the opposite direction in the same
        // drag changes nothing.
        Drag(-30, 20, 30, -20);                   // +z, once per drag
        Assert.Equal(0, avatar.front);
        Frames(60);
        Assert.Equal("撿起皇冠!", Title);
        Assert.True(window.gameObject.activeSelf);
        Assert.False(pointIso.gameObject.activeSelf);
        Assert.True(crow.activeSelf);

        // Closing the crown lesson hides the crown within 60 frames, brings up the next title and
        // turns the avatar component off.
        window.Close();
        Frames(60);
        Assert.False(crow.activeSelf);
        Assert.Equal("保護皇冠!", Title);
        Assert.False(avatar.enabled);

        window.Close();
        Assert.Equal("完成教學!", Title);
        Assert.True(window.gameObject.activeSelf);
        window.Close();
        // The last Close stores HasTraining as 1, and one more frame makes Loading the active
        // scene.
        Assert.Equal(1, PlayerPrefs.GetInt("HasTraining"));
        Frames();
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CardCountsDownThenGivesABonusAndRestarts()
    {
        var cardObject = new GameObject("Card");
        cardObject.SetActive(false);
        var card = cardObject.AddComponent<Tutorial.CardButton>();
        Link(card, "_avatar", avatar);
        cardObject.SetActive(true);
        Frames();
        Assert.True(card.frameSprite.activeSelf);
        Assert.Equal(0f, card.CPImage.fillAmount);
        // Before any click the card shows its frame, an empty fill and the avatar's base speed of
        // 2.8.
        Assert.Equal(2.8f, avatar.speed);

        card.OnPointerClick(null);
        // A click raises the speed to 4.0, and on the next frame the card shows an 18 second
        // countdown in place of its frame.
        Assert.Equal(4.0f, avatar.speed, 3);
        Frames();
        Assert.Equal("18", card.timeText.text);
        Assert.True(card.timeText.gameObject.activeSelf);
        Assert.False(card.frameSprite.activeSelf);

        var bonus = avatar.bonusTime;
        // Moving epTime 17.5 seconds into the past leaves 0.5 seconds, which the card shows as
        // "1"; a click during the countdown leaves bonusTime unchanged.
        avatar.epTime = DateTime.Now.AddSeconds(-17.5);
        Frames();
        Assert.Equal("1", card.timeText.text);
        card.OnPointerClick(null);
        Assert.Equal(bonus, avatar.bonusTime);

        // Once more than 18 seconds have passed, the card shows its frame again and hides the
        // countdown.
        avatar.epTime = DateTime.Now.AddSeconds(-18.1);
        Frames();
        Assert.True(card.frameSprite.activeSelf);
        Assert.False(card.timeText.gameObject.activeSelf);

        // Two Close calls clear the first lessons so the avatar can move, and a bonusTime 2.5
        // seconds ahead lets 30 frames carry it about 2 along z.
        window.Close();
        window.Close();
        avatar.bonusTime = DateTime.Now.AddSeconds(2.5);
        Frames(30);
        Assert.InRange(avatarIso.Position.z, 0.45f + 1.95f, 0.45f + 2.05f);
    }
}

public class LoadingTests : GameTest
{
    private readonly List<string> loaded = new List<string>();

    private LoadScene Load()
    {
        // Every scene load is logged by name, with "+" added for an additive load, so the facts
        // can compare the exact order.
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name + (mode == LoadSceneMode.Additive ? "+" : ""));
        var load = Put<LoadScene>();
        // Three frames give LoadScene time to make its load calls before the list is checked.
        Frames(3);
        return load;
    }

    [Fact]
    public void LobbyPlayerLoadsTheLobbyAndTheMaskFades()
    {
        Put<KBEMain>();
        LobbyPlayer();
        var load = Load();
        Assert.Equal(new[] { "Lobby+" }, loaded);
        var mask = Field<object>(load, "mask") as Image;
        var loading = Field<object>(load, "loadingGameObject") as GameObject;
        // At 0.6 seconds the mask is still mostly opaque and the loading object is shown; one
        // second later the mask has faded out and the loading object is hidden.
        Engine.Run(0.6f);
        Assert.InRange(mask.color.a, 0.85f, 0.95f);
        Assert.False(load.gameObject.activeSelf);
        Assert.True(loading.activeSelf);
        Engine.Run(1f);
        Assert.Equal(0f, mask.color.a, 2);
        Assert.False(loading.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GamePlayerLoadsItsMapThenTheGameBarAndNoPlayerLogin()
    {
        Put<KBEMain>();
        // A game bar with tid 3 makes the player load Map_3 first and then GameBar.
        var bar = Server.Create("GameBar", new Dictionary<string, object> { { "tid", (byte)3 } });
        Server.Create("GameAvatar", new Dictionary<string, object> { { "GameBarId", bar.id } }, player: true);
        Load();
        Assert.Equal(new[] { "Map_3+", "GameBar+" }, loaded);

        // After a reset no player exists, so only Login is loaded.
        Engine.Reset();
        loaded.Clear();
        Put<KBEMain>();
        Load();
        Assert.Equal(new[] { "Login+" }, loaded);
    }
}
