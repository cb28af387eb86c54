/*
 * Drives one card slot in the card shop, which is either a coin purchase or a card exchange
 * depending on purchaseType. SetShopItem links the slot to the player's matching owned card, lets
 * the base class store the item and index, and then the overrides draw price and upgrade progress.
 * KBEngine events keep it current: an OnTrade event for the same shop type and index reloads the
 * item, and a card refresh event redraws progress for the linked card. Transaction checks stock,
 * coins, card level and exchange materials locally before asking the server to trade.
 */
using KBEngine;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ProductCardUI : ProductUI
{
    [Header("Product Appearance")]
    public Image rarityImage;
    public Image amountImage;
    public Text amountText;
    public Image priceImage;

    [Header("Sprites Prefabs")]
    public Sprite DisableSprite;
    public Sprite SoldOutSprite;
    public Sprite PriceSprite;

    public Card KBCard { get; private set; }

    void Awake()
    {
        // Registered in Awake and dropped only in OnDestroy, so the slot keeps receiving these
        // events while it is inactive.
        KBEngine.Event.registerOut("OnTrade", this, "TradeEvent");
        KBEngine.Event.registerOut("RefreshCardEvent", this, "RefreshCardEvent");
    }
    private void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    private void TradeEvent(ShopAvatar.ShopType shopType, byte index, ShopItem shopItem)
    {
        // Every slot receives every trade event, so both the shop type and the slot index must
        // match before the new item is applied.
        if (shopType == purchaseType && index == this.index)
            SetShopItem(shopItem, index);
    }

    private void RefreshCardEvent(Card card)
    {
        // Only the card linked to this slot triggers a redraw.
        if(this.KBCard == card)
            RefreshCard();
    }

    private void FindAndSetCard(ShopItem shopItem)
    {
        LobbyAvatar lobbyAvatar = KBEngineApp.app.player() as LobbyAvatar;
        // Links the shop slot to the player's owned card of the same resource type and id; KBCard
        // stays null when the player has none, and the slot then shows the card as locked.
        this.KBCard = lobbyAvatar.Cards.Find(c => c.resource.type.ToString() == shopItem.productResource.type.ToString()
                                                  && c.resource.id == shopItem.productResource.id);
    }

    public override void SetShopItem(ShopItem shopItem, int index)
    {
        // Linked first so that RefreshCard below sees the card for the new item.
        this.FindAndSetCard(shopItem);
        base.SetShopItem(shopItem, index);

        this.RefreshCard();
    }

    /// <summary>
    /// Does not call the base version; it sets icon, rarity and price label itself, and updates
    /// coinPrice only for coin purchases.
    /// </summary>
    protected override void RefreshProduct()
    {
        imageIcon.sprite = shopItem.productResource.Icon;
        rarityImage.sprite = shopItem.productResource.RarityIcon;

        // A remainder of zero or less means sold out: the price label is hidden and the sold-out
        // sprite is shown.
        if (shopItem.remainder > 0)
        {
            if (purchaseType == ShopAvatar.ShopType.BuyCard)
            {
                this.priceText.gameObject.SetActive(true);
                // For coin purchases the shown and checked price is the Coin requirement;
                // FirstOrDefault assumes such a requirement exists.
                var result = shopItem.requires.FirstOrDefault<ShopItem.Require>(r => r.requireResource.type == GameResource.Type.Coin).requireAmount;
                // Stored so Transaction can compare it with the player's coins.
                this.coinPrice = result;
                this.priceText.text = result.ToString();
            }
            else
            {
                this.priceText.text = "交換";
            }
        }
        else
        {
            this.priceText.gameObject.SetActive(false);
        }

        this.priceImage.sprite = shopItem.remainder > 0 ? PriceSprite : SoldOutSprite;
    }

    public override void Transaction()
    {
        ShopAvatar shopAvatar = KBEngineApp.app.player() as ShopAvatar;
        LobbyAvatar lobbyAvatar = KBEngineApp.app.player() as LobbyAvatar;

        var isEnough = true;
        // Exchange slots need each Spell or Item requirement covered by an owned card of that
        // resource with at least the required amount, e.g. requiring 5 while owning 3 fails; other
        // requirement types are not checked here.
        if (purchaseType == ShopAvatar.ShopType.ExchangeCard)
        {
            for (int i = 0; i < shopItem.requires.Length; i++)
            {
                var require = shopItem.requires[i];
                if (require.requireResource.type == GameResource.Type.Spell
                    || require.requireResource.type == GameResource.Type.Item)
                {
                    var ownedCard = lobbyAvatar.Cards.Find(card => card.resource == require.requireResource);
                    if (ownedCard == null || ownedCard.amount < require.requireAmount)
                    {
                        isEnough = false;
                    }
                }
            }
        }

        // Checks run in this order and only the first failing one is prompted; the server request
        // is sent only when all of them pass.
        if (shopItem.remainder <= 0)
            KBEngine.Event.fireOut( "ShowPrompt", "該卡片已售完!");
        else if (lobbyAvatar.Coin < coinPrice)
            KBEngine.Event.fireOut( "ShowPrompt", "金幣不足!");
        else if (this.KBCard != null && this.KBCard.upgradeCost == null)
            KBEngine.Event.fireOut( "ShowPrompt", "卡片已滿級!");
        else if(!isEnough)
            KBEngine.Event.fireOut( "ShowPrompt", "卡片不足,無法交換!!");
        else
            shopAvatar.ReqTrade(purchaseType, Convert.ToByte(index));
    }

    private void RefreshCard()
    {
        // Three states: an unowned card shows an empty bar, an upgradable card shows progress
        // toward its upgrade cost, and a card with no upgrade cost shows a full bar.
        if (this.KBCard == null)
        {
            amountImage.fillAmount = 0f;
            amountText.text = "未解鎖";
        }
        else if (this.KBCard.upgradeCost != null)
        {
            // For example, 3 owned against an upgrade cost of 10 fills 0.3 of the bar and reads 3
            // / 10; the float cast keeps integer division from giving 0.
            amountImage.fillAmount = (float)this.KBCard.amount / this.KBCard.upgradeCost.amount;
            amountText.text = this.KBCard.amount + " / " + this.KBCard.upgradeCost.amount;
        }
        else
        {
            amountImage.fillAmount = 1f;
            amountText.text = "Max";
        }
        
        amountText.font = Resources.Load<Font>("Fonts/Digitalt");
    }

    public override void LongPressEvent()
    {
        // A card the player does not own yet has no details to show.
        if (this.KBCard != null)
            GameObject.FindGameObjectWithTag("PopUpCanvas")
                .GetComponent<PopUpManager>()
                .ShowWindow<CardWindow, Card>(this.KBCard);
    }

    public override void ClickEvent()
    {
        // A card the player does not own yet has no details to show.
        if (this.KBCard != null)
            GameObject.FindGameObjectWithTag("PopUpCanvas")
                .GetComponent<PopUpManager>()
                .ShowWindow<CardWindow, Card>(this.KBCard);
    }
}
