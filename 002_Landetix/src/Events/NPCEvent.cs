/*
 * An event kind that always reports itself as open.
 */
using UnityEngine;

namespace Landetix.Events {
    public class NPCEvent : IEvent {

        public NPCEvent() {
        }

        public bool IsOpen() {
            return true;
        }        
	}
}
