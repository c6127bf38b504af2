/*
 * Builds an ICharacterTypeEffect from one CharacterTypeEffectMasterEntry master data row.
 */
namespace Landetix.Model.Character.CharacterType
{
	using Landetix.Dao.MasterData;
	
	public interface ICharacterTypeEffectBuilder
	{
		ICharacterTypeEffect BuildByCharacterTypeEffectMaster(CharacterTypeEffectMasterEntry master);
	}
}
