/*
 * Fills one ability row: it picks the ability text for the given slot and finds its unlock level.
 * It then shows a full star and full-opacity text if the card has reached that level, or an empty
 * star and dimmed text if not.
 */
using DG.Tweening;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;

public class CardWindowAbility : MonoBehaviour
{
    [SerializeField]
    private Image star;
    [SerializeField]
    private Text unlockText;
    [SerializeField]
    private Text abilityText;
    [Header("Prefabs")]
    [SerializeField]
    private Sprite emptyStar;
    [SerializeField]
    private Sprite fullStar;

    public void SetAbility(Card card, int AP)
    {
        //根據卡片獲取能力
        string ability;
        // A slot outside 1–3 falls back to the card's info. CardWindow only passes 1 up to its
        // rarity count, which is at most 3.
        switch (AP)
        {
            case 1: ability = card.AP1; break;
            case 2: ability = card.AP2; break;
            case 3: ability = card.AP3; break;
            default:
                ability = card.info; break;
        }
        //設定升級解鎖等級
        int unlockLv = (AP - 1) * 3 + 1;
        //根據卡片等級設定顯示
        if (card.level >= unlockLv)
        {
            star.sprite = fullStar;
            // A zero-duration fade sets the alpha at once.
            abilityText.DOFade(1, 0f);
        }
        else
        {
            star.sprite = emptyStar;
            abilityText.DOFade(0.5f, 0f);
        }
        // Unlock levels are 3 apart: slot 1 unlocks at level 1, slot 2 at 4, slot 3 at 7.
        unlockText.text = string.Format("等級{0}時解鎖", unlockLv);
        abilityText.text = ability;
    }


}
