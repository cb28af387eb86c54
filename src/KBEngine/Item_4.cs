/*
 * A walking item that borrows its holder's animator, size and sprite scale. It moves steadily
 * along its facing with a solid capsule collider on the avatar layer. Each fixed step resets the
 * horizontal velocity to 3 units along Forward and drives the walk animation from the actual
 * velocity. Non-holder avatars that touch it report a hit, with an effect at their position.
 */
using System;
using Assets.UltimateIsometricToolkit.Scripts.Core;
using LitJson;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{
    public class Item_4 : ItemView
    {
        private GameAvatar holder;

        private Animator anim;
        private IsoRigidbody rigid;

        public Item_4()
            : base()
        {

        }

        protected override IsoColliderType ColliderType
        {
            get { return IsoColliderType.Capsule; }
        }

        protected override bool ColliderTrigger
        {
            get { return false; }
        }

        protected override void Start()
        {
            base.Start();

            rigid = gameObject.AddComponent<IsoRigidbody>();
            GetComponent<IsoTransform>().Size = Vector3.one;
            // The holder must be a GameAvatar; the lines below read holder.View for the animator
            // and sizes.
            holder = entity.Holder as GameAvatar;

            gameObject.layer = LayerMask.NameToLayer("GameAvatarUnit");

            anim = spriteRenderer.GetOrAddComponent<Animator>();
            anim.transform.localScale = Vector3.one;
            anim.runtimeAnimatorController = holder.View.resource.Anim;
            anim.SetFloat("rotation", entity.Front);

            iso.Size = holder.View.iso.Size;
            spriteRenderer.GetComponent<Transform>().localScale = holder.View.spriteRenderer.GetComponent<Transform>().localScale;
        }

        void FixedUpdate()
        {
            // Walking shows only above a speed of 0.1, so when the item is blocked the animation
            // stands still.
            anim.SetBool("isWalking", Vector3.Distance(rigid.Velocity, Vector3.zero) > 0.1f);

            PositionHandle();
        }

        private void PositionHandle()
        {
            var moveSpeed = 3f;
            var moveVec = Forward * moveSpeed;
            // Keeps the vertical velocity, so falling still works; only horizontal motion is
            // overwritten each step.
            moveVec.y = rigid.Velocity.y;
            rigid.Velocity = moveVec;
        }

        private void OnIsoTriggerEnter(IsoCollider collider)
        {
            switch (collider.tag)
            {
                case "GameAvatar":
                    var avatar = collider.GetComponentInParent<GameAvatarUnit>().entity;
                    if (!entity.IsHolder(avatar))
                    {
                        entity.ReqTriggerEnter(avatar);

                        Effect.Instance.CreateTriggerEffect(this.resource, collider.transform.position);
                    }
                    break;
            }
        }
    }
}
