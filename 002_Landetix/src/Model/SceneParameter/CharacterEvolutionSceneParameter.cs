/*
 * Holds which inner scene character evolution opens, Select or Evolve, and for Evolve the
 * character to evolve.
 */
using System;

namespace Landetix.Model.SceneParameter
{
    public class CharacterEvolutionSceneParameter : SceneParameterBase
    {
        public enum InnerSceneType
        {
            Select,
            Evolve
        }

        public CharacterEvolutionSceneParameter(InnerSceneType innerScene, UInt32? characterID = null)
        {
            InnerScene = innerScene;

            // Evolve without a character ID throws ArgumentException. For Select, CharacterID
            // stays 0 even when one is passed.
            if (innerScene == InnerSceneType.Evolve && !characterID.HasValue) throw new ArgumentException("Inner scene type Evolve needs characterID!");
            if (innerScene == InnerSceneType.Evolve) CharacterID = characterID.Value;
        }

        public InnerSceneType InnerScene { get; private set; }
        public UInt32 CharacterID { get; private set; }
    }
}
