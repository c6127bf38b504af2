/*
 * Selectable candidate view for trait transmission: trait texts, nullable TransmissionMoney, book
 * name and count, a settable IsSelected, and events for taps and selection changes.
 */
namespace Landetix.Model.Character.TraitTransmission
{
	using System;
	
	public interface ITraitCandidateViewModel
	{
		event Action<ITraitCandidateViewModel> Tapped;
		event Action<ITraitCandidateViewModel, bool> IsSelectedChanged;
		
		uint TraitID {get;}
		string TraitName {get;}
		string TraitDescription {get;}
		string TraitTypeString {get;}
		
		uint? TransmissionMoney {get;}
		
		string TraitBookName {get;}
		uint TraitBookNum {get;}
		
		bool IsSelected {get; set;}
		bool IsSelectable {get;}
		
		void OnTapped();
	}
}
