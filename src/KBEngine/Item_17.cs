/*
 * A trap item with a MoveCost of 4. When an avatar other than its holder enters its box trigger,
 * it reports the hit and spawns a trigger effect at the trap's own position.
 */
using Assets.UltimateIsometricToolkit.Scripts.Core;
using LitJson;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{
    public class Item_17 : ItemView
    {
        public Item_17()
            : base()
        {

        }

        protected override IsoColliderType ColliderType
        {
            get { return IsoColliderType.Box; }
        }

        public override sbyte MoveCost
        {
            get { return 4; }
        }

        private void OnIsoTriggerEnter(IsoCollider isoCollider)
        {
            switch (isoCollider.tag)
            {
                case "GameAvatar":
                    var avatar = isoCollider.GetComponent<GameAvatarUnit>().entity;
                    // The holder stepping on its own trap reports nothing.
                    if (!entity.IsHolder(avatar))
                    {
                        entity.ReqTriggerEnter(avatar);
                        Effect.Instance.CreateTriggerEffect(this.resource, transform.position);
                    }
                    break;
            }
        }
    }
}
