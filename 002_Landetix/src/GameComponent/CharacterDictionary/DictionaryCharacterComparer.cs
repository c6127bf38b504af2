/*
 * Defines orderings for the entries of the character dictionary grid. DefaultComparer adapts a
 * typed comparer to IScrollableGridContent, and the other four comparers each order by one
 * character property. Every one of them breaks ties by CharacterID in descending order.
 */
using System;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;

namespace Landetix.GameComponent.CharacterDictionary
{
	public class DictionaryCharacterComparer
	{
		/// <summary>
		/// Casts both items and passes them to the wrapped property comparer. Any item that is not
		/// a DictionaryCharacterListGridContent makes Compare throw InvalidCastException.
		/// </summary>
		public class DefaultComparer : IComparer<IScrollableGridContent>
		{
			/// <summary>
			/// Chooses the sort key. It is set once, in the constructor.
			/// </summary>
			private IComparer<DictionaryCharacterListGridContent> propertyComparer;

			public DefaultComparer(IComparer<DictionaryCharacterListGridContent> propertyComparer) {
				this.propertyComparer = propertyComparer;
			}

			public int Compare(IScrollableGridContent a_, IScrollableGridContent b_) {
				var a = (DictionaryCharacterListGridContent)a_;
				var b = (DictionaryCharacterListGridContent)b_;

				return this.propertyComparer.Compare(a, b);
			}
		}

		/// <summary>
		/// Rarity descending. For a with rarity 5 and b with rarity 3, 3.CompareTo(5) is negative,
		/// so a sorts first.
		/// </summary>
		public class RarityComparer : IComparer<DictionaryCharacterListGridContent>
		{
			public int Compare(DictionaryCharacterListGridContent a, DictionaryCharacterListGridContent b) {
				// The operands are swapped (b before a), which makes the order descending.
				var compared = b.Character.Rarity.CompareTo(a.Character.Rarity);
				if (compared == 0) {
					// The tie-break is also descending, so the higher CharacterID comes first
					// among equal rarities.
					compared = b.Character.CharacterID.CompareTo(a.Character.CharacterID);
				}
				return compared;
			}
		}
		/// <summary>
		/// ClanName descending, then CharacterID descending.
		/// </summary>
		public class BelongingToComparer : IComparer<DictionaryCharacterListGridContent>
		{
			public int Compare(DictionaryCharacterListGridContent a, DictionaryCharacterListGridContent b) {
				var compared = b.Character.ClanName.CompareTo(a.Character.ClanName);
				if (compared == 0) {
					compared = b.Character.CharacterID.CompareTo(a.Character.CharacterID);
				}
				return compared;
			}
		}
		/// <summary>
		/// AttributeID ascending, then CharacterID descending.
		/// </summary>
		public class AttributeComparer : IComparer<DictionaryCharacterListGridContent>
		{
			public int Compare(DictionaryCharacterListGridContent a, DictionaryCharacterListGridContent b) {
				var compared = a.Character.AttributeID.CompareTo(b.Character.AttributeID);
				if (compared == 0) {
					compared = b.Character.CharacterID.CompareTo(a.Character.CharacterID);
				}
				return compared;
			}
		}

		/// <summary>
		/// Kana ascending, then CharacterID descending.
		/// </summary>
		public class KanaComparer : IComparer<DictionaryCharacterListGridContent>
		{
			public int Compare(DictionaryCharacterListGridContent a, DictionaryCharacterListGridContent b) {
				var compared = a.Character.Kana.CompareTo(b.Character.Kana);
				if (compared == 0) {
					compared = b.Character.CharacterID.CompareTo(a.Character.CharacterID);
				}
				return compared;
			}
		}
	}
}
