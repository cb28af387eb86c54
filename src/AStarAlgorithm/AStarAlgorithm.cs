/*
 * Builds a grid of nodes from TilesMap and runs A* over it with four-way moves, where entering a
 * tile costs that tile's Cost and the heuristic is Manhattan distance. Callers first call
 * FetchTileMap, which replaces every node so costs, obstacle marks and parents start fresh. They
 * may then call FetchChasers to mark chaser tiles as obstacles and add cost around them, and then
 * MinCostNode or FindPath. FindPath returns the tiles from start to goal inclusive, or null when
 * either end is off the grid or the goal cannot be reached.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace AStarAlgorithm
{
    /// <summary>
    /// One grid cell; coordinate mirrors x and y in the key form NodeMap uses, and parent is
    /// written by FindPath so CalculatePath can walk back from the goal.
    /// </summary>
    public class Node
    {
        #region "Fields"

        /// <summary>
        /// Cost of stepping onto this cell; FetchChasers adds to it after construction.
        /// </summary>
        internal int Cost;
        internal bool isObstacle;
        internal Node parent;

        public int x;
        public int y;

        public Vector2 coordinate;

        #endregion "Fields"

        public Node(int x, int y)
        {
            this.x = x;
            this.y = y;

            coordinate = new Vector2(x, y);
            // Walkable tiles take their cost from TilesMap; any other tile is flagged as an
            // obstacle so FindPath never opens it.
            if (TilesMap.IsCoodinateWalkable(coordinate))
            {
                Cost = TilesMap.GetMaxCost(coordinate);
                isObstacle = false;
            }
            else
            {
                Cost = 127;     //WALL MODIFY
                isObstacle = true;
            }
        }
    }

    public class NodeMap
    {
        /// <summary>
        /// Half-width of the cost stamp around each chaser: with 2 the table is 5 by 5.
        /// </summary>
        internal const int ChaserRange = 2;

        /// <summary>
        /// Indexed [x, y] with the chaser at [ChaserRange, ChaserRange], so entry [0, 0] is added
        /// to the tile at offset (-2, -2) from the chaser.
        /// </summary>
        internal int[,] ChaserCosts = new int[ChaserRange * 2 + 1, ChaserRange * 2 + 1]
        {
            { 3,  5,  6,  5,  3, },
            { 5,  7,  8,  7,  5, },
            { 6,  8,  10,  8,  6, },
            { 5,  7,  8,  7,  5, },
            { 3,  5,  6,  5,  3, },
        };

        /// <summary>
        /// Keyed by integer-valued Vector2 coordinates; a lookup only hits on an exact match.
        /// </summary>
        Dictionary<Vector2, Node> map = new Dictionary<Vector2, Node>();

        public List<Node> FindPath(Vector2 startCoordinate, Vector2 endCoodinate)
        {
            Node startNode = GetNode(startCoordinate);
            Node endNode = GetNode(endCoodinate);

            List<Node> path = new List<Node>();

            // A start or goal off the grid gives null rather than an empty list.
            if (startNode == null || endNode == null)
            {
                path = null;
                return path;
            }

            List<Node> openList = new List<Node>();                                   //未被查找
            List<Node> closeList = new List<Node>();                            //已经被查找

            // G is the summed Cost of the tiles entered after the start; H is the Manhattan
            // estimate, fixed when a node is first opened.
            Dictionary<Node, float> G_Cost = new Dictionary<Node, float>();
            Dictionary<Node, float> H_Cost = new Dictionary<Node, float>();

            //首先把起点放入到openList中
            // The start may keep a parent from an earlier search; the path walk must stop at it.
            startNode.parent = null;
            G_Cost[startNode] = 0;
            H_Cost[startNode] = HeuristicEstimateCost(startNode, endNode);
            openList.Add(startNode);
            Node finalNode = null;
            // Each pass picks the open node with the smallest G + H; Aggregate keeps the left
            // operand on ties, so the earliest-added of equal nodes wins.
            while (openList.Count != 0)
            {
                //先找出F值最小的节点
                finalNode = openList.Aggregate((a, b) => G_Cost[a] + H_Cost[a] <= G_Cost[b] + H_Cost[b] ? a : b);

                //如果终点在openList中，直接返回终点格子
                if (finalNode == endNode)
                {
                    // Stopping when the goal is picked, rather than when it is first opened, keeps
                    // its G at the lowest value found. If start equals goal this breaks on the
                    // first pass and the path is just the start.
                    break;
                }

                //把这个节点移到CloseList中
                closeList.Add(finalNode);
                openList.Remove(finalNode);

                //遍历当前格子的相邻格子
                List<Node> neighborNodes = GetNeighbors(finalNode);
                for (int i = 0; i < neighborNodes.Count; i++)
                {
                    Node node = neighborNodes[i];

                    //如果是障碍或者在closeList中，跳过
                    if (closeList.Contains(node) || node.isObstacle) continue;

                    //如果相邻格子在openList中，比较G值,选择较小的G值
                    if (openList.Contains(node))
                    {
                        // A cheaper route through the current node rewires the parent; H stays as
                        // computed on first opening.
                        if (G_Cost[node] > G_Cost[finalNode] + node.Cost)
                        {
                            G_Cost[node] = G_Cost[finalNode] + node.Cost;
                            node.parent = finalNode;
                        }
                    }
                    else                            // 相邻格子排除，不在openList中，则添加到openList中
                    {
                        // Example: current G 4 and neighbour Cost 3 give the neighbour G 7, plus
                        // its Manhattan distance to the goal as H.
                        G_Cost[node] = G_Cost[finalNode] + node.Cost;
                        H_Cost[node] = HeuristicEstimateCost(node, endNode);
                        node.parent = finalNode;

                        openList.Add(node);
                    }
                }
            }

            // If the open list empties first, finalNode is the last node expanded, not the goal,
            // so null is returned; a goal that is an obstacle, other than the start itself, always
            // ends this way because obstacles are never opened.
            if (finalNode == endNode)
                path = CalculatePath(finalNode);
            else
                path = null;

            return path;
        }

        public Node MinCostNode()
        {
            // Min throws on an empty map, so FetchTileMap must run first; among tiles sharing the
            // lowest cost one is picked at random, Range's integer upper bound being exclusive.
            int min = map.Values.Min(n => n.Cost);
            Node[] minCostNodes = map.Values.Where(n => n.Cost == min).ToArray();
            int randomMinIndex = UnityEngine.Random.Range(0, minCostNodes.Length);

            return minCostNodes[randomMinIndex];
        }

        public void FetchTileMap()
        {
            int dimentionX = TilesMap.DimentionX;
            int dimentionY = TilesMap.DimentionY;

            // Every cell gets a new Node, discarding chaser costs, obstacle marks and parents left
            // by earlier calls.
            for (int x = 0; x < dimentionX; x++)
            {
                for (int y = 0; y < dimentionY; y++)
                {
                    map[new Vector2(x, y)] = new Node(x, y);
                }
            }
        }

        public void FetchChasers(List<GameAvatarUnit> chasers)
        {
            // Costs stack: overlapping stamps from two chasers both add to shared tiles, and
            // calling again without FetchTileMap adds them once more.
            for (int index = 0; index < chasers.Count(); index++)
            {
                Node node = GetNode(chasers[index].NowCoodinate);
                if (node != null)
                {
                    // The chaser's own tile becomes impassable, while the tiles around it only
                    // grow more expensive.
                    node.isObstacle = true;

                    //Simulate chaser cost
                    for (int x = 0; x < ChaserCosts.GetLength(0); x++)
                    {
                        for (int y = 0; y < ChaserCosts.GetLength(1); y++)
                        {
                            // Stamp cells that fall outside the grid return null and are skipped.
                            Node costNode = GetNode(node.coordinate + new Vector2(x - ChaserRange, y - ChaserRange));
                            if (costNode != null)
                            {
                                costNode.Cost += ChaserCosts[x, y];
                            }
                        }
                    }
                }
            }
        }

        #region "Private Methods"

        private int HeuristicEstimateCost(Node curNode, Node goalNode)
        {
            // Example: from (1, 2) to (4, 0) gives 3 + 2 = 5.
            return Mathf.Abs(goalNode.x - curNode.x) + Mathf.Abs(goalNode.y - curNode.y);
        }

        /// <summary>
        /// Follows parent links from the goal back to the start, whose parent is null, then
        /// reverses so the list runs start first.
        /// </summary>
        private List<Node> CalculatePath(Node node)
        {
            List<Node> list = new List<Node>();
            while (node != null)
            {
                list.Add(node);
                node = node.parent;
            }
            list.Reverse();
            return list;
        }

        private Node GetNode(Vector2 coodinate)
        {
            return map.ContainsKey(coodinate) ? map[coodinate] : null;
        }

        private Node GetNode(int x, int y)
        {
            return GetNode(new Vector2(x, y));
        }

        private List<Node> GetNeighbors(Node node)
        {
            List<Node> result = new List<Node>();

            // Only the four orthogonal neighbours; off-grid ones come back null and are dropped
            // below.
            result.Add(GetNode(node.x + 1, node.y));
            result.Add(GetNode(node.x - 1, node.y));
            result.Add(GetNode(node.x, node.y + 1));
            result.Add(GetNode(node.x, node.y - 1));
            result.RemoveAll(item => item == null);

            return result;
        }

        #endregion "Private Methods"
    }
}
