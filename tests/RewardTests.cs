/*
 * Covers RewardWindow showing a chest's rewards one at a time through PopUpManager. xUnit builds a
 * new instance per test, so the constructor prepares each test's own player, prefab and canvas.
 * The prefab sits under an inactive Assets object, so it never runs itself and works only as the
 * template PopUpManager instantiates. OpenChest sends OnOpenChest and returns the window found
 * under the canvas, or null when none was made.
 */
using System.Collections.Generic;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 7, job 6: a chest's rewards shown one by one by RewardWindow through PopUpManager.</summary>
public class RewardTests : GameTest
{
    LobbyAvatar player;
    PopUpManager popUps;

    public RewardTests()
    {
        // Item 12 is purple and at its top level 3, so it has no upgrade cost.
        var cards = new List<object> { LobbyData.Card(0, 1, 1, 1, 1), LobbyData.Card(0, 12, 3, 4, 2) };
        player = LobbyPlayer(("cards", cards));
        Put<Effect>();

        // The window prefab, kept out of play like a prefab asset.
        var assets = new GameObject("Assets");
        // Keeping the parent inactive stops the template's own components from starting.
        assets.SetActive(false);
        var prefab = new GameObject("RewardWindow");
        prefab.transform.SetParent(assets.transform, false);
        new GameObject("Window").transform.SetParent(prefab.transform, false);
        prefab.AddComponent<Animator>();
        prefab.AddComponent<AudioSource>();
        var window = prefab.AddComponent<RewardWindow>();
        // A Label text is placed under rewardType.
        new GameObject("Label").AddComponent<Text>().transform.SetParent(window.rewardType.transform, false);

        var canvas = new GameObject("PopUpCanvas");
        // The canvas starts inactive so the prefab list is in place before PopUpManager wakes.
        canvas.SetActive(false);
        popUps = canvas.AddComponent<PopUpManager>();
        Engine.SetField(popUps, "prefabs", new Window[] { window });
        canvas.SetActive(true);
        Frames();
    }

    static Dictionary<string, object> Reward(GameResource.Type type, byte id, ushort amount)
    {
        return new Dictionary<string, object> { { "type", (byte)type }, { "id", id }, { "amount", amount } };
    }

    RewardWindow OpenChest(params Dictionary<string, object>[] rewards)
    {
        Server.Call(player, "OnOpenChest", new List<object>(rewards));
        Frames();
        return popUps.GetComponentInChildren<RewardWindow>();
    }

    [Fact]
    public void ChestRewardsShowOneByOneThenTheWindowCloses()
    {
        var window = OpenChest(
            Reward(GameResource.Type.Coin, 0, 100),
            Reward(GameResource.Type.LevelUp, 0, 1),
            Reward(GameResource.Type.Item, 1, 3),
            Reward(GameResource.Type.Chest, 1, 1),
            Reward(GameResource.Type.Item, 12, 2));

        Assert.NotNull(window);
        Frames(30);
        Assert.Equal("金幣", window.rewardName.text);
        Assert.Equal("+100", window.rewardAmount.text);
        // Five rewards were sent, but LevelUp and Chest are not shown, so after the coin two
        // rewards remain. The bar shows the player's 500 coins plus the 100.
        Assert.Equal("2", window.rewardRemain.text);
        Assert.Equal("600", window.barText.text);

        window.ShowNextReward();
        // Right after the switch the bar text reads "1", and after 30 frames it reads "4/2" with a
        // full bar, so it counts up to the card's new total.
        Assert.Equal("1", window.barText.text);
        Frames(30);
        Assert.Equal("炸彈", window.rewardName.text);
        Assert.Equal("+3", window.rewardAmount.text);
        Assert.Equal("1", window.rewardRemain.text);
        Assert.Equal("4/2", window.barText.text);
        Assert.Equal(1f, window.bar.fillAmount);
        Assert.Equal(" Level 1", window.rewardLevel.text);

        window.ShowNextReward();
        Frames(30);
        Assert.Equal("烏雲", window.rewardName.text);
        Assert.Equal("0", window.rewardRemain.text);
        // Item 12 is at its top level, so the bar reads MAX and is full.
        Assert.Equal("MAX", window.barText.text);
        Assert.Equal(1f, window.bar.fillAmount);
        Assert.Equal(" Level 3", window.rewardLevel.text);

        window.ShowNextReward();
        Frames();
        // Moving past the last shown reward destroys the window.
        Assert.True(window == null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AChestOfOnlyLevelUpAndChestRewardsClosesAtOnce()
    {
        // An empty chest makes no window at all.
        Assert.Null(OpenChest());
        // A chest with only unshown reward types makes a window that is gone by the next frame.
        var window = OpenChest(Reward(GameResource.Type.LevelUp, 0, 1), Reward(GameResource.Type.Chest, 1, 1));
        Frames();
        Assert.True(window == null);
        Assert.Empty(Engine.Errors);
    }
}
