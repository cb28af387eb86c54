/*
 * Base behaviour for objects placed on the isometric tile grid. Start snaps the IsoTransform
 * position to whole x and z, converts it to a tile coordinate and registers the object with
 * TilesMap. OnDestroy deregisters it at the coordinate saved at Start. Subclasses that override
 * Start or OnDestroy must call the base methods to keep registration paired.
 */
using UnityEngine;
using Assets.UltimateIsometricToolkit.Scripts.Core;
using UltimateIsometricToolkit.physics;

namespace KBEngine
{
    public abstract class Decoration : MonoBehaviour
    {
        #region Property

        public virtual sbyte MoveCost
        {
            get
            {
                return 0;
            }
        }

        IsoTransform _iso = null;
        public IsoTransform iso
        {
            get
            {
                // Cached on the first successful lookup. If no IsoTransform exists, GetComponent
                // is tried again on each read.
                if (_iso == null)
                {
                    _iso = GetComponent<IsoTransform>();
                }
                return _iso;
            }
        }

        public Vector3 NowIsoPosition
        {
            get
            {
                Vector3 iposition = iso.Position;
                // Only x and z are rounded; y is kept. For example, (2.4, 0.5, 3.6) becomes (2,
                // 0.5, 4). Mathf.Round sends halves to the even number, so 2.5 becomes 2.
                return new Vector3(Mathf.Round(iposition.x), iposition.y, Mathf.Round(iposition.z));
            }
        }

        public Vector2 NowCoodinate
        {
            get
            {
                return TilesMap.PositionToCoodinate(NowIsoPosition);
            }
        }

        /// <summary>
        /// Saved at Start so that OnDestroy deregisters the tile that was registered, even if the
        /// object has moved since.
        /// </summary>
        Vector2 RegisteredCoordinate { get; set; }

        public bool IsTrigger
        {
            set
            {
                // Write-only. If no IsoCollider exists, an IsoBoxCollider is added, so setting
                // this always leaves a collider.
                var isocollider = transform.GetComponent<IsoCollider>();
                if (isocollider == null)
                {
                    isocollider = gameObject.AddComponent<IsoBoxCollider>();
                }
                isocollider.IsTrigger = value;
            }
        }

        #endregion


        #region Method

        protected virtual void Start()
        {
            RegisteredCoordinate = NowCoodinate;
            TilesMap.Register(this, RegisteredCoordinate);
        }

        protected virtual void OnDestroy()
        {
            TilesMap.Deregister(this, RegisteredCoordinate);
        }

        #endregion
    }
}
