using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Lobby
{
    public class CardAgent : MonoBehaviour
    {
        public Image icon;
        KBEngine.Card _card;
        CardUI _targerSlot;

        /// <summary>
        /// 携带卡牌
        /// </summary>
        /// <param name="card">对应的UI</param>
        /// <param name="targetSlot">替换的UI</param>
        /// <param name="slotIndex">替换的下标</param>
        /// <param name="Normalization">回归原始</param>
        public void CarryCard(CardUI card, CardUI targetSlot, byte slotIndex, System.Action Normalization = null)
        {
            // The agent is a flying copy of the card; it is shown only while moving.
            gameObject.SetActive(true);
            SetCard(card.KBCard);
            transform.position = card.transform.position;
            var seq = DOTween.Sequence();
            seq.Append(transform.DOMove(targetSlot.transform.position, 0.3F));
            seq.AppendCallback(() => 
            {
                gameObject.SetActive(false);
                // Fills the target slot and sets the card's slot index only when the move ends,
                // then calls Normalization when one is given.
                targetSlot.SetCard(_card);
                _card.slot = slotIndex;
                if (Normalization != null) Normalization();
            });
            // The punch on the target slot plays after the card lands.
            seq.Append(targetSlot.transform.DOPunchScale(new Vector3(0.1F, 0.1F), 0.3F, 10));
        }

        void SetCard(KBEngine.Card card)
        {
            _card = card;
            icon.sprite = card.resource.Icon;
        }
    }
}
