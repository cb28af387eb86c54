/*
 * An item without a collider that strikes forward. Once its rigidbody is ready it is pushed
 * forward and up, and it resolves hits at once in a sphere centred 1.5 units ahead. After 0.7
 * seconds it plays a particle and hides itself. Each hit is reported as a trigger on the holder
 * with a JSON payload: type 0 with an avatar id, or type 1 with tile coordinates.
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
    public class Item_99 : ItemView
    {
        private IsoRigidbody isoRigidbody;

        public Item_99()
            : base()
        {

        }

        protected override IsoColliderType ColliderType
        {
            get { return IsoColliderType.None; }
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

            isoRigidbody = gameObject.AddComponent<IsoRigidbody>();

            StartCoroutine(Cast());
        }

        //施法
        private IEnumerator Cast()
        {
            while (isoRigidbody.Rigidbody == null)
            {
                yield return null;
            }
            // The multiplier is positive, so the push goes along the facing, unlike the backward
            // throw of the other items.
            Vector3 forceVector = Forward * 140;
            forceVector.y = 140;
            isoRigidbody.AddForce(forceVector, ForceMode.Force);

            // Hits are resolved at launch, from where the item starts rather than where it lands.
            Boom();
            Invoke("BoomEffect", 0.7f);
        }

        //爆炸
        private void BoomEffect()
        {
            var particle = Instantiate(resource.Load<GameObject>("Particle"));
            particle.transform.position = transform.position;
            particle.GetComponent<ParticleSystem>().Play();

            gameObject.SetActive(false);
        }

        private void Boom()
        {
            var radius = 1.5f;

            // The centre is 1.5 ahead with a radius of 1.5, so the area runs from the item itself
            // to 3 units in front.
            var raycastHits = IsoPhysics.SphereCastAll(iso.Position + Forward * 1.5f, radius, Vector3.up, float.PositiveInfinity, -5, QueryTriggerInteraction.UseGlobal);
            for (var i = 0; i < raycastHits.Length; i++)
            {
                switch (raycastHits[i].Collider.tag)
                {
                    case "GameAvatar":
                        var avatar = raycastHits[i].IsoTransform.GetComponent<GameAvatarUnit>().entity;
                        if (entity.Holder != avatar)
                        {
                            var avatarHit = new JsonData();
                            avatarHit["type"] = 0;
                            avatarHit["id"] = avatar.id;
                            // The target is the holder; the hit avatar appears only in the
                            // payload, for example {"type":0,"id":7}.
                            entity.ReqTriggerEnter(entity.Holder, avatarHit.ToJson());
                        }
                        break;
                    case "Tiles":
                        var tile = raycastHits[i].IsoTransform.GetComponent<CrashableTile>();
                        if (tile != null)
                        {
                            var crashTile = new JsonData();
                            crashTile["type"] = 1;
                            // The tile coordinates are sent as strings.
                            crashTile["x"] = tile.x.ToString();
                            crashTile["z"] = tile.z.ToString();
                            // The tile is crashed locally before the report is made.
                            tile.Crash();
                            entity.ReqTriggerEnter(entity.Holder, crashTile.ToJson());
                        }
                        break;
                }
            }
        }
    }
}
