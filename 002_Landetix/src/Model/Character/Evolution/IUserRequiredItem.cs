/*
 * Adds the player's held counts and whether the required Num is met.
 */
namespace Landetix.Model.Character.Evolution
{
	public interface IUserRequiredItem : IRequiredItem
	{
		uint PosessedNum {get;}
		uint DisplayPosessedNum {get;}
		
		bool HasRequiredNum {get;}
	}
}
