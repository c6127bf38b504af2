/*
 * Orders special-feature user characters by life, highest first. Life is the
 * LevelMaxModel-adjusted value when the character has that feature, computed without a type-effect
 * model, and otherwise the stored Life.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Model.SpecialFeature.Character;

namespace Landetix.Model.DeckOrganize.AutoOrganize
{
	public class CharacterPropertyComparer
		: IComparer<ISpecialFeatureUserCharacter>
	{
		public enum CharacterProperty {
			Life
		}

		
		public CharacterPropertyComparer ()
		{
		}
		
		/// <summary>
		/// Left unset, this holds the enum's default, Life, so Compare uses life ordering even if
		/// PropertyComparer is never called.
		/// </summary>
		private CharacterProperty Property { get; set; }
		
		public void PropertyComparer()
		{
			Property = CharacterProperty.Life;
		}
		
		/// <summary>
		/// Compares b against a to sort in descending order: with a at 100 life and b at 80,
		/// 80.CompareTo(100) is negative, so a sorts first.
		/// </summary>
		public int Compare (ISpecialFeatureUserCharacter a, ISpecialFeatureUserCharacter b)
		{
			switch (Property) {
			case CharacterProperty.Life:
				return GetLifeWithSpecialFeature(b).CompareTo (GetLifeWithSpecialFeature(a));
				
			default:
				break;
			}
			// Reached only for a Property value outside the declared enum members.
			throw new Exception ("Impossible!");
		}
		
		private uint GetLifeWithSpecialFeature(ISpecialFeatureUserCharacter character)
		{
			if (character.HasSpecialFeatureAcrossContexts<LevelMaxModel> ()) {
				return character.GetSpecialFeatureAcrossContexts<LevelMaxModel> ().AffectedCharacterLife (character,
                                                                                                                     null);
			}
			else {
				return character.Life;
			}
		}
	}
}
