/*
 * Holds the player's profile and progress: currencies, stamina, deck and sort settings, login and
 * help timestamps, and a summary of the featured character. Init maps each snake_case key to a
 * property through Convert. CreateWithValidation wraps that parsing for data read from other
 * players and turns conversion failures, or a refusal by Validate, into null.
 * ReplaceAllDataWithAnotherEntry and Clone are two ways to copy: the first overwrites this
 * instance in place, the second makes a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserDataEntry() {}

		public UserDataEntry(IDictionary dict) : base(dict) {}

		public byte BeforeCurrentDeckID { get; set; }

		public uint CharacterCurrentCharacterTypeID { get; set; }

		public uint CharacterExp { get; set; }

		public uint CharacterID { get; set; }

		public uint CharacterLimitBreakLevel { get; set; }

		public uint CharacterLuck { get; set; }

		public IList<uint> CharacterMaturedCharacterTypeIDs { get; set; }

		public int CharacterNum { get; set; }

		public uint CharacterRarity { get; set; }

		public byte CurrentDeckID { get; set; }

		public int DeckCostMax { get; set; }

		public string FacilityReceivedRewards { get; set; }

		public uint FavoriteClanID { get; set; }

		public uint FriendNumber { get; set; }

		public uint Grade { get; set; }

		public bool HasEvolvedCharacter { get; set; }

		public uint HasSetFavoriteCharacter { get; set; }

		public uint HasSetFavoriteCharacterInProfile { get; set; }

		public uint HelpedFriend { get; set; }

		public uint HelpedNonFriend { get; set; }

		public int Honor { get; set; }

		public IDictionary<uint, uint> InheritedTraits { get; set; }

		public bool IsFirstLogin { get; set; }

		public int ItemNum { get; set; }

		public long LastGradeLoginBonusTime { get; set; }

		public long LastHelpRewardTime { get; set; }

		public long LastLoginBonusTime { get; set; }

		public uint LastWarFieldID { get; set; }

		public long LatestInformationTime { get; set; }

		public long LatestInformationTimeChecked { get; set; }

		public uint LimitedWarFieldID { get; set; }

		public int Material { get; set; }

		public uint MessageID { get; set; }

		public int Money { get; set; }

		public string Name { get; set; }

		public uint PurchasedCharacterCapacityCount { get; set; }

		public int Rank { get; set; }

		public long RegisterDateTime { get; set; }

		public byte SortOrderCharacterEnhancementMaterial { get; set; }

		public byte SortOrderCharacterEnhancementTarget { get; set; }

		public byte SortTypeCharacterEnhancementMaterial { get; set; }

		public byte SortTypeCharacterEnhancementTarget { get; set; }

		public int SpentGem { get; set; }

		public int StaminaCurrent { get; set; }

		public int StaminaMax { get; set; }

		public long StaminaUpdatedAt { get; set; }

		public uint UserCharacterID { get; set; }

		/// <summary> Set after login to check the entries read from other players' data; null checks nothing. </summary>
		public static Func<UserDataEntry, bool> Validate;

		/// <summary> The first entry of the saved data; null when the data holds no readable entry or Validate refuses it. </summary>
		public static UserDataEntry CreateWithValidation(object data)
		{
			// Anything that is not a dictionary, including null, is turned away before any
			// parsing.
			IDictionary dict = data as IDictionary;
			if (dict == null)
			{
				return null;
			}
			try
			{
				// Parsing goes through a UserData container, so the same Init runs here as for the
				// player's own data.
				UserDataEntry entry = new UserData(dict).GetFirstEntry<UserDataEntry>();
				// Validate runs only on an entry that parsed; while Validate is null, every parsed
				// entry is accepted.
				return entry != null && (Validate == null || Validate(entry)) ? entry : null;
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
			{
				// Only conversion failures are absorbed: FormatException for unparsable text,
				// InvalidCastException for values Convert cannot handle, and OverflowException for
				// out-of-range numbers such as 300 into a byte. Any other exception still
				// propagates.
				return null;
			}
		}

		/// <summary> Takes every value of the other entry but the ID. </summary>
		public void ReplaceAllDataWithAnotherEntry(UserDataEntry other)
		{
			// Only public properties declared on UserDataEntry itself are copied, so ID and
			// everything else inherited from DaoEntry keep this instance's values. The static
			// Validate is a field and is never touched.
			foreach (System.Reflection.PropertyInfo property in typeof(UserDataEntry).GetProperties())
			{
				if (property.DeclaringType == typeof(UserDataEntry) && property.CanWrite)
				{
					// Values are assigned as they are, so the matured type list and the trait
					// dictionary end up shared with other rather than duplicated.
					property.SetValue(this, property.GetValue(other, null), null);
				}
			}
		}

		public float BattlePowerExcessValue { get; set; }

		public long BattlePowerReferencePointTime { get; set; }

		public UserDataEntry Clone()
		{
			// MemberwiseClone is shallow: the clone shares CharacterMaturedCharacterTypeIDs and
			// InheritedTraits with this entry, so a change to either collection shows in both.
			return (UserDataEntry)MemberwiseClone();
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Where the dictionary yields null for a key, Convert gives 0, false or an empty
			// string instead of throwing. Values outside a property's range, such as 256 for a
			// byte, throw OverflowException.
			BattlePowerExcessValue = Convert.ToSingle(dict["battle_power_excess_value"]);
			BattlePowerReferencePointTime = Convert.ToInt64(dict["battle_power_reference_point_time"]);
			BeforeCurrentDeckID = Convert.ToByte(dict["before_current_deck_id"]);
			CharacterCurrentCharacterTypeID = Convert.ToUInt32(dict["character_current_character_type_id"]);
			CharacterExp = Convert.ToUInt32(dict["character_exp"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			CharacterLimitBreakLevel = Convert.ToUInt32(dict["character_limit_break_level"]);
			CharacterLuck = Convert.ToUInt32(dict["character_luck"]);
			CharacterMaturedCharacterTypeIDs = IDs(dict["character_matured_character_type_ids"]);
			// A fresh map is built each time. Unlike UserCharacterDataEntry, a null trait value
			// here is converted to 0 instead of being kept as an empty slot.
			InheritedTraits = new Dictionary<uint, uint>();
			foreach (DictionaryEntry trait in (dict["inherited_traits"] as IDictionary) ?? new Hashtable())
			{
				InheritedTraits[Convert.ToUInt32(trait.Key)] = Convert.ToUInt32(trait.Value);
			}
			CharacterNum = Convert.ToInt32(dict["character_num"]);
			CharacterRarity = Convert.ToUInt32(dict["character_rarity"]);
			CurrentDeckID = Convert.ToByte(dict["current_deck_id"]);
			DeckCostMax = Convert.ToInt32(dict["deck_cost_max"]);
			FacilityReceivedRewards = Convert.ToString(dict["facility_received_rewards"]);
			FavoriteClanID = Convert.ToUInt32(dict["favorite_clan_id"]);
			FriendNumber = Convert.ToUInt32(dict["friend_number"]);
			Grade = Convert.ToUInt32(dict["grade"]);
			HasEvolvedCharacter = Convert.ToBoolean(dict["has_evolved_character"]);
			HasSetFavoriteCharacter = Convert.ToUInt32(dict["has_set_favorite_character"]);
			HasSetFavoriteCharacterInProfile = Convert.ToUInt32(dict["has_set_favorite_character_in_profile"]);
			HelpedFriend = Convert.ToUInt32(dict["helped_friend"]);
			HelpedNonFriend = Convert.ToUInt32(dict["helped_non_friend"]);
			Honor = Convert.ToInt32(dict["honor"]);
			IsFirstLogin = Convert.ToBoolean(dict["is_first_login"]);
			ItemNum = Convert.ToInt32(dict["item_num"]);
			LastGradeLoginBonusTime = Convert.ToInt64(dict["last_grade_login_bonus_time"]);
			LastHelpRewardTime = Convert.ToInt64(dict["last_help_reward_time"]);
			LastLoginBonusTime = Convert.ToInt64(dict["last_login_bonus_time"]);
			LastWarFieldID = Convert.ToUInt32(dict["last_war_field_id"]);
			LatestInformationTime = Convert.ToInt64(dict["latest_information_time"]);
			LatestInformationTimeChecked = Convert.ToInt64(dict["latest_information_time_checked"]);
			LimitedWarFieldID = Convert.ToUInt32(dict["limited_war_field_id"]);
			Material = Convert.ToInt32(dict["material"]);
			MessageID = Convert.ToUInt32(dict["message_id"]);
			Money = Convert.ToInt32(dict["money"]);
			Name = Convert.ToString(dict["name"]);
			PurchasedCharacterCapacityCount = Convert.ToUInt32(dict["purchased_character_capacity_count"]);
			Rank = Convert.ToInt32(dict["rank"]);
			RegisterDateTime = Convert.ToInt64(dict["register_date_time"]);
			SortOrderCharacterEnhancementMaterial = Convert.ToByte(dict["sort_order_character_enhancement_material"]);
			SortOrderCharacterEnhancementTarget = Convert.ToByte(dict["sort_order_character_enhancement_target"]);
			SortTypeCharacterEnhancementMaterial = Convert.ToByte(dict["sort_type_character_enhancement_material"]);
			SortTypeCharacterEnhancementTarget = Convert.ToByte(dict["sort_type_character_enhancement_target"]);
			SpentGem = Convert.ToInt32(dict["spent_gem"]);
			StaminaCurrent = Convert.ToInt32(dict["stamina_current"]);
			StaminaMax = Convert.ToInt32(dict["stamina_max"]);
			StaminaUpdatedAt = Convert.ToInt64(dict["stamina_updated_at"]);
			UserCharacterID = Convert.ToUInt32(dict["user_character_id"]);
		}
	}
}
