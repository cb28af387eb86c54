/*
 * Holds one card's client state: the server dictionary supplies type, id, level, amount and slot,
 * and static card data supplies the rest. The constructor calls SetBasicInfo, which parses those
 * fields and then calls Refresh. Refresh looks up the card data by resource and rebuilds the text
 * fields, the unlock level and a CardAttribute for the current level. upgradeCost reads the static
 * table by rarity and the next level.
 */
using System;
using System.Collections.Generic;

namespace KBEngine
{
	public class Card
	{
		public class Cost
		{
			public int coin;
			public int amount;
		}

		public GameResource resource;
		public byte level;

		public ushort amount;

		public byte slot;

		public string AP1;
		public string AP2;
		public string AP3;

		public string info;

		public int unlockLevel;

		public CardAttribute Attribute;

		/// <summary>
		/// Keys are the level being upgraded to: White has 9 entries, Blue 6 and Purple 3.
		/// </summary>
		public static Dictionary<Rarity,Dictionary<byte,Cost>> cost = new Dictionary<Rarity, Dictionary<byte, Cost>> 
		{
			{
				Rarity.White,
				new Dictionary<byte,Cost>
				{
					{1,new Cost{amount = 0,coin = 0}},
					{2,new Cost{amount = 2,coin = 10}},
					{3,new Cost{amount = 5,coin = 50}},
					{4,new Cost{amount = 15,coin = 150}},
					{5,new Cost{amount = 30,coin = 300}},
					{6,new Cost{amount = 60,coin = 600}},
					{7,new Cost{amount = 150,coin = 1500}},
					{8,new Cost{amount = 300,coin = 3000}},
					{9,new Cost{amount = 500,coin = 5000}}
				}
			},
			{
				Rarity.Blue,
				new Dictionary<byte,Cost>
				{
					{1,new Cost{amount = 0,coin = 0}},
					{2,new Cost{amount = 2,coin = 50}},
					{3,new Cost{amount = 5,coin = 200}},
					{4,new Cost{amount = 15,coin = 800}},
					{5,new Cost{amount = 30,coin = 1500}},
					{6,new Cost{amount = 60,coin = 3000}}
				}
			},
			{
				Rarity.Purple,
				new Dictionary<byte,Cost>
				{ 
					{1,new Cost{amount = 0,coin = 0}},
					{2,new Cost{amount = 2,coin = 1000}},
					{3,new Cost{amount = 5,coin = 4000}},
				}
			}
		};

		public Card(Dictionary<string, object> info)
		{
			SetBasicInfo (info);
		}

		/// <summary>
		/// Each key must be present or the indexer throws KeyNotFoundException, and Convert.ToByte
		/// throws OverflowException for values above 255.
		/// </summary>
		public void SetBasicInfo(Dictionary<string, object> info)
		{
			resource = new GameResource(info["type"],info["id"]);
			level = Convert.ToByte(info["level"]);
			amount = Convert.ToUInt16(info["amount"]);
			slot = Convert.ToByte(info["slot"]);
			// Refresh must come last because it reads the resource and level set above.
			Refresh ();
		}

		/// <summary>
		/// Calling this again after level changes rebuilds Attribute for the new level; int.Parse
		/// throws if unlockLevel is not a whole number.
		/// </summary>
		public void Refresh()
		{
			var cardData = GameDefination.GameData.GetCardData(resource);
			this.info = cardData.info;

			this.AP1 = cardData.AP1;
			this.AP2 = cardData.AP2;
			this.AP3 = cardData.AP3;
			this.unlockLevel = int.Parse (cardData.unlockLevel);

			this.Attribute = new CardAttribute (level, resource);
		}

		public override string ToString ()
		{
			return string.Format ("{0} ID : {1} Name : {2}", resource.type, resource.id, resource.Name);
		}

		/// <summary>
		/// Looks up level + 1, so a White card at level 3 gets amount 15 and coin 150; null means
		/// the rarity has no table or the next level is past its last entry, for example a White
		/// card at level 9.
		/// </summary>
		public Cost upgradeCost{
			get{
				Cost ret = null;
				Dictionary<byte,Cost> levels;
				if (cost.TryGetValue(resource.Rarity, out levels))
					levels.TryGetValue(Convert.ToByte(level + 1),out ret);
				return ret;
			}
		}
	}
}
