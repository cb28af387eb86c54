/*
 * Drives the lobby shop's UI against a scripted server. Card, exchange, role, coin and chest slots
 * are built with Put and fed the player's shop lists. The tests then check the text, sprites and
 * prompts the slots show, and the reqTrade and reqReceipt calls they send. Server calls such as
 * OnTrade and OnUpdateCard, and property changes, play the server's answers, and each is followed
 * by Frames so the UI can catch up. PopUps and Open serve the window tests, and Require and
 * Exchange build exchange items with their card costs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>The lobby's pop-up canvas with these window prefabs, started.</summary>
    internal static PopUpManager PopUps(params Type[] windows)
    {
        // The canvas stays inactive until the prefabs field is set. Unity holds back a component's
        // start-up on an inactive object, so PopUpManager starts with its prefabs already in
        // place.
        var canvas = new GameObject("PopUpCanvas") { tag = "PopUpCanvas" };
        canvas.SetActive(false);
        var popUps = canvas.AddComponent<PopUpManager>();
        // Each window type is added as a component onto the prefab loaded from Windows/ plus the
        // class name, so every prefab must be named after its window class.
        Engine.SetField(popUps, "prefabs", windows.Select(t => (Window)Resources.Load<GameObject>("Windows/" + t.Name).AddComponent(t)).ToArray());
        canvas.SetActive(true);
        Put<Effect>();
        Frames();
        return popUps;
    }

    internal static T Open<T>() where T : Window
    {
        // Single throws when none or more than one window of the type exists, so each call also
        // checks that the earlier window was closed.
        return UnityEngine.Object.FindObjectsOfType<T>().Single();
    }

    /// <summary>The prompts Effect shows.</summary>
    internal static List<string> Prompts()
    {
        // Gathers every Text in the scene, not only those Effect shows, so callers check with
        // Contains.
        return UnityEngine.Object.FindObjectsOfType<Text>().Select(t => t.text).ToList();
    }

    static Dictionary<string, object> Require(byte type, byte id, ushort amount)
    {
        return new Dictionary<string, object> { { "requireType", type }, { "requireId", id }, { "requireAmount", amount } };
    }

    static ProductCardUI CardSlot(ShopAvatar.ShopType type = ShopAvatar.ShopType.BuyCard)
    {
        var slot = Put<ProductCardUI>();
        slot.purchaseType = type;
        return slot;
    }

    [Fact]
    public void CardShopFillsItsSlotsAndAsksForRestockWhenDue()
    {
        // The buy items end with remainders 5, 0 and 1, so the second slot is sold out. By their
        // first two arguments the cards held are (0,1), (1,2), (1,1), (0,2) and (1,3), so item
        // (0,3) in the third slot is not owned. The update time lies 3750 seconds ahead.
        var player = LobbyPlayer(("buyCardList", new List<object> { LobbyData.ShopItem(0, 1, 1, 20, 5), LobbyData.ShopItem(1, 2, 1, 30, 0), LobbyData.ShopItem(0, 3, 1, 40, 1) }),
            ("cardShopUpdateTime", ServerTime.Tick + 3750), ("exchangeCardList", new List<object> { Exchange(1) }),
            ("cards", new List<object> { LobbyData.Card(0, 1, 1, 0, 1), LobbyData.Card(1, 2, 1, 0, 2), LobbyData.Card(1, 1, 1, 3, 3),
                LobbyData.Card(0, 2, 1, 1, 4), LobbyData.Card(1, 3, 1, 0, 5) }));
        Put<Effect>();
        var slots = new[] { CardSlot(), CardSlot(), CardSlot() };
        var exchange = CardSlot(ShopAvatar.ShopType.ExchangeCard);
        var shop = Put<CardShop>();
        Engine.SetField(shop, "CardProduct", slots);
        Engine.SetField(shop, "ExchangeProduct", new[] { exchange });
        Frames();

        Assert.Equal("20", slots[0].priceText.text);
        Assert.True(slots[0].priceText.gameObject.activeSelf);
        Assert.Same(slots[0].PriceSprite, slots[0].priceImage.sprite);
        // player.Cards[0] is card (0,1), the same card as the first buy item, so its icon fills
        // the slot.
        Assert.Same(player.Cards[0].resource.Icon, slots[0].imageIcon.sprite);
        Assert.Equal("White", slots[0].rarityImage.sprite.name);
        Assert.Equal("0 / 2", slots[0].amountText.text);
        Assert.False(slots[1].priceText.gameObject.activeSelf);
        Assert.Same(slots[1].SoldOutSprite, slots[1].priceImage.sprite);
        // A card the player does not own yet shows as locked.
        Assert.Equal("未解鎖", slots[2].amountText.text);
        Assert.Equal("White", slots[2].rarityImage.sprite.name);
        // 3750 seconds is 62.5 minutes. It shows as 1 and 2 in the text, so the half minute is
        // dropped.
        Assert.Equal("1小時2分鐘後更新", shop.RefreshTimeText.text);
        // The update time is still ahead, so no restock is asked for yet.
        Assert.Empty(Calls("reqUpdateCardShop"));

        // Putting the update time a second in the past makes the restock due, and the 1.1-second
        // run gives the shop that much play time to send the request.
        Server.SetProperty(player, "cardShopUpdateTime", ServerTime.Tick - 1);
        Engine.Run(1.1f);
        Assert.NotEmpty(Calls("reqUpdateCardShop"));

        // The exchange slot: 隱身 for 加速 x3 and 飛鏢 x2, checked against the player's cards.
        Assert.Equal("交換", exchange.priceText.text);
        // The exchange item is card (1,3), which is player.Cards[4].
        Assert.Same(player.Cards[4].resource.Icon, exchange.imageIcon.sprite);
        // The player holds 3 of card (1,1), which meets the first requirement, but only 1 of card
        // (0,2) where 2 are needed. The trade is refused with a prompt and no request.
        exchange.Transaction();
        Frames();
        Assert.Contains("卡片不足,無法交換!!", Prompts());
        Assert.Empty(Calls("reqTrade"));
        // Raising card (0,2) to 2 meets both requirements. The next Transaction therefore sends
        // reqTrade with 2 for an exchange and slot index 0.
        Server.Call(player, "OnUpdateCard", LobbyData.Card(0, 2, 1, 2, 4));
        exchange.Transaction();
        Assert.Equal(new object[] { (byte)2, (byte)0 }, Calls("reqTrade").Single().Args);
        // The answer carries the item with remainder 0, which turns the slot to sold out.
        Server.Call(player, "OnTrade", (byte)2, (byte)0, Exchange(0));
        Frames();
        Assert.Same(exchange.SoldOutSprite, exchange.priceImage.sprite);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Builds the exchange item for card (1,3) at price 0, costing 3 of card (1,1) and 2 of card
    /// (0,2). The remainder decides whether the slot shows as sold out.
    /// </summary>
    static Dictionary<string, object> Exchange(sbyte remainder)
    {
        var item = LobbyData.ShopItem(1, 3, 1, 0, remainder);
        item["require"] = new List<object> { Require(1, 1, 3), Require(0, 2, 2) };
        return item;
    }

    [Fact]
    public void CardTransactionChecksSoldOutCoinsAndTopLevelInOrder()
    {
        // Remainder 0 and 10 coins against a price of 20 fail two checks at once. The sold-out
        // prompt is the one the test expects.
        var player = LobbyPlayer(("coin", (uint)10), ("buyCardList", new List<object> { LobbyData.ShopItem(0, 1, 1, 20, 0) }));
        Put<Effect>();
        var slot = CardSlot();
        // Binds the slot directly to item 0, with no CardShop to fill it.
        slot.SetShopItem(player.TradeList[ShopAvatar.ShopType.BuyCard][0], 0);
        slot.Transaction();
        Frames();
        Assert.Contains("該卡片已售完!", Prompts());

        // OnTrade restocks slot 0 with remainder 3, which leaves only the coin shortfall of 10
        // against 20.
        Server.Call(player, "OnTrade", (byte)1, (byte)0, LobbyData.ShopItem(0, 1, 1, 20, 3));
        Frames();
        Assert.Equal("20", slot.priceText.text);
        slot.Transaction();
        Frames();
        Assert.Contains("金幣不足!", Prompts());

        // 500 coins pass the price check. Raising card (0,1) to level 9 makes the slot show Max,
        // so only the top-level check is left to refuse.
        Server.SetProperty(player, "coin", (uint)500);
        Server.Call(player, "OnUpdateCard", LobbyData.Card(0, 1, 9, 2, 1));
        Frames();
        Assert.Equal("Max", slot.amountText.text);
        slot.Transaction();
        Frames();
        Assert.Contains("卡片已滿級!", Prompts());
        // None of the three refusals sent a trade.
        Assert.Empty(Calls("reqTrade"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CardSlotOpensCardWindowAndBuyWindowBuysThenGivesWayToRewards()
    {
        var player = LobbyPlayer();
        var popUps = PopUps(typeof(CardWindow), typeof(CardBuyWindow), typeof(RewardWindow));
        var slot = CardSlot();
        slot.SetShopItem(player.TradeList[ShopAvatar.ShopType.BuyCard][0], 0);

        // A click opens the card's CardWindow, and so does holding the pointer down for 0.4
        // seconds and then letting go. Each window is closed before the next check because Open
        // expects exactly one.
        slot.OnPointerClick(new PointerEventData(null));
        Frames();
        Open<CardWindow>().Close();
        slot.OnPointerDown(new PointerEventData(null));
        Engine.Run(0.4f);
        slot.OnPointerUp(new PointerEventData(null));
        Open<CardWindow>().Close();
        Frames();

        // The buy window copies price and name from the slot, and its button sends reqTrade with 1
        // for a card buy and slot index 0.
        popUps.ShowCardBuyWindow(slot);
        var window = Open<CardBuyWindow>();
        Assert.Equal("20", ((Text)Field<object>(window, "priceText")).text);
        Assert.Equal("炸彈", ((Text)Field<object>(window, "nameText")).text);
        ((Button)Field<object>(window, "buyButton")).onClick.Invoke();
        Assert.Equal(new object[] { (byte)1, (byte)0 }, Calls("reqTrade").Single().Args);

        // A one-reward OnOpenChest closes the buy window and opens a RewardWindow with the
        // reward's name.
        Server.Call(player, "OnOpenChest", new List<object> { new Dictionary<string, object> { { "type", (byte)0 }, { "id", (byte)1 }, { "amount", (ushort)1 } } });
        Frames(2);
        // The comparison with null uses Unity's check, which is true once the window object is
        // destroyed.
        Assert.True(window == null);
        Assert.Equal("炸彈", Open<RewardWindow>().rewardName.text);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Builds a slot for the given role index and price. The price text is written here as well as
    /// coinPrice.
    /// </summary>
    static ProductRoleUI RoleSlot(int role, int price)
    {
        var slot = Put<ProductRoleUI>();
        slot.index = role;
        slot.coinPrice = price;
        slot.priceText.text = price.ToString();
        return slot;
    }

    [Fact]
    public void RoleShopShowsOwnedRolesAndTradesOnlyAffordableNewOnes()
    {
        // The default lobby player owns role 1 but not role 2. So the owned slot shows the
        // sold-out sprite and hides its price, while the other slot shows its price.
        var player = LobbyPlayer(("coin", (uint)100));
        Put<Effect>();
        var owned = RoleSlot(1, 300);
        var other = RoleSlot(2, 300);
        Frames();
        Assert.Same(owned.SoldOutSprite, owned.priceImage.sprite);
        Assert.False(owned.priceText.gameObject.activeSelf);
        Assert.Same(other.PriceSprite, other.priceImage.sprite);

        // The owned slot is refused as owned even though its coins are also short. The other slot,
        // with 100 coins against 300, gets the coin prompt.
        owned.Transaction();
        Frames();
        Assert.Contains("已擁有該角色!", Prompts());
        other.Transaction();
        Frames();
        Assert.Contains("金幣不足!", Prompts());
        // Exactly 300 coins is enough for a price of 300. The request carries 4 for a role and the
        // role index 2.
        Server.SetProperty(player, "coin", (uint)300);
        other.Transaction();
        Assert.Equal(new object[] { (byte)4, (byte)2 }, Calls("reqTrade").Single().Args);

        // Once the roles list holds role 2, that slot turns sold out as well.
        Server.SetProperty(player, "roles", new List<object> { (byte)1, (byte)2 });
        Frames();
        Assert.Same(other.SoldOutSprite, other.priceImage.sprite);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RoleBuyWindowShowsTheRoleAndItsButtonBuys()
    {
        LobbyPlayer(("coin", (uint)1000));
        var popUps = PopUps(typeof(RoleBuyWindow));
        var slot = RoleSlot(2, 300);
        // Setting role 3's size to 0 in the shared game data, before its slot is built, makes the
        // window show "?" for size.
        GameDefination.GameData.Role[3].size = 0;
        var unknown = RoleSlot(3, 300);
        Frames();

        popUps.ShowRoleBuyWindow(slot);
        var window = Open<RoleBuyWindow>();
        string Text(string field) => ((Text)Field<object>(window, field)).text;
        // Role 2's name, speed, toughness and size come from the game data, and the price comes
        // from the slot.
        Assert.Equal(("大力士", "3", "1", "L", "300"), (Text("nameText"), Text("speedText"), Text("toughnessText"), Text("sizeText"), Text("priceText")));
        // The cd text must equal the EpCost of a CardAttribute built from GetCardData(1, 4), so a
        // change to that card's data moves both sides.
        Assert.Equal(new KBEngine.CardAttribute(1, GameDefination.GameData.GetCardData(1, 4)).EpCost.ToString(), Text("cdText"));
        ((Button)Field<object>(window, "buyButton")).onClick.Invoke();
        Assert.Equal(new object[] { (byte)4, (byte)2 }, Calls("reqTrade").Single().Args);
        window.Close();
        Frames();

        popUps.ShowRoleBuyWindow(unknown);
        Assert.Equal("?", ((Text)Field<object>(Open<RoleBuyWindow>(), "sizeText")).text);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Builds a generic product slot of the given shop type, index, coin price and amount.
    /// </summary>
    static ProductUI Product(ShopAvatar.ShopType type, int index, int price, int amount)
    {
        var product = Put<ProductUI>();
        product.purchaseType = type;
        product.index = index;
        product.coinPrice = price;
        product.amount = amount;
        return product;
    }

    [Fact]
    public void CoinAndChestBuyWindowsShowTheProductAndBuy()
    {
        LobbyPlayer();
        var popUps = PopUps(typeof(CoinBuyWindow), typeof(FleetBuyWindow));
        // For coin product 1, at 30 for 1200 coins, the window copies price, amount and both
        // sprites from the product.
        var coins = Product(ShopAvatar.ShopType.Coin, 1, 30, 1200);
        popUps.ShowCoinBuyWindow(coins);
        var coinWindow = Open<CoinBuyWindow>();
        Assert.Equal("30", ((Text)Field<object>(coinWindow, "priceText")).text);
        Assert.Equal("1200", ((Text)Field<object>(coinWindow, "amountText")).text);
        Assert.Same(coins.provideSprite, ((Image)Field<object>(coinWindow, "provideImage")).sprite);
        Assert.Same(coins.imageIcon.sprite, ((Image)Field<object>(coinWindow, "iconImage")).sprite);
        coinWindow.Close();
        Frames();

        // For chest product 1 at 400, the window's other texts come from the data for that chest.
        // Its button sends reqTrade with 5 and index 1.
        var chest = Product(ShopAvatar.ShopType.Chest, 1, 400, 1);
        popUps.ShowFleetBuyWindow(chest);
        var fleetWindow = Open<FleetBuyWindow>();
        string Text(string field) => ((Text)Field<object>(fleetWindow, field)).text;
        Assert.Equal(("400", "中型商船", "x60", "x12", "2"), (Text("priceText"), Text("fleetName"), Text("totalCard"), Text("bottomRarity2Card"), Text("bottomRarity3Card")));
        ((Button)Field<object>(fleetWindow, "buyButton")).onClick.Invoke();
        Assert.Equal(new object[] { (byte)5, (byte)1 }, Calls("reqTrade").Single().Args);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OnlyReceiptsThatPassAreSentAndStoredOnesAreResentAtShopStart()
    {
        var player = LobbyPlayer();
        var product = Product(ShopAvatar.ShopType.Coin, 1, 30, 1200);
        // A receipt that fails validation is still stored in PlayerPrefs under Transaction: plus
        // the product index, here Transaction:1, but no reqReceipt goes out.
        product.IAPPurchaseComplete(new Product("coin_1", "unpaid"));
        Assert.Equal("unpaid", PlayerPrefs.GetString("Transaction:1"));
        Assert.Empty(Calls("reqReceipt"));

        // Once "paid" is marked valid, a purchase at index 2 sends reqReceipt with the receipt and
        // that index.
        CrossPlatformValidator.StandInMarkValid("paid");
        product.index = 2;
        product.IAPPurchaseComplete(new Product("coin_2", "paid"));
        Assert.Equal(new object[] { "paid", (byte)2 }, Calls("reqReceipt").Single().Args);

        // Calls are cleared so that only what ShopPage sends at start is counted. Only the valid
        // stored receipt is sent again, and Transaction:1 is not.
        Server.Calls.Clear();
        Put<ShopPage>();
        Frames();
        Assert.Equal(new object[] { "paid", (byte)2 }, Calls("reqReceipt").Single().Args);

        // OnRemoveReceipt deletes only the key holding that receipt.
        Server.Call(player, "OnRemoveReceipt", "paid");
        Frames();
        Assert.False(PlayerPrefs.HasKey("Transaction:2"));
        Assert.True(PlayerPrefs.HasKey("Transaction:1"));
        Assert.Empty(Engine.Errors);
    }
}
