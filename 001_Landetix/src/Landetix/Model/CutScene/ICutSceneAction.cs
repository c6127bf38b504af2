/*
 * One cut-scene step, ordered by PlayOrder, naming an action and a component by ID, type and
 * controller. It carries two setting dictionaries, and HasNextActions and GetNextActionIterator
 * expose any follow-on actions.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Model.CutScene
{
    public interface ICutSceneAction
    {
        uint ID { get; }

        uint PlayOrder { get; }

        uint ActionID { get; }

        string Action { get; }

        uint ComponentID { get; }

        uint ComponentType { get; }

        string ComponentController { get; }

        Dictionary <string, object> Setting { get; }

        Dictionary <string, object> PartSetting { get; }

        bool HasNextActions { get; }

        IEnumerator GetNextActionIterator ();
    }
}
