/*
 * Item view whose trigger box reports each avatar that enters it through ReqTriggerEnter, with no
 * value and no holder check. Item.isCandidateSender still decides whether this client sends.
 */
using KBEngine;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{
    public class Item_100 : ItemView
    {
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

        void OnIsoTriggerEnter(IsoCollider collider)
        {
            switch (collider.tag)
            {
                case "GameAvatar":
                    var unit = collider.GetComponent<GameAvatarUnit>();
                    this.entity.ReqTriggerEnter(unit.entity);
                    break;
            }
        }
    }
}
