/*
 * A trap item with a MoveCost of 4. It reports a hit when any avatar other than its holder enters
 * its box trigger, and unlike the similar traps it spawns no effect.
 */
using Assets.UltimateIsometricToolkit.Scripts.Core;
using UnityEngine;
using UltimateIsometricToolkit.physics;

namespace KBEngine
{
    public class Item_7 : ItemView
    {
        public Item_7()
            : base()
        {

        }

        public override sbyte MoveCost
        {
            get { return 4; }
        }

        protected override IsoColliderType ColliderType
        {
            get { return IsoColliderType.Box; }
        }

        private void OnIsoTriggerEnter(IsoCollider collider)
        {
            switch (collider.tag)
            {
                case "GameAvatar":
                    var avatar = collider.GetComponent<GameAvatarUnit>().entity;
                    // The holder is excluded.
                    if (!entity.IsHolder(avatar))
                    {
                        entity.ReqTriggerEnter(avatar);
                    }
                    break;
            }
        }
    }
}
