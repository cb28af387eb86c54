using UnityEngine;
using LitJson;

namespace KBEngine
{
    /// <summary>
    /// A board tile with its own behaviour, made by BoardManager for an id that has a Tiles_&lt;id&gt; class
    /// and placed at (x, 0, z), i.e. (row, 0, index).
    /// </summary>
    public abstract class Tiles : Decoration
    {
        public byte tid;
        public GameResource resource;
        public byte x;
        public byte z;
        /// <summary>
        /// The tile's server data; BoardManager.OnUpdateTiles replaces it.
        /// </summary>
        public JsonData value;
        public TileContainer tileContainer;

        protected override void Start()
        {
            base.Start();
            // Spells and blasts look tiles up by this tag.
            gameObject.tag = "Tiles";
        }
    }

    /// <summary>
    /// A tile that blocks the way until it is broken. Its cost, 126, keeps walkers and paths off it, while
    /// a blink (Spell_7) may still land there after breaking it on the way.
    /// </summary>
    public abstract class CrashableTile : Tiles
    {
        public override sbyte MoveCost
        {
            get { return 126; }
        }

        protected override void Start()
        {
            base.Start();
            // Solid, like a fence, so avatars stop at it.
            IsTrigger = false;
        }

        /// <summary>
        /// Breaks the tile on this client only; the caller sends its own request. Destroying it also
        /// deregisters it (Decoration.OnDestroy), so the map takes the tile as free.
        /// </summary>
        public void Crash()
        {
            Destroy(gameObject);
        }
    }
}
