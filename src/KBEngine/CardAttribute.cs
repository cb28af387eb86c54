/*
 * Turns a card's string stats into floats for one level, with a null or empty string read as 0.
 * The resource constructor fetches the card data and passes it to the data constructor. EpCost is
 * the only stat that depends on level, and only for Blue, Purple and Gold.
 */
using System;

namespace KBEngine
{
	public class CardAttribute
	{
		public CardAttribute(byte level, GameResource resource) : this(level, GameDefination.GameData.GetCardData(resource))
		{

		}

		public CardAttribute(byte level, GameDefination.CardData cardData)
		{
			this.level = level;
			Duration = string.IsNullOrEmpty (cardData.duration) ? 0 : float.Parse (cardData.duration);
			DeployTime = string.IsNullOrEmpty (cardData.deployTime) ? 0 : float.Parse (cardData.deployTime);
			DelayActive = string.IsNullOrEmpty (cardData.delayActive) ? 0 : float.Parse (cardData.delayActive);
			Radius = string.IsNullOrEmpty (cardData.radius) ? 0 : float.Parse (cardData.radius);
			Range = string.IsNullOrEmpty (cardData.range) ? 0 : float.Parse (cardData.range);
            // The subtraction sits inside the non-empty branch, so an empty epCost stays 0 at
            // every level. Otherwise each level above 1 takes off 0.2 (Blue), 0.3 (Purple) or 0.5
            // (Gold). For example, Purple with epCost "5" at level 3 gives 5 - 2 * 0.3 = 4.4.
            switch ((GameDefination.GameData.Rarity)cardData.rarity)
            {
                case GameDefination.GameData.Rarity.Blue:
                   
                    EpCost = string.IsNullOrEmpty(cardData.epCost) ? 0 : float.Parse(cardData.epCost) - (level - 1) * 0.2f;
                    break;
                case GameDefination.GameData.Rarity.Purple:
                    EpCost = string.IsNullOrEmpty(cardData.epCost) ? 0 : float.Parse(cardData.epCost) - (level - 1) * 0.3f;
                    break;
                case GameDefination.GameData.Rarity.Gold:
                    EpCost = string.IsNullOrEmpty(cardData.epCost) ? 0 : float.Parse(cardData.epCost) - (level - 1) * 0.5f;
                    break;
                default:
                    EpCost = string.IsNullOrEmpty(cardData.epCost) ? 0 : float.Parse(cardData.epCost);
                    break;
            }
        }

		private byte level;

		public float EpCost{ get; set;}
		public float Duration{ get; set;}
		public float DeployTime{ get; set;}
		public float DelayActive{ get; set;}
		public float Radius{ get; set;}
		public float Range{ get; set;}
	}
}
