/*
 * A cut scene with an ID and a play count. It exposes its actions through an enumerator and saves
 * and loads its state through a dictionary with string keys.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Model.CutScene
{
    public interface ICutScene
    {
        uint ID { get; }

        uint PlayCount { get; }

        IEnumerator GetActionsIterator ();

        void IncrementPlayCount ();

        void LoadSaveData (Dictionary <string, object> saveData);

        Dictionary <string, object> ToSaveData ();
    }
}
