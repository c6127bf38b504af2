/*
 * Minimal display data for a base character plus a tap channel. OnCharacterTypeTapped takes a
 * character type view model, and CharacterTypeTapped hands one to listeners.
 */
using ValueCharacterTypeViewType = Landetix.Model.Character.BaseCharacterCharacterTypeViewType;

namespace Landetix.Model.Character
{
	using System;
	
	using Landetix.Model.Character.CharacterType;
	
	public interface IBaseCharacterViewModel
	{
		event Action<ICharacterTypeViewModel> CharacterTypeTapped;
		
		uint CharacterID {get;}
		uint CharacterRarity {get;}
		string CharacterName {get;}
		string CharacterNickname {get;}
		uint CharacterAttributeID {get;}
		
		ValueCharacterTypeViewType BaseCharacterCharacterTypeViewType {get;}
		CharacterTypeModel CharacterTypeModel {get;}
		
		void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel);
	}
	
	/// <summary>
	/// Sets how the character type is shown; Simple is 0 and therefore the default.
	/// </summary>
	public enum BaseCharacterCharacterTypeViewType
	{
		Simple = 0,
		Button,
	}
}
