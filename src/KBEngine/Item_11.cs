/*
 * Thrown like Item_1: it waits for its Rigidbody, is pushed backward and up, and hides itself 0.7
 * s later. Here Boom only hides it and sends no blast report. Hitting an avatar other than the
 * holder sends the holder's and target's x and z positions as JSON and plays the trigger effect.
 */
using System;
using System.Collections;
using KBEngine;
using LitJson;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{
    public class Item_11 : ItemView
    {
        IsoRigidbody isoRigidbody;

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

        #region system method

        protected override void Awake()
        {
            base.Awake();
            this.ShowActiveAnim = false;
            this.ShowShadow = false;
        }

        protected override void Start()
        {
            base.Start();
            isoRigidbody = gameObject.AddComponent<IsoRigidbody>();

            // Fronts 0 and 2 switch to "sprite2", replacing the sprite set in base.Start.
            if (this.Front == 0 || this.Front == 2)
            {
                this.spriteRenderer.sprite = this.resource.Load<Sprite>("sprite2");
            }

            StartCoroutine(Cast());
        }

        IEnumerator Cast()
        {
            while (isoRigidbody.Rigidbody == null)
            {
                yield return null;
            }

            Vector3 forceVector = this.Forward * -140f;
            forceVector.y = 140f;
            isoRigidbody.AddForce(forceVector, ForceMode.Force);

            Invoke("Boom", 0.7f);
        }

        void OnIsoTriggerEnter(IsoCollider collider)
        {
            switch (collider.tag)
            {
                case "GameAvatar":
                    var avatarUnit = collider.GetComponent<GameAvatarUnit>();
                    var avatar = avatarUnit.entity;

                    if (!entity.IsHolder(avatar))
                    {
                        // The holder must be a GameAvatar with a View; otherwise this line throws.
                        var holderPostion = (this.entity.Holder as GameAvatar).View.iso.Position;
                        var targetPosition = avatar.View.iso.Position;

                        JsonData value = new JsonData();

                        value["holder"] = new JsonData();
                        // Values are rounded to two decimals, with Math.Round sending halves to
                        // the even digit. For example, a holder at x 3.14159, z 2.5 gives
                        // {"holder":{"x":3.14,"z":2.5},"target":{...}}.
                        value["holder"]["x"] = Math.Round(holderPostion.x, 2);
                        value["holder"]["z"] = Math.Round(holderPostion.z, 2);

                        value["target"] = new JsonData();
                        value["target"]["x"] = Math.Round(targetPosition.x, 2);
                        value["target"]["z"] = Math.Round(targetPosition.z, 2);

                        this.entity.ReqTriggerEnter(avatar, value.ToJson());

                        // Particle inst.
                        Effect.Instance.CreateTriggerEffect(this.resource, collider.transform.position);
                    }
                    break;
            }
        }

        #endregion

        void Boom()
        {
            gameObject.SetActive(false);
        }
    }
}
