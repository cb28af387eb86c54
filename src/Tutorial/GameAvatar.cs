/*
 * Moves a tutorial avatar that keeps walking along one of four grid directions. Physics runs in
 * FixedUpdate and animation in Update. Each physics step sets velocity along the heading and pulls
 * the other axis toward the nearest whole tile. Touching an object named Crow hides it, plays a
 * sound, asks the window for the GetCrow stage and disables this component, which stops both
 * updates.
 */
using Assets.UltimateIsometricToolkit.Scripts.Core;
using System;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace Tutorial
{
    public class GameAvatar : MonoBehaviour
    {
        [SerializeField]
        private IsoTransform iso;

        [SerializeField]
        private IsoRigidbody rigid;

        [SerializeField]
        private Animator animator;

        public byte front;

        public DateTime epTime = System.DateTime.MinValue;
        public DateTime bonusTime = System.DateTime.MinValue;

        [SerializeField]
        private TutorialWindow window;

        /// <summary>
        /// The base speed is 2.8, and 4.0 while the local clock is before bonusTime. With bonusTime
        /// left at MinValue, the bonus never applies.
        /// </summary>
        public float speed
        {
            get
            {
                float speed = 2.8f;
                if (System.DateTime.Now < bonusTime)
                {
                    speed += 1.2f;
                }
                return speed;
            }
        }

        /// <summary>
        /// Rounds x and z to the nearest tile and keeps y, e.g. (2.6, 0.5, 1.2) gives (3, 0.5, 1).
        /// </summary>
        public Vector3 NowIsoPosition
        {
            get
            {
                Vector3 nowIso = iso.Position;
                return new Vector3(Mathf.Round(nowIso.x), nowIso.y, Mathf.Round(nowIso.z));
            }
        }

        public Vector3 Forward {
            get
            {
                // Values 0 to 3 map to the four headings; any other value gives no forward
                // velocity.
                switch (front)
                {
                    case 0:
                        return Vector3.forward;
                    case 1:
                        return Vector3.left;
                    case 2:
                        return Vector3.back;
                    case 3:
                        return Vector3.right;
                    default:
                        return Vector3.zero;
                }
            }
        }

        void Update()
        {
            AnimUpdate();
        }

        void FixedUpdate()
        {
            PositionUpdate();
        }

        private void AnimUpdate()
        {
            // Bonus speed gives 4.0/2.8 ≈ 1.43, which is clamped to 1.4; normal speed gives 1.
            animator.speed = Mathf.Clamp(speed / 2.8f, 0, 1.4f);
            if (animator.isInitialized)
            {
                animator.SetBool("isWalking", Vector3.Distance(rigid.Velocity, Vector3.zero) > 0.1f);
                animator.SetFloat("rotation", front);
            }
        }

        public void changeFront(byte front)
        {

            // Before turning, it moves up to 0.35 units toward the rounded tile, so the new
            // heading starts close to a grid line.
            if (this.front != front)
            {
                iso.Position = Vector3.MoveTowards(iso.Position, NowIsoPosition, 0.35f);
                this.front = front;
            }
        }

        private void PositionUpdate()
        {
            Vector3 velocity = this.Forward * speed;

            // Headings 0 and 2 run along z, so x is corrected; otherwise z is. The correction is 3
            // times the offset from the tile, e.g. an offset of 0.2 gives 0.6.
            if (front == 0 || front == 2)
            {
                velocity.x = (NowIsoPosition.x - iso.Position.x) * 3f;
            }
            else
            {
                velocity.z = (NowIsoPosition.z - iso.Position.z) * 3f;
            }

            // The vertical component is kept from the rigidbody so this step does not replace
            // vertical motion.
            velocity.y = rigid.Velocity.y;

            rigid.Velocity = velocity;
        }

        void OnIsoCollisionEnter(IsoCollision collision)
        {
            if (collision.gameObject.name == "Crow")
            {
                collision.isoTransform.gameObject.SetActive(false);
                GetComponent<AudioSource>().Play();
                window.SetStage("GetCrow");
                this.enabled = false;
            }
        }
    }
}
