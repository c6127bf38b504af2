/*
 * Holds a character ID and a callback for the character detail scene. Both are fixed in the
 * constructor and have private setters.
 */
using System;

namespace Landetix.Model.SceneParameter
{
    public class CharacterDetailSceneParameter : SceneParameterBase
    {
        public CharacterDetailSceneParameter(UInt32 characterID, Action callback)
        {
            CharacterID = characterID;
            Callback = callback;
        }

        public UInt32 CharacterID { get; private set; }

        public Action Callback { get; private set; }
    }
}
