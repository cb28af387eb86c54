/*
 * Decides whether a bot's card suits a given target. The card's id selects a condition name and
 * integer parameter from GameData. The name picks one of the checks in UseCondition. Every check
 * measures Manhattan distance between NowCoodinate cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GameDefination;

static class CardUseFuctions
{
    /// <summary>
    /// Maps a condition name to a check taking (user, target, param). RangeOut is the exact
    /// negation of RangeIn.
    /// </summary>
    internal static Dictionary<string, Func<GameAvatarUnit, GameAvatarUnit, int, bool>> UseCondition = new Dictionary<string, Func<GameAvatarUnit, GameAvatarUnit, int, bool>>()
    {
        { "RangeIn",   (a, b, d) => Range(a, b, d) },
        { "RangeOut",   (a, b, d) => !Range(a, b, d) },
        { "Behind",     (a, b, d) => Behind(a, b, d) },
        { "Ahead",      (a, b, d) => Ahead(a, b, d) },
    };

    internal static bool CardUseCondition(GameAvatarUnit user, GameAvatarUnit target, byte id, KBEngine.GameResource.Type cardType)
    {
        try
        {
            CardUseCondition condition;
            switch (cardType)
            {
                case KBEngine.GameResource.Type.Item:
                    condition = GameDefination.GameData.ItemUseCondition[id];
                    // An unknown id or condition name throws KeyNotFoundException, which the catch
                    // below handles.
                    return UseCondition[condition.condition].Invoke(user, target, condition.param);
                case KBEngine.GameResource.Type.Spell:
                    condition = GameDefination.GameData.SpellUseCondition[id];
                    return UseCondition[condition.condition].Invoke(user, target, condition.param);
                // Card types other than Item and Spell never count as usable by the bot.
                default:
                    return false;
            }
        }
        catch (KeyNotFoundException)
        {
            Debug.LogError(string.Format("{0} ID : {1} 沒有定義AI卡片使用條件", cardType, id));
            // A card with no defined condition is treated as usable against any target.
            return true;
        }
    }

    private static bool Behind(GameAvatarUnit subject, GameAvatarUnit target, int range)
    {
        var subjectXZ = subject.NowCoodinate;
        var targetXZ = target.NowCoodinate;
        bool isInSameXAxisOrSameZAxis = TilesMap.IsSameAxis(subjectXZ, targetXZ);
        // This checks that the target lies behind the subject by passing the cells to GetFront in
        // the opposite order from Ahead. It also requires a shared row or column and the range
        // limit.
        bool isBehind = TilesMap.GetFront(targetXZ, subjectXZ) == subject.Front;
        bool isInRange = CardUseFuctions.Range(subject, target, range);
        return isInSameXAxisOrSameZAxis && isBehind && isInRange;
    }
    private static bool Ahead(GameAvatarUnit subject, GameAvatarUnit target, int range)
    {
        Vector2 subjectXZ = subject.NowCoodinate;
        Vector2 targetXZ = target.NowCoodinate;
        bool isInSameXAxisOrSameZAxis = TilesMap.IsSameAxis(subjectXZ, targetXZ);
        bool isAhead = TilesMap.GetFront(subjectXZ, targetXZ) == subject.Front;
        bool isInRange = CardUseFuctions.Range(subject, target, range);
        return isInSameXAxisOrSameZAxis && isAhead && isInRange;
    }
    private static bool Range(GameAvatarUnit subject, GameAvatarUnit target, int range)
    {
        Vector2 subjectXZ = subject.NowCoodinate;
        Vector2 targetXZ = target.NowCoodinate;
        // Manhattan distance: subject (2,3) and target (4,2) give 2 + 1 = 3, which is in range
        // when range is 3 or more.
        return Mathf.Abs(subjectXZ.x - targetXZ.x) + Mathf.Abs(subjectXZ.y - targetXZ.y) <= range;
    }
    static bool HasNegativeState(GameAvatarUnit subject)
    {
        return true;
    }
}
