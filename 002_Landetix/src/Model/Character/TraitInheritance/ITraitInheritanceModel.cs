/*
 * State of one trait inheritance choice. The base character, slot id and book id are settable,
 * while book name, count, trait name and trait id are read back; IsTraitInheritable tests a trait
 * id.
 */
namespace Landetix.Model.Character.TraitInheritance
{
	using Landetix.Model.Character.Trait;

	public interface ITraitInheritanceModel
	{
		// 特性を継承させるキャラクター
		UserCharacterModel BaseCharacter {get; set;}
	
		// 特性継承枠ID
		uint? InheritedTraitSlotID {get; set;}
	
		// 特性書ID
		uint? TraitBookID {get; set;}
		string TraitBookName {get;}
		uint? TraitBookNum {get;}
		string TraitBookTraitName {get;}
	
		// 継承特性ID
		uint? TraitID {get;}
		
		IInheritedTraitSlot InheritedTraitSlot {get;}
		
		bool IsTraitInheritable(uint traitID);
	}
}
