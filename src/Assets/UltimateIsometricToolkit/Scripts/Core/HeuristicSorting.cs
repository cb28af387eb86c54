using System;
using System.Collections.Generic;
using Assets.UltimateIsometricToolkit.Scripts.Utils;
using UnityEngine;

namespace Assets.UltimateIsometricToolkit.Scripts.Core
{
    /// <summary>
    /// Sorting strategy based on heuristic. When matching the center of tile of the entity z position, it will sort in proper
    /// order. Warning both entities on same spot may result in flickering as it will be sorted based on registration order.
    ///
    /// </summary>
    [Serializable]
    [AddComponentMenu("UIT/Sorting/Heuristic Sorting")]
    public class HeuristicSorting : SortingStrategy
    {
        /// <summary>
        /// A set, so resolving the same entity again only refreshes its position and never
        /// registers it twice.
        /// </summary>
        private readonly HashSet<IsoTransform> _entities = new HashSet<IsoTransform>();

        public override void Resolve(IsoTransform isoTransform)
        {
            // Draw order comes only from this placement; nothing reorders entities afterwards.
            isoTransform.transform.position = Isometric.IsoToUnitySpace(isoTransform.Position);
            _entities.Add(isoTransform);
        }

        public override IEnumerable<IsoTransform> Entities
        {
            get
            {
                // This returns the live set, not a copy, so Resolve or Remove during enumeration
                // invalidates the enumerator.
                return _entities;
            }
        }

        public override void Remove(IsoTransform isoTransform)
        {
            _entities.Remove(isoTransform);
        }

        public override void Sort()
        {
            // Left empty intentionally
        }
    }
}
