/*
 * Declares an empty class with only a do-nothing parameterless constructor.
 */
using TeldaRel.Scene;

namespace AssemblyCSharp
{
    public class CharacterTraitTransmission
    {
        public CharacterTraitTransmission()
        {
        }
    }
}
