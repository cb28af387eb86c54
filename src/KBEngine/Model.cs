/*
 * A thin entity subclass that exposes the base entity's position and player check as public
 * members.
 */
using KBEngine;
using UnityEngine;

namespace KBEngine
{
    public class Model : Entity
    {
        public Model()
            : base()
        {

        }

        public Vector3 Position
        {
            get { return position; }
        }

        public bool IsPlayer()
        {
            return base.isPlayer();
        }
    }
}
