/*
 * Holds a searched player's values for the friend list cells. All of them are set once by the
 * constructor and can only be read after that. Unlike FriendRequestModel, which reads most values
 * through player info, every value here is stored in the model itself. The list and dictionary are
 * kept as the references they were given.
 */
using System.Collections.Generic;

namespace Landetix.Model.Friend
{
	/// <summary>
	/// A player found by a search, as one cell of the friend lists.
	/// </summary>
	public class SearchedPlayerModel : IFriendCellModel
	{
		/// <summary>
		/// Most arguments are uint in the same order as the properties, so a swapped pair still
		/// compiles and just shows the wrong value.
		/// </summary>
		public SearchedPlayerModel(uint id, string name, uint rank, uint favoriteClanID, uint characterID, uint characterExp,
			uint characterLuck, uint characterLimitBreakLevel, uint characterCurrentCharacterTypeID,
			IList<uint> characterMaturedCharacterTypeIDs, IDictionary<uint, uint> inheritedTraits, uint characterRarity,
			long lastPlayTime, FriendRelation friendRelation)
		{
			ID = id;
			Name = name;
			Rank = rank;
			FavoriteClanID = favoriteClanID;
			CharacterID = characterID;
			CharacterExp = characterExp;
			CharacterLuck = characterLuck;
			CharacterLimitBreakLevel = characterLimitBreakLevel;
			CharacterCurrentCharacterTypeID = characterCurrentCharacterTypeID;
			CharacterMaturedCharacterTypeIDs = characterMaturedCharacterTypeIDs;
			InheritedTraits = inheritedTraits;
			CharacterRarity = characterRarity;
			LastPlayTime = lastPlayTime;
			FriendRelation = friendRelation;
		}

		public uint ID { get; private set; }
		public string Name { get; private set; }
		public uint Rank { get; private set; }
		public uint FavoriteClanID { get; private set; }
		public uint CharacterID { get; private set; }
		public uint CharacterExp { get; private set; }
		public uint CharacterLuck { get; private set; }
		public uint CharacterLimitBreakLevel { get; private set; }
		public uint CharacterCurrentCharacterTypeID { get; private set; }
		/// <summary>
		/// This is the list passed in, not a copy, so changes to it by its owner show here.
		/// </summary>
		public IList<uint> CharacterMaturedCharacterTypeIDs { get; private set; }
		public IDictionary<uint, uint> InheritedTraits { get; private set; }
		public uint CharacterRarity { get; private set; }
		public long LastPlayTime { get; private set; }
		public FriendRelation FriendRelation { get; private set; }
	}
}
