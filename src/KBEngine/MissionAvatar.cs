/*
 * Keeps the player's mission list in step with the server. set_mission rebuilds the whole list,
 * and the OnAdd, OnUpdate and OnRemove callbacks apply changes by id and fire events. Those
 * callbacks use missions, so set_mission must have run first. Mission parses one server dictionary
 * and works out completion.
 */
using System.Collections.Generic;

namespace KBEngine
{
	public class MissionAvatar: ArenaAvatar
	{
		public List<Mission> missions;

		public void OnMissionAward(Dictionary<string, object> awards)
		{
		}

		public void ReqCompleteMission(byte id)
		{
			baseCall ("reqCompleteMission", id);
		}

		public void set_mission(object old)
		{
			var missions = getDefinedProperty ("mission") as List<object>;
			this.missions = new List<Mission>();

			// A missing or non-list property leaves missions null here and throws.
			for (int i = 0; i < missions.Count; i++) {
				this.missions.Add (new Mission(missions[i] as Dictionary<string, object>));
			}
		}

		public void OnAddMission(Dictionary<string, object> missionDict)
		{
			var mission = new Mission (missionDict);
			missions.Add (mission);
			Event.fireOut ("AddMission", mission);
		}
		/// <summary>
		/// Only the first mission with that id is updated; an unknown id fires nothing.
		/// </summary>
		public void OnUpdateMissionAmount(byte id, byte amount)
		{
			for(int i = 0; i < missions.Count; i++)
			{
				if (missions [i].id == id)
				{
					missions [i].amount = amount;
					Event.fireOut ("UpdateMission", missions[i]);
					return;
				}
			}
		}

		public void OnRemoveMission(byte id)
		{
			for(int i = 0; i < missions.Count; i++)
			{
				if (missions [i].id == id) {
					// The loop returns right after removing, so the shifted indices are never
					// read.
					missions.Remove (missions[i]);
					Event.fireOut ("OnRemoveMission", id);
					return;
				}
			}
		}
	}

	public class Mission
	{
		public enum MissionType : byte
		{
			Level,
			Daily
		}
		public enum TriggerType : byte
		{
			Avatar = 0,

			GameEnd = 1,

			TalpidaeShop = 2,

			Complete = 3,

			Upgrade = 4
		}

		public byte id;

		public MissionType missionType;

		public TriggerType triggerType;

		public LitJson.JsonData target;

		public byte amount;

		public byte frequency;

		public GameResource awardResource;

		public ushort awardAmount;

		public string info;

		/// <summary>
		/// Every field is unboxed directly, and target is parsed as JSON with LitJson, which throws
		/// on malformed text.
		/// </summary>
		public Mission(Dictionary<string, object> mission)
		{
			IsRead = false;
			id = (byte)mission ["id"];
			missionType = (MissionType)mission ["missionType"];
			triggerType = (TriggerType)mission ["triggerType"];
			target = LitJson.JsonMapper.ToObject ((string)mission ["target"]);
			amount = (byte)mission ["amount"];
			frequency = (byte)mission ["frequency"];
			awardResource = new GameResource (mission ["awardType"], mission ["awardTid"]);
			awardAmount = (ushort)mission ["awardAmount"];
			info = (string)mission ["info"];
		}

		/// <summary>
		/// Complete when the trigger is Complete or the count reaches the frequency, so amount 3 of
		/// 5 is false and 5 of 5 is true.
		/// </summary>
		public bool IsComplete
		{
			get
			{
				return triggerType == TriggerType.Complete || amount >= frequency;
			}
		}

		/// <summary>
		/// Starts false on each new Mission, so a rebuild by set_mission clears every read flag.
		/// </summary>
		public bool IsRead{
			get;
			private set;
		}

		public void SetReaded()
		{
			IsRead = true;
		}


	}
}
