/*
 * Carries a nullable FromDeckOrganize flag for the NPC war field scene. It stays null unless the
 * caller passes a value.
 */
using System;

namespace Landetix.Model.SceneParameter
{
    public class NPCWarFieldSceneParameter : SceneParameterBase
    {
        public NPCWarFieldSceneParameter(Boolean? fromDeckOrganize = null)
        {
            this.FromDeckOrganize = fromDeckOrganize;
        }

        public Boolean? FromDeckOrganize { get; private set; }
    }
}
