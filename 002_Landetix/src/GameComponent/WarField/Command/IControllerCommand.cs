/*
 * Extends ICommand with an Initialize step that binds the command to a WarFieldController and the
 * ModelBase it acts on.
 */
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Command;

namespace Landetix.GameComponent.WarField.Command {
    public interface IControllerCommand : ICommand {
        void Initialize(WarFieldController warFieldController, ModelBase subject);
    }
}
