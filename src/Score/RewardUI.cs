/*
 * Shows one reward's icon and amount, growing in vertically from zero height each time it is
 * enabled.
 */
namespace Score
{
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using DG.Tweening.Core;

    public class RewardUI : MonoBehaviour
    {

        public Image icon;
        public Text amount;

        public void SetContent(Reward reward)
        {
            transform.DOScaleY(1f, 0.3f).SetEase(Ease.OutBack);
            icon.sprite = reward.resource.Icon;
            amount.text = "x" + reward.amount;
        }

        public void OnEnable()
        {
            // Flattens the Y scale so that the 0.3 s tween in SetContent grows it back to 1.
            transform.localScale = new Vector3(1, 0);
        }
    }
}
