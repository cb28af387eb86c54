/*
 * A thrown item: once its rigidbody is ready it is pushed backward and upward, and 0.7 seconds
 * later it explodes. If it touches an avatar other than its holder on the way, that hit is
 * reported. The explosion then reports a hit with no target, plays a particle and hides the
 * object. At stage 2 or higher, both reports carry a JSON list of other nearby avatar ids gathered
 * by GetStage2Bonus.
 */
using Assets.UltimateIsometricToolkit.Scripts.physics;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UltimateIsometricToolkit.physics;
using UnityEngine;
using UnityEngine.UI;

namespace KBEngine
{
    public class Item_15 : ItemView
    {
        private IsoRigidbody isoRigidbody;

        public Item_15()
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

            // Added in Start rather than Awake; Cast below waits for this component's inner
            // Rigidbody before applying force.
            isoRigidbody = gameObject.AddComponent<IsoRigidbody>();

            StartCoroutine(Cast());
        }

        //施法
        private IEnumerator Cast()
        {
            // Polls once per frame, because AddForce needs the underlying Rigidbody to exist.
            while (isoRigidbody.Rigidbody == null)
            {
                yield return null;
            }
            // The negative multiplier throws against the facing direction; with Forward (1,0,0)
            // the force is (-140,140,0).
            Vector3 forceVector = Forward * -140;
            forceVector.y = 140;
            isoRigidbody.AddForce(forceVector, ForceMode.Force);

            // Boom runs once, 0.7 seconds after the push, whether or not anything was hit on the
            // way.
            Invoke("Boom", 0.7f);
        }

        private void OnIsoTriggerEnter(IsoCollider collider)
        {
            switch (collider.tag)
            {
                case "GameAvatar":
                    var avatar = collider.GetComponentInParent<GameAvatarUnit>().entity;
                    // The holder is never hit by its own item.
                    if (!entity.IsHolder(avatar))
                    {
                        var bonus = string.Empty;
                        if (entity.Stage >= 2)
                        {
                            // Passes the hit avatar's id so that avatar is not listed again as a
                            // bonus target.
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
            // A null target stands for the explosion itself; the bonus is empty below stage 2 or
            // when no one is in range.
            entity.ReqTriggerEnter(null, bonus);

            // The particle is a separate root object, so it keeps playing after this object is
            // deactivated.
            var particle = Instantiate(resource.Load<GameObject>("Particle"));
            particle.transform.position = transform.position;
            particle.GetComponent<ParticleSystem>().Play();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Sphere-casts with radius 1.5 around the current iso position and keeps avatars that are
        /// neither maskId nor the holder. Two matches with ids 12 and 15 give "[12,15]"; no match
        /// gives an empty string.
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
