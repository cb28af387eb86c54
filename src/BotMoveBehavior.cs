/*
 * Chooses a movement target for a player-avatar bot and turns it into an A* path on the inherited
 * NodeMap. When the bot holds the treasure it flees to a random lowest-cost tile after stamping
 * costs around the other avatars. Otherwise it chases the avatar holding the treasure, then the
 * crown coin, and as a last resort roams to a random lowest-cost tile. Each branch rebuilds the
 * node map before searching.
 */
using AStarAlgorithm;
using KBEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BotMoveBehavior : MoveBehavior<GameAvatarUnit>
{
    /// <summary>
    /// Filled once in Start with every avatar except this one; avatars created later are not
    /// included.
    /// </summary>
    List<GameAvatarUnit> chasers;

    #region "Ore"

    CoinUnit _ore;
    CoinUnit Ore
    {
        get
        {
            // Caches the first crown coin found and searches again only while the cached reference
            // is null.
            if (_ore == null)
            {
                _ore = FindObjectsOfType<CoinUnit>().ToList().Find(c => c.entity.Type == Coin.EType.Crown);
            }
            return _ore;
        }
    }

    #endregion "Ore"

    #region "Ore Owner"

    GameAvatarUnit _oreOwner;
    GameAvatarUnit oreOwner
    {
        get
        {
            // Searches again whenever no holder is cached or the cached one has lost the treasure;
            // null means nobody holds it.
            if (_oreOwner == null || !_oreOwner.entity.hasTreasure)
            {
                List<GameAvatarUnit> players = FindObjectsOfType<GameAvatarUnit>().ToList();
                _oreOwner = players.Find(player => player.entity.hasTreasure);
            }
            return _oreOwner;
        }
    }

    #endregion "Ore Owner"

    protected override void Start()
    {
        base.Start();

        chasers = FindObjectsOfType<GameAvatarUnit>().ToList();
        chasers.Remove(Unit);
    }

    protected override List<Node> FindPath()
    {
        List<Node> resultPath;

        if (Unit.entity.hasTreasure)
        {
            resultPath = EscapePath(chasers);
        }
        else if (oreOwner != null)
        {
            resultPath = ChasePath(oreOwner);
        }
        else if (Ore != null)
        {
            resultPath = ChasePath(Ore);
        }
        else
        {
            resultPath = RomaningPath();
        }
        return resultPath;
    }

    protected override void FrontHandle(byte front)
    {
        if (frontTime > frontTimeMax)
        {
            // Unlike the base version, the throttle timer also restarts while the unit's
            // attributes report reversal, even if the direction is unchanged.
            if (front != Unit.Front || Unit.entity.attrContainer.IsReverse)
            {
                frontTime = 0;
            }

            ChangeFront(front);
        }
    }

    #region "Path Finding"

    List<Node> EscapePath(List<GameAvatarUnit> chasers)
    {
        nodeMap.FetchTileMap();
        nodeMap.FetchChasers(chasers);
        // MinCostNode reads the costs FetchChasers just added, so these three calls must run in
        // this order.
        Node escapeTarget = nodeMap.MinCostNode();
        return nodeMap.FindPath(Unit.NowCoodinate, escapeTarget.coordinate);
    }

    List<Node> ChasePath(View target)
    {
        nodeMap.FetchTileMap();
        return nodeMap.FindPath(Unit.NowCoodinate, target.NowCoodinate);
    }

    List<Node> ChasePath(GameAvatarUnit target)
    {
        nodeMap.FetchTileMap();

        Vector2 targetCoordinate;
        // A poorly visible target is aimed at with a random offset of -2 to 2 on each axis; a
        // point that falls off the grid makes FindPath return null.
        if (target.Visibility > 0.5f)
        {
            targetCoordinate = target.NowCoodinate;
        }
        else
        {
            targetCoordinate = target.NowCoodinate + new Vector2(UnityEngine.Random.Range(-2, 3), UnityEngine.Random.Range(-2, 3));
        }

        return nodeMap.FindPath(Unit.NowCoodinate, targetCoordinate);
    }

    List<Node> RomaningPath()
    {
        nodeMap.FetchTileMap();
        // No chaser costs are stamped here, so the pick is among the tiles with the lowest base
        // cost.
        Node someWhere = nodeMap.MinCostNode();
        return nodeMap.FindPath(Unit.NowCoodinate, someWhere.coordinate);
    }

    #endregion "Path Finding"

    #region "Utils"

    protected override void ChangeFront(byte front)
    {
        Unit.entity.ChangeFront(front);
    }

    #endregion "Utils"
}
