/*
 * Client-side match avatar. Most properties read server-defined values with getDefinedProperty and
 * cast them, and the set_* callbacks react when a value changes: they rebuild the StateBox from
 * "state", split "cards" into attack and defence lists, or fire events. The Req* methods send
 * calls to the base or cell, and most of them are dropped once controlState is TimeUp. The
 * StateBox exists only after set_state has received a state list, so every method that uses
 * stateBox depends on that.
 */
using System;
using System.Collections.Generic;

namespace KBEngine
{
	public class GameAvatar : GameAvatarInterface, IStateEntity
	{
		private GameAvatarUnit _view;
		public List<Card> atkCards;
		public List<Card> defCards;

		public string scoreInfo
		{
			get{
				return getDefinedProperty ("scoreInfo").ToString ();
			}
		}

		/// <summary>
		/// Fetched from the render object the first time it is non-null, then cached; until then
		/// View returns null.
		/// </summary>
		public GameAvatarUnit View{
			get{ 
				if (_view == null && this.renderObj != null){
					_view = ((UnityEngine.GameObject)this.renderObj).GetComponent<GameAvatarUnit>();
				}
				return _view;
			}
		}

		public byte PlayerCount{
			get{
				// A direct cast unboxes, so the stored value must already be a byte, or an
				// InvalidCastException is thrown; the other cast accessors follow the same rule.
				return (byte)getDefinedProperty ("playerCount");
			}
		}

		public bool isAi{
			get{
				return Convert.ToBoolean(getDefinedProperty ("isAi"));
			}
		}

		public ushort elo{
			get{ 
				return (ushort)getDefinedProperty ("elo");
			}
		}

		public AttributeContainer attrContainer {
			get;
			set;
		}

		public StateBox stateBox {
			get;
			set;
		}

		public void OnAddState(Dictionary<string, object> state)
		{
			stateBox.AddState (state);
		}

		/// <summary>
		/// Builds the same dictionary shape the server sends, stamps it with the current server
		/// tick, and feeds it through OnAddState.
		/// </summary>
		public void AddState(State.type type, byte level, float duration, string tag = "")
		{
			Dictionary<string, object> state = new Dictionary<string, object> ();
			state ["id"] = Convert.ToByte(type);
			state ["level"] = level;
			state ["startTime"] = ServerTime.Tick;
			state ["duration"] = duration;
			state ["tag"] = tag;
			OnAddState (state);
		}

		/// <summary>
		/// Removal matches on tag only, so this dictionary carries nothing else.
		/// </summary>
		public void RemoveState(string tag)
		{
			Dictionary<string, object> state = new Dictionary<string, object> ();
			state ["tag"] = tag;
			stateBox.RemoveState (state);
		}

		public void OnRemoveState(Dictionary<string, object> state)
		{
			stateBox.RemoveState (state);
		}

        public void set_scoreInfo(object old)
        {
            Event.fireOut ("showScore", new object[]{scoreInfo});
        }
        /// <summary>
        /// Nothing happens unless "state" is a list; the StateBox is created once and then
        /// reinitialised with the whole list on each change.
        /// </summary>
        public void set_state(object old)
		{
			if (states != null){
				if (stateBox == null) {
					stateBox = new StateBox (this);
				}
				stateBox.Init (states);
			}
		}

		public string nickname{
			get{
				return (string)getDefinedProperty ("nickname");
			}
		}

		public float MaxSurvivalTime{
			get{
				return (float)getDefinedProperty ("MaxSurvivalTime");
			}
		}

		public bool hasTreasure{
			get{
				return Convert.ToBoolean ((byte)getDefinedProperty ("hasTreasure"));
			}
		}


		public ControlState controlState{
			get{
				return (ControlState)(byte)getDefinedProperty ("controlState");
			}
		}

		public bool HasFocus
		{
			get{ 
				return Convert.ToBoolean((byte)getDefinedProperty ("hasFocus"));
			}
		}

		private List<object> states{
			get{
				return getDefinedProperty ("state") as List<object>;
			}
		}


		public List<object> cards{
			get{ 
				return getDefinedProperty ("cards") as List<object>;
			}
		}

		public List<object> cardsTimestamp{
			get{ 
				return getDefinedProperty ("cardsTimestamp") as List<object>;
			}
		}

		public double onSkillTime{
			get{
				return (double)getDefinedProperty ("onSkillTime");
			}
		}

		public byte cardIndex{
			get{
				return (byte)getDefinedProperty ("cardIndex");
			}
		}

		public void ReqBackLobby()
		{
			baseCall ("reqBackLobby");
		}

		public void ReqUseCard(byte index, UnityEngine.Vector3 position, byte currentFront)
		{
			if (controlState != ControlState.TimeUp)
                cellCall("reqUseCard", new object[] {index, position, currentFront});
		}

        /// <summary>
        /// Nothing is sent after TimeUp. An avatar with focus reports only when it is the local
        /// player. One without focus reports when the killer is the local player or this avatar is
        /// AI, so an unfocused remote avatar killed by the local player sends the killer's id.
        /// </summary>
        public void ReqDeprivation(GameAvatar killer)
        {
            if (controlState == ControlState.TimeUp)
            {
                return;
            }
            if (this.HasFocus)
            {
                if (isPlayer())
                    cellCall("reqDeprivation", new object[] { killer.id });
            }
            else if (killer.isPlayer() || isAi)
            {
                cellCall("reqDeprivation", new object[] { killer.id });
            }
        }

		public void OnServerTime(double time)
		{
			ServerTime.SetTime (time);
		}

		public void ReqServerTime()
		{
			if (isPlayer()) {
				baseCall ("reqServerTime");
			}
		}

		public void OnEventCameraFromEntity(int id, float duration)
		{
			//取消看台词转向的代码
		}

		public void OnEventCameraFromPosition(UnityEngine.Vector3 position, float duration)
		{
			//取消看台词转向的代码
		}

		public void ReqHasFocus(bool value)
		{
			if (isPlayer ()) {
				cellCall ("reqHasFocus", Convert.ToByte (value));
			}
		}

		public void ReqDie()
		{
            if (controlState == ControlState.TimeUp)
            {
                return;
            }
			cellCall ("reqDie");
		}

		public void ReqEatCoin(Coin coin)
		{
            if (controlState == ControlState.TimeUp)
            {
                return;
            }
			cellCall ("reqEat", coin.id);
		}

		public void ReqMove()
		{
            if (controlState == ControlState.TimeUp)
            {
                return;
            }
			cellCall ("reqMove");
		}

		public void ReqEmoji(byte value)
		{
			cellCall ("reqEmoji", value);
		}

		/// <summary>
		/// When reversed, adding 2 mod 4 flips the facing, so 1 becomes 3 and 3 becomes 1. A move
		/// request is sent only while Idle.
		/// </summary>
		public void ChangeFront(byte front)
		{
			if (attrContainer.IsTurnable) {
				front = attrContainer.IsReverse ? (byte)((front + 2) % 4) : front;
				View.Front = front;
				if (controlState == ControlState.Idle) {
					ReqMove ();
				}
			}
		}

		public override void __init__()
		{
			base.__init__ ();
			Event.registerIn ("UpdatePlayer", this, "UpdatePlayer");
		}

		/// <summary>
		/// MaxSurvivalTime plus, while holding the treasure, the ticks since "Gift", floored at 0.
		/// For example, 20 + (130 - 100) gives 50.
		/// </summary>
		public float Score
		{
			get{
				double score = (float)getDefinedProperty ("MaxSurvivalTime");
				if (hasTreasure) {
					score += ServerTime.Tick - (double)getDefinedProperty ("Gift");
				}
				if (score < 0) {
					score = 0;
				}
				return Convert.ToSingle (score);
			}
		}


		public void set_Coin(object old)
		{
			if (isPlayer ()) {
				Event.fireOut ("SetCoin", this, old);
			}
		}

		/// <summary>
		/// The last entry becomes the only attack card and the rest become defence cards, so 4
		/// entries give 3 defence cards and 1 attack card. An empty list makes the index -1 and
		/// throws.
		/// </summary>
		public void set_cards(object old)
		{
			List<object> cards = this.cards;
			if (cards != null){
				atkCards = new List<Card>();
				defCards = new List<Card>();
				for (int i = 0; i < (cards.Count - 1); i++) {
					var card = new Card(cards[i] as Dictionary<string, object>);
					defCards.Add(card);
				}
				atkCards.Add(new Card(cards[cards.Count-1] as Dictionary<string, object>));
			}
		}

		public override void onDestroy()
		{
			base.onDestroy ();
			Event.deregisterIn (this);
		}

		#region Callback
		public void OnEmoji(byte value)
		{
			Event.fireOut ("onEmoji", this, value);
		}

		/// <summary>
		/// Writes into the list that cardsTimestamp returns; index must be within its count.
		/// </summary>
		public void OnUpdateCardTimestamp(byte index, double timestamp)
		{
			cardsTimestamp [index] = timestamp;
		}

		public void set_onSkillTime(object old)
		{
			Event.fireOut ("set_onSkillTime", this);
		}

		public void OnPrompt(byte opCode)
		{
			Event.fireOut ("OnPrompt", this, opCode);
		}

		public void set_hasTreasure(object old)
		{
			Event.fireOut ("set_hasTreasure", this);
		}

		/// <summary>
		/// Handler for the "UpdatePlayer" event registered in __init__; only the active local
		/// player applies it, and front 3 sets direction.z to 90.
		/// </summary>
		public void UpdatePlayer(bool isActive, UnityEngine.Vector3 position, byte front) {
			if(isPlayer() && isActive)
			{
				this.position = position;
				direction.z = front * 30;
			}
		}

        public void EntityUpdate()
        {
            stateBox.Update();
        }

        public void ReqChop(string json)
        {
            cellCall("reqChop", json);
        }

        public void OnSplash()
        {
            Event.fireOut("OnSplash", this);
        }
        #endregion

		/// <summary>
		/// The byte controlState maps 0 to Idle, 1 to Walking and 2 to TimeUp.
		/// </summary>
		public enum ControlState : int
		{
			Idle,
			Walking,
			TimeUp
		}
	}
}
