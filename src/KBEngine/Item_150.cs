/*
 * Sets its sprite from its facing and owns a separate bullet object. Start creates the bullet and
 * gives it this entity, and OnDestroy destroys the bullet together with the item.
 */
using Assets.UltimateIsometricToolkit.Scripts.Core;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace KBEngine
{
    public class Item_150 : ItemView
    {
        private GameObject bullet;

        public Item_150()
            : base()
        {

        }

        protected override IsoColliderType ColliderType
        {
            get { return IsoColliderType.Box; }
        }

        public override sbyte MoveCost
        {
            get { return 5; }
        }

        protected override void Start()
        {
            base.Start();

            spriteRenderer.sprite = resource.Load<Sprite>(Front.ToString());

            CreateBullet();
        }

        private void CreateBullet()
        {
            // The bullet is a root object rather than a child, so it has to be destroyed
            // explicitly in OnDestroy.
            bullet = Instantiate<GameObject>(resource.Load<GameObject>("Bullet"));
            bullet.GetComponent<Item_150_Bullet>().entity = entity;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Destroy(bullet);
        }
    }
}
