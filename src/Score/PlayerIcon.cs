/*
 * Fills one player card on the results screen from a JSON record with roleId, name, id, level,
 * score and rank. Each animation is offset by delag, so cards can enter one after another.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

namespace Score {
	public class PlayerIcon : MonoBehaviour {
		
		[SerializeField]
		private Text nameText;
		[SerializeField]
		private Text levelText;
		[SerializeField]
		private Text scoreText;
		[SerializeField]
		private Image scoreFill;
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Transform star;

		public void SetContent(LitJson.JsonData playerData, float delag){
			KBEngine.GameResource resource = new KBEngine.GameResource(KBEngine.GameResource.Type.Role, (int)playerData["roleId"]);
			icon.sprite = resource.Load<Sprite>("avatar");
			nameText.text = playerData["name"].ToString();
			// Multiplying by (1,1,1,0) zeroes the alpha so the fade starts from invisible; the
			// local player fades to full opacity, others to 0.6.
			nameText.color *= new Color(1, 1, 1, 0);
		
			bool isPlayer = (int)playerData["id"] == KBEngine.KBEngineApp.app.entity_id;
			nameText.DOFade(isPlayer ? 1 : 0.6f, 0.3f).SetEase(Ease.OutBack).SetDelay(delag + 0.3f);
			levelText.text = "LV " + playerData["level"].ToString();
			levelText.color *= new Color(1, 1, 1, 0);
			levelText.DOFade(isPlayer ? 1 : 0.6f, 0.3f).SetEase(Ease.OutBack).SetDelay(delag + 0.3f);
			float value = Convert.ToSingle((double)playerData["score"]);
			scoreFill.fillAmount = 0;
			// The text counts up to the whole part of the score over delag + 1 seconds, and then
			// the fill shows the fraction: 3.4 counts to 3, then fills to 0.4.
			DOTween.To(()=>0, x=>scoreText.text = x.ToString(), Mathf.FloorToInt(value), delag + 1).OnComplete(()=>{
				scoreFill.DOFillAmount(value - Mathf.FloorToInt(value), 1f);
			});
			star.gameObject.SetActive(false);
			if((int)playerData["rank"] == 1){
				// Invoke finds ShowStart by name, so renaming that method breaks the first-place
				// star.
				Invoke("ShowStart", 3f);
			}
			
			transform.localScale = Vector3.zero;
			transform.DOScale(1, 0.58f).SetEase(Ease.OutElastic).SetDelay(delag);
		}

		private void ShowStart(){
			star.gameObject.SetActive(true);
			star.localScale = Vector3.zero;
			star.DOScale(1, 0.58f).SetEase(Ease.OutElastic);	
		}
	}
}
