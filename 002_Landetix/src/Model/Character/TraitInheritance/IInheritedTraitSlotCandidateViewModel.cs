/*
 * Selectable candidate view for an inherited trait slot: slot and trait data, a settable
 * IsSelected, and OnTapped. Tapped carries a candidate view model, and IsSelectedChanged carries a
 * candidate view model plus a bool.
 */
namespace Landetix.Model.Character.TraitInheritance
{
	using System;
	
	using Landetix.Model.Character.Trait;
	
	public interface IInheritedTraitSlotCandidateViewModel
	{
		event Action<IInheritedTraitSlotCandidateViewModel> Tapped;
		event Action<IInheritedTraitSlotCandidateViewModel, bool> IsSelectedChanged;
		
		uint SlotID {get;}
		uint? TraitID {get;}
		
		bool IsOpened {get;}
		string OpenCondition {get;}
		
		string TraitName {get;}
		string TraitDescription {get;}
		string TraitTypeString {get;}
		
		bool IsSelected {get; set;}
		bool IsSelectable {get;}
		
		void OnTapped();
	}
}
