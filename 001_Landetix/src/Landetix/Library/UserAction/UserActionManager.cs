using System;
using System.Collections.Generic;

namespace Landetix.Library.UserAction
{
    /// <summary>
    /// Holds the user's actions, each with its type, until the screen's state takes them: an action
    /// whose type the state discards is dropped, one whose type it ignores waits for a later state,
    /// and any other runs, in the order they were added.
    /// </summary>
    public class UserActionManager
    {
        private List<KeyValuePair<uint, Action>> actions = new List<KeyValuePair<uint, Action>>();

        public void AddUserAction(uint type, Action action)
        {
            this.actions.Add(new KeyValuePair<uint, Action>(type, action));
        }

        public void InvokeUserAction(IUserInteractive state)
        {
            uint[] discard = state.GetTypesToDiscard() ?? new uint[0];
            uint[] ignore = state.GetTypesToIgnore() ?? new uint[0];
            List<KeyValuePair<uint, Action>> taken = this.actions;
            this.actions = new List<KeyValuePair<uint, Action>>();
            foreach (KeyValuePair<uint, Action> action in taken)
            {
                if (Array.IndexOf(ignore, action.Key) >= 0)
                {
                    this.actions.Add(action);
                }
                else if (Array.IndexOf(discard, action.Key) < 0)
                {
                    action.Value();
                }
            }
        }
    }
}
