/*
 * A projectile that covers 6 units along its facing during the first time unit after activation.
 * If it activates late it first catches up for the time already passed. It reports a hit for every
 * avatar other than its holder that it touches.
 */
using System;
using Assets.UltimateIsometricToolkit.Scripts.Core;
using DG.Tweening;
using LitJson;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{
    public class Item_2 : ItemView
    {
        public Item_2()
            : base()
        {

        }

        protected override IsoColliderType ColliderType
        {
            get { return IsoColliderType.Box; }
        }

        protected override void Start()
        {
            base.Start();
            Throw();
        }

        private void Throw()
        {
            var startPosition = GetComponent<IsoTransform>().Position;
            // Time since activation, clamped at 0 so that an ActiveTime later than the current
            // tick gives no offset.
            var elapsed = Math.Max(0, ServerTime.Tick - entity.ActiveTime);
            // Jumps ahead by the distance already covered. For example, an elapsed time of 0.25
            // moves it 1.5 units and leaves 0.75 for the tween. An elapsed time of 1 or more gives
            // the tween zero duration.
            iso.Position += Forward * Convert.ToSingle(elapsed * 6);
            // Then slides the rest of its 6 units from the start, in what is left of its 1 second,
            // and destroys itself.
            DOTween.To(
                () => iso.Position,
                x => iso.Position = x,
                startPosition + Forward * 6, Convert.ToSingle(Math.Max(0, 1 - elapsed))).SetEase(Ease.Linear).OnComplete(() =>
                {
                    Destroy(gameObject);
                });
        }

        private void OnIsoTriggerEnter(IsoCollider collider)
        {
            switch (collider.tag)
            {
                case "GameAvatar":
                    var avatar = collider.GetComponent<GameAvatarUnit>().entity;
                    if (!entity.IsHolder(avatar))
                    {
                        entity.ReqTriggerEnter(avatar);
                    }
                    break;
            }
        }
    }
}
