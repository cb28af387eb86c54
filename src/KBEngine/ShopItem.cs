/*
 * One shop offer parsed from a server dictionary: the product, its amount, the list of required
 * resources and the remainder. Reset overwrites every field, so one instance can be reused for a
 * new offer.
 */
using System.Collections.Generic;
namespace KBEngine
{
    public class ShopItem
    {
        public struct Require
        {
            public GameResource requireResource;
            public ushort requireAmount;
        }
        public GameResource productResource;
        public ushort productAmount;
        public Require[] requires;

        public sbyte remainder;

        public ShopItem(Dictionary<string, object> param)
        {
            Reset(param);
        }

        public void Reset(Dictionary<string, object> param)
        {
            productResource = new GameResource(param["productType"], param["productId"]);
            productAmount = (ushort)param["productAmount"];
            var require = param["require"] as List<object>;
            // Require is a struct, so writing requires[i].field changes the array element itself;
            // the array length always equals the server list's count.
            requires = new Require[require.Count];
            for (int i = 0; i < require.Count; i++)
            {
                var item = require[i] as Dictionary<string, object>;
                requires[i].requireResource = new GameResource(item["requireType"], item["requireId"]);
                requires[i].requireAmount = (ushort)item["requireAmount"];
            }
                
            // Unboxed directly, so the server must send an sbyte.
            remainder = (sbyte)param["remainder"];
        }
    }
}
