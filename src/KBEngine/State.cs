/*
 * Base type for timed status effects. A state is built from a server-sent parameter dictionary,
 * holds its start tick and duration, and works on the attribute container of the entity it belongs
 * to. Subclasses apply and undo their effect in Enable and Disable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KBEngine
{
    public abstract class State
    {
        /// <summary>
        /// 状态ID
        /// </summary>
        public enum type
        {
            SpeedBonus  = 1,
            AccelSpeed = 2,
            SlowSpeed = 3,
            Invisible = 4,
            Confused = 5,
            Imbalance = 6,
            SafeGuard = 7,
            Stun = 8,
            Silence = 9,
            Dash= 10,
            Bees = 11,
            Ink=12,
            Dig=13,
            Swamp=14,
            Casting=50
        }

        public bool isEnableRender = false;
        public StateBox statebox; //状态所属的容器
        internal AttributeContainer container; //状态所操作的属性容器
        public byte Id; //状态ID
        public byte Level; //状态等级
        public double StartTime; //状态开始时间
        public double DurationTime; //状态持续时间
        public String Tag; //状态标记位
        /// <summary>
        /// 状态结束时间
        /// </summary>
        public double EndTime
        {
            // Absolute tick: a start of 10 with duration 5 ends at 15.
            get { return StartTime + DurationTime; }
        }
        protected State()
        {
            
        }

        
        /// <summary>
        /// 开启效果
        /// </summary>
        public virtual void Enable()
        {
        }
        /// <summary>
        /// 关闭效果
        /// </summary>
        public virtual void Disable()
        {
        }

        //设置状态参数
        public static State CreateInstance(IStateEntity entity,Type type, StateBox box, Dictionary<String, object> parameter)
        {
            // The type needs a public parameterless constructor. The keys id, level, startTime and
            // duration are required and pass through Convert, so strings and boxed numbers both
            // work if they parse.
            State state = (State)Activator.CreateInstance(type);
            state.statebox = box;
            state.Id = Convert.ToByte(parameter["id"]);
            state.Level = Convert.ToByte(parameter["level"]);
            state.StartTime = Convert.ToDouble(parameter["startTime"]);
            state.DurationTime = Convert.ToDouble(parameter["duration"]);
            // Tag is optional and stays null when absent.
            if (parameter.ContainsKey("tag"))
            {
                state.Tag = parameter["tag"].ToString();
            }
            // Shares the entity's current attribute container, so all states of one entity write
            // the same fields.
            state.container = entity.attrContainer;
            return state;
        }

        /// <summary>
        /// 读取状态图标，粒子等资源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        public T Load<T>(string path) where T : UnityEngine.Object
        {
            // Resources are grouped by state id: Id 4 with "icon" loads State/4/icon.
            return Resources.Load<T>("State/" + Id.ToString() + "/" + path);
        }
    }
}
