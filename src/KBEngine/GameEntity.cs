/*
 * Base client entity. It adds typed accessors over server-defined properties, a lazily cached View
 * taken from the render object, and lookup of its GameBar by id. Handlers rebroadcast property
 * changes as events. Each accessor uses an exact unboxing cast, so a property stored with another
 * numeric type throws InvalidCastException.
 */
using UnityEngine;

using KBEngine;

namespace KBEngine
{
	public class GameEntity : Entity
	{
		protected View _view;

        public GameEntity()
        {
        }

        public View View
		{
			get 
			{
				// Retried on each read until renderObj exists and carries a View, and then cached.
				if (_view == null && renderObj != null)
                {
                    _view = ((GameObject)renderObj).GetComponent<View>();
				}

				return _view;
			}
		}

        public byte Tid
        {
            get
            {
                return (byte)this.getDefinedProperty("tid");
            }
        }

        public byte Front
        {
            get
            {
                return (byte)this.getDefinedProperty("front");
            }
        }

        public double ActiveTime
        {
            get
            {
                return (double)this.getDefinedProperty("ActiveTime");
            }
        }

        public int GameBarId
        {
            get
            {
                return (int)this.getDefinedProperty("GameBarId");
            }
        }


        public GameBar Gamebar
        {
            get
            {
                // Returns null when no entity has that id or when the entity is not a GameBar.
                return KBEngineApp.app.findEntity(this.GameBarId) as GameBar;
            }
        }

        #region Server handle methods

        protected internal void set_ActiveTime(object old)
        {
            // These handlers only pass the entity on through Event.fireOut. Listeners read the new
            // value from the entity itself.
            Event.fireOut("set_ActiveTime", this);
        }

        public void set_front(byte front)
        {
            Event.fireOut("set_front", this);
        }

        #endregion

        #region Entity's cell method, client->server

        public void ReqFront(byte front)
        {
            // Sends the value to the server method "reqFront". Nothing changes locally here.
            base.cellCall("reqFront", front);
        }

        #endregion
    }
}
