/*
 * Client entity for a tile container. It exposes the server-defined tid and tiles properties,
 * forwards trigger requests to the cell, and republishes tile updates as the OnUpdateTiles event.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace KBEngine
{
    public class TileContainer : Entity
    {
        public TileContainer()
        {

        }

        public byte tid
        {
            // Unboxes directly, so the stored property must be a byte.
            get { return (byte)getDefinedProperty("tid"); }
        }

        public List<object> tiles
        {
            get
            {
                return getDefinedProperty("tiles") as List<Object>;
            }
        }
        public void ReqTrigger(int x,int y,String value)
        {
            cellCall("reqTrigger", new object[] { x, y, value });
        }

        public void OnUpdateTiles(byte x,byte y,String value)
        {
            KBEngine.Event.fireOut("OnUpdateTiles", new object[] { x,y,value });
        }
    }
}
