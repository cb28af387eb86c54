/*
 * Coin entity whose Type casts its tid byte to EType. A tid other than 0 or 1 still casts, giving
 * an unnamed value.
 */
using UnityEngine;
using KBEngine;
using LitJson;

namespace KBEngine
{
    public class Coin : GameEntity
    {
        public Coin()
        {
            
        }

        public EType Type
        {
            get
            {
                return (EType)this.Tid;
            }
        }


        public enum EType : byte
        {
            Crown       = 0,
            SmallScore  = 1,
        }
    }
}
