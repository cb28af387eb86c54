/*
 * Lobby player entity. Accessors read server properties, Req* methods forward requests to the
 * base, and set_* callbacks rebuild local lists (Cards, UnlockCard, Roles, FreeRoles, MainRole)
 * and mostly announce them with events. OnUpdateCard merges single-card updates into Cards, so
 * set_cards must have run first.
 */
using System.Collections.Generic;
using System.Linq;

namespace KBEngine
{
	public class LobbyAvatar : ShopAvatar
	{
		public List<Reward> UnlockCard;
		public List<Card> Cards;
		public List<Role> Roles;
		public List<Role> FreeRoles;
		public Role MainRole;
		public byte Level{
			get{
				return (byte)getDefinedProperty("level");
			}
		}
		public double FreeRolesUpdateTime{
			get{ 
				return (double)getDefinedProperty ("freeRolesUpdateTime");
			}
		}
		public uint WinAmount{
			get {
				return (uint)getDefinedProperty("winAmount");
			}
		}
		public string Nickname{
			get{
				return (string)getDefinedProperty ("nickname");
			}
		}
		public uint Coin{
			get {
				return (uint)getDefinedProperty ("coin");
			}
		}
		public string FBid{
			get{ 
				return (string)getDefinedProperty ("fbid");
			}
		}

		public void ReqChangeFbid(string fbid)
		{
			baseCall ("reqChangeFbid", fbid);
		}

		public void ReqGetFbidList(List<object> fbids)
		{
            baseCall ("reqGetFbidList", fbids);
		}

		public void ReqGetFbidInfo(string fbid)
		{
			baseCall ("reqGetFbidInfo", fbid);
		}

		public void ReqChangeNickname(string nickname)
		{
			baseCall ("reqChangeNickname", nickname);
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

		/// <summary>
		/// Sends the resource type as a byte followed by the id, the pair that identifies a card.
		/// </summary>
		public void ReqUpgradeCard(Card card)
		{
			baseCall ("reqUpgradeCard", (byte)card.resource.type, card.resource.id);
		}

		public void ReqUseCard(Card card, Card targetCard)
		{
			GameResource resource = card.resource;
			GameResource targetResource = targetCard.resource;

			// Arguments go in a fixed order: source type, id and slot, then target type, id and
			// slot.
			baseCall ("reqUseCard", (byte)resource.type, resource.id, card.slot, (byte)targetResource.type, targetResource.id, targetCard.slot);
		}

		public void ReqUseRole(Role role)
		{
			baseCall ("reqUseRole", role.resource.id);
		}
			
		public void ReqCreateRoom(string roomName, byte maxPlayer)
		{
			baseCall ("reqCreateRoom", roomName, maxPlayer);
		}

		public void ReqJoinRoom(int id)
		{
			baseCall ("reqJoinRoom", id);
		}

		public void ReqUnlockCard(int index)
		{
			baseCall ("reqUnlockCard", index);
		}

		public void OnUpdateCard(Dictionary<string, object> param)
		{
			// Matches on type and id, which are unboxed directly, so they must arrive as exactly
			// those types.
			Card card = Cards.Find (c => c.resource.type == (GameResource.Type)param ["type"] && c.resource.id == (byte)param ["id"]);
			if(card != null)
			{
				// An existing card is updated in place, so references others hold to it see the
				// new level and attributes.
				card.SetBasicInfo (param);
				Event.fireOut ("RefreshCardEvent", card);
			}else{
				// An unmatched card counts as newly unlocked and is appended.
				card = new Card (param);
				Cards.Add (card);
				Event.fireOut ("CardUnlockEvent", card);
			}
		}

        public void OnGetFbidList(string json)
        {
            Event.fireOut("OnGetFbidList", json);
        }
        public void OnGetFbidInfo(string json)
        {
            Event.fireOut("OnGetFbidInfo", json);
        }

		public override void __init__()
		{
			base.__init__ ();
            Event.fireOut("LoadScence");
        }

		internal void set_level(object old)
		{
			Event.fireOut ("set_level", Level);
		}

		internal void set_nickname(object old)
		{
			Event.fireOut ("set_nickname", Nickname);
		}

		internal void set_coin(object old)
		{
			Event.fireOut ("set_coin", Coin);
		}

		internal void set_cards(object old)
		{
			List<object> cards = getDefinedProperty("cards") as List<object>;

			// Replaces the list with new Card objects; earlier Card references are no longer in
			// Cards and miss later OnUpdateCard changes. A null property makes the query throw.
			Cards = (from obj in cards select new Card(obj as Dictionary<string, object>)).ToList();
		}

		internal void set_unlockCards(object old)
		{
			List<object> cards = getDefinedProperty ("unlockCards") as List<object>;

			// Passes null as the reward owner, unlike the chest rewards in RewardAvatar.
			UnlockCard = (from obj in cards select new Reward (obj as Dictionary<string, object> ,null)).ToList();
			Event.fireOut ("set_unlockCards", this);
		}

		internal void set_mainRole(object old)
		{
			// mainRole is stored as a single byte role id.
			MainRole = new Role((byte)getDefinedProperty ("mainRole"));
			Event.fireOut ("set_mainRole", MainRole);
		}

		internal void set_roles(object old)
		{
			var roles = getDefinedProperty ("roles") as List<object>;
			Roles = (from obj in roles select new Role((byte)obj)).ToList();
			Event.fireOut ("set_roles", Roles);
		}

		internal void set_freeRoles(object old)
		{
			var roles = getDefinedProperty ("freeRoles") as List<object>;
			FreeRoles = (from obj in roles select new Role((byte)obj)).ToList();

		}

		internal void set_freeRolesUpdateTime(object old)
		{
			
		}
	}
}
