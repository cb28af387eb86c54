/*
 * A blink spell. For the player's own avatar it moves the view up to 3 units along its facing, to
 * the farthest walkable spot. It cancels any animator tween offset and reports the new position
 * through UpdatePlayer.
 */
using DG.Tweening;
using Assets.UltimateIsometricToolkit.Scripts.Core;
using UnityEngine;
using UltimateIsometricToolkit.physics;

namespace KBEngine
{
    //闪烁
    public class Spell_2 : Spell
    {
        public Spell_2()
            : base()
        {
        }

        public override void Cast(Vector3 position)
        {
            // Casters that are not avatars, and avatars that are not the player, are left
            // unchanged.
            if (Caster is GameAvatar)
            {
                var caster = Caster as GameAvatar;
                if (caster.isPlayer())
                {
                    View view = caster.View;
                    var toPosition = GetBlinkPosition(caster.View.Front, 3);

                    view.iso.Position = toPosition;
                    // Kills running tweens on the animator transform and zeroes its offset, so the
                    // sprite lines up with the new position.
                    caster.View.animator.transform.DOKill();
                    caster.View.animator.transform.localPosition = Vector3.zero;

                    caster.UpdatePlayer(caster.View.isActive, toPosition, caster.View.Front);
                }
            }
        }

        //获取闪烁位置
        public Vector3 GetBlinkPosition(int front, int length)
        {
            var beginPosition = Caster.View.NowIsoPosition;
            var endPosition = beginPosition;

            // Tries the farthest distance first: with length 3 it checks 3, 2, 1 and then 0,
            // stopping at the first walkable spot. If none is walkable the start position is
            // returned. A front outside 0 to 3 also returns the start.
            for (var i = length; i >= 0; i--)
            {
                switch (front)
                {
                    case 0:
                        endPosition = beginPosition + Vector3.forward * i;
                        break;
                    case 1:
                        endPosition = beginPosition + Vector3.left * i;
                        break;
                    case 2:
                        endPosition = beginPosition + Vector3.back * i;
                        break;
                    case 3:
                        endPosition = beginPosition + Vector3.right * i;
                        break;
                }

                if (TilesMap.IsCoodinateWalkable(new Vector2(endPosition.x, endPosition.z)))
                {
                    break;
                }
            }
            return endPosition;
        }
    }
}
