/*
 * Static event hub for inventory changes. Handlers register per EventType in a shared dictionary,
 * and Cause invokes them synchronously. Handlers registered under All run on every specific event
 * as well.
 */
using System.Collections.Generic;

namespace Landetix.Model.Inventory
{
    public class InventoryModifiedEvent
    {
        public enum EventType
        {
            All,
            GemUpdated,
            GoldUpdated,
            CharacterCapacityUpdated,
            EquipmentItemCapacityUpdated,
            StaminaCapacityUpdated,
            WarFieldTicketUpdated,
            GachaTicketUpdated,
            BoxGachaTicketUpdated,
        }

        public delegate void HandleFunc();

        /// <summary>
        /// Lists are created on first use by GetHandler, so even RemoveHandler or Cause on an
        /// unused type adds an empty list.
        /// </summary>
        public static Dictionary<EventType, List<HandleFunc>> EventHandlers = new Dictionary<EventType, List<HandleFunc>>();

        public static void AddHandler(EventType inType, HandleFunc inHandle)
        {
            List<HandleFunc> targetHandlers = GetHandler(inType);
            // Duplicate registrations are kept and each one runs. RemoveHandler removes only the
            // first match.
            targetHandlers.Add(inHandle);
        }
        
        public static void RemoveHandler(EventType inType, HandleFunc inHandle)
        {
            List<HandleFunc> targetHandlers = GetHandler(inType);
            targetHandlers.Remove(inHandle);
        }
        
        public static void Cause(EventType inType)
        {
            // Cause(All) runs every registered list once, including the list for All itself.
            if (inType == EventType.All)
            {
                // execute all handlers
                foreach (List<HandleFunc> funcs in EventHandlers.Values)
                {
                    Execute(funcs);
                }
            }
            else
            {
                // For a specific type, the All handlers run before the type's own handlers.
                Execute(GetHandler(EventType.All));
                Execute(GetHandler(inType));
            }
        }

        private static void Execute(List<HandleFunc> inFunctions)
        {
            // Iterating a copy lets a handler add or remove handlers in the same list without
            // breaking the loop. Such changes take effect from the next Cause.
            foreach (HandleFunc func in inFunctions.ToArray())
            {
                func();
            }
        }

        private static List<HandleFunc> GetHandler(EventType inType)
        {
            List<HandleFunc> handlers;

            if (!EventHandlers.ContainsKey(inType))
            {
                // create new list
                handlers = new List<HandleFunc>();
                EventHandlers.Add(inType, handlers);
            }
            else
            {
                handlers = EventHandlers[inType];
            }
            return handlers;
        }
    }
}
