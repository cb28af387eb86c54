/*
 * Runs the card deck page: a row of slot tiles and a pool of every card tile. Start reads the
 * player's cards, binds each one to its slot and pool tile, then resets all states. A first click
 * (OnSelect) marks the tile and sets the tiles that can be exchange targets to Shake. A second
 * click (OnChange) sends the use request and animates the swap, then Normalization restores the
 * states. Server events from the engine unlock or refresh tiles by matching card type and id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lobby
{
	public class CardsPage : LobbyPage
	{
		private KBEngine.LobbyAvatar _avatar;
		private CardUI _selectedUI;

		private List<CardUI> cardSlots;
		private List<CardUI> cardPool;

		[SerializeField]
		private CardAgent cardAgent;
		[SerializeField]
		private CardAgent exchangeCardAgent;
		[SerializeField]
		private TelescopicBrake telescopicBrake;

		[SerializeField]
		private Transform cardSlotsTransform;
		[SerializeField]
		private Transform cardPoolTransform;
		[SerializeField]
		private AudioSource audioSource;

		private void Awake()
		{
			// The engine calls these handlers by method name, so renaming either method breaks the
			// binding.
			KBEngine.Event.registerOut("RefreshCardEvent", this, "RefreshCardEvent");
			KBEngine.Event.registerOut("CardUnlockEvent", this, "CardUnlockEvent");

			CardUI.OnSelect.AddListener(SelectCard);
			CardUI.OnChange.AddListener(ExchangeCard);
			CardUI.OnCancel.AddListener((ui) =>
			{
				Normalization();
			});
		}

		void OnDestroy()
		{
			KBEngine.Event.deregisterOut(this);
			// The CardUI events are static, so this also removes any listener added by other
			// objects.
			CardUI.OnSelect.RemoveAllListeners();
			CardUI.OnChange.RemoveAllListeners();
			CardUI.OnCancel.RemoveAllListeners();
		}

		void Start()
		{
			Initial();
			Normalization();
		}

		private void Initial()
		{
			_avatar = KBEngine.KBEngineApp.app.player() as KBEngine.LobbyAvatar;
			this.cardPool = cardPoolTransform.GetComponentsInChildren<CardUI>(true).ToList();
			this.cardSlots = cardSlotsTransform.GetComponentsInChildren<CardUI>(true).ToList();

			for (int i = 0; i < _avatar.Cards.Count; i++)
			{
				var card = _avatar.Cards[i];
				CardUnlock(card);
			}
		}

		public void Normalization() //回復所有卡片狀態
		{
			_selectedUI = null;

			for (int i = 0; i < cardSlots.Count; i++)
			{
				// Card with type + id
				if (cardSlots[i].KBCard != null)
				{
					cardSlots[i].State = CardUI.StateType.None;
				}
				else
				{
					cardSlots[i].State = CardUI.StateType.Locked;
				}
			}

			for (int i = 0; i < cardPool.Count; i++)
			{
				if (cardPool[i].KBCard != null)
				{
					// Owned pool cards that sit in a slot (slot not 0) show as Using. Locked is
					// used for tiles with no card.
					cardPool[i].State = (cardPool[i].KBCard.slot == 0) ? CardUI.StateType.None : CardUI.StateType.Using;
				}
				else
				{
					cardPool[i].State = CardUI.StateType.Locked;
				}
			}
		}

		public void SelectCard(CardUI selection) //一階段：選卡
		{
			for (int i = 0; i < cardSlots.Count; i++)
			{
				if (cardSlots[i].KBCard != null)
				{
					cardSlots[i].State = CardUI.StateType.Shake;
				}
				else
				{
					cardSlots[i].State = CardUI.StateType.Locked;
				}
			}
			// When a slot card is selected, unassigned pool cards shake so they can replace it.
			// When a pool card is selected, only the slots shake as targets.
			CardUI.StateType unassignedState = selection.CompareTag("Card Slot") ? CardUI.StateType.Shake : CardUI.StateType.None;
			for (int i = 0; i < cardPool.Count; i++)
			{
				if (cardPool[i].KBCard != null)
				{
					cardPool[i].State = (cardPool[i].KBCard.slot == 0) ? unassignedState : CardUI.StateType.Using;
				}
				else
				{
					cardPool[i].State = CardUI.StateType.Locked;
				}
			}

			_selectedUI = selection;
			selection.State = CardUI.StateType.Selection;
			this.audioSource.Play();
		}

		public void ExchangeCard(CardUI card) //二階段：選交換目標
		{
			// While the carry animation is active, a second exchange is ignored.
			if (!cardAgent.gameObject.activeSelf)
			{
				// Slot to slot: both cards travel at once. Only the second carry receives
				// Normalization as its completion callback.
				if (card.CompareTag("Card Slot") && _selectedUI.CompareTag("Card Slot"))
				{
					_avatar.ReqUseCard(_selectedUI.KBCard, card.KBCard);
					cardAgent.CarryCard(_selectedUI, card, System.Convert.ToByte(cardSlots.IndexOf(card) + 1));
					exchangeCardAgent.CarryCard(card, _selectedUI, System.Convert.ToByte(cardSlots.IndexOf(_selectedUI) + 1), Normalization);
				}
				else
				{
					// Otherwise exactly one of the two tiles is a slot. This sorts them so the
					// pool card moves into the slot.
					CardUI slotUI = card.CompareTag("Card Slot") ? card : _selectedUI;
					CardUI poolUI = (card == slotUI) ? _selectedUI : card;
					_avatar.ReqUseCard(poolUI.KBCard, slotUI.KBCard);

					// The displaced slot card is marked unassigned locally, so the next
					// Normalization shows its pool tile as None instead of Using.
					slotUI.KBCard.slot = 0;

					// The slot number passed on is 1-based. For example, the tile at index 0 sends
					// 1.
					cardAgent.CarryCard(poolUI, slotUI, System.Convert.ToByte(cardSlots.IndexOf(slotUI) + 1), Normalization);
				}
			}
		}

		protected override void PageIn()
		{
			this.telescopicBrake.Reset();
		}

		#region KBE EVENT

		private void CardUnlock(KBEngine.Card card)
		{
			if (card.slot > 0)
			{
				// card.slot is 1-based. For example, slot 2 maps to cardSlots[1].
				cardSlots[(card.slot - 1)].UsingObject.SetActive(false);
				cardSlots[(card.slot - 1)].SetCard(card);
			}
			
			var target = cardPool.Find((CardUI c) =>
			{
				return ((c.CardId == card.resource.id)
				   && ((c.CardType == Convert.ToByte(card.resource.type))));
			});

			try
			{
				// Owned cards move to the front of the pool. A missing tile raises
				// NullReferenceException, which the catch below logs.
				target.transform.SetAsFirstSibling();
				target.SetCard(card);
			}
			catch (NullReferenceException e)
			{
				if (target == null)
				{
					print("沒有CardUI實體 : " + card.resource.id + " " + Convert.ToByte(card.resource.type));
				}
				else
				{
					Debug.LogError(e.StackTrace);
				}
			}
		}

		/// <summary>
		/// 解鎖新卡片
		/// </summary>
		private void CardUnlockEvent(KBEngine.Card card)
		{
			CardUnlock(card);
			// States are recomputed so the newly unlocked tile leaves Locked.
			Normalization();
		}

		private void RefreshCardEvent(KBEngine.Card card)
		{
			// A card can be shown in a pool tile and a slot tile at once, so both lookups run and
			// each match is refreshed.
			var target = cardPool.Find((CardUI c) =>
			{
				return ((c.CardId == card.resource.id)
				   && ((c.CardType == Convert.ToByte(card.resource.type))));
			});
			var slot = cardSlots.Find((CardUI c) =>
			{
				return ((c.CardId == card.resource.id)
				   && ((c.CardType == Convert.ToByte(card.resource.type))));
			});

			if (target != null)
			{
				target.SetCard(card);
			}
			if (slot != null)
			{
				slot.SetCard(card);
			}
		}

		#endregion KBE EVENT
	}
}
