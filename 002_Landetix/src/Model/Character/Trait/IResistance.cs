/*
 * Resist value for an abnormal state, looked up by model or by id.
 */
namespace Landetix.Model.Character.Trait
{
	using Landetix.Dao.MasterData;
	
	public interface IResistance
	{
		uint GetResistsValue(AbnormalStateModel model);
		uint GetResistsValue(AbnormalStateID stateID);
	}
}
