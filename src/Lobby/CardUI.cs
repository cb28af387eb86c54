/*
 * Drives one card tile in the lobby: it shows the card's art, whether it is owned, and a visual
 * state. Setting State runs the matching tween routine, and clicks raise one of three static
 * events that the page listens to. Pointer down starts a 0.3 second coroutine, and pointer up
 * stops it, so only a held press opens the card detail window. SetCard switches the tile from the
 * dimmed not-owned look to the owned look, with level and upgrade progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace Lobby
{
	public class CardUI : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		/// 撞牆前選擇的卡片
		/// </summary>
		public static CardUIEvent OnSelect = new CardUIEvent();
		/// <summary>
		/// 撞牆後和牆上的卡片交換
		/// </summary>
		public static CardUIEvent OnChange = new CardUIEvent();
		/// <summary>
		/// 按背景取消才會觸發
		/// </summary>
		public static CardUIEvent OnCancel = new CardUIEvent();

		/// <summary>
		/// Shared by every CardUI. A new long-press check starts only while this is null, and it is
		/// cleared only in OnPointerUp.
		/// </summary>
		private static Coroutine LPCoroutine;

		private StateType _state;

		public int CardType = 1;
		public int CardId = 1;

		public Image rarity;
		public Image type;
		public Image Icon;
		public Image amountBar;
		public Text levelText;
		public Text amountText;
		
		public GameObject UsingObject;
		public GameObject Border;

		[HideInInspector]
		public KBEngine.Card KBCard { get; private set; }

		public StateType State
		{
			get { return this._state; }
			set
			{
				// Visuals change only on a real change of state. The field starts as None, so a
				// first assignment of None does nothing. Locked has no case, so setting it only
				// stores the value and leaves the previous look in place.
				if (this._state != value)
				{
					this._state = value;
					switch (this._state)
					{
					case StateType.None:
						NoneState();
						break;

					case StateType.Selection:
						SelectionState();
						break;

					case StateType.Shake:
						ShakeState();
						break;

					case StateType.Using:
						UsingState();
						break;
					}
				}
			}
		}

		private void Awake()
		{
			RefreshResourceUI();
			SetNotOwnUI(); // 在這裡控制部份元件的隱藏，因回收後會是active的話，就不會更新這個階段img的attribute
		}

		private void RefreshResourceUI()
		{
			// The GameResource is built from the inspector values at Awake, and from the card's
			// values after SetCard.
			KBEngine.GameResource resource = new KBEngine.GameResource(System.Convert.ToByte(CardType), System.Convert.ToByte(CardId));
			try
			{
				Icon.sprite = resource.Icon;
				rarity.sprite = resource.RarityIcon;
				type.sprite = resource.TypeIcon;
			}
			catch (NullReferenceException e)
			{
				Debug.LogError(string.Format("resource is Error! \ntype : {0} \nid : {1}", CardType, CardId));
				Debug.LogError(e.StackTrace);
				return;
			}
		}

		private void SetNotOwnUI()
		{
			type.gameObject.SetActive(false);
			amountBar.transform.parent.gameObject.SetActive(false);
			amountText.color = Color.black;
			amountText.font = Resources.Load<Font>("Fonts/GenJyuuGothic-Heavy");

			// The zero-duration fade sets the alpha of every child graphic at once, dimming the
			// whole tile to 0.6.
			var list = transform.GetComponentsInChildren<Graphic>();
			for (int i = 0; i < list.Length; i++)
			{
				list[i].DOFade(0.6f, 0.0f);
			}
		}

		private void SetOwnedUI(KBEngine.Card card)
		{
			if (card.upgradeCost != null)
			{
				// For example, 3 owned against an upgrade cost of 10 gives a bar fill of 0.3 and
				// the text "3 / 10". A null upgrade cost is shown as a full bar with "Max".
				this.amountBar.fillAmount = (float)card.amount / card.upgradeCost.amount;
				this.amountText.text = card.amount + " / " + card.upgradeCost.amount;
			}
			else
			{
				amountBar.fillAmount = 1;
				this.amountText.text = "Max";
			}
			amountText.font = Resources.Load<Font>("Fonts/Digitalt");
			type.gameObject.SetActive(true);
			rarity.gameObject.SetActive(true);
			this.amountBar.transform.parent.gameObject.SetActive(true);
			amountText.color = Color.white;
			// SetOwnedUI runs on every refresh, so this check keeps the text to a single Outline.
			if (amountText.GetComponent<Outline>() == null)
			{
				this.amountText.gameObject.AddComponent<Outline>();
			}

			var list = transform.GetComponentsInChildren<Graphic>();
			for (int i = 0; i < list.Length; i++)
			{
				list[i].DOFade(1f, 0.0f);
			}
		}

		public void SetCard(KBEngine.Card card)
		{
			KBCard = card;
			this.levelText.text = "等級 " + card.level;
			CardType = System.Convert.ToByte(card.resource.type);
			CardId = card.resource.id;
			RefreshResourceUI();

			SetOwnedUI(KBCard);
		}

		private void NoneState()
		{
			UsingObject.SetActive(false);
			Border.SetActive(false);
			transform.DOKill();
			transform.DOScale(1f, 0.1f);
			transform.DORotate(Vector3.zero, 0.1f);
		}

		private void SelectionState()
		{
			Border.SetActive(true);
			transform.DOKill();
			transform.DOScale(1.1f, 0.1f);
		}

		private void ShakeState()
		{
			Border.SetActive(false);
			transform.DOKill();
			transform.DOScale(1.05f, 0.1f);
			float rotateZ = UnityEngine.Random.Range(0.5f, 1.5f);
			// The sign of the rotation quaternion's z picks the opposite tilt, so each 0.06 second
			// step swings the card the other way by 0.5 to 1.5 degrees. OnComplete calls
			// ShakeState again, and the loop ends only when another state's DOKill stops it.
			rotateZ = transform.rotation.z > 0 ? -rotateZ : rotateZ;
			transform.DORotate(new Vector3(0, 0, rotateZ), 0.06f).OnComplete(() =>
			{
				ShakeState();
			}).SetEase(Ease.Linear);
		}

		private void UsingState()
		{
			transform.DOKill();
			transform.DOScale(1f, 0.1f);
			transform.DORotate(Vector3.zero, 0.1f);
			Border.SetActive(false);
			UsingObject.SetActive(true);
		}

		#region Input

		public void OnPointerDown(PointerEventData eventData)
		{
			if (this.State == CardUI.StateType.None)
			{
				// 按下的瞬間給顯示效果
				transform.localScale = new Vector3(0.9f, 0.9f);
			}
			if (LPCoroutine == null)
			{
				// 開協成判斷是否為長按
				LPCoroutine = StartCoroutine(TryLongPress());
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			transform.DOScale(1f, 0.1f);
			if (LPCoroutine != null)
			{
				// 未在時間內完成長按判斷則停止協成
				StopCoroutine(LPCoroutine);
				LPCoroutine = null;
			}
		}

		IEnumerator TryLongPress()
		{
			// 判定長按
			yield return new WaitForSeconds(0.3f);

			transform.localScale = Vector3.one;
			// 成功觸發
			KBEngine.Card card = KBCard;
			// The window opens for any pool tile, and for a slot tile only when it holds a card.
			// Pool tiles for cards the player does not own get a placeholder card with level and
			// amount 0.
			if (!CompareTag("Card Slot") || card != null)
			{
				if (card == null)
				{
					// 未擁有的卡片無資料，需建假卡片開詳細
					card = new KBEngine.Card(new Dictionary<string, object>
					{
						{ "type", CardType },
						{ "id", CardId },
						{ "level", 0 },
						{ "amount", 0 },
						{ "slot", 0 },
					});
				}
				// This requires an object tagged PopUpCanvas that has a PopUpManager.
				PopUpManager popUpManager = GameObject.FindGameObjectWithTag("PopUpCanvas").GetComponent<PopUpManager>();
				popUpManager.ShowCardWindow(card);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// A click on a selected, using or locked tile cancels. Only None starts a selection,
			// and only Shake completes an exchange.
			switch (this._state)
			{
			case StateType.None:
				OnSelect.Invoke(this);
				break;

			case StateType.Shake:
				OnChange.Invoke(this);
				break;

			case StateType.Selection:
			case StateType.Using:
				OnCancel.Invoke(this);
				break;

			case StateType.Locked:
				OnCancel.Invoke(this);
				if (CompareTag("Card Slot"))
				{
					// For a locked slot, the prompt joins the slot's amount text with the slot
					// label.
					KBEngine.Event.fireOut("ShowPrompt", amountText.text + "卡片欄位");
				}
				break;
			}
		}

		#endregion Input

		#region class CardUIEvent

		public class CardUIEvent : UnityEvent<CardUI> { }

		public enum StateType
		{
			None,
			Selection,
			Shake,
			Using,
			Locked,
		}

		#endregion class CardUIEvent
	}
}
