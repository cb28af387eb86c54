/*
 * Steers an Item_101 by replanning an A* path toward the avatar holding the treasure, else the
 * crown coin, else its own tile. Each search rebuilds the node map without chaser costs, and
 * facing changes go through the entity's ReqFront.
 */
using System.Linq;
using UnityEngine;
using AStarAlgorithm;
using System.Collections.Generic;
using KBEngine;

public class GhostMoveBehavior : MoveBehavior<Item_101>
{
    #region "Ore"

    CoinUnit _ore;
    CoinUnit Ore
    {
        get
        {
            if (_ore == null)
            {
                // Only the first crown coin found is cached; the search repeats only while none is
                // cached.
                _ore = FindObjectsOfType<CoinUnit>().ToList().Find(c => c.entity.Type == Coin.EType.Crown);
            }
            return _ore;
        }
    }

    #endregion "Ore"

    #region "Ore Owner"

    GameAvatarUnit _oreOwner;
    GameAvatarUnit OreOwner
    {
        get
        {
            // Searched again when nothing is cached or the cached avatar no longer holds the
            // treasure.
            if (_oreOwner == null || !_oreOwner.entity.hasTreasure)
            {
                List<GameAvatarUnit> players = FindObjectsOfType<GameAvatarUnit>().ToList();
                _oreOwner = players.Find(player => player.entity.hasTreasure);
            }
            return _oreOwner;
        }
    }

    #endregion "Ore Owner"

    protected override List<Node> FindPath()
    {
        List<Node> resultPath;

        if (OreOwner != null)
        {
            resultPath = ChasePath(OreOwner);
        }
        else if (Ore != null)
        {
            resultPath = ChasePath(Ore);
        }
        else
        {
            // Start and goal are the same tile, so the path holds only that tile and the unit
            // keeps heading toward its current next tile.
            resultPath = ChasePath(Unit);
        }

        return resultPath;
    }

    #region "Path Finding"

    List<Node> ChasePath(View target)
    {
        nodeMap.FetchTileMap();
        return nodeMap.FindPath(Unit.NowCoodinate, target.NowCoodinate);
    }

    #endregion "Path Finding"

    #region "Utils"

    protected override void ChangeFront(byte front)
    {
        Unit.entity.ReqFront(front);
    }

    #endregion "Utils"
}
