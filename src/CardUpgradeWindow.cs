using KBEngine;
using UnityEngine;
using UnityEngine.UI;

public class CardUpgradeWindow : Window<Card>
{
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text levelText;

    /// <summary>
    /// Shows the card just upgraded with its new level.
    /// </summary>
    protected override void SetContent(Card card)
    {
        iconImage.sprite = card.resource.Icon;
        nameText.text = card.resource.Name;
        levelText.text = "Level " + card.level;
    }
}
