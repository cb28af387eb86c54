/*
 * Drives one slot of the player's action bar in one of two modes read from AvatarController. In
 * Card mode, Update tracks the slot's cooldown against server time and greys, counts down or
 * highlights the icon. In Emoji mode, the slot shows a fixed sprite and a click sends that emoji.
 * Taps in Card mode reach GameAvatarUnit.CreateItem only once the cooldown fill reaches zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
using KBEngine;

public class CardButton : MonoBehaviour {
	[SerializeField]
	private AvatarController avatarController;

	[Space]
	[SerializeField]
	private int index;

	[SerializeField]
	private AudioSource audio;
	[SerializeField]
	private GameObject circleRipple;
	[SerializeField]
	private Image icon;
	[SerializeField]
	private Image CPImage;
	[SerializeField]
	private Text timeText;
	[SerializeField]
	private GameObject frameSprite;
	private GameAvatar _avatar;
	private AvatarController.Mode ButtonMode {
		get {
			return avatarController.ButtonMode;
		}
	}
	/// <summary>
	/// A player holding the treasure draws from defCards, otherwise from atkCards, so the same
	/// button can show a different card after set_hasTreasure; an index past the list's end yields
	/// null and hides the button.
	/// </summary>
	public Card KBCard
	{
		get {
			List<Card> cardList = _avatar.hasTreasure ? _avatar.defCards : _avatar.atkCards;
			if (index < cardList.Count) {
				return cardList [index];
			}
			return null;
		}
	}
	void Awake ()
	{
		KBEngine.Event.registerOut ("set_hasTreasure", this, "SetHasTreasure");
		_avatar = KBEngine.KBEngineApp.app.player () as GameAvatar;
		// Each button gets its own material, so shader changes stay local; OnDestroy destroys it
		// because this component owns it.
		icon.material = new Material (Shader.Find ("UI/Default"));
	}

	void Update() {
		if (ButtonMode == AvatarController.Mode.Card && this.gameObject.activeSelf) {
			CardModeUpdate ();
		}
	}

	void OnDestroy ()
	{
		KBEngine.Event.deregisterOut (this);
		Destroy (icon.material);
	}

	void OnEnable() {
		transform.DOKill ();
		transform.localScale = Vector3.one;
	}

	void Start () {
		SetCardIcon ();
	}

	public void SetCardIcon ()
	{
		Card card = KBCard;
		if (card != null) {
			this.gameObject.SetActive (true);
			icon.sprite = KBCard.resource.Icon;
		} else {
			this.gameObject.SetActive (false);
		}
	}
	public void SetEmojiIcon ()
	{
		this.gameObject.SetActive (true);
		icon.sprite = _avatar.View.resource.Load<Sprite> ("emoji/" + index);
		icon.color = Color.white;
		icon.material.shader = Shader.Find("UI/Default");

		frameSprite.SetActive (false);
		timeText.gameObject.SetActive (false);
		transform.DOKill ();
		transform.DOPunchScale (new Vector3 (0.1f, 0.1f), 0.3f, 10, 1f).OnComplete (
			() => {
				transform.DOKill ();
				transform.localScale = Vector3.one;
			}
		);
		circleRipple.SetActive (false);
	}


	void CardModeUpdate ()
	{
		Card card = KBCard;
		if (card == null) {
			this.gameObject.SetActive (false);
			return;
		}

		// An unusable avatar greys the card out and zeroes the fill; GameAvatarUnit.CreateItem
		// then blocks the use itself.
		if (_avatar.attrContainer.IsUseable == false) {
			icon.color = new Color (0.5f, 0.5f, 0.5f, 0.4f);
			frameSprite.SetActive (false);
			timeText.gameObject.SetActive (true);
			timeText.text = "X";
			circleRipple.SetActive (false);
			CPImage.fillAmount = 0f;
			return;
		}
		
		// cardsTimestamp is indexed by slot - 1, so card slots count from 1.
		double elapsedTime = (ServerTime.Tick - (double)_avatar.cardsTimestamp [card.slot - 1]);
		
		// Example: EpCost 5 and 2 elapsed give percentage 0.4, a countdown of Ceiling(3) = 3 and a
		// fill of 0.6.
		double percentage = elapsedTime / card.Attribute.EpCost;
		if (percentage >= 1f) {
			// frameSprite is off until the card first becomes ready, so the punch, ripple and
			// sound play once per cooldown rather than every frame.
			if (!frameSprite.activeSelf) {
				icon.color = Color.white;
				frameSprite.SetActive (true);
				timeText.gameObject.SetActive (false);
				transform.DOKill ();
				transform.DOPunchScale (new Vector3 (0.1f, 0.1f), 0.3f, 10, 1f);
				circleRipple.SetActive (true);
				audio.Stop ();
				audio.Play ();
			}
		} else {
			icon.color = new Color (0.5f, 0.5f, 0.5f, 0.4f);
			frameSprite.SetActive (false);
			timeText.gameObject.SetActive (true);
			var leftTime = Math.Ceiling (card.Attribute.EpCost - elapsedTime);
			timeText.text = leftTime.ToString ();
			circleRipple.SetActive (false);
		}
		// The fill is 0 once ready and 1 just after use; TryCreateItem reads exactly this value.
		CPImage.fillAmount = 1f - Mathf.Clamp01 (Convert.ToSingle (percentage));
	}

	void SetHasTreasure (GameAvatar entity)
	{
		if (entity.isPlayer ()) {
			SetCardIcon ();
		}
	}

	void OnDisable() {
		transform.DOKill ();
		transform.localScale = Vector3.one;
	}

	public void OnPointerClick ()
	{
		switch (ButtonMode) {
			case AvatarController.Mode.Card:
				TryCreateItem ();
				break;
			case AvatarController.Mode.Emoji:
				// Convert.ToByte throws OverflowException if index is outside 0 to 255.
				_avatar.ReqEmoji (Convert.ToByte(index));
				avatarController.SwitchButtonMode ();
				break;
		}
	}

	public void OnPointerDown ()
	{
		transform.DOKill ();
		transform.localScale = new Vector3 (1.2f, 0.8f);
		// Card mode fires on press for quick use; the release's OnPointerClick then finds the
		// cooldown restarted.
		if (ButtonMode == AvatarController.Mode.Card) {
			TryCreateItem ();
		}
	}

	void TryCreateItem ()
	{
		// A zero fill means the cooldown is over and the avatar is usable, because the unusable
		// branch also forces 0.
		if (CPImage.fillAmount == 0f) {
			_avatar.View.CreateItem (KBCard.slot);
		}
	}

	/// <summary>
	/// Undoes the (1.2, 0.8) squash from OnPointerDown: it overshoots to (0.8, 1.2) in 0.05s, then
	/// settles to 1 over the next 0.1s.
	/// </summary>
	public void Normalization ()
	{
		transform.DOKill ();
		transform.DOScale (new Vector3 (0.8f, 1.2f), 0.05f);
		transform.DOScale (1f, 0.1f).SetDelay (0.05f);
	}
}
