/*
 * A trait's type, validity, id and texts, plus a trait book id and a transmission money value,
 * both nullable.
 */
namespace Landetix.Model.Character.Trait
{
	public interface ITrait
	{
		TraitType TraitType {get;}
		bool IsValid {get;}
		
		uint ID {get;}
		string Name {get;}
		string Description {get;}
		string BattleMessage {get;}
		
		bool IsInheritable {get;}
		uint? TraitBookID {get;}
		uint? TransmissionMoney {get;}
	}
}
