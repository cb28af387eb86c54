/*
 * Role data keyed by a byte id. Each Role holds a GameResource and a RoleAttribute copied from the
 * static role table. RoleComparer treats two roles as equal when their resource ids match.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KBEngine
{
    public class Role
    {
        public GameResource resource;
        public RoleAttribute attribute;

        public Role(byte id)
        {
            resource = new GameResource(GameResource.Type.Role, id);
            // The attribute is filled from the moment the role is constructed.
            Refresh();
        }

        public byte CardType
        {
            get { return GameDefination.GameData.Role[resource.id].ctype; }
        }

        public byte CardId
        {
            get { return GameDefination.GameData.Role[resource.id].cid; }
        }

        //刷新
        public void Refresh()
        {
            // Replaces the attribute with fresh table values, discarding anything set through its
            // setters.
            attribute = new RoleAttribute(resource.id);
        }
    }

    public class RoleAttribute
    {
        public RoleAttribute(byte tid)
        {
            var data = GameDefination.GameData.Role[tid];
            Speed = data.speed;
            Toughness = data.toughness;
            Size = data.size;
        }

        public float Speed { get; set; }
        public float Toughness { get; set; }
        public int Size { get; set; }
    }

    class RoleComparer : IEqualityComparer<Role>
    {
        public bool Equals(Role x, Role y)
        {
            return x.resource.id == y.resource.id;
        }

        /// <summary>
        /// Hashes the same id that Equals compares, so equal roles share a hash code.
        /// </summary>
        public int GetHashCode(Role obj)
        {
            return obj.resource.id.GetHashCode();
        }
    }
}
