/*
 * Item view with no collider. Start places it at the entity position offset by (-6, 6, -4), fades
 * it to 30% alpha on the holder's own client, and from Stage 2 enlarges it 1.2× in x and y.
 */
using UnityEngine;
using KBEngine;
using UltimateIsometricToolkit.physics;

namespace KBEngine
{
    public class Item_12 : ItemView
    {
        protected override IsoColliderType ColliderType
        {
            get
            {
                return IsoColliderType.None;
            }
        }

        protected override void Start()
        {
            base.Start();

            this.iso.Position = entity.position + new Vector3(-6f, 6f, -4f);

            if (this.entity.IsHolder())
            {
                this.spriteRenderer.color = new Color(1, 1, 1, 0.3f);
            }

            if (this.entity.Stage >= 2)
            {
                // The two-argument Vector3 sets the z scale to 0.
                this.transform.localScale = new Vector3(1.2f, 1.2f);
            }
        }
    }
}
