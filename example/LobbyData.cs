/*
 * Builds a new guest's lobby state as nested string-keyed dictionaries and object lists.
 * Properties assembles it from Card, Fleet and ShopItem entries and takes the current time, so the
 * fleet timers and the shop refresh are counted from it.
 */
using System.Collections.Generic;

/// <summary>
/// The host's own small lobby data, in the types that LobbyAvatar and its bases unbox.
/// </summary>
public static class LobbyData
{
    public static Dictionary<string, object> Card(byte type, byte id, byte level, ushort amount, byte slot)
    {
        return new Dictionary<string, object> { { "type", type }, { "id", id }, { "level", level }, { "amount", amount }, { "slot", slot } };
    }

    public static Dictionary<string, object> Fleet(byte id, byte chest, double startTime, double time)
    {
        // keyAmount, unlockAmount and adAmount are the same for every fleet (0, 3 and 2). The
        // (byte) casts keep them bytes, because an uncast literal would box as int, and a boxed
        // int cannot be unboxed as byte.
        return new Dictionary<string, object> { { "id", id }, { "chest", chest }, { "keyAmount", (byte)0 }, { "unlockAmount", (byte)3 }, { "adAmount", (byte)2 }, { "startTime", startTime }, { "time", time } };
    }

    public static Dictionary<string, object> ShopItem(byte productType, byte productId, ushort productAmount, ushort price, sbyte remainder)
    {
        // Each item gets one requirement, of type 10 and id 0, whose amount is the price.
        var require = new List<object> { new Dictionary<string, object> { { "requireType", (byte)10 }, { "requireId", (byte)0 }, { "requireAmount", price } } };
        return new Dictionary<string, object> { { "productType", productType }, { "productId", productId }, { "productAmount", productAmount }, { "require", require }, { "remainder", remainder } };
    }

    public static Dictionary<string, object> Properties(double now)
    {
        // For now = 1000, the free fleet ends at 4600, the merchant fleet at 8200 and the card
        // shop updates at 4600. The guest starts with cards of id 1 and 2 in slots 1 and 2.
        return new Dictionary<string, object>
        {
            { "nickname", "Guest" }, { "level", (byte)1 }, { "coin", (uint)500 }, { "winAmount", (uint)0 }, { "fbid", "" },
            { "elo", (ushort)1000 }, { "arenaState", (byte)0 }, { "mainRole", (byte)1 },
            { "roles", new List<object> { (byte)1 } }, { "freeRoles", new List<object>() }, { "freeRolesUpdateTime", now },
            { "cards", new List<object> { Card(0, 1, 1, 0, 1), Card(1, 2, 1, 0, 2) } }, { "unlockCards", new List<object>() },
            { "mission", new List<object>() }, { "merchantFleetCount", (ushort)0 },
            { "freeFleet", Fleet(1, 1, now, now + 3600) }, { "merchantFleet", Fleet(2, 5, now, now + 7200) },
            { "cardShopUpdateTime", now + 3600 },
            { "buyCardList", new List<object> { ShopItem(0, 1, 1, 20, 5) } }, { "exchangeCardList", new List<object>() }
        };
    }
}
