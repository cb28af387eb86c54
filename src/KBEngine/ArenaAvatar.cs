/*
 * Entity wrapper that reads the defined properties arenaState and elo as typed values. Each set_
 * handler fires a same-named outgoing event carrying the entity, and reqJoinArena forwards the
 * training flag as reqArena.
 */
namespace KBEngine {
    using System; 

    public class ArenaAvatar : Entity {
        public enum State : byte {
            Nothing = 0,
            Standby,
            Countdown,
            InGame
        }

        public ArenaAvatar() {
        }

        public State arenaState {
            get { return (State)(Byte)getDefinedProperty("arenaState"); }
        }

        public UInt16 elo {
            get { return (UInt16)getDefinedProperty("elo"); }
        }

        /// <summary>
        /// The old value is ignored; listeners read the new value from the entity itself.
        /// </summary>
        internal void set_arenaState(object old) {
            Event.fireOut("set_arenaState", this);
        }

        internal void set_elo(object old) {
            Event.fireOut("set_elo", this);
        }

        public void reqJoinArena(byte isTraining) {
            baseCall("reqArena", isTraining);
        }
    }
} 
