/*
 * GameBar entity whose StartTime unboxes the "startTime" property as a double. Its __init__ runs
 * the base setup first and then fires "LoadScence" to listeners.
 */
using UnityEngine;

namespace KBEngine
{
    public class GameBar : TileContainer
    {
        public GameBar()
        {
        }

        public double StartTime
        {
            get
            {
                return (double)base.getDefinedProperty("startTime");
            }
        }

        public override void __init__()
        {
            base.__init__();
            Event.fireOut("LoadScence");
        }
    }
}
