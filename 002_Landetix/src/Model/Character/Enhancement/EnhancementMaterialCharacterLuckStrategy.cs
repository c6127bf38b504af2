/*
 * Luck a material character adds: its full Luck when it shares a lineage with the base character,
 * otherwise zero.
 */
namespace Landetix.Model.Character.Enhancement 
{
    public class EnhancementMaterialCharacterLuckStrategy : IEnhancementMaterialCharacterLuckStrategy
    {
        public EnhancementMaterialCharacterLuckStrategy ()
        {
        }

        public uint GetMaterialLuck(IUserCharacter baseCharacter, IUserCharacter materialCharacter){
            return baseCharacter.IsOnSameLineage(materialCharacter) ? materialCharacter.Luck : 0;
        }
    }
}
