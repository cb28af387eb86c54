/*
 * A trap item with a MoveCost of 4. Any avatar other than its holder entering its box trigger
 * causes a hit report and a trigger effect at the trap's position.
 */
using Assets.UltimateIsometricToolkit.Scripts.Core;
using LitJson;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{

    public class Item_3 : ItemView
    {
        public Item_3()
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
                    // Its own holder can pass without triggering it.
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
