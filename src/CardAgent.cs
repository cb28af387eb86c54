/*
 * Makes a bot use cards. Start gathers every other GameAvatarUnit as a possible target. A
 * coroutine then checks about every 2 seconds for a ready card whose use condition some target
 * satisfies, waits a random reaction delay and requests the card.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using KBEngine;

[RequireComponent(typeof(GameAvatarUnit))]
public class CardAgent : MonoBehaviour
{
    private GameAvatarUnit self;

    /// <summary>
    /// This is a snapshot taken in Start; avatars created later are not considered.
    /// </summary>
    private List<GameAvatarUnit> chasers;

    private float itemTime;
    private float itemTimeMax = 2;
    private float actionDelayMin = 0.1f;
    private float actionDelayMax = 0.3f;

    
    /// <summary>
    /// StartCoroutine runs the loop at once, but while itemTime is below itemTimeMax it only adds
    /// frame time and yields, so self is set by Start before it is read.
    /// </summary>
    private void OnEnable()
    {
        // 讓BOT使用物品
        StartCoroutine(ControlItem());
    }

    private void Start()
    {
        self = GetComponent<GameAvatarUnit>();
        chasers = FindObjectsOfType<GameAvatarUnit>().ToList();
        chasers.Remove(self);
    }

    /// <summary>
    /// Strength scales linearly with ELO and is capped at 1500. For example, ELO 750 gives a factor
    /// of 0.5, so delays fall between 0.3 and 0.65 s; ELO 0 gives 0.5 to 1.0 s; ELO 1500 or more
    /// gives 0.1 to 0.3 s.
    /// </summary>
    public void SetStrenth(ushort eloPoint)
    {
        actionDelayMin = 0.5f - Mathf.Min(1, eloPoint / 1500f) * 0.4f;
        actionDelayMax = 1 - Mathf.Min(1, eloPoint / 1500f) * 0.7f;

    }

    private IEnumerator ControlItem()
    {
        while (true)
        {
            itemTime += Time.deltaTime;
            if (itemTime > itemTimeMax)
            {
                // A treasure holder draws from its defence cards, anyone else from its attack
                // cards.
                List<Card> CardsInHand = self.entity.hasTreasure ? self.entity.defCards : self.entity.atkCards;

                Card card = CardsInHand.Find((arg) =>
                {
                    // Card slots are 1-based and the timestamp array is 0-based.
                    int Slot = arg.slot - 1;

                    double timeInterver = ServerTime.Tick - (double)self.entity.cardsTimestamp[Slot];

                    // A card is ready once the server ticks since its last use exceed its EpCost.
                    bool isCooldown = timeInterver > arg.Attribute.EpCost;

                    bool isChaserInRange = chasers.Any((chaser) => {return FitAsTarget(self, chaser, arg);} );

                    return isCooldown && isChaserInRange;
                });

                // itemTime resets only when a card is used; otherwise the check repeats every
                // fixed step.
                if(card != null && self.entity.attrContainer.IsUseable)
                {
                    itemTime = 0;
                    // The conditions are not rechecked after this delay.
                    yield return new WaitForSeconds(UnityEngine.Random.Range(actionDelayMin, actionDelayMax));
                    self.entity.ReqUseCard(card.slot, self.NowIsoPosition, self.Front);
                    // Skips the fixed-update wait and starts counting toward the next use.
                    continue;
                }
            }
            yield return new WaitForFixedUpdate();
        }
    }

    private bool FitAsTarget(GameAvatarUnit user, GameAvatarUnit target, KBEngine.Card KBCard)
    {
        return CardUseFuctions.CardUseCondition(user, target, KBCard.resource.id, KBCard.resource.type);
    }
}
