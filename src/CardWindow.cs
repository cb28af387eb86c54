/*
 * Shows one card's details and lets the player upgrade it. SetContent rebuilds the window in a
 * fixed order. It first destroys the old attribute and ability rows, then creates one row for each
 * attribute whose value is not zero, then adds ability rows whose count depends on rarity, and
 * last fills the fixed fields, including the level, amount bar and upgrade button. An upgrade
 * click checks three things locally before it asks the player avatar to upgrade.
 * "RefreshCardEvent" is registered in Awake and dropped in OnDestroy. It redraws the window with
 * the card it brings and opens the pop-up manager's upgrade window. The page dots fade to mark the
 * current content page.
 */
using System.Collections.Generic;
using DG.Tweening;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;

public class CardWindow : Window<Card>
{
    /// <summary>
    /// The keys must match CardAttribute's property names, because SetUIattribute looks up each
    /// property by name. A property missing here throws KeyNotFoundException as soon as its value
    /// is not "0".
    /// </summary>
    private static Dictionary<string, string> AttrNameTerms = new Dictionary<string, string>() {
        { "Name" ,"名稱"},
        { "Info","資訊" },
        { "Rarity","稀有度" },
        { "EpCost","冷卻時間" },
        { "Duration","持續時間" },
        { "DelayActive","啟用時間" },
        { "DeployTime","部屬時間" },
        { "Radius","範圍" },
        { "Range","距離" }
    };
    /// <summary>
    /// Each format takes the value's string as {0}. The three time attributes add a unit, so a
    /// Duration of 5 reads "5秒".
    /// </summary>
    private static Dictionary<string, string> AttrValueTerms = new Dictionary<string, string>() {
        { "Name" ,"{0}"},
        { "Info","{0}" },
        { "Rarity","{0}" },
        { "EpCost","{0}" },
        { "Duration","{0}秒" },
        { "DelayActive","{0}秒" },
        { "DeployTime","{0}秒" },
        { "Radius","{0}" },
        { "Range","{0}" }
    };
    /// <summary>
    /// This holds the card last passed to SetContent. OnUpgradeButtonClick reads it, so SetContent
    /// must have run before the button is used.
    /// </summary>
    private Card _card;
    public Text NameText;
    public Text LvText;
    public Text InfoText;
    public Text CostText;
    public Text AmountText;
    public Image RarityImage;
    public Image TypeImage;
    public Image IconImage;
    public Image BarAmount;
    public Button UpgradeButton;
    public Transform AttributePanel;
    public Transform AbilityPanel;

    /// <summary>
    /// These are page indicators. OnContentPageChange's index is matched against each dot's
    /// position in this array.
    /// </summary>
    [SerializeField] private Image[] dots;

    [Header("Prefabs")]
    public Sprite ItemTypeSprite;
    public Sprite SpellTypeSprite;
    public Sprite EnableButtonSprite;
    public Sprite DisableButtonSprite;
    public CardWindowAttribute AttributePrefab;
    public CardWindowAbility AbilityPrefab;

    private void Awake()
    {
        // The handler is named by a string. Renaming OnUpgradeEvent without changing this string
        // breaks the link without any error.
        KBEngine.Event.registerOut("RefreshCardEvent", this, "OnUpgradeEvent");
    }
    private void OnDestroy()
    {
        // Drops every registration this object made, so a destroyed window is not called by later
        // events.
        KBEngine.Event.deregisterOut(this);
    }
    protected override void SetContent(Card KBCard)
    {
        _card = KBCard;
        // Clearing must come before creating. Destroy only takes effect at the end of the frame,
        // but GetComponentsInChildren collects the rows at call time. If the Set calls ran first,
        // the new rows would be collected and destroyed too.
        ClearUIattribute();
        ClearUIability();
        SetUIattribute();
        SetUIability();
        SetUIinfo();
    }
    public void OnUpgradeButtonClick()
    {
        // The checks run in order: a null upgradeCost means max level, then too few cards, then
        // too few coins. Each failure shows its own prompt, and only a card that passes all three
        // is sent to ReqUpgradeCard.
        LobbyAvatar player = KBEngineApp.app.player() as LobbyAvatar;
        if (_card.upgradeCost == null)
            KBEngine.Event.fireOut("ShowPrompt", "已達到最高等級!");
        else if (_card.amount < _card.upgradeCost.amount)
            KBEngine.Event.fireOut("ShowPrompt", "卡片數量不足!");
        else if (player.Coin < _card.upgradeCost.coin) KBEngine.Event.fireOut("ShowPrompt", "金幣不足!");
        else player.ReqUpgradeCard(_card);
    }

    public void OnContentPageChange(int index)
    {
        // The selected dot fades to full opacity and every other dot to half, each over 0.5 s. An
        // index outside the array leaves all of them at half.
        for (int i = 0; i < dots.Length; i++)
        {
            if (i == index)
                dots[i].DOFade(1, 0.5f);
            else
                dots[i].DOFade(0.5f, 0.5f);
        }
    }

    private void OnUpgradeEvent(Card KBCard)
    {
        // The redraw runs first, so the window behind the pop-up already shows the new level and
        // amount.
        SetContent(KBCard);
        // The pop-up manager is looked up by tag on each event. If no object carries that tag, the
        // lookup returns null and the chained call throws.
        GameObject.FindGameObjectWithTag("PopUpCanvas").GetComponent<PopUpManager>()
            .ShowCardUpgradeWindow(KBCard);
    }

    private void ClearUIattribute()
    {
        // Without includeInactive, GetComponentsInChildren returns only active rows, so an
        // inactive row would survive the clear.
        CardWindowAttribute[] cardAttrs = AttributePanel.GetComponentsInChildren<CardWindowAttribute>();
        for (int i = 0; i < cardAttrs.Length; i++)
        {
            Destroy(cardAttrs[i].gameObject);
        }
    }
    private void SetUIattribute()
    {
        CardAttribute cardAttr = _card.Attribute;
        // Reflection lists the public properties of the attribute object's runtime type. Rows
        // appear in the order GetProperties returns them.
        var props = cardAttr.GetType().GetProperties();
        for (int i = 0; i < props.Length; i++)
        {
            string propName = props[i].Name;

            // A property whose value is null would throw here on ToString.
            string propValue = props[i].GetValue(cardAttr, null).ToString();

            // Zero is filtered by its text: an int or float 0 becomes "0" and gets no row, while
            // 0.5 gets one.
            if (propValue != "0")
            {
                // Passing false for worldPositionStays lets the row take the panel's local layout
                // instead of keeping its prefab world position.
                CardWindowAttribute attr = Instantiate(AttributePrefab, AttributePanel, false);
                attr.nameText.text = AttrNameTerms[propName];
                attr.valueText.text = string.Format(AttrValueTerms[propName], propValue);
            }
        }
    }
    private void SetUIinfo()
    {
        IconImage.sprite = _card.resource.Icon;

        LvText.text = "Level " + _card.level;
        NameText.text = _card.resource.Name;
        InfoText.text = _card.info;
        // This stays false unless the card can be upgraded now. Locked and max-level cards
        // therefore get the disabled sprite.
        bool isUpgradeEnable = false;

        // An unlocked card's amount look, as the deck's tiles show it; a locked card replaces it.
        AmountText.font = Resources.Load<Font>("Fonts/Digitalt");
        AmountText.color = Color.white;
        // The Outline is added back only if it is missing, because a locked card shown earlier
        // destroyed it below.
        if (AmountText.GetComponent<Outline>() == null)
            AmountText.gameObject.AddComponent<Outline>();
        BarAmount.transform.parent.gameObject.SetActive(true);
        BarAmount.gameObject.SetActive(true);

        //升級相關
        if (_card.level == 0)
        {
            // For a locked card (level 0), the button, the bar and its parent are hidden, and the
            // amount text gets a different font and color.
            UpgradeButton.gameObject.SetActive(false);
            AmountText.text = "未解鎖";
            AmountText.font = Resources.Load<Font>("Fonts/GenJyuuGothic-Heavy");
            AmountText.color = Color.black;
            BarAmount.transform.parent.gameObject.SetActive(false);
            BarAmount.gameObject.SetActive(false);
            Destroy(AmountText.GetComponent<Outline>());

        }
        else if (_card.upgradeCost != null)
        {
            LobbyAvatar player = KBEngineApp.app.player() as LobbyAvatar;
            UpgradeButton.gameObject.SetActive(true);
            // This repeats the coin and amount checks of OnUpgradeButtonClick, so the button
            // sprite matches whether a click would send a request.
            isUpgradeEnable = player.Coin >= _card.upgradeCost.coin && _card.amount >= _card.upgradeCost.amount;

            AmountText.text = _card.amount + " / " + _card.upgradeCost.amount;
            // The float cast keeps the fraction: 3 cards of 10 needed gives 0.3. Image.fillAmount
            // clamps to 0–1, so surplus cards show a full bar.
            BarAmount.fillAmount = (float)_card.amount / _card.upgradeCost.amount;
            CostText.text = _card.upgradeCost.coin.ToString();
        }
        else
        {
            UpgradeButton.gameObject.SetActive(false);
            // A null upgradeCost on an unlocked card means max level, so the bar is filled and the
            // button hidden.
            AmountText.text = "Max";
            BarAmount.fillAmount = 1;
        }
        UpgradeButton.image.sprite = isUpgradeEnable ? EnableButtonSprite : DisableButtonSprite;
        RarityImage.sprite = _card.resource.RarityIcon;
        // A type other than Item or Spell leaves whatever sprite TypeImage already had.
        switch (_card.resource.type)
        {
            case GameResource.Type.Item:
                TypeImage.sprite = ItemTypeSprite; break;
            case GameResource.Type.Spell:
                TypeImage.sprite = SpellTypeSprite; break;
            default:
                break;
        }
    }

    private void ClearUIability()
    {
        // Only active rows are found, as in ClearUIattribute.
        CardWindowAbility[] CardAbilitys = AbilityPanel.GetComponentsInChildren<CardWindowAbility>();
        for (int i = 0; i < CardAbilitys.Length; i++)
        {
            Destroy(CardAbilitys[i].gameObject);
        }
    }
    private void SetUIability()
    {
        int count;
        // Rarer cards get fewer ability rows: Normal 3, Rare 2, SuperRare 1, any other rarity
        // none. Rows are numbered from 1 for SetAbility.
        switch (_card.resource.Rarity)
        {
            case Rarity.Normal: count = 3; break;
            case Rarity.Rare: count = 2; break;
            case Rarity.SuperRare: count = 1; break;
            default:
                count = 0; break;
        }
        for (int i = 0; i < count; i++)
        {
            CardWindowAbility ability = Instantiate(AbilityPrefab, AbilityPanel, false);
            ability.SetAbility(_card, i + 1);
        }
    }


}
