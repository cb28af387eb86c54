/*
 * Item view with a small trigger box. Its sprite is chosen by the entity's Front, and while an
 * avatar stays inside, the avatar's Front is set to the item's Front. MoveCost is 8.
 */
using UnityEngine;
using KBEngine;
using UltimateIsometricToolkit.physics;

namespace KBEngine
{
    public class Item_10 : ItemView
    {
        public override sbyte MoveCost
        {
            get
            {
                return 8;
            }
        }

        protected override Vector3 ColliderSize
        {
            get
            {
                // The two-argument constructor leaves z at 0, giving a box of 0.3 × 0.3 × 0.
                return new Vector3(0.3f, 0.3f);
            }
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
            get
            {
                return true;
            }
        }

        protected override void Start()
        {
            base.Start();

            // Runs after base.Start, so it replaces the default sprite when found. For example,
            // Front 2 loads "sprite2".
            var sprite = resource.Load<UnityEngine.Sprite>("sprite" + entity.Front);
            if (sprite != null)
            {
                spriteRenderer.sprite = sprite;
            }
        }

        void OnIsoTriggerStay(IsoCollider collider)
        {
            if (collider.tag == "GameAvatar")
            {
                var unit = collider.GetComponent<GameAvatarUnit>();
                // Applied on every stay callback, not just on entry.
                unit.Front = this.entity.Front;
            }
        }

    }
}
