/*
 * Loads the game's static tables from Unity text assets under Resources/Json and defines the
 * serializable record types they parse into. Each property loads and parses its asset again on
 * every read and keeps no cache, so a caller should read it once and keep the array, as
 * GameData.Init does. Resources.Load returns null for a missing asset, and the following ToString
 * call then throws.
 */
using LitJson;
using System;
using UnityEngine;
namespace GameDefination
{
    static class GameDataMapper
    {
        internal static GameDefination.RoleData[] Role
        {
            get { return JsonHelper.FromJson<GameDefination.RoleData>(Resources.Load<TextAsset>("Json/Role").ToString()); }
        }

        internal static GameDefination.CardData[] Card
        {
            get { return JsonHelper.FromJson<GameDefination.CardData>(Resources.Load<TextAsset>("Json/Card").ToString()); }
        }

        internal static GameDefination.State[] State
        {
            get { return JsonHelper.FromJson<GameDefination.State>(Resources.Load<TextAsset>("Json/State").ToString()); }
        }

        internal static GameDefination.CardState[] CardState
        {
            get { return JsonHelper.FromJson<GameDefination.CardState>(Resources.Load<TextAsset>("Json/CardState").ToString()); }
        }

        internal static GameDefination.CardUseCondition[] CardUseCondition
        {
            get { return JsonHelper.FromJson<GameDefination.CardUseCondition>(Resources.Load<TextAsset>("Json/CardUseCondition").ToString()); }
        }
    }

    [Serializable]
    public class RoleData
    {
        /// <summary>
        /// Kept as a string; GameData.Init parses it to int to key GameData.Role.
        /// </summary>
        public string tid;
        public string name;
        public float speed;
        public float toughness;
        public int size;
        public byte ctype;
        public byte cid;
        public byte hasCasting;
        public string info;
    }

    [Serializable]
    public class CardData
    {
        /// <summary>
        /// 0 puts the card in GameData.Item and 1 in GameData.Spell; Init skips other values.
        /// </summary>
        public int type;
        public int tid;
        public string name;
        /// <summary>
        /// Cast straight to Rarity by GameResource: 1 to 4 give White through Gold, and 0 gives
        /// None.
        /// </summary>
        public byte rarity;
        public string epCost;
        public string duration;
        public string deployTime;
        public string delayActive;
        public string range;
        public string radius;
        public string unlockLevel;
        public string AP1;
        public string AP2;
        public string AP3;
        public string info;
    }

    [Serializable]
    public class State
    {
        public string tid;
        public string name;
        public string value;
        public string info;
    }

    [Serializable]
    public class CardState
    {
        public string ctype;
        public string cid;
        public string sid;
        public string duration;
        public string info;
    }

    [Serializable]
    public class CardUseCondition
    {
        public int tid;
        /// <summary>
        /// Split the same way as CardData.type: 0 goes to ItemUseCondition and 1 to
        /// SpellUseCondition.
        /// </summary>
        public int type;
        public string condition;
        public int param;
    }
}
