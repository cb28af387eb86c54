/*
 * Leaderboard row that holds one player's rank, icon, name, score and level. Press and release
 * replay the "down" and "exit" DOTween animations, and a click opens a profile window for the
 * stored FBid through the PopUpManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class RankUnit : MonoBehaviour, IPointerClickHandler, IPointerUpHandler, IPointerDownHandler
{
	public Image RankIcon;
	public Image UserIcon;
	public Text RankText;
	public Text NameText;
	public Text ScoreText;
	public Text LevelText;

	public string FBid { get; set; }

	public void OnPointerDown(PointerEventData eventData)
	{
		// Pausing first stops whichever animation is still playing before the other one restarts.
		this.GetComponent<DOTweenAnimation>().DOPause();
		GetComponent<DOTweenAnimation>().DORestartById("down");
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		this.GetComponent<DOTweenAnimation>().DOPause();
		GetComponent<DOTweenAnimation>().DORestartById("exit");
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		PopUpManager popUpManager = GameObject.FindGameObjectWithTag("PopUpCanvas").GetComponent<PopUpManager>();
		popUpManager.ShowWindow<FBProfileWindow, string>(this.FBid);
	}
}
