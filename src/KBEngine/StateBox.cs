/*
 * Holds the live states of one entity. Server data arrives as dictionaries. Init replaces
 * everything, AddState turns one entry into a State_<id> instance, RemoveState finds one by start
 * time or tag, and Update drops states whose end tick has passed. Each addition and removal is
 * announced through the AddState and RemoveState events, with the entity and the state as
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KBEngine
{
    public class StateBox
    {
        private IStateEntity _entity;
        protected object _lockObj = new object();

        protected List<State> _stateList = new List<State>();

        internal StateBox(IStateEntity entity)
        {
            this._entity = entity;
            // Each box installs a fresh container, so states created afterwards for this entity
            // all share it.
            entity.attrContainer = new AttributeContainer();
        }

        /// <summary>
        /// 状态实体
        /// </summary>
        public IStateEntity entity { get { return _entity; } }


        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="stateList"></param>
        public void Init(List<object> stateList)
        {
            // Clears first so Init replaces the list; each cleared state also raises RemoveState.
            Clear();
            for (int i = 0; i < stateList.Count; i++)
            {
                AddState(stateList[i] as Dictionary<String, object>);
            }

        }
        /// <summary>
        /// 清空状态
        /// </summary>
        public void Clear()
        {
            // Iterates a copy because RemoveState edits the list.
            State[] states = _stateList.ToArray();
            for (int i = 0; i < states.Length; i++)
            {
                RemoveState(states[i]);
            }
        }

        /// <summary>
        /// 添加状态
        /// </summary>
        /// <param name="state"></param>
        internal void AddState(Dictionary<String, object> parameter)
        {
            // The class is found by name: id 3 resolves to KBEngine.State_3.
            Type type = Type.GetType("KBEngine.State_"+ parameter["id"].ToString());
            State state = State.CreateInstance(entity, type, this, parameter);
            if (state != null)
            {

                lock (_lockObj)
                {
                    // The event fires before the state joins the list.
                    KBEngine.Event.fireOut("AddState", new object[] { entity, state });
                    _stateList.Add(state);
                }

            }

        }


        /// <summary>
        /// 移除状态
        /// </summary>
        /// <param name="state"></param>
        internal void RemoveState(Dictionary<string, object> parameter)
        {
            lock (_lockObj)
            {
                State state = null;
                for (int i = 0; i < _stateList.Count; i++)
                {
                    State candidate = _stateList[i];
                    // Start time is tried before tag on each candidate, and only the first match
                    // in list order is removed. Equals on the boxed value matches only if it is a
                    // double equal to StartTime. A tag match also needs a non-empty tag.
                    if (parameter.ContainsKey("startTime") && parameter["startTime"].Equals(candidate.StartTime))
                    {
                        state = candidate;
                        break;
                    }
                    else if (parameter.ContainsKey("tag") && parameter["tag"].Equals(candidate.Tag) && !parameter["tag"].Equals(string.Empty))
                    {
                        state = candidate;
                        break;
                    }
                }
                if (state != null)
                {
                    RemoveState(state);
                }
            }
        }


        /// <summary>
        /// 更新状态
        /// </summary>
        public void Update()
        {
            double now = ServerTime.Tick;
            lock (_lockObj)
            {
                State[] states = _stateList.ToArray();
                for (int i = 0; i < states.Length; i++)
                {
                    // Strict comparison: a state ending exactly at now survives until a later
                    // tick.
                    if (states[i].EndTime < now)
                    {
                        RemoveState(states[i]);
                    }
                }
           }
        }

        /// <summary>
        /// 移除状态
        /// </summary>
        /// <param name="state"></param>
        public void RemoveState(State state)
        {
            if (state != null)
            {
                KBEngine.Event.fireOut("RemoveState", new object[] { entity, state });
                _stateList.Remove(state);
            }
        }
    }
}
