/*
 * Selectable candidate view for a trait book: book id, name, count and category, the trait id and
 * texts, a settable IsSelected, and events for taps and selection changes.
 */
namespace Landetix.Model.Character.TraitInheritance
{
	using System;
	
	public interface ITraitBookCandidateViewModel
	{
		event Action<ITraitBookCandidateViewModel> Tapped;
		event Action<ITraitBookCandidateViewModel, bool> IsSelectedChanged;
		
		uint TraitBookID {get;}
		string TraitBookName {get;}
		uint TraitBookNum {get;}
		uint TraitBookCategoryID {get;}
		
		
		uint TraitID {get;}
		string TraitName {get;}
		string TraitDescription {get;}
		
		
		bool IsSelected {get; set;}
		bool IsSelectable {get;}
		void OnTapped();
	}
}
