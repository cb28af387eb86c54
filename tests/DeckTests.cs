/*
 * Tests the lobby deck page, the card details window and the upgrade flow against the scripted
 * server. Lobby gives the player cards through LobbyData.Card and builds a PopUpManager holding
 * CardWindow and CardUpgradeWindow. It fills the player and popUps fields, so every test calls it
 * first. DeckPage assembles a CardsPage from hand-made CardUI tiles and wires its private
 * transforms, then activates it. Tests drive tiles through the pointer handlers, feed server
 * replies through Server.Call and Server.SetProperty, and check the requests, tile states and
 * texts.
 */
using System.Collections.Generic;
using System.Linq;
using KBEngine;
using Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The deck page, the card details window and card upgrades (issue 6, items 4–5).</summary>
public class DeckTests : GameTest
{
    LobbyAvatar player;
    PopUpManager popUps;

    /// <summary>The lobby with the player holding these cards (type, id, level, amount, slot).</summary>
    void Lobby(params (byte type, byte id, byte level, ushort amount, byte slot)[] cards)
    {
        // The tuple order is type, id, level, amount, slot. Slot 0 leaves a card in the pool,
        // while slots 1 and up place it in the deck in that order.
        var list = cards.Select(c => (object)LobbyData.Card(c.type, c.id, c.level, c.amount, c.slot)).ToList();
        player = LobbyPlayer(("cards", list));
        var cardWindow = ProfileTests.Prefab<CardWindow>();
        var bar = new GameObject("Bar");
        bar.transform.SetParent(cardWindow.transform, false);
        // BarAmount is moved under its own "Bar" object. The unlock test requires both the bar and
        // this parent to become active.
        cardWindow.BarAmount.transform.SetParent(bar.transform, false);
        popUps = ProfileTests.PopUps(cardWindow, ProfileTests.Prefab<CardUpgradeWindow>());
        Frames();
    }

    /// <summary>The deck page: four deck slots, and pool tiles for these cards.</summary>
    (List<CardUI> slots, List<CardUI> pool, CardsPage page) DeckPage(params (int type, int id)[] tiles)
    {
        var root = new GameObject("CardsPage");
        // The root stays inactive while its fields are set, so the CardsPage does not start with
        // null transforms. Unity runs no Awake or OnEnable on an inactive object.
        root.SetActive(false);
        var page = root.AddComponent<CardsPage>();
        // Four tiles tagged "Card Slot" under "Slots". Which cards they show is decided by the
        // page; the swap test shows it follows the player's deck slots.
        var slots = Enumerable.Range(1, 4).Select(i => Tile(root, "Slots", 0, 1, "Card Slot")).ToList();
        var pool = tiles.Select(t => Tile(root, "Pool", t.type, t.id, "Untagged")).ToList();
        Engine.SetField(page, "cardSlotsTransform", root.transform.Find("Slots"));
        Engine.SetField(page, "cardPoolTransform", root.transform.Find("Pool"));
        // Every CardAgent starts hidden. The swap test then expects an agent to appear during a
        // swap and hide again after 0.5 s.
        foreach (var agent in root.GetComponentsInChildren<Lobby.CardAgent>(true))
        {
            agent.gameObject.SetActive(false);
        }
        root.SetActive(true);
        Frames();
        return (slots, pool, page);
    }

    static CardUI Tile(GameObject root, string parent, int type, int id, string tag)
    {
        // For the first tile Find returns null and a new holder is made. Reparenting it again on
        // later calls keeps it under the root.
        var holder = root.transform.Find(parent) ?? new GameObject(parent).transform;
        holder.SetParent(root.transform, false);
        var tile = new GameObject("Card " + type + "/" + id);
        tile.tag = tag;
        tile.transform.SetParent(holder, false);
        var ui = tile.AddComponent<CardUI>();
        ui.CardType = type;
        ui.CardId = id;
        var bar = new GameObject("Bar");
        bar.transform.SetParent(tile.transform, false);
        ui.amountBar.transform.SetParent(bar.transform, false);
        return ui;
    }

    static void Tap(CardUI tile)
    {
        // The handler is called directly, so no EventSystem is needed for the PointerEventData.
        tile.OnPointerClick(new PointerEventData(null));
        Frames();
    }

    static List<string> Prompts()
    {
        // Every Text under the Effect instance, in hierarchy order, which is how the tests read
        // the prompts shown so far.
        return Effect.Instance.GetComponentsInChildren<Text>().Select(t => t.text).ToList();
    }

    static Card CardOf(LobbyAvatar player, int type, int id)
    {
        // Single throws if the player holds no card, or more than one card, with this type and id.
        return player.Cards.Single(c => (int)c.resource.type == type && c.resource.id == id);
    }

    [Fact]
    public void DeckShowsTheCardsAndSwapsThemByTaps()
    {
        Lobby((0, 1, 1, 0, 1), (1, 2, 1, 0, 2), (0, 3, 1, 0, 0));
        var (slots, pool, page) = DeckPage((0, 4), (0, 3), (1, 2), (0, 1));
        Card bomb = CardOf(player, 0, 1), dash = CardOf(player, 1, 2), trap = CardOf(player, 0, 3);
        Assert.Same(bomb, slots[0].KBCard);
        Assert.Same(dash, slots[1].KBCard);
        Assert.Equal("等級 1", slots[0].levelText.text);
        Assert.All(slots.Skip(2), s => Assert.Equal(CardUI.StateType.Locked, s.State));
        // The unowned (0,4) tile is moved to the last of the four pool positions and shows no
        // card. The owned bomb tile is marked Using.
        Assert.Equal(3, pool[0].transform.GetSiblingIndex());
        Assert.Null(pool[0].KBCard);
        Assert.Same(trap, pool[1].KBCard);
        Assert.Equal(CardUI.StateType.Using, pool[3].State);

        Tap(pool[1]);
        Assert.Equal(CardUI.StateType.Selection, pool[1].State);
        Assert.Equal(CardUI.StateType.Shake, slots[0].State);
        Assert.Equal(CardUI.StateType.Shake, slots[1].State);
        Tap(slots[0]);
        // Tapping a pool card first selects it and shakes the deck slots; tapping a slot then
        // sends one reqUseCard, whose first two arguments are trap's type and id.
        Assert.Equal(new object[] { (byte)0, (byte)3, (byte)0, (byte)0, (byte)1, (byte)1 }, Assert.Single(Calls("reqUseCard")).Args);
        var agent = page.GetComponentsInChildren<Lobby.CardAgent>(true).First();
        Assert.True(agent.gameObject.activeSelf);
        // Half a second lets the CardAgent finish and hide before the slots are read. By then trap
        // holds deck slot 1 and bomb has gone back to the pool.
        Engine.Run(0.5f);
        Assert.False(agent.gameObject.activeSelf);
        Assert.Same(trap, slots[0].KBCard);
        Assert.Equal(1, trap.slot);
        Assert.Equal(0, bomb.slot);
        Assert.Equal(CardUI.StateType.None, pool[3].State);

        Tap(slots[0]);
        Tap(slots[1]);
        // Two deck slots tapped in turn swap their cards: dash moves to slot 1 and trap to slot 2.
        Assert.Equal(new object[] { (byte)0, (byte)3, (byte)1, (byte)1, (byte)2, (byte)2 }, Calls("reqUseCard")[1].Args);
        Engine.Run(0.5f);
        Assert.Same(dash, slots[0].KBCard);
        Assert.Same(trap, slots[1].KBCard);
        Assert.Equal(1, dash.slot);
        Assert.Equal(2, trap.slot);
        Assert.Equal(CardUI.StateType.None, slots[0].State);

        // The locked slot's text is set by hand. Tapping the slot shows a prompt built from that
        // text plus a suffix, and sends no new reqUseCard.
        slots[2].amountText.text = "等級3開放";
        Tap(slots[2]);
        Frames();
        Assert.Contains("等級3開放卡片欄位", Prompts());
        Assert.Equal(2, Calls("reqUseCard").Count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HoldingATileOpensTheCardWindowAndANewCardJoinsTheDeck()
    {
        Lobby((0, 1, 1, 0, 1));
        var (slots, pool, page) = DeckPage((0, 4), (0, 1));
        pool[0].OnPointerDown(new PointerEventData(null));
        // 0.2 s of holding opens nothing, while 0.35 s does, so the hold threshold lies between
        // the two.
        Engine.Run(0.2f);
        Assert.Empty(ProfileTests.Shown(popUps));
        Engine.Run(0.15f);
        pool[0].OnPointerUp(new PointerEventData(null));
        var window = Assert.IsType<CardWindow>(Assert.Single(ProfileTests.Shown(popUps)));
        Assert.Equal("分身", window.NameText.text);
        // The unowned card's window shows level 0 and the not-unlocked text in place of an amount.
        Assert.Equal("Level 0", window.LvText.text);
        Assert.Equal("未解鎖", window.AmountText.text);

        var clone = new Dictionary<string, object> { { "type", (byte)0 }, { "id", (byte)4 }, { "level", (byte)1 }, { "amount", (ushort)0 }, { "slot", (byte)0 } };
        Server.Call(player, "OnUpdateCard", clone);
        Frames();
        Assert.Same(CardOf(player, 0, 4), pool[0].KBCard);
        // Once the server adds the card, the tile takes it and moves to the front of the pool.
        Assert.Equal(0, pool[0].transform.GetSiblingIndex());
        Assert.Equal(CardUI.StateType.None, pool[0].State);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CardWindowShowsTheCardAndUpgradesIt()
    {
        Lobby((0, 1, 1, 2, 1));
        popUps.ShowCardWindow(CardOf(player, 0, 1));
        var window = Assert.IsType<CardWindow>(Assert.Single(ProfileTests.Shown(popUps)));
        var rows = window.AttributePanel.GetComponentsInChildren<CardWindowAttribute>().Select(r => r.nameText.text + "=" + r.valueText.text);
        // The attribute rows are compared in sorted order, so the panel may list them in any
        // order.
        Assert.Equal(new[] { "冷卻時間=4", "啟用時間=1秒", "範圍=1", "距離=2" }.OrderBy(r => r), rows.OrderBy(r => r));
        var unlocks = window.AbilityPanel.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t.EndsWith("時解鎖"));
        Assert.Equal(new[] { "等級1時解鎖", "等級4時解鎖", "等級7時解鎖" }, unlocks);
        Assert.Equal("Level 1", window.LvText.text);
        // Amount 2 against the 2 needed for level 1 gives "2 / 2" and a full bar.
        Assert.Equal("2 / 2", window.AmountText.text);
        Assert.Equal(1f, window.BarAmount.fillAmount);

        window.OnUpgradeButtonClick();
        Assert.Equal(new object[] { (byte)0, (byte)1 }, Assert.Single(Calls("reqUpgradeCard")).Args);
        var upgraded = new Dictionary<string, object> { { "type", (byte)0 }, { "id", (byte)1 }, { "level", (byte)2 }, { "amount", (ushort)0 }, { "slot", (byte)1 } };
        Server.Call(player, "OnUpdateCard", upgraded);
        Frames(2);
        Assert.Equal("Level 2", window.LvText.text);
        // After the upgrade reply the window shows amount 0 against 5 needed for level 2. It still
        // shows four attribute rows, counting inactive ones too.
        Assert.Equal("0 / 5", window.AmountText.text);
        Assert.Equal(4, window.AttributePanel.GetComponentsInChildren<CardWindowAttribute>(true).Length);
        // The upgrade window must be the only active one, and it must show the new level.
        var upgrade = Assert.IsType<CardUpgradeWindow>(Assert.Single(ProfileTests.Shown(popUps), w => w.gameObject.activeSelf));
        Assert.Contains("Level 2", upgrade.GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ACardUnlockedWhileItsWindowShowsGetsItsBarAndUpgradeButton()
    {
        Lobby((0, 1, 0, 0, 1));
        popUps.ShowCardWindow(CardOf(player, 0, 1));
        var window = (CardWindow)ProfileTests.Shown(popUps).Single();
        Assert.Equal("未解鎖", window.AmountText.text);
        Assert.False(window.UpgradeButton.gameObject.activeSelf);
        Frames();
        Server.Call(player, "OnUpdateCard", LobbyData.Card(0, 1, 1, 0, 1));
        Frames(2);
        Assert.Equal("0 / 2", window.AmountText.text);
        Assert.True(window.UpgradeButton.gameObject.activeSelf);
        // Both the bar and the "Bar" parent that Lobby added must be active.
        Assert.True(window.BarAmount.gameObject.activeSelf && window.BarAmount.transform.parent.gameObject.activeSelf);
        Assert.Equal(Color.white, window.AmountText.color);
        Assert.NotNull(window.AmountText.GetComponent<Outline>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UpgradeChecksTopLevelThenCardsThenCoins()
    {
        // The cards are a level-9 card and two level-6 cards with 10 and 200 copies, plus a
        // level-1 card with 5 copies.
        Lobby((0, 2, 9, 0, 1), (0, 3, 6, 10, 0), (0, 5, 6, 200, 0), (0, 4, 1, 5, 0));
        foreach (var (id, count) in new[] { (2, 3), (3, 3), (5, 3), (4, 2) })
        {
            popUps.ShowCardWindow(CardOf(player, 0, id));
            var window = (CardWindow)ProfileTests.Shown(popUps).Single();
            Assert.Equal(count, window.AbilityPanel.GetComponentsInChildren<CardWindowAbility>().Length);
            window.OnUpgradeButtonClick();
            // Each window is closed and one frame is run before the next opens, so
            // Shown(...).Single() sees one window at a time.
            window.Close();
            Frames();
        }
        // The first three cards each get one refusal prompt, in order. Only card 4 reaches the
        // server.
        Assert.Equal(new[] { "已達到最高等級!", "卡片數量不足!", "金幣不足!" }, Prompts());
        Assert.Equal(new object[] { (byte)0, (byte)4 }, Assert.Single(Calls("reqUpgradeCard")).Args);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NewUnlockedCardsOpenTheUnlockWindow()
    {
        Lobby((0, 1, 1, 0, 1));
        var unlock = new List<object> { new Dictionary<string, object> { { "type", (byte)1 }, { "id", (byte)3 }, { "amount", (ushort)1 } } };
        // A new unlockCards list with one entry opens the unlock window for that card.
        Server.SetProperty(player, "unlockCards", unlock);
        Frames();
        var window = Assert.IsType<CardUnlockWindow>(Assert.Single(ProfileTests.Shown(popUps)));
        Assert.Contains("隱身", window.GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Empty(Engine.Errors);
    }
}
