/*
 * Handles chest purchases and two fleets. Each fleet is created on its first change and afterwards
 * updated in place through SetAttribute, so references held by listeners stay valid. Opened chests
 * become Reward objects and are shown through the "ShowChest" event.
 */
using System.Collections.Generic;

namespace KBEngine
{
	public class RewardAvatar : MissionAvatar
	{
		public Fleet merchantFleet;
		public Fleet freeFleet;

		public ushort merchantFleetCount{
			get{
				return (ushort)getDefinedProperty ("merchantFleetCount");
			}
		}

		public void ReqBuyChest(byte type)
		{
			baseCall ("reqBuyChest", type);
		}

		public void OnOpenChest(List<object> rewardDicts)
		{
			List<Reward> rewards = new List<Reward> ();
			for (int i = 0; i < rewardDicts.Count; i++) {
				// The as-cast gives null unless this object is a LobbyAvatar, which derives from
				// this class.
				rewards.Add (new Reward (rewardDicts [i] as Dictionary<string, object>, this as LobbyAvatar));
			}
			Event.fireOut ("ShowChest", rewards);
		}

        internal void set_merchantFleet(object old)
		{
			if (merchantFleet == null) {
				merchantFleet = new Fleet (getDefinedProperty ("merchantFleet") as Dictionary<string, object>);
			} else {
				merchantFleet.SetAttribute(getDefinedProperty ("merchantFleet") as Dictionary<string, object>);
			}

			Event.fireOut ("set_merchantFleet", merchantFleet);

		}
        internal void set_freeFleet(object old)
		{
			if (freeFleet == null) {
				freeFleet = new Fleet (getDefinedProperty ("freeFleet") as Dictionary<string, object>);
			} else {
				freeFleet.SetAttribute (getDefinedProperty ("freeFleet") as Dictionary<string, object>);
			}

			// Listeners must subscribe to "set_freeFleetTime", not "set_freeFleet".
			Event.fireOut ("set_freeFleetTime", freeFleet);
		}

		public void ReqMerchantFleet()
		{
			baseCall ("reqMerchantFleet");
		}
		public void ReqFreeFleet()
		{
			
			baseCall ("reqFreeFleet");
		}

		public void ReqFreeFleetAd()
		{
			baseCall ("reqFreeFleetAd");
		}
		public void ReqMerchantFleetAd()
		{
            
			baseCall ("reqMerchantFleetAd");
		}
	}
}
