/*
 * A thrown item that uses the same flow as its sibling throwables. After its rigidbody exists it
 * is pushed back and up, and it explodes 0.7 seconds later. A non-holder avatar touched in flight
 * is reported with the explosion's bonus targets at stage 2 or higher. The explosion reports a
 * targetless hit, plays a particle and hides the object.
 */
using Assets.UltimateIsometricToolkit.Scripts.physics;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{

    public class Item_16 : ItemView
    {
        private IsoRigidbody isoRigidbody;

        public Item_16()
            : base()
        {

        }

        protected override IsoColliderType ColliderType
        {
            get { return IsoColliderType.Box; }
        }

        protected override bool ColliderTrigger
        {
            get { return true; }
        }

        protected override void Awake()
        {
            base.Awake();
            ShowActiveAnim = false;
            ShowShadow = false;
        }

        protected override void Start()
        {
            base.Start();

            // Cast relies on this component creating its inner Rigidbody, which may happen after
            // this frame.
            isoRigidbody = gameObject.AddComponent<IsoRigidbody>();

            StartCoroutine(Cast());
        }

        //施法
        private IEnumerator Cast()
        {
            // Waits a frame at a time until the physics body exists.
            while (isoRigidbody.Rigidbody == null)
            {
                yield return null;
            }
            // Force points opposite the facing: for Forward (0,0,1) it is (0,140,-140).
            Vector3 forceVector = Forward * -140;
            forceVector.y = 140;
            isoRigidbody.AddForce(forceVector, ForceMode.Force);

            // The single explosion is scheduled 0.7 seconds after launch.
            Invoke("Boom", 0.7f);
        }

        private void OnIsoTriggerEnter(IsoCollider collider)
        {
            switch (collider.tag)
            {
                case "GameAvatar":
                    var avatar = collider.GetComponentInParent<GameAvatarUnit>().entity;
                    // Skips the item's own holder.
                    if (!entity.IsHolder(avatar))
                    {
                        var bonus = string.Empty;
                        if (entity.Stage >= 2)
                        {
                            // The directly hit avatar is masked out of the bonus list.
                            bonus = GetStage2Bonus(avatar.id);
                        }
                        entity.ReqTriggerEnter(avatar, bonus);
                    }
                    break;
            }
        }

        //爆炸
        private void Boom()
        {
            var bonus = string.Empty;
            if (entity.Stage >= 2)
            {
                bonus = GetStage2Bonus();
            }
            // Passing null marks the explosion rather than a specific avatar.
            entity.ReqTriggerEnter(null, bonus);

            // The particle is created unparented, so hiding this object below does not stop it.
            var particle = Instantiate(resource.Load<GameObject>("Particle"));
            particle.transform.position = transform.position;
            particle.GetComponent<ParticleSystem>().Play();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Collects ids of avatars within radius 1.5, excluding maskId and the holder. It returns a
        /// LitJson array such as "[3]", or an empty string if nothing qualifies.
        /// </summary>
        private string GetStage2Bonus(int maskId = 0)
        {
            var radius = 1.5f;
            var raycastHits = IsoPhysics.SphereCastAll(NowIsoPosition, radius, Vector3.up, float.PositiveInfinity, -5, QueryTriggerInteraction.UseGlobal);
            var avatarIds = new List<int>();
            for (var i = 0; i < raycastHits.Length; i++)
            {
                switch (raycastHits[i].Collider.tag)
                {
                    case "GameAvatar":
                        var avatar = raycastHits[i].IsoTransform.GetComponent<GameAvatarUnit>();
                        if (avatar != null && maskId != avatar.entity.id && avatar.entity.id != entity.HolderId)
                        {
                            avatarIds.Add(avatar.entity.id);
                        }
                        break;
                }
            }
            return avatarIds.Count >= 1 ? JsonMapper.ToJson(avatarIds) : string.Empty;
        }
    }
}
