using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using KBEngine;

/// <summary>
/// The board as the path finding and the spells see it: which coordinates are on the board and which
/// decorations stand on each tile. A coordinate is (row, index), i.e. (x, z) of the iso position.
/// </summary>
public static class TilesMap
{
    /// <summary>
    /// Decorations from MoveCost 125 up (the solid Item_6 125, a crashable tile 126, a fence 127)
    /// block the tile.
    /// </summary>
    const sbyte BlockCost = 125;

    static Dictionary<Vector2, int> _board = new Dictionary<Vector2, int>();
    static Dictionary<Vector2, List<Decoration>> _decorations = new Dictionary<Vector2, List<Decoration>>();

    public static int DimentionX { get; private set; }
    public static int DimentionY { get; private set; }

    /// <summary>
    /// Keeps the tile id of every coordinate; decorations already registered stay, since they may start
    /// before the board is built.
    /// </summary>
    public static void BuildMap(Dictionary<Vector2, int> board)
    {
        _board = new Dictionary<Vector2, int>(board);
        DimentionX = _board.Count == 0 ? 0 : (int)_board.Keys.Max(c => c.x) + 1;
        DimentionY = _board.Count == 0 ? 0 : (int)_board.Keys.Max(c => c.y) + 1;
    }

    public static void Register(Decoration decoration, Vector2 coordinate)
    {
        List<Decoration> list;
        if (!_decorations.TryGetValue(coordinate, out list))
        {
            list = new List<Decoration>();
            _decorations[coordinate] = list;
        }
        list.Add(decoration);
    }

    public static void Deregister(Decoration decoration, Vector2 coordinate)
    {
        List<Decoration> list;
        if (_decorations.TryGetValue(coordinate, out list))
        {
            list.Remove(decoration);
            // An emptied tile reads as having no decorations at all.
            if (list.Count == 0)
            {
                _decorations.Remove(coordinate);
            }
        }
    }

    /// <summary>
    /// Null where nothing is registered.
    /// </summary>
    public static List<Decoration> GetDecorationList(Vector2 coordinate)
    {
        List<Decoration> list;
        _decorations.TryGetValue(coordinate, out list);
        return list;
    }

    /// <summary>
    /// The highest MoveCost on the tile, 0 on a bare tile; e.g. a coin (-1) with a trap (4) gives 4.
    /// </summary>
    public static sbyte GetMaxCost(Vector2 coordinate)
    {
        var list = GetDecorationList(coordinate);
        return list == null ? (sbyte)0 : list.Max(d => d.MoveCost);
    }

    /// <summary>
    /// On the board and not blocked by a decoration.
    /// </summary>
    public static bool IsCoodinateWalkable(Vector2 coordinate)
    {
        return _board.ContainsKey(coordinate) && GetMaxCost(coordinate) < BlockCost;
    }

    /// <summary>
    /// (round x, round z) of an iso position, e.g. (2.6, 0.5, 3.4) gives (3, 3).
    /// </summary>
    public static Vector2 PositionToCoodinate(Vector3 position)
    {
        return new Vector2(Mathf.Round(position.x), Mathf.Round(position.z));
    }

    /// <summary>
    /// The front that faces from one coordinate towards another along the larger axis, in View.Forward's
    /// codes: +z 0, -x 1, -z 2, +x 3. A tie goes to the z axis; the same coordinate gives 0.
    /// </summary>
    public static byte GetFront(Vector2 from, Vector2 to)
    {
        Vector2 offset = to - from;
        if (Mathf.Abs(offset.x) > Mathf.Abs(offset.y))
        {
            return (byte)(offset.x > 0 ? 3 : 1);
        }
        return (byte)(offset.y < 0 ? 2 : 0);
    }

    /// <summary>
    /// True when both share a row or a column.
    /// </summary>
    public static bool IsSameAxis(Vector2 a, Vector2 b)
    {
        return a.x == b.x || a.y == b.y;
    }
}
