/*
 * One State subclass per state id, each mapping its effect onto the owner's AttributeContainer.
 * Most set an end-tick field to the later of its current value and their own EndTime, and on
 * Disable clear it only while they still own it. The speed states add a level-scaled amount on
 * Enable and subtract the same amount on Disable. State_13 swaps the view's animation, sprite and
 * tag instead.
 */
using UnityEngine;
using KBEngine;


namespace KBEngine
{
    public class State_1 : State
    {
        public State_1()
        {
        }
        #region 获取数值
        float PlusValue
        {
            get
            {
                // Level 3 gives 0.3; Level must not change between Enable and Disable, or the
                // subtraction will not cancel the addition.
                return Level / 10f;
            }
        }
        #endregion
        public override void Enable()
        {
            base.Enable();
            container.BonusSpeed += PlusValue;
        }

        public override void Disable()
        {
            base.Disable();
            container.BonusSpeed -= PlusValue;
        }
    }
    public class State_10 : State
    {
        public State_10()
        {
        }
        public override void Enable()
        {
            base.Enable();
            // Each end-time state keeps the later of its own end and the current one.
            container.DashTime = System.Math.Max(container.DashTime, EndTime);
        }
        public override void Disable()
        {
            base.Disable();
            // Only the instance whose end is still stored clears it: with dashes ending at 100 and
            // 120 the field holds 120, and disabling the one ending at 100 leaves it.
            if (container.DashTime == EndTime)
            {
                container.DashTime = 0;
            }
        }
    }
    public class State_11 : State
    {
        public State_11()
        {
        }
        public override void Enable()
        {
            base.Enable();
            // Shares InUseableTime with State_9. Whichever ends later owns the field.
            container.InUseableTime = System.Math.Max(container.InUseableTime, EndTime);
        }
        public override void Disable()
        {
            base.Disable();
            if (container.InUseableTime == EndTime)
            {
                container.InUseableTime = 0;
            }
        }
    }
    public class State_12 : State
    {
        public State_12()
        {
        }
        public override void Enable()
        {
            base.Enable();
            container.InkTime = System.Math.Max(container.InkTime, EndTime);
        }
        public override void Disable()
        {
            base.Disable();
            if (container.InkTime == EndTime)
            {
                container.InkTime = 0;
            }
        }
    }
    public class State_13 : State
    {
        public State_13()
        {
        }
        public override void Enable()
        {
            base.Enable();
            // The owning entity is reached through the state box and must be a GameEntity with a
            // view.
            View view = (statebox.entity as GameEntity).View;
            view.animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("anim");
            view.spriteRenderer.sprite = Resources.Load<Sprite>("empty");
            // Retagging changes how ray and sphere hits are classified: Spell_5 and Spell_7 match
            // the GameAvatar tag, so they do not report a digging avatar.
            view.gameObject.tag = "Dig";
        }
        public override void Disable()
        {
            base.Disable();
            View view = (statebox.entity as GameEntity).View;
            // The animator controller comes back from the view's resource, which View picks from
            // the entity's class name and Tid.
            view.gameObject.tag = "GameAvatar";
            view.animator.runtimeAnimatorController = view.resource.Anim;
        }
    }
    public class State_14 : State
    {
        public State_14()
        {
        }
        #region 获取数值
        float RatioValue
        {
            get
            {
                // Level 2 adds 0.4 to SlowSpeed.
                return Level * 0.2f;
            }

        }
        #endregion
        public override void Enable()
        {
            base.Enable();
            container.SlowSpeed += RatioValue;
        }

        public override void Disable()
        {
            base.Disable();
            container.SlowSpeed -= RatioValue;
        }
    }
    public class State_3 : State
    {
        public State_3()
        {
        }
        #region 获取数值
        float RatioValue
        {
            get
            {
                return Level * 0.2f;
            }

        }
        #endregion
        public override void Enable()
        {
            base.Enable();

            container.SlowSpeed += RatioValue;
            // Also records the end in the per-id map, so hasState(3) reports it while active.
            container.SetStateTime(this);
        }

        public override void Disable()
        {
            base.Disable();
            container.SlowSpeed -=RatioValue;
            // Clears that entry only if its own end is still the stored one.
            container.RemoveStateTime(this);
        }
    }
    public class State_2 : State
    {
        public State_2()
        {
        }
        #region 获取数值
        float RatioValue
        {
            get
            {
                return Level * 0.05f;
            }

        }
        #endregion
        public override void Enable()
        {
            base.Enable();
        }

        public override void Disable()
        {
            base.Disable();
        }
    }
    public class State_4 : State
    {
        public State_4()
        {
        }
        public override void Enable()
        {
            base.Enable();
            container.InvisibleTime = System.Math.Max(container.InvisibleTime, EndTime);
        }
        public override void Disable()
        {
            base.Disable();
            if (container.InvisibleTime == EndTime)
            {
                container.InvisibleTime = 0;
            }
        }
    }
    public class State_5 : State
    {
        public State_5()
        {
        }
        public override void Enable()
        {
            base.Enable();
            container.ReverseTime = System.Math.Max(container.ReverseTime, EndTime);
        }
        public override void Disable()
        {
            base.Disable();
            if (container.ReverseTime == EndTime)
            {
                container.ReverseTime = 0;
            }
        }
    }
    public class State_50 : State
    {
        public State_50()
        {
        }
        public override void Enable()
        {
            base.Enable();
            // Drives IsCasting on the container.
            container.CastingTime = System.Math.Max(container.CastingTime, EndTime);
        }
        public override void Disable()
        {
            base.Disable();
            if (container.CastingTime == EndTime)
            {
                container.CastingTime = 0;
            }
        }
    }
    public class State_6 : State
    {
        public State_6()
        {
        }
        public override void Enable()
        {
            base.Enable();
            // An inverted field: while it holds a future tick, IsTurnable is false.
            container.InTurnableTime = System.Math.Max(container.InTurnableTime, EndTime);
        }
        public override void Disable()
        {
            base.Disable();
            if (container.InTurnableTime == EndTime)
            {
                container.InTurnableTime = 0;
            }
        }
    }
    public class State_7 : State
    {
        public State_7()
        {
        }
        public override void Enable()
        {
            base.Enable();
            container.ImmunityTime = System.Math.Max(container.ImmunityTime, EndTime);
        }
        public override void Disable()
        {
            base.Disable();
            if (container.ImmunityTime == EndTime)
            {
                container.ImmunityTime = 0;
            }
        }
    }
    public class State_8 : State
    {
        public State_8()
        {
        }
        public override void Enable()
        {
            base.Enable();
            // Likewise IsMoveable stays false until this tick passes.
            container.InMoveableTime = System.Math.Max(container.InMoveableTime, EndTime);
        }
        public override void Disable()
        {
            base.Disable();
            if (container.InMoveableTime == EndTime)
            {
                container.InMoveableTime = 0;
            }
        }
    }
    public class State_9 : State
    {
        public State_9()
        {
        }
        public override void Enable()
        {
            base.Enable();
            // Shares InUseableTime with State_11, so cards stay unusable until the later of both
            // ends.
            container.InUseableTime = System.Math.Max(container.InUseableTime, EndTime);
        }
        public override void Disable()
        {
            base.Disable();
            if (container.InUseableTime == EndTime)
            {
                container.InUseableTime = 0;
            }
        }
    }
}
