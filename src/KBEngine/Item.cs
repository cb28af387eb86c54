/*
 * Client-side item entity. It reads its level, holder and enable time from server properties and
 * derives Stage from the level. isCandidateSender decides whether this client sends a trigger
 * report. The JSON "value" property is parsed and cached each time set_value runs. Item views call
 * ReqTriggerEnter when collisions occur; Item_11 and Item_100 use the default rule as it stands.
 */
using UnityEngine;

using KBEngine;
using LitJson;

namespace KBEngine
{
    public class Item : GameEntity
    {
        /// <summary>
        /// Holds the most recently parsed value and starts empty. GetValue reads from it.
        /// </summary>
        JsonData _value = new JsonData();


        public Item()
        {
        }

        public double EnableTime
        {
            get
            {
                return (double)this.getDefinedProperty("enableTime");
            }
        }

        public Entity Holder
        {
            get
            {
                return KBEngineApp.app.findEntity(this.HolderId);
            }
        }

        public int HolderId
        {
            get
            {
                // The holder id is stored in the "GameAvatarId" property.
                return (int)this.getDefinedProperty("GameAvatarId");
            }
        }

        public byte Level
        {
            get
            {
                return (byte)this.getDefinedProperty("level");
            }
        }

        public int Stage
        {
            get
            {
                // Levels 7 and up give stage 3, levels 4 to 6 give stage 2, and anything lower,
                // including 0, gives stage 1. For example, level 5 gives 2.
                byte result = 0;

                if (this.Level >= 7)
                {
                    result = 3;
                }
                else if (this.Level >= 4)
                {
                    result = 2;
                }
                else
                {
                    result = 1;
                }

                return result;
            }
        }

        public void ReqTriggerEnter(Entity entity = null, string jsonValue = "")
        {
            if (this.isCandidateSender(entity))
            {
                // Only a candidate client sends. An absent entity is sent as id 0, and jsonValue
                // defaults to an empty string.
                base.cellCall("reqTriggerEnter", (entity == null)? 0 : entity.id, jsonValue);
            }
        }

        /// <summary>
        /// An avatar with focus reports only on its own client. Otherwise the holder's client
        /// reports, or any client when the holder is absent or unfocused; an item or no entity (a
        /// blast) goes the same way. Other entity types always pass.
        /// </summary>
        public bool isCandidateSender(Entity entity)
        {
            if (entity is GameAvatar)
            {
                var avatar = entity as GameAvatar;
                if (avatar.HasFocus)
                {
                    if(avatar.isPlayer()) 
                    {
                        return true;
                    }
                }
                else
                {
                    // From here the decision is the same as in the item or no-entity branch below.
                    var holder = Holder as GameAvatar;
                    if (holder == null)
                    {
                        return true;
                    }
                    else
                    {
                        if (holder.HasFocus)
                        {
                            if (IsHolder())
                            {
                                return true;
                            }
                        }
                        else
                        {
                             return true;
                        }
                    }
                }

                return false;
            }
            else if (entity is Item || entity == null)
            {
                var holder = Holder as GameAvatar;
                if (holder == null)
                {
                    return true;
                }
                else
                {
                    if (holder.HasFocus)
                    {
                        if (IsHolder())
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }

                return false;
           }

            return true;
        }

        public bool IsHolder()
        {
            // True when this client's own player entity is the holder.
            return KBEngineApp.app.entity_id == this.HolderId;
        }

        public bool IsHolder(Entity entity)
        {
            return entity.id == this.HolderId;
        }

        public void ReqDestroy()
        {
            base.cellCall("reqDestroy");
        }


        #region Client server handler

        public void set_value(object old)
        {
            // The previous parse is kept so that listeners receive it as the event argument while
            // GetValue already returns the new data. A property that is not valid JSON makes
            // JsonMapper throw before _value is replaced.
            var old_value = _value;
            _value = JsonMapper.ToObject<JsonData>(this.getDefinedProperty("value").ToString());

            Event.fireOut("set_value", this, old_value);
        }

        #endregion

        public JsonData GetValue(string property)
        {
            // Indexes the last parsed object by key. Before the first set_value, this reads from
            // the empty initial JsonData.
            return _value[property];
        }
    }
}
