/*
 * A trap item with a MoveCost of 5. When an avatar other than its holder enters it, it spawns a
 * trigger effect at the trap and then reports the hit.
 */
using Assets.UltimateIsometricToolkit.Scripts.Core;
using LitJson;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{
    public class Item_5 : ItemView
    {
        public Item_5()
            : base()
        {

        }

        protected override IsoColliderType ColliderType
        {
            get { return IsoColliderType.Box; }
        }

        public override sbyte MoveCost
        {
            get { return 5; }
        }

        protected override void Start()
        {
            base.Start();
        }

        private void OnIsoTriggerEnter(IsoCollider collider)
        {
            switch (collider.tag)
            {
                case "GameAvatar":
                    // Reads GameAvatarUnit from the collider's own object, whereas the thrown
                    // items look in the parent.
                    var avatar = collider.GetComponent<GameAvatarUnit>().entity;
                    if (!entity.IsHolder(avatar))
                    {
                        Effect.Instance.CreateTriggerEffect(this.resource, transform.position);
                        entity.ReqTriggerEnter(avatar);
                    }
                    break;
            }
        }
    }
}
