/*
 * A solid, non-trigger item with a MoveCost of 125. It sits half a unit ahead along its facing and
 * uses a per-facing sprite when Front is not 0. Its box collider is narrowed along the axis it
 * faces.
 */
using Assets.UltimateIsometricToolkit.Scripts.Core;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{
    public class Item_6 : ItemView
    {
        public Item_6()
            : base()
        {

        }

        protected override IsoColliderType ColliderType
        {
            get
            {
                return IsoColliderType.Box;
            }
        }

        protected override bool ColliderTrigger
        {
            get { return false; }
        }

        public override sbyte MoveCost
        {
            get { return 125; }
        }

        protected override void Start()
        {
            base.Start();
            iso.Position = iso.Position + Forward / 2;
            if (Front != 0)
            {
                spriteRenderer.sprite = resource.Load<Sprite>("sprite" + Front.ToString());
            }
            var collider = GetComponent<IsoBoxCollider>();
            // With Forward (0,0,1) the size becomes (0.8,1,0.3); the facing axis loses half a
            // unit.
            collider.Size = new Vector3(0.8f, 1, 0.8f) - new Vector3(Mathf.Abs(Forward.x), 0, Mathf.Abs(Forward.z)) / 2;
        }

        protected override void Active()
        {
            // The shadow is turned off before base.Active runs.
            ShowShadow = false;
            base.Active();
        }
    }
}
