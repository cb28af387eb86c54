/*
 * A timed bomb without a collider. On activation it shows a countdown prompt matched to the time
 * left and schedules Boom for when EnableTime is reached. Boom sphere-casts around the bomb,
 * reporting every avatar and every other item in range and crashing breakable tiles. It then
 * spawns a cloud and a blast and hides the bomb.
 */
using Assets.UltimateIsometricToolkit.Scripts.physics;
using LitJson;
using System;
using UnityEngine;

namespace KBEngine
{

    public class Item_9 : ItemView
    {
        public Item_9()
            : base()
        {

        }

        public override sbyte MoveCost
        {
            get { return 6; }
        }

        protected override IsoColliderType ColliderType
        {
            get { return IsoColliderType.None; }
        }

        protected override void Awake()
        {
            base.Awake();

            ShowParticle = false;
        }

        protected override void Active()
        {
            base.Active();
            // A value of zero or less means the countdown has already passed, and nothing is shown
            // or scheduled.
            var timeLeft = Convert.ToSingle(entity.EnableTime - ServerTime.Tick);

            if (timeLeft > 0)
            {
                var promptObject = Instantiate(resource.Load<GameObject>("SilencePrompt"));
                promptObject.transform.position = transform.position;
                var promptAnimator = promptObject.GetComponentInChildren<Animator>();
                // Starts the prompt part-way so a late activation stays in step. With timeLeft 0.8
                // and a clip length of 1.8, it starts at about 0.56 and is destroyed 0.8 later,
                // just as Boom fires.
                var normalizedTime = (1.8f - timeLeft) / promptAnimator.GetCurrentAnimatorStateInfo(0).length;
                promptAnimator.Play("ShowPrompt", 0, normalizedTime);
                Destroy(promptObject, (1 - normalizedTime) * promptAnimator.GetCurrentAnimatorStateInfo(0).length);

                //在准备时间结束后爆炸
                Invoke("Boom", timeLeft);
            }
        }

        private void Boom()
        {
            var radius = 1.5f;
            // The radius grows from 1.5 to 2.5 at stage 2 and above.
            if (entity.Stage >= 2)
            {
                radius++;
            }

            var raycastHits = IsoPhysics.SphereCastAll(NowIsoPosition, radius, Vector3.up, float.PositiveInfinity, -5, QueryTriggerInteraction.UseGlobal);
            for (var i = 0; i < raycastHits.Length; i++)
            {
                switch (raycastHits[i].Collider.tag)
                {
                    case "GameAvatar":
                        var avatar = raycastHits[i].IsoTransform.GetComponent<GameAvatarUnit>();
                        // Unlike the thrown items, this does not exclude the holder.
                        if (avatar != null)
                        {
                            entity.ReqTriggerEnter(avatar.entity);
                        }
                        break;
                    case "Item":
                        var otherItem = raycastHits[i].IsoTransform.GetComponent<ItemView>().entity;
                        // Skips the bomb's own entry.
                        if (otherItem.id != entity.id)
                        {
                            entity.ReqTriggerEnter(otherItem);
                        }
                        break;
                    case "Tiles":
                        // Only tiles that carry a CrashableTile component are crashed; other tiles
                        // are ignored.
                        var tile = raycastHits[i].IsoTransform.GetComponent<CrashableTile>();
                        if (tile != null)
                        {
                            tile.Crash();
                        }
                        break;
                }
            }

            Effect.Instance.CreateClound(transform.position);

            var prefab = resource.Load<GameObject>("Boom");
            Instantiate(prefab, transform.position + new Vector3(0, 0, -0.1f), Quaternion.identity);
            gameObject.SetActive(false);
        }
    }
}
