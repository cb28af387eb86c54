/*
 * A spell type with no overrides, so both Cast and Render do nothing.
 */
using DG.Tweening;
using Assets.UltimateIsometricToolkit.Scripts.Core;
using UnityEngine;
using UltimateIsometricToolkit.physics;

namespace KBEngine
{
    public class Spell_3 : Spell
    {
        public Spell_3()
            : base()
        {
        }
    }
}
