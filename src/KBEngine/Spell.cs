/*
 * Per-caster spell storage. SpellBox builds one Spell per entry of a list by reflection and stores
 * it under the entry's key. UseSpell renders a spell for any caster, but casts it only for the
 * player or an AI avatar. Spell subclasses override Cast and Render, and Stage is derived from
 * Level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KBEngine
{
    public class SpellBox
    {
        object _lockObj = new object();
        Dictionary<byte, Spell> _spells = new Dictionary<byte, Spell>();

        internal SpellBox(List<object> spellList, GameEntity caster)
        {
            for (var i = 0; i < spellList.Count; i++)
            {
                AddSpell(spellList[i] as Dictionary<string, object>, caster);
            }
        }

        Spell CreateSpell(Dictionary<string, object> parameter)
        {
            // The spell class is looked up by name from tid; an unknown tid returns null, and
            // AddSpell then skips the entry.
            var type = Type.GetType("KBEngine.Spell_" + parameter["tid"].ToString());
            if (type != null)
            {
                var spell = (Activator.CreateInstance(type) as Spell);
                // These are unboxing casts, so each value must be a boxed byte or an
                // InvalidCastException is thrown.
                spell.Key = (byte)parameter["key"];
                spell.Tid = (byte)parameter["tid"];
                spell.Level = (byte)parameter["level"];
                return spell;
            }
            else
            {
                return null;
            }
        }

        internal void AddSpell(Dictionary<string, object> parameter, GameEntity caster)
        {
            var spell = CreateSpell(parameter);
            if (spell != null)
            {
                lock (_lockObj)
                {
                    spell.Caster = caster;
                    // Dictionary.Add throws if the key is already present.
                    _spells.Add((byte)parameter["key"], spell);
                }
            }
        }

        public bool GetSpell(byte key, out Spell spell)
        {
            return _spells.TryGetValue(key, out spell);
        }

        public void UseSpell(SpellBox spellBox, byte key, Vector3 position)
        {
            // The call does nothing unless it is made on this same box.
            if (this == spellBox)
            {
                Spell spell = null;
                if (GetSpell(key, out spell))
                {
                    // Render runs for every caster; only the player or an AI avatar goes on to
                    // Cast.
                    spell.Render(position);
                    if (spell.Caster.isPlayer() || (spell.Caster as GameAvatar).isAi)
                    {
                        spell.Cast(position);
                    }
                }
            }
        }
    }

    public abstract class Spell
    {
        public GameEntity Caster;
        public byte Key;
        public byte Tid;
        public byte Level;

        protected Spell()
        {

        }

        public int Stage
        {
            get
            {
                byte stage;
                // Level 7 and above gives stage 3, levels 4 to 6 give stage 2, and anything lower
                // gives stage 1.
                if (Level >= 7)
                {
                    stage = 3;
                }
                else if (Level >= 4)
                {
                    stage = 2;
                }
                else
                {
                    stage = 1;
                }
                return stage;
            }
        }

        public virtual void Cast(Vector3 position)
        {
        }

        public virtual void Render(Vector3 position)
        {
        }
    }
}
