/*
 * Tests the friends ranking, the profile pop-ups and the Facebook binding. The constructor
 * registers Facebook users, where user 100 lists 200 and 300 as friends, and logs in a lobby
 * player whose fbid is 100. It also builds an FBProfileWindow prefab and a PopUpManager that holds
 * it. Tests then call the pages and windows directly, feed JSON replies through Server.Call, and
 * check the requests sent and the texts and sprites filled in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using KBEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 7, jobs 7-9: the friends ranking, profiles and the Facebook binding.</summary>
public class FriendsTests : GameTest
{
    LobbyAvatar player;
    PopUpManager popUps;

    public FriendsTests()
    {
        FB.StandInAddUser("200", "Amy");
        FB.StandInAddUser("300", "Bob");
        // User 100 is added with 200 and 300 after its name. The ranking test expects exactly
        // those two ids to be requested.
        FB.StandInAddUser("100", "Me", "200", "300");
        FB.StandInAddUser("400", "Stranger");
        player = LobbyPlayer(("fbid", "100"), ("elo", (ushort)1234), ("winAmount", (uint)7), ("level", (byte)4));
        Put<Effect>();

        // The profile prefab, kept out of play like a prefab asset, with four deck icons.
        var assets = new GameObject("Assets");
        // An inactive parent keeps the prefab out of play, so its components never start from
        // here.
        assets.SetActive(false);
        var prefab = new GameObject("FBProfileWindow");
        prefab.transform.SetParent(assets.transform, false);
        new GameObject("Window").transform.SetParent(prefab.transform, false);
        var profile = prefab.AddComponent<FBProfileWindow>();
        var icons = Enumerable.Range(0, 4).Select(i => new GameObject("card" + i).AddComponent<Image>()).ToArray();
        foreach (var icon in icons)
        {
            icon.transform.SetParent(prefab.transform, false);
        }
        // Four icon slots. The profile tests fill the first two from the favorite cards.
        Engine.SetField(profile, "favoriteCards", icons);

        var canvas = new GameObject("PopUpCanvas");
        canvas.tag = "PopUpCanvas";
        // The canvas stays inactive until the prefabs field is set, so the PopUpManager starts
        // with its prefab list in place.
        canvas.SetActive(false);
        popUps = canvas.AddComponent<PopUpManager>();
        Engine.SetField(popUps, "prefabs", new Window[] { profile });
        canvas.SetActive(true);
        Frames();
    }

    FBProfileWindow Profile()
    {
        return popUps.GetComponentInChildren<FBProfileWindow>();
    }

    [Fact]
    public void FriendsRankingListsFriendsByEloAndAUnitOpensTheirProfile()
    {
        var page = Put<RankingPage>();
        var top = new[] { TopIcon("first"), TopIcon("second") };
        Engine.SetField(page, "NoSprites", top);
        var units = Field<Transform>(page, "unitParent");

        // Asking for user 100's list requests only the friends' ids, not the player's own.
        page.ReqFBList("100");
        var asked = Calls("reqGetFbidList").Single();
        Assert.Equal(new object[] { "200", "300" }, ((IEnumerable<object>)asked.Args[0]).ToArray());

        // The reply also holds the player's own entry. Sorting by elo (1200, 1000, 900) gives Bob,
        // Me, Amy.
        Server.Call(player, "OnGetFbidList",
            "[{\"fbid\":\"200\",\"elo\":900,\"level\":3},{\"fbid\":\"300\",\"elo\":1200,\"level\":5},{\"fbid\":\"100\",\"elo\":1000,\"level\":4}]");
        Frames();
        var ranked = units.Cast<Transform>().Select(t => t.GetComponent<RankUnit>()).ToArray();
        Assert.Equal(new[] { "Bob", "Me", "Amy" }, ranked.Select(u => u.NameText.text));
        Assert.Equal(new[] { "1", "2", "3" }, ranked.Select(u => u.RankText.text));
        Assert.Equal(new[] { "1200", "1000", "900" }, ranked.Select(u => u.ScoreText.text));
        Assert.Equal("5", ranked[0].LevelText.text);
        // The top two ranks take the NoSprites sprites in order, and the third falls back to
        // DefaultSprite.
        Assert.Same(top[0], ranked[0].RankIcon.sprite);
        Assert.Same(top[1], ranked[1].RankIcon.sprite);
        Assert.Same(Field<Sprite>(page, "DefaultSprite"), ranked[2].RankIcon.sprite);
        // The user icon's texture is named after that user's fbid.
        Assert.Equal("300", ranked[0].UserIcon.sprite.texture.name);

        // Clicking a unit asks the server for that user's profile.
        ranked[0].OnPointerClick(new PointerEventData(null));
        Assert.Equal("300", Calls("reqGetFbidInfo").Single().Args[0]);
        Assert.Empty(Engine.Errors);
    }

    static Sprite TopIcon(string name)
    {
        return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
    }

    [Fact]
    public void AnotherRankingReplyReplacesTheUnitsAndRanksAfresh()
    {
        var page = Put<RankingPage>();
        var units = Field<Transform>(page, "unitParent");
        Server.Call(player, "OnGetFbidList", "[{\"fbid\":\"200\",\"elo\":900,\"level\":3},{\"fbid\":\"300\",\"elo\":1200,\"level\":5}]");
        Frames();
        // Amy rises to 1300. The second reply replaces the units rather than adding to them, so
        // only two remain and they are ranked afresh.
        Server.Call(player, "OnGetFbidList", "[{\"fbid\":\"200\",\"elo\":1300,\"level\":3},{\"fbid\":\"300\",\"elo\":1200,\"level\":5}]");
        Frames();
        var ranked = units.Cast<Transform>().Select(t => t.GetComponent<RankUnit>()).ToArray();
        Assert.Equal(new[] { "Amy", "Bob" }, ranked.Select(u => u.NameText.text));
        Assert.Equal(new[] { "1", "2" }, ranked.Select(u => u.RankText.text));
    }

    [Fact]
    public void AnotherPlayersProfileIsAskedOfTheServerAndFilledFromItsReply()
    {
        popUps.ShowProfileWindow("400");
        Assert.Equal("400", Calls("reqGetFbidInfo").Single().Args[0]);

        // The numbers arrive as JSON strings. The card list fills the icons in order, and mainRole
        // picks the Role sprite named "avatar".
        Server.Call(player, "OnGetFbidInfo",
            "{\"elo\":\"1500\",\"level\":\"9\",\"nickname\":\"Stranger\",\"winAmount\":\"42\",\"mainRole\":\"2\",\"card\":[{\"type\":1,\"id\":3},{\"type\":0,\"id\":5}]}");
        Frames();
        var window = Profile();
        Assert.Equal("1500", Field<Text>(window, "eloText").text);
        Assert.Equal("9", Field<Text>(window, "levelText").text);
        Assert.Equal("Stranger", Field<Text>(window, "nameText").text);
        Assert.Equal("42", Field<Text>(window, "winAmountText").text);
        Assert.Same(new GameResource(GameResource.Type.Role, 2).Load<Sprite>("avatar"), Field<Button>(window, "iconButton").image.sprite);
        var cards = Field<Image[]>(window, "favoriteCards");
        Assert.Same(new GameResource(1, 3).Icon, cards[0].sprite);
        Assert.Same(new GameResource(0, 5).Icon, cards[1].sprite);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OwnProfileIsFilledFromTheAvatarForEmptyOrOwnId()
    {
        // Opening the player's own profile sends no request. The window is filled from the
        // avatar's own properties.
        popUps.ShowUserProfileWindow();
        var window = Profile();
        Assert.Empty(Calls("reqGetFbidInfo"));
        Assert.Equal("1234", Field<Text>(window, "eloText").text);
        Assert.Equal("4", Field<Text>(window, "levelText").text);
        Assert.Equal("Guest", Field<Text>(window, "nameText").text);
        Assert.Equal("7", Field<Text>(window, "winAmountText").text);
        var cards = Field<Image[]>(window, "favoriteCards");
        Assert.Same(new GameResource(0, 1).Icon, cards[0].sprite);
        Assert.Same(new GameResource(1, 2).Icon, cards[1].sprite);

        // A second profile is dropped while one is showing; once closed, an empty id is the player's own.
        popUps.ShowProfileWindow("");
        Assert.Single(popUps.GetComponentsInChildren<FBProfileWindow>());
        window.Close();
        Frames();
        popUps.ShowProfileWindow("");
        Assert.Equal("1234", Field<Text>(Profile(), "eloText").text);
        Assert.Empty(Calls("reqGetFbidInfo"));
        Assert.Empty(Engine.Errors);
    }

    FBScript BindingScript(List<string> binded)
    {
        var go = new GameObject("FBScript");
        // The object stays inactive while the OnBinded listener is added, so a binding made when
        // the script starts is still caught.
        go.SetActive(false);
        var script = go.AddComponent<FBScript>();
        Field<UnityEvent<string>>(script, "OnBinded").AddListener(binded.Add);
        go.SetActive(true);
        return script;
    }

    [Fact]
    public void BindingLogsInAndAsksTheServerToChangeTheFbid()
    {
        // Clearing fbid means no Facebook id is bound yet when the script starts.
        Server.SetProperty(player, "fbid", "");
        var binded = new List<string>();
        var script = BindingScript(binded);
        Assert.Empty(binded);

        script.BindFBAccount();
        // With no current Facebook user, binding sends nothing and raises no event.
        Assert.Empty(binded);
        Assert.Empty(Calls("reqChangeFbid"));

        FB.StandInCurrentUser = "100";
        script.BindFBAccount();
        // Once a user is logged in, binding requests the change to that id and raises OnBinded
        // with it.
        Assert.Equal("100", Calls("reqChangeFbid").Single().Args[0]);
        Assert.Equal(new[] { "100" }, binded);
    }

    [Fact]
    public void AlreadyLoggedInWithTheSameIdIsBindedAtStart()
    {
        FB.StandInCurrentUser = "100";
        FB.LogInWithReadPermissions();
        var binded = new List<string>();
        var script = BindingScript(binded);
        // Already logged in as the player's own fbid, the script raises OnBinded as soon as it
        // starts.
        Assert.Equal(new[] { "100" }, binded);

        script.BindFBAccount();
        // Binding again with the same id sends no reqChangeFbid but raises the event once more.
        Assert.Empty(Calls("reqChangeFbid"));
        Assert.Equal(new[] { "100", "100" }, binded);

        Server.SetProperty(player, "fbid", "999");
        // A different fbid on the player means the logged-in user no longer matches, so nothing is
        // bound at start.
        BindingScript(binded = new List<string>());
        Assert.Empty(binded);
    }
}
