/*
 * Trigger box item view, since ItemView's default ColliderTrigger is true, with MoveCost 4. It
 * reports any avatar other than the holder that enters it.
 */
using KBEngine;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{
    public class Item_13 : ItemView
    {
        protected override IsoColliderType ColliderType
        {
            get
            {
                return IsoColliderType.Box;
            }
        }

        public override sbyte MoveCost
        {
            get
            {
                return 4;
            }
        }

        #region system method

        void OnIsoTriggerEnter(IsoCollider isoCollider)
        {
            switch (isoCollider.tag)
            {
                case "GameAvatar":
                    var avatarUnit = isoCollider.GetComponent<GameAvatarUnit>();
                    var avatar = avatarUnit.entity;

                    if (!this.entity.IsHolder(avatar))
                    {
                        this.entity.ReqTriggerEnter(avatar);
                        // The effect is placed at the item's own position, not at the avatar's.
                        Effect.Instance.CreateTriggerEffect(this.resource, this.transform.position);
                    }
                    break;
            }
        }

        #endregion
    }
}
