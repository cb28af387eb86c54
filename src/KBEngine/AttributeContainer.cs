/*
 * Tracks timed effects on one entity as absolute end ticks compared with ServerTime.Tick, and also
 * holds two additive speed modifiers. State subclasses raise an end tick on Enable and clear it on
 * Disable. The flag properties test the tick on every read, so an effect lapses without anything
 * being cleared.
 */
using System.Collections.Generic;

namespace KBEngine
{
    public class AttributeContainer
    {
        internal double CastingTime;//施法时间
        internal double InvisibleTime;//隐身时间
        internal double ReverseTime;//反向时间
        internal double ImmunityTime;//无敌时间
        internal double DashTime;//冲刺时间
        /// <summary>
        /// The three In... fields are inverted: their flags are true once the end tick has passed,
        /// so a default of 0 allows turning, moving and card use.
        /// </summary>
        internal double InTurnableTime;//不可转向
        internal double InMoveableTime;//不可移动
        internal double InUseableTime;//不可使用卡片
        internal double InkTime;//不可视
        public float BonusSpeed { get; set; }
        public float SlowSpeed { get; set; }

        /// <summary>
        /// Latest end tick per state id, raised by SetStateTime and reset to 0 by RemoveStateTime.
        /// </summary>
        Dictionary<byte, double> stateTime = new Dictionary<byte, double>();

        public bool IsCasting
        {
            get { return CastingTime > ServerTime.Tick; }
        }

        public bool IsInvisible
        {
            get { return InvisibleTime > ServerTime.Tick; }
        }

        public bool IsReverse
        {
            get { return ReverseTime > ServerTime.Tick; }
        }

        public bool IsImmunity
        {
            get { return ImmunityTime > ServerTime.Tick; }
        }

        public bool IsDash
        {
            get { return DashTime > ServerTime.Tick; }
        }

        public bool IsTurnable
        {
            get { return InTurnableTime < ServerTime.Tick; }
        }

        public bool IsMoveable
        {
            get { return InMoveableTime < ServerTime.Tick; }
        }
        public bool IsUseable
        {
            get { return InUseableTime < ServerTime.Tick; }
        }

        public bool isInk
        {
            get { return InkTime > ServerTime.Tick; }
        }

        public bool hasState(byte id)
        {
            // Inclusive at the end tick, unlike the strict comparisons of the flag properties.
            if (stateTime.ContainsKey(id) && stateTime[id] >= ServerTime.Tick)
                return true;
            else
                return false;
        }

        public void SetStateTime(State state)
        {
            // Keeps the later end: with two instances ending at 100 and 150, 150 stays stored
            // whichever is set first.
            if (!stateTime.ContainsKey(state.Id) || stateTime[state.Id] < state.EndTime)
            {
                stateTime[state.Id] = state.EndTime;
            }
        }

        public void RemoveStateTime(State state)
        {
            // Only the instance that owns the stored end clears it, so removing the one ending at
            // 100 leaves 150 in place.
            if (stateTime[state.Id] == state.EndTime)
            {
                stateTime[state.Id] = 0;
            } 
        }
    }
}
