using System.Collections.Generic;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;

public class CardUnlockWindow : Window<IEnumerable<Reward>>
{
    [SerializeField]
    private Transform cardPanel;
    [Header("Prefabs")]
    [SerializeField]
    private Image cardPrefab;

    /// <summary>
    /// One icon per card just unlocked, with the card's name in the Text beneath it.
    /// </summary>
    protected override void SetContent(IEnumerable<Reward> rewards)
    {
        foreach (Reward reward in rewards)
        {
            Image card = Instantiate(cardPrefab, cardPanel, false);
            card.sprite = reward.resource.Icon;
            card.GetComponentInChildren<Text>().text = reward.resource.Name;
        }
    }
}
