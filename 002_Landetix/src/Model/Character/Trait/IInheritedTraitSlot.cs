/*
 * One inherited trait slot with a settable nullable trait id and an update event.
 */
namespace Landetix.Model.Character.Trait
{
	using System;

	public interface IInheritedTraitSlot
	{
		event Action<uint, uint?, uint?> TraitIDUpdated;
		uint SlotID {get;}
		uint? TraitID {get; set;}
		
		bool IsOpened {get;}
		
		string OpenCondition {get;}
	}
}
