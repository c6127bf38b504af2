using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Landetix.Model.Friend
{
	/// <summary>
	/// The public part of another player's saved user data: name, rank, clan and favourite
	/// character. Data that is missing, malformed or refused by Validate gives the dummy, a rank 1
	/// player with the starting character, marked IsDummy.
	/// </summary>
	public class SearchedPlayerInfomation
	{
		/// <summary>
		/// Set after login to check the data against the master data; null checks nothing.
		/// </summary>
		public static Func<SearchedPlayerInfomation, bool> Validate;

		public string Name { get; private set; }
		public uint Rank { get; private set; }
		public uint FavoriteClanID { get; private set; }
		public uint CharacterID { get; private set; }
		public uint CharacterExp { get; private set; }
		public uint CharacterLuck { get; private set; }
		public uint CharacterLimitBreakLevel { get; private set; }
		public uint CharacterCurrentCharacterTypeID { get; private set; }
		public IList<uint> CharacterMaturedCharacterTypeIDs { get; private set; }
		public IDictionary<uint, uint> InheritedTraits { get; private set; }
		public uint CharacterRarity { get; private set; }
		public bool IsDummy { get; private set; }

		public static SearchedPlayerInfomation CreateDummy()
		{
			return new SearchedPlayerInfomation
			{
				Name = string.Empty,
				Rank = 1,
				FavoriteClanID = 1,
				CharacterID = 10200022,
				CharacterLuck = 1,
				CharacterMaturedCharacterTypeIDs = new List<uint>(),
				InheritedTraits = new Dictionary<uint, uint>(),
				CharacterRarity = 2,
				IsDummy = true,
			};
		}

		/// <summary>
		/// Reads the saved user data's first row; the limit break level, the character types and the
		/// inherited traits may be absent.
		/// </summary>
		public static SearchedPlayerInfomation CreateByDict(object userData)
		{
			IDictionary dict = (userData as IDictionary)?.Values.OfType<IDictionary>().FirstOrDefault();
			if (dict == null) { return CreateDummy(); }

			SearchedPlayerInfomation info;
			try
			{
				info = new SearchedPlayerInfomation
				{
					Name = dict["name"].ToString(),
					Rank = uint.Parse(dict["rank"].ToString()),
					FavoriteClanID = uint.Parse(dict["favorite_clan_id"].ToString()),
					CharacterID = uint.Parse(dict["character_id"].ToString()),
					CharacterExp = uint.Parse(dict["character_exp"].ToString()),
					CharacterLuck = uint.Parse(dict["character_luck"].ToString()),
					CharacterRarity = uint.Parse(dict["character_rarity"].ToString()),
					CharacterLimitBreakLevel = ParseOrZero(dict["character_limit_break_level"]),
					CharacterCurrentCharacterTypeID = ParseOrZero(dict["character_current_character_type_id"]),
					CharacterMaturedCharacterTypeIDs = new List<uint>(),
					InheritedTraits = new Dictionary<uint, uint>(),
				};
				IList typeIDs = dict["character_matured_character_type_ids"] as IList;
				if (typeIDs != null)
				{
					foreach (object typeID in typeIDs) { info.CharacterMaturedCharacterTypeIDs.Add(uint.Parse(typeID.ToString())); }
				}
				IDictionary traits = dict["inherited_traits"] as IDictionary;
				if (traits != null)
				{
					foreach (DictionaryEntry trait in traits) { info.InheritedTraits[uint.Parse(trait.Key.ToString())] = uint.Parse(trait.Value.ToString()); }
				}
			}
			catch (Exception e)
			{
				if (!(e is FormatException || e is OverflowException || e is NullReferenceException || e is KeyNotFoundException)) { throw; }
				return CreateDummy();
			}

			if (Validate != null && !Validate(info)) { return CreateDummy(); }
			return info;
		}

		private static uint ParseOrZero(object value)
		{
			return value == null ? 0u : uint.Parse(value.ToString());
		}

		public override string ToString()
		{
			return string.Format("[SearchedPlayerInfomation: Name={0}, Rank={1}, FavoriteClanID={2}, CharacterID={3}, CharacterExp={4}, CharacterLuck={5}, CharacterRarity={6}, IsDummy={7}]",
				Name, Rank, FavoriteClanID, CharacterID, CharacterExp, CharacterLuck, CharacterRarity, IsDummy);
		}
	}
}
