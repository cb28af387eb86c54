using System.Collections.Generic;

namespace KBEngine
{
    /// <summary>
    /// Shared base for match avatars; owns the SpellBox and the event routing for spell use.
    /// </summary>
    public abstract class GameAvatarInterface : GameEntity
    {
		protected SpellBox _spellBox;

		protected GameAvatarInterface()
        {
        }

		public void OnUseSpell(byte key, UnityEngine.Vector3 position)
		{
			Event.fireOut ("UseSpell", this._spellBox, key, position);
		}

		protected internal void ReqCastSpell(Spell spell, string value)
		{
			cellCall ("reqCastSpell", spell.Key, value);
		}

		public void set_spellInfo(object old)
		{
			var spellInfo = getDefinedProperty ("spellInfo") as List<object>;

			if (spellInfo != null)
			{
				// The SpellBox is rebuilt when none exists yet or the server sent a new list, and
				// the new one replaces the old one for "UseSpell".
				if(this._spellBox == null || spellInfo != old)
				{
					Event.deregisterOut (this._spellBox);
					this._spellBox = new SpellBox (spellInfo, this);
					Event.registerOut ("UseSpell", this._spellBox, "UseSpell");
				}
			}
		}

		public override void onDestroy()
		{
			base.onDestroy ();
			Event.deregisterOut (this._spellBox);
		}
    }
}
