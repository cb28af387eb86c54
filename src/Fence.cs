/*
 * Decoration that blocks movement: it has the highest move cost and a solid, non-trigger collider.
 */
using UnityEngine;

public class Fence : KBEngine.Decoration
{
    public override sbyte MoveCost
    {
        get
        {
            return sbyte.MaxValue;
        }
    }

    protected override void Start()
    {
        base.Start();
        IsTrigger = false;
    }
}
