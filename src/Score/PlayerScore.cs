/*
 * Animates one bar in the results chart: the name slides and fades in, and then the bar grows and
 * the value counts up.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

namespace Score {
	public class PlayerScore : MonoBehaviour {

		public Sprite playerBar;
		public Text nameText;
		public Image scoreBar;
		public Text scoreText;

		public void SetContent(string name, float score, int rank, bool isPlayer, float delag){
			if(isPlayer){
				scoreBar.sprite = playerBar;
			}
			nameText.text = name;
			nameText.color *= new Color(1, 1, 1, 0);

			scoreText.rectTransform.localPosition = new Vector3(-68, 0);
			
			scoreBar.rectTransform.sizeDelta = new Vector2(0, 30);
			var pos = nameText.transform.localPosition;
			nameText.transform.localPosition -= new Vector3(50, 0f);
			nameText.transform.DOLocalMove(pos, 0.4f).SetEase(Ease.OutExpo);
			nameText.DOFade(isPlayer ? 1 : 0.6f, 0.4f).SetEase(Ease.OutExpo).OnComplete(()=>{
                // The bar is 14 units per score unit and the label rides its end: score 5 makes
                // the bar 70 wide and moves the label from x -68 to 2.
                scoreText.rectTransform.DOLocalMoveX(-68 + score*14f, 0.58f).SetEase(Ease.OutExpo).SetDelay(0.3f);
				// The format shows two decimals with a "sec" suffix, so 5 reads "5.00sec".
				DOTween.To(()=>0f, x=>scoreText.text = x.ToString("#0.00sec"), score, 0.58f).SetEase(Ease.OutExpo).SetDelay(0.3f);
				scoreBar.rectTransform.DOSizeDelta(new Vector2(score*14f, 30), 0.58f).SetDelay(0.3f).SetEase(Ease.OutExpo);
			});
		}
	}
}
