/*
 * Solid capsule that moves by itself. Start adds GhostMoveBehavior and an IsoRigidbody. When the
 * holder is a GameAvatar, the capsule copies the holder's animator controller, iso size and sprite
 * scale. Update drives its velocity along Forward and, when an animator exists, removes it in a
 * cloud once the holder has treasure and updates its animation. Touching another avatar's trigger
 * while that avatar has treasure reports the hit.
 */
using KBEngine;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{
    public class Item_101 : ItemView
    {
        GameAvatar holder;
        Animator anim;
        IsoRigidbody rigid;

        protected override bool ColliderTrigger
        {
            get
            {
                return false;
            }
        }

        protected override IsoColliderType ColliderType
        {
            get
            {
                return IsoColliderType.Capsule;
            }
        }

        protected override void Start()
        {
            base.Start();

            gameObject.AddComponent<GhostMoveBehavior>();

            rigid = gameObject.AddComponent<IsoRigidbody>();
            // The size is set to one unit before any copy from the holder below.
            GetComponent<Assets.UltimateIsometricToolkit.Scripts.Core.IsoTransform>().Size = Vector3.one;

            holder = entity.Holder as GameAvatar;
            // Copies the holder's animator, size and scale so it mirrors the holder. When holder
            // is null, anim stays null and Update only moves it.
            if (holder != null)
            {
                // NameToLayer returns -1 when the project has no layer with this name.
                gameObject.layer = LayerMask.NameToLayer("GameAvatarUnit");

                anim = this.spriteRenderer.GetOrAddComponent<Animator>();
                anim.transform.localScale = Vector3.one;
                anim.runtimeAnimatorController = holder.View.resource.Anim;
                anim.SetFloat("rotation", entity.Front);

                iso.Size = holder.View.iso.Size;
                spriteRenderer.GetComponent<Transform>().localScale = holder.View.spriteRenderer.GetComponent<Transform>().localScale;
            }
        }

        void Update()
        {
            if (anim != null)
            {
                HolderOwnOreHandle();
                AnimationHandle();
            }
            PositionUpdate();
        }

        private void AnimationHandle()
        {
            this.anim.SetFloat("rotation", entity.Front);
            // isWalking is true when speed exceeds 0.1.
            this.anim.SetBool("isWalking", Vector3.Distance(this.rigid.Velocity, Vector3.zero) > 0.1f);
        }

        private void HolderOwnOreHandle()
        {
            // Reached only when an animator was set up, which requires a holder at Start.
            if (this.holder.hasTreasure)
            {
                Effect.Instance.CreateClound(this.transform.position);
                Destroy(gameObject);
            }
        }

        private void PositionUpdate()
        {
            var multiplySpeed = 4.2f;

            // For example, Forward (0, 0, 1) gives (0, 0, 4.2) before the correction below.
            var velocity = this.Forward * multiplySpeed;

            // For Front 0 or 2 the x axis is corrected, and for other Fronts the z axis. The
            // velocity is three times the gap to the rounded position, which pulls the capsule
            // toward the tile line. For example, x 4.3 rounds to 4, giving vx -0.9.
            if (this.Front == 0 || this.Front == 2)
            {
                velocity.x = (this.NowIsoPosition.x - this.iso.Position.x) * 3;
            }
            else
            {
                velocity.z = (this.NowIsoPosition.z - this.iso.Position.z) * 3;
            }

            // Keeps the rigidbody's own vertical speed instead of overriding it.
            velocity.y = this.rigid.Velocity.y;

            this.rigid.Velocity = velocity;
        }

        void OnIsoTriggerEnter(IsoCollider collider)
        {
            switch (collider.tag)
            {
                case "GameAvatarTrigger":
                    // This tag sits on a child of the avatar, so the unit is looked up in the
                    // parents.
                    var unit = collider.GetComponentInParent<GameAvatarUnit>();
                    var avatar = unit.entity;

                    if (!entity.IsHolder(avatar) && avatar.hasTreasure)
                    {
                        this.entity.ReqTriggerEnter(avatar);
                        // Particle inst.
                        Effect.Instance.CreateTriggerEffect(this.resource, collider.transform.position);
                    }
                    break;
            }
        }
    }
}
