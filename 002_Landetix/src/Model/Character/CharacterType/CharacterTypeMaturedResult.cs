/*
 * Plain record of one character type's maturity change. For the type ID it stores whether the type
 * was matured, and its maturity value, both before and after. ToString prints all five values for
 * logging.
 */
namespace Landetix.Model.Character.CharacterType
{
    public class CharacterTypeMaturedResult
    {
        public CharacterTypeMaturedResult ()
        {
        }
		
        public uint CharacterTypeID { get; set; }

        public bool BeforeCharacterTypeMatured { get; set; }

        public uint BeforeCharacterTypeMaturity { get; set; }

        public bool AfterCharacterTypeMatured { get; set; }

        public uint AfterCharacterTypeMaturity { get; set; }
		
        public override string ToString()
        {
            return string.Format("[CharacterTypeMaturedResult: CharacterTypeID={0}, BeforeCharacterTypeMatured={1}, BeforeCharacterTypeMaturity={2}, AfterCharacterTypeMatured={3}, AfterCharacterTypeMaturity={4}]", CharacterTypeID, BeforeCharacterTypeMatured, BeforeCharacterTypeMaturity, AfterCharacterTypeMatured, AfterCharacterTypeMaturity);
        }
    }
}
