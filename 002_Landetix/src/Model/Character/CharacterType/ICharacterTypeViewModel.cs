/*
 * View model for one character type entry. It carries read-only descriptive data, settable
 * selection and focus flags, and a mature status.
 */
namespace Landetix.Model.Character.CharacterType
{
	using System;
	using Landetix.Dao.MasterData;
	
	public interface ICharacterTypeViewModel
	{
		/// <summary>
		/// Each event carries an ICharacterTypeViewModel argument. OnTap, OnSelect and OnDeselect
		/// are the matching entry points.
		/// </summary>
		event Action<ICharacterTypeViewModel> Tapped;
		event Action<ICharacterTypeViewModel> Selected;
		event Action<ICharacterTypeViewModel> Deselected;
		
		
		uint ID {get;}
		string Name {get;}
		string Explanation {get;}
		CharacterTypeViewType ViewType {get;}
		CharacterTypeMasterEntry.CharacterTypeCategory Category {get;}
		bool IsEnabled {get;}
		
		bool IsSelected {get; set;}
		bool IsFocused {get; set;}
		
		CharacterTypeMatureStatus MatureStatus {get;}
		
		
		void OnTap();
		void OnSelect();
		void OnDeselect();
	}
}
