/*
 * Takes commands, each with its own callback, and is advanced by calls to Update.
 */
using System;

namespace Landetix.GameComponent.WarField.Model.Command
{
    public interface ICommandInvoker
    {
        void Update();
        void AddCommand(ICommand command, Action callback);
    }
}
