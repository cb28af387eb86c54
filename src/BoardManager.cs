/*
 * Builds the board from a TileContainer and keeps tile values current. Initialization instantiates
 * one prefab per cell and attaches a Tiles component chosen by the cell's id. It stores those
 * components in a jagged array and hands every id to TilesMap. After that, "OnUpdateTiles" events
 * replace a single tile's JSON value.
 */
using UnityEngine;
using System.Collections.Generic;
using KBEngine;
using UnityEngine.Assertions;
using System.Linq;
using System;


public class BoardManager : MonoBehaviour
{

    public GameObject tilesPrefab;
    /// <summary>
    /// Indexed [row][index]. Each row can have its own length, and a slot stays null when no Tiles
    /// type exists for that id.
    /// </summary>
    public Tiles[][] tiles;

    public virtual void Awake()
    {
        KBEngine.Event.registerOut("OnUpdateTiles", this, "OnUpdateTiles");
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    public void Initialization(TileContainer board)
    {
        var grid = board.tiles;
        tiles = new Tiles[grid.Count][];

        Dictionary<string, object> tileData = null;

        Dictionary<Vector2, int> board2D = new Dictionary<Vector2, int>();
        for (byte row = 0; row < grid.Count; row++)
        {
            var rowData = grid[row] as List<object>;
            tiles[row] = new Tiles[rowData.Count];
            for (byte index = 0; index < rowData.Count; index++)
            {
                tileData = rowData[index] as Dictionary<string, object>;
                int tid = Convert.ToInt32(tileData["id"]);
                GameObject tileObject = Instantiate(tilesPrefab);

                // Every cell's id is recorded here, including cells that got no Tiles component,
                // so TilesMap sees the full grid.
                board2D.Add(new Vector2(row, index), tid);

                // The component type is found by name, so id 5 looks up KBEngine.Tiles_5. If no
                // such type exists, the prefab is still instantiated but has no Tiles component.
                Type tileType = Type.GetType("KBEngine.Tiles_" + tid);
                if (tileType != null)
                {
                    var t = tileObject.AddComponent(tileType) as Tiles;
                    t.tid = Convert.ToByte(tid);
                    t.resource = new KBEngine.GameResource(KBEngine.GameResource.Type.Tiles, t.tid);
                    t.x = row;
                    t.z = index;
                    t.iso.Position = new Vector3(row, 0, index);
                    // The tile's "value" entry is JSON text, parsed with LitJson.
                    t.value = LitJson.JsonMapper.ToObject<LitJson.JsonData>(tileData["value"].ToString());
                    t.tileContainer = board;
                    tiles[row][index] = t;
                }
            }
        }

        // Runs only after every cell is placed, so the map is built from the whole board.
        TilesMap.BuildMap(board2D);
    }

    public void OnUpdateTiles(byte x, byte y, string value)
    {
        try
        {
            // Out-of-range coordinates and empty slots are skipped silently. A null tiles array or
            // bad JSON throws, and the catch below logs it.
            if (tiles.ElementAtOrDefault(x)?.ElementAtOrDefault(y) != null)
            {
                tiles[x][y].value = LitJson.JsonMapper.ToObject<LitJson.JsonData>(value);
            }
        }
        catch (Exception e)
        {
            // Failures are logged with the coordinates instead of propagating to the event
            // dispatcher.
            Debug.LogError(string.Format("拋出例外 : {0}", e.ToString()));
            Debug.LogError(string.Format("問題座標 : X:{0} Y:{1}", x, y));
        }
    }
}
