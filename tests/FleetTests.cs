/*
 * Tests the lobby buttons for the free and merchant fleets and the chest cooldown window they
 * open. Fleet puts a fleet on the player that started now and ends secondsLeft from now; a
 * negative value makes it already due. Tests move ServerTime forward and run the engine a little
 * over a second so the countdown texts refresh. They then read the private Text and Button fields
 * by name.
 */
using System.Collections.Generic;
using KBEngine;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class FleetTests : GameTest
{
    static Dictionary<string, object> Fleet(byte id, byte chest, double secondsLeft, byte keys = 0, byte ads = 2)
    {
        // A negative secondsLeft puts the end time in the past. The merchant tests use -1 to make
        // a fleet due at once.
        var fleet = LobbyData.Fleet(id, chest, ServerTime.Tick, ServerTime.Tick + secondsLeft);
        fleet["keyAmount"] = keys;
        fleet["adAmount"] = ads;
        return fleet;
    }

    static string Text(Component owner, string field)
    {
        // Reads a private field by name and casts it to Text; the cast throws if the field holds
        // anything else.
        return ((Text)Field<object>(owner, field)).text;
    }

    static void Click(IPointerClickHandler target)
    {
        target.OnPointerClick(new PointerEventData(null));
        Frames();
    }

    /// <summary>The pop-ups with a ChestCooldownWindow prefab whose guaranteed-grade rows sit in a block as laid out.</summary>
    static void CooldownPopUps()
    {
        ShopTests.PopUps(typeof(ChestCooldownWindow));
        // The fields are written onto the loaded prefab, before any window is opened from it.
        var prefab = Resources.Load<GameObject>("Windows/ChestCooldownWindow").GetComponent<ChestCooldownWindow>();
        var rows = new GameObject("Rows").transform;
        rows.SetParent(new GameObject("Block").transform, false);
        rows.parent.SetParent(prefab.transform, false);
        // Each guaranteed-grade text sits in its own row under the shared Rows and Block objects.
        // The window can therefore hide a single row or the whole block, and the tests check both.
        foreach (var field in new[] { "bottomRarity2Card", "bottomRarity3Card" })
        {
            var row = new GameObject(field + "Row").transform;
            row.SetParent(rows, false);
            var text = new GameObject(field).AddComponent<Text>();
            text.transform.SetParent(row, false);
            Engine.SetField(prefab, field, text);
        }
    }

    static ChestCooldownWindow Cooldown()
    {
        return ShopTests.Open<ChestCooldownWindow>();
    }

    [Fact]
    public void FreeFleetCountsDownOpensWhenDueAndAsksForItsChest()
    {
        var player = LobbyPlayer(("freeFleet", Fleet(1, 1, 3690)));
        CooldownPopUps();
        var ui = Put<FreeFleetUI>();
        Frames();
        // 3690 s shows as one hour one minute; the leftover 30 s are not shown.
        Assert.Equal("1小時1分鐘", Text(ui, "timeText"));
        Click(ui);
        Cooldown().Close();
        // Clicking before the fleet is due opens the cooldown window and sends no request.
        Assert.Empty(Calls("reqFreeFleet"));

        // One second past the end time. The following 1.1 s run lets the text switch to the open
        // label.
        ServerTime.SetTime(ServerTime.Tick + 3691);
        Engine.Run(1.1f);
        Assert.Equal("打開!", Text(ui, "timeText"));
        Click(ui);
        Assert.Single(Calls("reqFreeFleet"));

        Server.SetProperty(player, "freeFleet", Fleet(1, 1, 7290));
        Frames();
        // A reply with a new fleet restarts the countdown: 7290 s shows as two hours one minute.
        Assert.Equal("2小時1分鐘", Text(ui, "timeText"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MerchantFleetShowsKeysWhenDueAndOpensOnlyWithEnoughKeys()
    {
        var player = LobbyPlayer(("merchantFleet", Fleet(2, 5, 3690)));
        CooldownPopUps();
        var ui = Put<ExpeditionaryFleetUI>();
        Frames();
        Assert.Equal("1小時1分鐘", Text(ui, "timeText"));

        Server.SetProperty(player, "merchantFleet", Fleet(2, 5, -1, keys: 1));
        Frames();
        // A due merchant fleet shows its keys against the 3 needed. With 1 key a click only opens
        // the cooldown window, while 5 keys send the request.
        Assert.Equal("1/3", Text(ui, "timeText"));
        Click(ui);
        Cooldown().Close();
        Assert.Empty(Calls("reqMerchantFleet"));

        Server.SetProperty(player, "merchantFleet", Fleet(2, 5, -1, keys: 5));
        Frames();
        Assert.Equal("打開!", Text(ui, "timeText"));
        Click(ui);
        Assert.Single(Calls("reqMerchantFleet"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CooldownWindowShowsTheFreeChestAndAWatchedAdSpeedsItUp()
    {
        var player = LobbyPlayer(("freeFleet", Fleet(1, 1, 3690)));
        CooldownPopUps();
        Click(Put<FreeFleetUI>());
        var window = Cooldown();
        var adButton = (Button)Field<object>(window, "adButton");
        Assert.Equal(("免費商船", "x4", "1小時1分鐘", "觀看廣告免費加速30分鐘!"),
            (Text(window, "fleetName"), Text(window, "totalCard"), Text(window, "timeText"), Text(window, "hintText")));
        // The free chest hides its rarity-2 row.
        Assert.False(((Text)Field<object>(window, "bottomRarity2Card")).gameObject.activeInHierarchy);
        Assert.True(adButton.gameObject.activeSelf);

        window.ShowAdervertise();
        Assert.Single(Calls("reqFreeFleetAd"));
        Assert.Empty(Calls("reqMerchantFleetAd"));
        // The reply cuts the wait to 1800.5 s and leaves no ads. The hint changes and the ad
        // button hides.
        Server.SetProperty(player, "freeFleet", Fleet(1, 1, 1800.5, ads: 0));
        Frames();
        Assert.Equal("免費加速次數已用盡!", Text(window, "hintText"));
        Assert.False(adButton.gameObject.activeSelf);

        ServerTime.SetTime(ServerTime.Tick + 1801);
        Engine.Run(1.1f);
        Assert.Equal("完成!", Text(window, "hintText"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CooldownWindowOfTheMerchantFleetAsksItsAdAndShowsKeysWhenDone()
    {
        var player = LobbyPlayer(("merchantFleet", Fleet(2, 5, 3690)));
        CooldownPopUps();
        Click(Put<ExpeditionaryFleetUI>());
        var window = Cooldown();
        var super = (Text)Field<object>(window, "bottomRarity3Card");
        Assert.Equal(("小型商船", "x30", "x3", "1小時1分鐘"),
            (Text(window, "fleetName"), Text(window, "totalCard"), Text(window, "bottomRarity2Card"), Text(window, "timeText")));
        // The merchant chest keeps the block of rows visible but hides its rarity-3 row.
        Assert.True(super.transform.parent.parent.gameObject.activeInHierarchy);
        Assert.False(super.gameObject.activeInHierarchy);

        window.ShowAdervertise();
        Assert.Single(Calls("reqMerchantFleetAd"));
        // The ad has been shown exactly once.
        Assert.Equal(1, Advertisement.StandInShownCount);

        ServerTime.SetTime(ServerTime.Tick + 3691);
        Engine.Run(1.1f);
        // When the wait ends the merchant window shows the key hint and the count. Fleet's default
        // keyAmount of 0 gives "0/3".
        Assert.Equal(("對戰中累計5分可兌換箱子!", "0/3"), (Text(window, "hintText"), Text(window, "timeText")));
        Assert.False(((Button)Field<object>(window, "adButton")).gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }
}
