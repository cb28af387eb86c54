// Stand-in for the Ultimate Isometric Toolkit's core (IsoTransform, SortingStrategy, Isometric, GetOrAddComponent):
// only the members the game's scripts call. The toolkit's own HeuristicSorting stays in src/.
using System.Collections.Generic;
using Assets.UltimateIsometricToolkit.Scripts.Utils;
using UnityEngine;

namespace Assets.UltimateIsometricToolkit.Scripts
{
    // The game's scripts only name this namespace in a using; a namespace without types is not emitted.
    internal class ScriptsPlaceholder
    {
    }
}

namespace Assets.UltimateIsometricToolkit.Scripts.Core.Sorting
{
    // The game's scripts only name this namespace in a using; a namespace without types is not emitted.
    internal class SortingPlaceholder
    {
    }
}

namespace Assets.UltimateIsometricToolkit.Scripts.Utils
{
    /// <summary>
    /// 2:1 dimetric projection. Iso x and z span the ground, iso y is height; Unity z carries the depth
    /// (further back and lower is larger) so that placement alone gives the draw order.
    /// </summary>
    public static class Isometric
    {
        private const float W = 1f;
        private const float H = 0.5f;
        private const float K = 1f;

        public static Vector3 IsoToUnitySpace(Vector3 iso)
        {
            return new Vector3((iso.x - iso.z) * W, (iso.x + iso.z) * H + iso.y * K, iso.x + iso.z - iso.y);
        }

        /// <summary>
        /// Inverse of IsoToUnitySpace for points on the ground (iso y = 0); Unity z is ignored.
        /// </summary>
        public static Vector3 UnityToIsoSpace(Vector3 unity)
        {
            float sum = unity.y / H;
            float diff = unity.x / W;
            return new Vector3((sum + diff) / 2f, 0f, (sum - diff) / 2f);
        }
    }
}

namespace Assets.UltimateIsometricToolkit.Scripts.Core
{
    public abstract class SortingStrategy : MonoBehaviour
    {
        private static readonly List<SortingStrategy> _enabled = new List<SortingStrategy>();

        public abstract void Resolve(IsoTransform isoTransform);

        public abstract IEnumerable<IsoTransform> Entities { get; }

        public abstract void Remove(IsoTransform isoTransform);

        public abstract void Sort();

        /// <summary>
        /// The scene's enabled strategy, or null when the scene has none.
        /// </summary>
        internal static SortingStrategy Current
        {
            get
            {
                _enabled.RemoveAll(s => s == null);
                return _enabled.Count > 0 ? _enabled[0] : null;
            }
        }

        internal static void StandInReset()
        {
            _enabled.Clear();
        }

        protected virtual void OnEnable()
        {
            _enabled.Add(this);
        }

        protected virtual void OnDisable()
        {
            _enabled.Remove(this);
        }
    }

    /// <summary>
    /// Position in iso space; the Unity transform follows through the scene's sorting strategy.
    /// </summary>
    public class IsoTransform : MonoBehaviour
    {
        private Vector3 _position;
        private Vector3 _size = Vector3.one;

        public Vector3 Position
        {
            get { return _position; }
            set
            {
                _position = value;
                var strategy = SortingStrategy.Current;
                if (strategy != null)
                {
                    strategy.Resolve(this);
                }
                else
                {
                    transform.position = Isometric.IsoToUnitySpace(value);
                }
            }
        }

        public Vector3 Size
        {
            get { return _size; }
            set { _size = value; }
        }

        private void OnDestroy()
        {
            var strategy = SortingStrategy.Current;
            if (strategy != null)
            {
                strategy.Remove(this);
            }
        }
    }
}

namespace UltimateIsometricToolkit.physics
{
    public static class ComponentExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.GetOrAddComponent<T>();
        }
    }
}
