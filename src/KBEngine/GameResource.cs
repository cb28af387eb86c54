/*
 * Identifies a game resource by its type and a byte id, and resolves what it needs. Names, info
 * and rarity come from the GameData tables. Sprites and animators are loaded from paths built from
 * the type name and the id, through a ResourcesManager when one is set and Resources otherwise.
 * Equality and hashing use only the type and the id.
 */
using GameDefination;
using System;
using UnityEngine;

namespace KBEngine
{
    public class GameResource
    {
        public ResourcesManager resourcesManager;

        public byte id;

        public GameResource.Type type;

        public GameResource(object type, object id)
        {
            // Convert.ToByte accepts boxed numbers and numeric strings, and values above 255 throw
            // OverflowException. The cast to Type does not check the value, so an undefined number
            // becomes an unnamed Type.
            this.type = (Type)Convert.ToByte(type);
            this.id = Convert.ToByte(id);
        }

        public Rarity Rarity
        {
            get
            {
                // Only cards have a rarity. For example, Item id 3 whose record has rarity 2 gives
                // Blue. A missing id throws KeyNotFoundException.
                switch (this.type)
                {
                    case Type.Item:
                        return (Rarity)GameData.Item[this.id].rarity;
                    case Type.Spell:
                        return (Rarity)GameData.Spell[this.id].rarity;
                    default:
                        return Rarity.None;
                }
            }
        }

        public string Name
        {
            get
            {
                switch (this.type)
                {
                    case Type.Item:
                        return GameData.Item[this.id].name;
                    case Type.Spell:
                        return GameData.Spell[this.id].name;
                    // Coin has a fixed display name. Types without a table, such as Ore, fall back
                    // to the enum name, for example "Ore".
                    case Type.Coin:
                        return "金幣";
                    case Type.Role:
                        // The byte id is widened to int to match the tid keys parsed in
                        // GameData.Init.
                        return GameData.Role[this.id].name;
                    default:
                        return this.type.ToString();
                }
            }
        }

        public string Info
        {
            get
            {
                switch (this.type)
                {
                    case Type.Item:
                        return GameData.Item[this.id].info;
                    case Type.Spell:
                        return GameData.Spell[this.id].info;
                    case Type.Role:
                        return GameData.Role[this.id].info;
                    default:
                        return this.type.ToString();
                }
            }
        }

        public Sprite TypeIcon
        {
            get
            {
                // For example, Spell gives "GameResource/Type/Spell".
                var path = "GameResource/Type/" + this.type.ToString();

                return Resources.Load<Sprite>(path);
            }
        }

        public Sprite RarityIcon
        {
            get
            {
                // Uses the enum name, so a shared value such as White or Normal may produce either
                // folder name.
                var path = "GameResource/Rarity/" + this.Rarity;

                return Resources.Load<Sprite>(path);
            }
        }

        public Sprite Icon
        {
            get
            {
                return this.Load<Sprite>("icon");
            }
        }

        public Sprite Sprite
        {
            get
            {
                return this.Load<Sprite>("sprite");
            }
        }

        public RuntimeAnimatorController Anim
        {
            get
            { 
                return this.Load<RuntimeAnimatorController>("anim");
            }
        }

        public T Load<T>(string resourceName) where T : UnityEngine.Object
        {
            // For example, Spell id 5 with "icon" gives "GameResource/Spell/5/icon". Because paths
            // use enum names, renaming a Type member changes where assets are looked up.
            var path = "GameResource/" + this.type.ToString() + "/" + this.id + "/" + resourceName;

            if (this.resourcesManager != null)
            {
                return this.resourcesManager.GetResource<T>(path);
            }
            else
            {
                return Resources.Load<T>(path);
            }
        }

        public static bool operator ==(GameResource lhs, GameResource rhs)
        {
            // Both operands are dereferenced, so neither may be null. To test for null, use
            // ReferenceEquals or compare as object.
            return lhs.type == rhs.type && lhs.id == rhs.id;
        }

        public static bool operator !=(GameResource lhs, GameResource rhs)
        {
            return !(lhs.type == rhs.type && lhs.id == rhs.id);
        }

        /// <summary>
        /// Equal as the overloaded == is: same type and id.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is GameResource && this == (GameResource)obj;
        }

        public override int GetHashCode()
        {
            // The type goes in the high byte and the id in the low byte. For example, Spell (1)
            // with id 5 gives 0x105, which is 261. Distinct pairs get distinct hashes, consistent
            // with Equals.
            return ((int)type << 8) | id;
        }


        /// <summary>
        /// These values are the byte form passed to the constructor. The names also form the
        /// Resources path segments.
        /// </summary>
        public enum Type : byte
        {
            Item    = 0,
            Spell   = 1,

            Coin                = 10,
            Ore                 = 11,
            ExpeditionaryStar     = 12,
            Exp                 = 13,
            Chest               = 14,

            Role = 20,

            Tiles   = 30,

            LevelUp = 50,

            Empty   = 100,
        }
    }
}
