/*
 * State of a trait transmission: a settable base character and trait id, read-back money and book
 * data, and a per-character transmittable check.
 */
namespace Landetix.Model.Character.TraitTransmission
{
	public interface ITraitTransmissionModel
	{
		UserCharacterModel BaseCharacter {get; set;}
		
		uint? TraitID {get; set;}
		uint RequiredMoney {get;}
		
		uint? TraitBookID {get;}
		string TraitBookName {get;}
		uint? TraitBookNum {get;}
		
		bool IsCharacterTransmittable(UserCharacterModel userCharacter);
	}
}
