/*
 * Covers the lobby's profile header, the nickname window and PopUpManager's queue of start-up
 * windows. PopUps builds the pop-up canvas inactive and fills in its prefab list, so nothing in it
 * starts before the prefabs are in place. Shown then lists only the windows it has instantiated.
 * Tests set the player's properties through LobbyPlayer before calling PopUps, because the windows
 * that open at start depend on them. One example is an empty nickname, which brings up NameWindow.
 */
using System.Collections.Generic;
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The lobby's profile header, the nickname window and the pop-up queue (issue 6, items 1–3).</summary>
public class ProfileTests : GameTest
{
    /// <summary>The pop-up canvas as the lobby scene holds it, with the window prefabs it opens.</summary>
    internal static PopUpManager PopUps(params Window[] more)
    {
        Frames();
        new GameObject("Effect").AddComponent<Effect>();
        var canvas = new GameObject("PopUpCanvas");
        canvas.tag = "PopUpCanvas";
        // Unity delays Awake on a component added to an inactive object, so the fields below are
        // set before PopUpManager wakes.
        canvas.SetActive(false);
        var popUps = canvas.AddComponent<PopUpManager>();
        // The order matters, because index 2 (CardUnlockWindow) and index 4 (FBProfileWindow) are
        // wired by index below.
        Window[] prefabs =
        {
            Prefab<NameWindow>(), Prefab<FreeRoleWindow>(), Prefab<CardUnlockWindow>(), Prefab<RewardWindow>(), Prefab<FBProfileWindow>()
        };
        var favorites = Enumerable.Range(0, 5).Select(i => new GameObject("Favorite").AddComponent<Image>()).ToArray();
        foreach (var image in favorites)
        {
            // The five favorite images become children of the profile prefab and are also assigned
            // as its favoriteCards.
            image.transform.SetParent(prefabs[4].transform, false);
        }
        Engine.SetField(prefabs[4], "favoriteCards", favorites);
        Engine.SetField(prefabs[2], "cardPrefab", Resources.Load<GameObject>("Prefabs/UnlockedCard").AddComponent<Image>());
        // Any extra windows are appended after the five standard ones.
        Engine.SetField(popUps, "prefabs", prefabs.Concat(more).ToArray());
        canvas.SetActive(true);
        return popUps;
    }

    internal static T Prefab<T>() where T : Component
    {
        return Resources.Load<GameObject>("Prefabs/" + typeof(T).Name).AddComponent<T>();
    }

    internal static Window[] Shown(PopUpManager popUps)
    {
        // Unity names instantiated copies with a "(Clone)" suffix, so this keeps opened windows
        // and skips anything else under the canvas.
        return popUps.GetComponentsInChildren<Window>().Where(w => w.name.EndsWith("(Clone)")).ToArray();
    }

    [Fact]
    public void ProfileHeaderShowsThePlayerAndFollowsTheServer()
    {
        var player = LobbyPlayer();
        Frames();
        var info = Put<AvatarInfo>();
        // The coin text is set to "0" first, so reading "500" later shows the header filled it in.
        info.CoinAmount.text = "0";
        Engine.Run(0.6f);
        Assert.Equal("Guest", info.NameText.text);
        Assert.Equal("LEVEL 1", info.LevelText.text);
        Assert.Equal("500", info.CoinAmount.text);
        Assert.Same(Resources.Load<Sprite>("GameResource/Role/1/avatar"), info.UserIcon.sprite);

        Server.SetProperty(player, "nickname", "Bob");
        Server.SetProperty(player, "level", (byte)2);
        Server.SetProperty(player, "mainRole", (byte)3);
        Server.SetProperty(player, "coin", (uint)510);
        Engine.Run(0.25f);
        // The coin count runs from 500 toward 510, so partway through it shows a value strictly
        // between the two, and the full amount once the count has run.
        Assert.InRange(int.Parse(info.CoinAmount.text), 501, 509);
        Engine.Run(0.3f);
        Assert.Equal("510", info.CoinAmount.text);
        // A second amount while the first still counts: the second is the one left.
        Server.SetProperty(player, "coin", (uint)610);
        Engine.Run(0.1f);
        // The value shown mid-count plus one becomes the new target, so the final text must equal
        // that number and not 610.
        uint second = uint.Parse(info.CoinAmount.text) + 1;
        Server.SetProperty(player, "coin", second);
        Engine.Run(0.6f);
        Assert.Equal(second.ToString(), info.CoinAmount.text);
        Assert.Equal("Bob", info.NameText.text);
        Assert.Equal("LEVEL 2", info.LevelText.text);
        Assert.Same(Resources.Load<Sprite>("GameResource/Role/3/avatar"), info.UserIcon.sprite);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NameWindowChecksTheNameAndClosesOnTheServersAnswer()
    {
        var player = LobbyPlayer(("nickname", ""));
        var popUps = PopUps();
        Frames();
        var window = Assert.IsType<NameWindow>(Assert.Single(Shown(popUps)));

        // "1abc" starts with a digit and "abcdefghi" has nine characters. Both get the same
        // message and send no request.
        foreach (var bad in new[] { "1abc", "abcdefghi" })
        {
            window.inputText.text = bad;
            window.OnConfirm();
            Assert.Equal("名稱需中英數2~8個字，且首字不為數字。", window.stateText.text);
        }
        Assert.Empty(Calls("reqChangeNickname"));

        window.inputText.text = "Ann";
        window.OnConfirm();
        Assert.Equal("等待伺服器確認", window.stateText.text);
        Assert.Equal(new object[] { "Ann" }, Assert.Single(Calls("reqChangeNickname")).Args);
        Frames();
        // Sending the name does not close the window; it closes only after the server sets the
        // nickname.
        Assert.True(window != null);

        Server.SetProperty(player, "nickname", "Ann");
        Frames(2);
        Assert.True(window == null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StartPopUpsOpenOneAfterAnother()
    {
        var unlock = new List<object> { new Dictionary<string, object> { { "type", (byte)0 }, { "id", (byte)4 }, { "amount", (ushort)1 } } };
        // The stored update time is "1", not the player's own update time, so the free roles count
        // as new and their window is due.
        PlayerPrefs.SetString("FreeRolesUpdateTime", "1");
        LobbyPlayer(("nickname", ""), ("freeRoles", new List<object> { (byte)2 }), ("unlockCards", unlock));
        var popUps = PopUps();
        Frames();

        var order = new List<System.Type>();
        for (int i = 0; i < 3; i++)
        {
            // Exactly one window is active each round, since the others are queued or covered.
            var window = Assert.Single(Shown(popUps), w => w.gameObject.activeSelf);
            order.Add(window.GetType());
            if (window is CardUnlockWindow)
            {
                Assert.Contains("分身", window.GetComponentsInChildren<Text>().Select(t => t.text));
            }
            if (window is FreeRoleWindow free)
            {
                // The free-role window is closed through its OK button and the others through
                // Close. The half second lets each close finish.
                free.OnOkButtonClick();
            }
            else
            {
                window.Close();
            }
            Engine.Run(0.5f);
        }
        // The unlock-cards window covers the name window, which comes back when it closes; the
        // free-role window waits behind the name window.
        Assert.Equal(new[] { typeof(CardUnlockWindow), typeof(NameWindow), typeof(FreeRoleWindow) }, order);
        Assert.Empty(Shown(popUps));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FreeRolesShowOnlyForANewUpdateTime()
    {
        var player = LobbyPlayer(("freeRoles", new List<object> { (byte)2 }));
        // With the stored time equal to the player's, and the nickname not empty, no window opens
        // at all.
        PlayerPrefs.SetString("FreeRolesUpdateTime", player.FreeRolesUpdateTime.ToString());
        var popUps = PopUps();
        Frames();
        Assert.Empty(Shown(popUps));
    }

    [Fact]
    public void ChestRewardCoversAWindowThatComesBackWhenItCloses()
    {
        var player = LobbyPlayer(("nickname", ""));
        var popUps = PopUps();
        Frames();
        var nameWindow = Assert.Single(Shown(popUps));

        var coins = new Dictionary<string, object> { { "type", (byte)10 }, { "id", (byte)0 }, { "amount", (ushort)50 } };
        Server.Call(player, "OnOpenChest", new List<object> { coins });
        Frames();
        // The reward window hides the name window beneath it and names the coin reward.
        var reward = Assert.IsType<RewardWindow>(Assert.Single(Shown(popUps), w => w.gameObject.activeSelf));
        Assert.False(nameWindow.gameObject.activeSelf);
        Assert.Equal("金幣", reward.rewardName.text);

        reward.ShowNextReward();
        Frames();
        Assert.True(reward == null);
        Assert.True(nameWindow.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ProfileOpensOnlyWhenNoWindowIsOpen()
    {
        LobbyPlayer(("nickname", ""));
        var popUps = PopUps();
        Frames();
        // While the name window is open, the profile request opens nothing new. After that window
        // closes, the same request opens FBProfileWindow.
        popUps.ShowUserProfileWindow();
        Assert.IsType<NameWindow>(Assert.Single(Shown(popUps)));

        Shown(popUps)[0].Close();
        Frames();
        popUps.ShowUserProfileWindow();
        Assert.IsType<FBProfileWindow>(Assert.Single(Shown(popUps)));
        Assert.Empty(Engine.Errors);
    }
}
