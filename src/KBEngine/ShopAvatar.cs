/*
 * Stores shop offers per ShopType in TradeList. Each set_* list callback replaces the whole list
 * for its type, and OnTrade swaps a single slot after a purchase. The requests send the shop type
 * as a byte along with a slot index.
 */
using System.Collections.Generic;
using System.Linq;

namespace KBEngine
{
	public class ShopAvatar : RewardAvatar
	{
		public enum ShopType : byte
		{
			BuyCard = 1,
			ExchangeCard = 2,
			Coin = 3,
			Role = 4,
			Chest = 5
		}

        /// <summary>
        /// Only BuyCard and ExchangeCard keys are filled here, and reading a key before its list
        /// arrives throws KeyNotFoundException.
        /// </summary>
        public Dictionary<ShopType, List<ShopItem>> TradeList = new Dictionary<ShopType, List<ShopItem>>();

		public double CardShopUpdateTime{
			get{
				return (double)getDefinedProperty ("cardShopUpdateTime");
			}
		}

		public void ReqReceipt(string receipt, byte index)
		{
			baseCall ("reqReceipt", receipt, index);
		}

		public void OnRemoveReceipt(string receipt)
		{
			Event.fireOut ("OnRemoveReceipt", receipt);
		}

        public override void __init__()
        {
            base.__init__();
        }

        public void ReqTrade(ShopType shopType, byte index)
		{
			baseCall ("reqTrade", (byte)shopType, index);
		}

		public void ReqUpdateCardShop()
		{
			baseCall ("reqUpdateCardShop");
		}

		internal void set_buyCardList(object old)
		{
			List<object> buyCardList = getDefinedProperty ("buyCardList") as List<object>;


			// A null list leaves the previous entry for that type in place.
			if (buyCardList != null) {
				TradeList [ShopType.BuyCard] = (from item in buyCardList select new ShopItem(item as Dictionary<string, object>)).ToList();
			}
		}
		internal void set_exchangeCardList(object old)
		{
			List<object> exchangeCardList = getDefinedProperty ("exchangeCardList") as List<object>;
			if (exchangeCardList != null) {
				TradeList [ShopType.ExchangeCard] = (from item in exchangeCardList select new ShopItem(item as Dictionary<string, object>)).ToList();
			}
		}
        internal void OnTrade(byte shopType, byte index, Dictionary<string, object> shopItemDict)
        {
            var shopItem = new ShopItem(shopItemDict);
            // Only the two card shops keep a stored list, so only they have a slot replaced. The
            // index must be within that list, for example BuyCard index 2 replaces the third item.
            // The event fires for every type.
            switch ((ShopType)shopType)
            {
                case ShopType.BuyCard:
                case ShopType.ExchangeCard:
                    TradeList[(ShopType)shopType][index] = shopItem;
                    break;
            }
            Event.fireOut("OnTrade", (ShopType)shopType, index, shopItem);
        }
	}
}
