/*
 * Builds lookup tables from the JSON records that GameDataMapper loads. Init reads the card, role
 * and use-condition arrays and keys each record by its tid. Cards and conditions are split by
 * their type field: 0 goes to the Item tables and 1 to the Spell tables. The GetCardData overloads
 * and GameResource read from these tables, so Init must run before any lookup. The global alias
 * lets other files write Rarity without qualification.
 */
global using Rarity = GameDefination.GameData.Rarity;
using System.Collections.Generic;

namespace GameDefination
{
    public static class GameData
    {
        /// <summary>
        /// A card's grade, the byte CardData.rarity: White, Blue, Purple and Gold, also named
        /// Normal, Rare and SuperRare by the card window. None is for the non-card types.
        /// </summary>
        public enum Rarity : byte
        {
            None = 0,
            White = 1,
            Blue = 2,
            Purple = 3,
            Gold = 4,

            /// <summary>
            /// These aliases share values with White, Blue and Purple. Enum.ToString does not fix
            /// which name it returns for a shared value, so a string built from a Rarity may read
            /// either name.
            /// </summary>
            Normal = White,
            Rare = Blue,
            SuperRare = Purple,
        }
        
        /// <summary>
        /// Filled only by Init; empty until then.
        /// </summary>
        public static Dictionary<int, CardData> Item = new Dictionary<int, CardData>();

        public static Dictionary<int, CardData> Spell = new Dictionary<int, CardData>();

        public static Dictionary<int, RoleData> Role = new Dictionary<int, RoleData>();

        public static Dictionary<int, CardUseCondition> ItemUseCondition = new Dictionary<int, CardUseCondition>();

        public static Dictionary<int, CardUseCondition> SpellUseCondition = new Dictionary<int, CardUseCondition>();

        
        public static void Init()
        {
            // Each read of GameDataMapper.Card loads and parses Json/Card again. Dictionary.Add
            // throws on a duplicate tid, so calling Init a second time throws. Cards whose type is
            // neither 0 nor 1 are dropped.
            foreach (CardData card in GameDataMapper.Card)
            {
                switch (card.type)
                {
                    case 0:
                        Item.Add(card.tid, card); break;
                    case 1:
                        Spell.Add(card.tid, card); break;
                }
            }

            foreach (RoleData role in GameDataMapper.Role)
            {
                // Role tids are strings in the JSON and are parsed here. A non-numeric tid throws
                // FormatException.
                Role.Add(int.Parse(role.tid), role);
            }

            foreach (CardUseCondition condition in GameDataMapper.CardUseCondition)
            {
                switch (condition.type)
                {
                    case 0:
                        ItemUseCondition.Add(condition.tid, condition); break;
                    case 1:
                        SpellUseCondition.Add(condition.tid, condition); break;
                }
            }
        }


        public static CardData GetCardData(KBEngine.GameResource resource)
        {
            CardData cardData = null;
            // Any type other than Item or Spell returns null. An id missing from the table throws
            // KeyNotFoundException from the indexer.
            switch (resource.type)
            {
                case KBEngine.GameResource.Type.Item:
                    cardData = GameData.Item[resource.id];
                    break;
                case KBEngine.GameResource.Type.Spell:
                    cardData = GameData.Spell[resource.id];
                    break;
            }

            return cardData;
        }

        /// <summary>
        /// ctype uses the same 0/1 values as CardData.type and GameResource.Type.Item/Spell. Any
        /// other value returns null.
        /// </summary>
        public static CardData GetCardData(byte ctype, int cid)
        {
            CardData cardData = null;
            switch (ctype)
            {
                case 0:
                    cardData = GameData.Item[cid];
                    break;
                case 1:
                    cardData = GameData.Spell[cid];
                    break;
            }

            return cardData;
        }
    }
}
