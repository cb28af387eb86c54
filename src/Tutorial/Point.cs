/*
 * Moves a tutorial target between tiles. It starts at (3,0,0). Each touch by an object tagged
 * GameAvatar plays a sound and moves it to (0,0,0), then to (0,0,3). The third touch asks the
 * window for the Crow stage and hides the point.
 */
using Assets.UltimateIsometricToolkit.Scripts.Core;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace Tutorial
{
    public class Point : MonoBehaviour
    {
        void Start()
        {
            iso.Position = new Vector3(3, 0, 0);
        }

        [SerializeField]
        private TutorialWindow window;

        [SerializeField]
        private IsoTransform iso;

        /// <summary>
        /// Counts avatar touches. It is incremented before the switch, so the first touch sees 1.
        /// </summary>
        private byte step = 0;

        /// <summary>
        /// 碰撞事件處理
        /// </summary>
        void OnIsoCollisionEnter(IsoCollision collision)
        {
            if (collision.isoTransform.CompareTag("GameAvatar"))
            {
                GetComponent<AudioSource>().Play();
                step++;
                switch (step)
                {
                    case 1:
                        iso.Position = new Vector3(0, 0, 0);
                        break;
                    case 2:
                        iso.Position = new Vector3(0, 0, 3);
                        break;
                    case 3:
                        window.SetStage("Crow");
                        gameObject.SetActive(false);
                        break;
                    // If the point is reactivated after the third touch, step keeps rising and any
                    // touch just hides it again.
                    default:
                        gameObject.SetActive(false);
                        break;
                }
            }
        }
    }
}
