/*
 * On activation it spawns a separate teleporter object at a destination read from the entity's x
 * and z values. It reports every avatar that enters, and it destroys the teleporter along with
 * itself.
 */
using System;
using Assets.UltimateIsometricToolkit.Scripts.Core;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{
    //传送门
    public class Item_8 : ItemView
    {
        private GameObject teleporter;
        public Item_8()
            : base()
        {

        }

        public Vector3 TeleporterPoint
        {
            // Each value is turned into text and parsed as a float; the destination's y is always
            // 0.
            get { return new Vector3(Convert.ToSingle((entity.GetValue("x")).ToString()), 0, Convert.ToSingle((entity.GetValue("z")).ToString())); }
        }


        public override sbyte MoveCost
        {
            get { return 10; }
        }

        protected override IsoColliderType ColliderType
        {
            get { return IsoColliderType.Box; }
        }

        protected override void Active()
        {
            base.Active();
            teleporter = Instantiate(this.resource.Load<GameObject>("teleporter"));
            teleporter.GetComponent<IsoTransform>().Position = TeleporterPoint;
        }

        private void OnIsoTriggerEnter(IsoCollider isoCollider)
        {
            switch (isoCollider.tag)
            {
                case "GameAvatar":
                    var avatar = isoCollider.GetComponent<GameAvatarUnit>().entity;

                    // There is no holder check, so the holder triggers it like anyone else.
                    entity.ReqTriggerEnter(avatar);
                    break;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // teleporter is still null if the item is destroyed before Active ran.
            if (teleporter != null)
            {
                Destroy(teleporter);
            }
        }
    }
}
