/*
 * Base view for item entities. Awake finds the renderer and animator on the "Sprite" child. Start
 * replaces them with the resource's own sprite and animator controller when present, hides the
 * "Shadow" child if asked, and then builds a collider for ColliderType. Active plays sound, a
 * particle and the "Active" trigger. Subclasses set the Show flags in Awake after base.Awake, so
 * Start and Active see the changed values.
 */
using UnityEngine;
using KBEngine;
using UltimateIsometricToolkit.physics;
using LitJson;

namespace KBEngine
{
    public abstract class ItemView : View<Item>
    {
        protected abstract IsoColliderType ColliderType { get; }

        protected bool ShowParticle = true;
        protected bool ShowActiveAnim = true;
        protected bool ShowShadow = true;

        protected virtual Vector3 ColliderSize
        {
            get
            {
                // Default box size; only the Box collider type uses it.
                return new Vector3(0.7f, 1.0f, 0.7f);
            }
        }

        protected virtual bool ColliderTrigger
        {
            get
            {
                return true;
            }
        }

        public virtual void UpdateValue(JsonData old)
        {
        }

        #region Unity method

        protected virtual void Awake()
        {
            // Requires a child named "Sprite" carrying both a SpriteRenderer and an Animator.
            // Without it, Find returns null and this line throws.
            spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
            animator = transform.Find("Sprite").GetComponent<Animator>();
        }

        protected override void Start()
        {
            base.Start();

            var sprite = resource.Sprite;
            if (sprite != null)
            {
                spriteRenderer.sprite = sprite;
            }

            var anim = resource.Anim;
            if (anim != null)
            {
                animator.runtimeAnimatorController = resource.Anim;
            }

            if (!ShowShadow)
            {
                // Requires a "Shadow" child when ShowShadow is false.
                transform.Find("Shadow").gameObject.SetActive(false);
            }

            SetCollider();
        }

        void SetCollider()
        {
            // None adds no collider. GetOrAddComponent is used for both Box and Capsule, and
            // Capsule ignores ColliderSize.
            switch (ColliderType)
            {
                case IsoColliderType.Box:
                    var box = transform.GetOrAddComponent<IsoBoxCollider>();
                    box.Size = ColliderSize;
                    box.IsTrigger = ColliderTrigger;
                    break;
                case IsoColliderType.Capsule:
                    var capsule = transform.GetOrAddComponent<IsoCapsuleCollider>();
                    capsule.IsTrigger = ColliderTrigger;
                    break;
            }
        }

        #endregion

        protected override void Active()
        {
            base.Active();

            // Requires an AudioSource on the same object.
            GetComponent<AudioSource>().Play();

            if (ShowParticle)
            {
                // Subtracting Vector3.back (0, 0, -1) adds one unit in z. For example, a position
                // of (2, 0, 5) puts the particle at (2, 0, 6).
                Effect.Instance.CreateItemParticle(transform.position - Vector3.back);
            }

            if (ShowActiveAnim)
            {
                animator.SetTrigger("Active");
            }
        }

        protected enum IsoColliderType
        {
            None = 0,
            Box = 1,
            Capsule = 2,
        }
    }
}
