/*
 * Plain record of a character type change. It holds the type IDs before and after, and ToString
 * formats both for logs.
 */
namespace Landetix.Model.Character.CharacterType
{
    public class CharacterTypeChangeResult
    {
        public CharacterTypeChangeResult ()
        {
        }
		
        public uint BeforeCharacterTypeID { get; set; }

        public uint AfterCharacterTypeID { get; set; }
		
        public override string ToString()
        {
            return string.Format ("[CharacterTypeChangeResult: BeforeCharacterTypeID={0}, AfterCharacterTypeID={1}]", BeforeCharacterTypeID, AfterCharacterTypeID);
        }
    }
}
