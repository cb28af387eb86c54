/*
 * Thrown item. Start adds an IsoRigidbody and, once it has a Rigidbody, pushes it backward and up.
 * Boom then runs 0.7 s later: it reports a blast, spawns the resource's "Particle" prefab and
 * hides the item. Hitting an avatar other than the holder reports that avatar. From Stage 2 on,
 * both reports carry a JSON list of other nearby avatar ids.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.UltimateIsometricToolkit.Scripts.physics;
using KBEngine;
using LitJson;
using UltimateIsometricToolkit.physics;
using UnityEngine;
using UnityEngine.Serialization;

namespace KBEngine
{
    public class Item_1 : ItemView
    {
        [SerializeField]
        GameObject Particle;

        IsoRigidbody isoRigidbody;


        #region Property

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

        #endregion


        #region system method

        protected override void Awake()
        {
            base.Awake();
            // Set after base.Awake so that base Start and Active see them. No shadow and no Active
            // animation are shown.
            this.ShowActiveAnim = false;
            this.ShowShadow = false;
        }

        protected override void Start()
        {
            base.Start();
            isoRigidbody = gameObject.AddComponent<IsoRigidbody>();
            StartCoroutine(Cast());
        }

        IEnumerator Cast()
        {
            // Polls once per frame and applies the force only after Rigidbody becomes non-null.
            while (isoRigidbody.Rigidbody == null)
            {
                yield return null;
            }

            // For example, Forward (1, 0, 0) gives (-140, 140, 0): backward along Forward, with a
            // fixed upward part.
            Vector3 forceVector = this.Forward * -140f;
            forceVector.y = 140f;
            isoRigidbody.AddForce(forceVector, ForceMode.Force);

            // Invoke finds Boom by name, so renaming Boom silently stops the blast.
            Invoke("Boom", 0.7f);
        }

        void OnIsoTriggerEnter(IsoCollider collider)
        {
            switch (collider.tag)
            {
                case "GameAvatar":
                    var avatarUnit = collider.GetComponent<GameAvatarUnit>();
                    var avatar = avatarUnit.entity;

                    // The holder never reports a hit on himself.
                    if (!entity.IsHolder(avatar))
                    {
                        string valueJson = string.Empty;

                        if (this.entity.Stage >= 2)
                        {
                            // The hit avatar is passed as the mask, so the bonus list does not
                            // repeat it.
                            valueJson = GetStage2Bonus(avatar.id);
                        }

                        this.entity.ReqTriggerEnter(avatar, valueJson);
                    }
                    break;
            }
        }

        #endregion

        void Boom()
        {
            string valueJson = string.Empty;

            if (this.entity.Stage >= 2)
            {
                valueJson = GetStage2Bonus();
            }

            // A null entity marks the blast. isCandidateSender then applies the holder rule to
            // pick the sending client.
            this.entity.ReqTriggerEnter(null, valueJson);

            // Loads "GameResource/<type>/<id>/Particle" through the resource; a missing prefab
            // makes Instantiate fail.
            var particle = Instantiate<GameObject>(this.resource.Load<GameObject>("Particle"));
            particle.transform.position = this.transform.position;
            particle.GetComponent<ParticleSystem>().Play();

            gameObject.SetActive(false);
        }


        string GetStage2Bonus(int maskId = 0)
        {
            var castRange = 1.5f;
            // Collects hits within radius 1.5 of the rounded iso position.
            var raycastHits = IsoPhysics.SphereCastAll(this.NowIsoPosition, castRange, Vector3.up, float.PositiveInfinity, -5, QueryTriggerInteraction.UseGlobal);

            List<int> avatarIds = new List<int>();

            for (int i = 0; i < raycastHits.Length; i++)
            {
                switch (raycastHits[i].Collider.tag)
                {
                    case "GameAvatar":
                        var avatarUnit = raycastHits[i].IsoTransform.GetComponent<GameAvatarUnit>();

                        if (avatarUnit != null)
                        {
                            // Skips the masked avatar and the holder.
                            if (maskId != avatarUnit.entity.id && avatarUnit.entity.id != this.entity.HolderId)
                            {
                                avatarIds.Add(avatarUnit.entity.id);
                            }
                        }
                        break;
                }
            }

            // For example, ids 12 and 15 give "[12,15]". With no ids, an empty string is returned,
            // the same as below Stage 2.
            return avatarIds.Count >= 1 ? JsonMapper.ToJson(avatarIds) : string.Empty;
        }
    }
}
