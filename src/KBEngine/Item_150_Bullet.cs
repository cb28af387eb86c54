/*
 * A bullet that shuttles along its owning item's facing on a loop timed by the server clock,
 * reporting hits on avatars and on other items. The owning item sets entity before Start runs; the
 * sprite, collider and position all depend on that entity's view.
 */
using System;
using UltimateIsometricToolkit.physics;
using UnityEngine;
using Assets.UltimateIsometricToolkit.Scripts.Core;

namespace KBEngine
{
    public class Item_150_Bullet : MonoBehaviour
    {
        [SerializeField]
        private IsoTransform iso;
        public Item entity;
        [SerializeField]
        private ParticleSystem particle;

        /// <summary>
        /// With speed 3 and interval 8 the bullet travels up to 24 units before wrapping back to
        /// its owner.
        /// </summary>
        private double speed = 3;
        private double interval = 8;

        private void Start()
        {
            GetComponent<SpriteRenderer>().sprite = entity.View.resource.Load<Sprite>("bullet_" + entity.View.Front);
            IsoBoxCollider collider = transform.GetOrAddComponent<IsoBoxCollider>();
            collider.Size = new Vector3(0.7f, 1, 0.7f);
            collider.IsTrigger = true;
        }

        private void OnIsoTriggerEnter(IsoCollider isoCollider)
        {
            bool boomFlag = false;

            switch (isoCollider.tag)
            {
                case "GameAvatar":
                    var avatar = isoCollider.GetComponent<GameAvatarUnit>().entity;
                    if (!entity.IsHolder(avatar))
                    {
                        entity.ReqTriggerEnter(avatar);
                        boomFlag = true;
                    }
                    break;
                case "Item":
                    var otherItem = isoCollider.GetComponent<ItemView>().entity;
                    if (otherItem.id != entity.id)
                    {
                        entity.ReqTriggerEnter(otherItem);
                        boomFlag = true;
                    }
                    break;
            }

            // A Boom prefab is spawned for each reported hit; the bullet itself keeps moving.
            if (boomFlag)
            {
                var prefab = Resources.Load<GameObject>("GameResource/Item/9/Boom");
                Instantiate(prefab, transform.position + new Vector3(0, 0, -0.1f), Quaternion.identity);
            }
        }

        public void Update()
        {
            // Ticks elapsed since the entity's "time" value; before that time the bullet sits on
            // its owner.
            var tick = ServerTime.Tick - (double)entity.GetValue("time");
            var now = iso.Position;
            if (tick > 0)
            {
                // Example: at tick 2.5 the offset is 7.5 units; at tick 8.5 the remainder wraps to
                // 0.5, so the offset is 1.5.
                iso.Position = entity.View.iso.Position + entity.View.Forward * Convert.ToSingle(speed * (tick % interval));
            }
            else
            {
                iso.Position = entity.View.iso.Position;
            }

            // A jump of more than one unit in a frame means the loop wrapped back to the start, so
            // the particle system is restarted at the new spot.
            if (Vector3.Distance(now, iso.Position) > 1f)
            {
                particle.Stop();
                particle.Play();
            }
        }
    }
}
