/*
 * Holds the three master entries of a challenge war field theme (entry condition, enemy trend and
 * special effect) and derives from them the theme texts, per-character entry checks, deck-level
 * limits, enemy trend ID lists and stat boost settings. Subclasses fill the protected setters, and
 * any entry may be null; the theme and condition queries treat a missing entry as "no condition".
 * The ExtraFeatureToLimit condition needs each character's extra features built from
 * EnterConditionMaster.ExtraFeatureList before IsExtraFeatureMatch is called, so the check methods
 * build them first and ExtraFeatureBuild does it for a whole list. Boosts flow from the special
 * effect through CreateBoostData into CreateParameterBoostSettings, whose output
 * FilterParameterBoostSettings narrows per character.
 */
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Deck;
using Landetix.Model.Friend;
using Landetix.Model.Character;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Model.ChallengeWarField
{
	public abstract class WarFieldThemeModelBase
	{
		/// <summary>
		/// Supplies Type, Value1/Value2, MatchTypeID, ExtraFeatureList and Description; when null,
		/// every character may enter and no deck limit applies.
		/// </summary>
		public ChallengeWarFieldEnterConditionMasterEntry EnterConditionMaster { get; protected set; }

		/// <summary>
		/// Type picks which trend list gets filled (attribute, clan or abnormal state), and Value1
		/// with an optional Value2 carry the IDs.
		/// </summary>
		public ChallengeWarFieldEnemyTrendMasterEntry EnemyTrendMaster { get; protected set; }

		/// <summary>
		/// Type picks a clan or attribute boost; Value1 is the target ID, Value2 the stat selector
		/// and Value3 the percentage read by CreateBoostData.
		/// </summary>
		public ChallengeWarFieldSpecialEffectMasterEntry SpecialEffectMaster { get; protected set; }

        /// <summary>
        /// Always returns exactly three entries in fixed order (entry condition, enemy trend,
        /// special effect), using the localized "no condition" text for any missing master, so
        /// callers can rely on position.
        /// </summary>
        public virtual IList<string> GetThemes()
        {
			IList<string> themes = new List<string>();

            if (EnterConditionMaster != null)
            {
                themes.Add(EnterConditionMaster.Description);
            }
            else
            {
                themes.Add(Text.Get("challenge_War_field.enter_condition.no_condition"));
            }

            if (EnemyTrendMaster != null)
            {
                themes.Add(EnemyTrendMaster.Description);
            }
            else
            {
                themes.Add(Text.Get("challenge_War_field.enemy_trend.no_condition"));
            }

            if (SpecialEffectMaster != null)
            {
                themes.Add(SpecialEffectMaster.Description);
            }
            else
            {
                themes.Add(Text.Get("challenge_War_field.special_effect.no_condition"));
            }

			return themes;
        }

        /// <summary>
        /// Returns whether one owned character may enter. Only the rarity, attribute, affiliation
        /// and extra-feature types can reject a character; other types such as CostLimit and
        /// RarityTotalLimit fall through to true and are checked at deck level through
        /// GetDeckCostLimit and GetDeckRarityCostLimit.
        /// </summary>
        public virtual bool IsClearedEnterCondition(IUserCharacter userCharacter)
        {
            if (EnterConditionMaster == null)
            {
                return true;
            }

            // Features must be built from the master's list before the ExtraFeatureToLimit case
            // calls IsExtraFeatureMatch; otherwise the match would run on features not initialized
            // for this condition.
            if (HasEnterConditionType(EnterConditionType.ExtraFeatureToLimit))
            {
                ExtraFeatureBuildByCharacter(userCharacter);
            }

            switch (EnterConditionMaster.Type)
            {
                case (uint)EnterConditionType.RarityLimit:
                    // Inclusive upper bound: with Value1 = 4, rarity 4 may enter and rarity 5 may
                    // not.
                    return userCharacter.Rarity <= EnterConditionMaster.Value1;

                case (uint)EnterConditionType.AttributeIDForbiddance:
                    // Both values name forbidden attributes; the character passes only if it
                    // matches neither.
                    return userCharacter.AttributeID != EnterConditionMaster.Value1 &&
                        userCharacter.AttributeID != EnterConditionMaster.Value2;

                case (uint)EnterConditionType.BelongingToForbiddance:
                    return userCharacter.BelongingTo != EnterConditionMaster.Value1 &&
                        userCharacter.BelongingTo != EnterConditionMaster.Value2;

                case (uint)EnterConditionType.BelongingToLimit:
                    // The inverse of forbiddance: the affiliation must equal Value1 or Value2.
                    return userCharacter.BelongingTo == EnterConditionMaster.Value1 ||
                        userCharacter.BelongingTo == EnterConditionMaster.Value2;

                case (uint)EnterConditionType.ExtraFeatureToLimit:
                    var eftMTypeList = EnterConditionMaster.MatchTypeID;
                    // Matches against the features built above from ExtraFeatureList.
                    return userCharacter.IsExtraFeatureMatch(eftMTypeList.Value);
            }

            return true;
        }

        /// <summary>
        /// フレンドキャラクターを出撃条件条件でフィルタリングするかどう
        /// </summary>
        public bool FriendFilteredCondition(FriendCharacterModel friendCharacterModel)
        {
            if (EnterConditionMaster == null)
            {
                return true;
            }

            if (HasEnterConditionType(EnterConditionType.ExtraFeatureToLimit))
            {
                // Uses the CharacterModel overload because the match below reads from that wrapped
                // model.
                ExtraFeatureBuildByCharacter(friendCharacterModel.CharacterModel);
            }

            switch (EnterConditionMaster.Type)
            {
                case (uint)EnterConditionType.AttributeIDForbiddance:
                    return friendCharacterModel.AttributeID != EnterConditionMaster.Value1 &&
                        friendCharacterModel.AttributeID != EnterConditionMaster.Value2;

                case (uint)EnterConditionType.BelongingToForbiddance:
                    return friendCharacterModel.BelongingTo != EnterConditionMaster.Value1 &&
                        friendCharacterModel.BelongingTo != EnterConditionMaster.Value2;

                case (uint)EnterConditionType.BelongingToLimit:
                    return friendCharacterModel.BelongingTo == EnterConditionMaster.Value1 ||
                        friendCharacterModel.BelongingTo == EnterConditionMaster.Value2;

                case (uint)EnterConditionType.ExtraFeatureToLimit:
                    var eftMTypeList = EnterConditionMaster.MatchTypeID;
                    return friendCharacterModel.CharacterModel.IsExtraFeatureMatch(eftMTypeList.Value);
            }

            return true;
        }

        /// <summary>
        /// Returns Value1 as the deck cost cap only for the CostLimit type; null means no cap, and
        /// HasEnterConditionType already guards against a null master.
        /// </summary>
        public virtual uint? GetDeckCostLimit()
        {
            if (HasEnterConditionType(EnterConditionType.CostLimit))
            {
                return EnterConditionMaster.Value1;
            }
            return null;
        }

        /// <summary>
        /// Same pattern for RarityTotalLimit: Value1 caps the summed rarity of a deck, and
        /// IsGetCurrentDeckTotalRarityLimitOver compares against it.
        /// </summary>
        public virtual uint? GetDeckRarityCostLimit()
        {
            if (HasEnterConditionType(EnterConditionType.RarityTotalLimit))
            {
                return EnterConditionMaster.Value1;
            }
            return null;
        }

        /// <summary>
        /// Gives zero, one or two attribute IDs when the trend type is Attribute, else an empty
        /// list. A zero value counts as unset and is skipped, so Value1 = 0 and Value2 = 3 give
        /// [3].
        /// </summary>
        public virtual List<byte> GetTrendAttributeIDList()
        {
            var result = new List<byte>();

            if (EnemyTrendMaster != null &&
                EnemyTrendMaster.Type == (uint)EnemyTrendType.Attribute)
            {
                byte attributeID = (byte)EnemyTrendMaster.Value1;
                if (attributeID != 0)
                {
                    result.Add(attributeID);
                }

                if (EnemyTrendMaster.Value2 != null)
                {
                    attributeID = (byte)EnemyTrendMaster.Value2;
                    if (attributeID != 0)
                    {
                        result.Add(attributeID);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same rule for BelongingToAtOddField trends, keeping the IDs as uint; any other trend
        /// type gives an empty list.
        /// </summary>
        public virtual List<uint> GetTrendClanIDList()
        {
            var result = new List<uint>();

            if (EnemyTrendMaster != null &&
                EnemyTrendMaster.Type == (uint)EnemyTrendType.BelongingToAtOddField)
            {
                uint clanID = EnemyTrendMaster.Value1;
                if (clanID != 0)
                {
                    result.Add(clanID);
                }

                if (EnemyTrendMaster.Value2 != null)
                {
                    clanID = (uint)EnemyTrendMaster.Value2;
                    if (clanID != 0)
                    {
                        result.Add(clanID);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same rule for AbnormalState trends, with the IDs as int.
        /// </summary>
        public virtual List<int> GetTrendAbnormalStateIDList()
        {
            var result = new List<int>();

            if (EnemyTrendMaster != null &&
                EnemyTrendMaster.Type == (uint)EnemyTrendType.AbnormalState)
            {
                int state = (int)EnemyTrendMaster.Value1;
                if (state != 0)
                {
                    result.Add(state);
                }

                if (EnemyTrendMaster.Value2 != null)
                {
                    state = EnemyTrendMaster.Value2;
                    if (state != 0)
                    {
                        result.Add(state);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Null when no special effect is set, otherwise the master's ID whatever its type.
        /// </summary>
        public virtual uint? GetSpecialEffectID()
        {
            if (SpecialEffectMaster == null)
            {
                return null;
            }

            return SpecialEffectMaster.ID;
        }

		/// <summary>
		/// Builds extra features for every listed character and then invokes callback. Being an
		/// iterator, the body, including the copy of userCharacters, runs only when the enumerator
		/// is first advanced, for example by a coroutine runner, and it finishes on that step
		/// without yielding a value. Each element is cast to IUserCharacter, so T must implement it
		/// or the cast throws. The callback runs even when the condition type is not
		/// ExtraFeatureToLimit.
		/// </summary>
		public virtual IEnumerator ExtraFeatureBuild<T>(IList<T> userCharacters, Action callback = null)
		{
            List<T> _userCharacters = new List<T>(userCharacters);
			if (HasEnterConditionType(EnterConditionType.ExtraFeatureToLimit)
				&& _userCharacters != null && _userCharacters.Count > 0)
			{
				_userCharacters.ForEach(delegate(T character)
				{
					ExtraFeatureBuildByCharacter((IUserCharacter)character);
				});
			}
			if (callback != null)
			{
				callback();
			}
            yield break;
		}

        /// <summary>
        /// Reads EnterConditionMaster.ExtraFeatureList with no null check, so callers must first
        /// confirm an entry condition exists, as the HasEnterConditionType guards do. Initialize
        /// must come before BuildByList.
        /// </summary>
        public virtual void ExtraFeatureBuildByCharacter(IUserCharacter userCharacter)
        {
            userCharacter.ExtraFeatureInitialize(EnterConditionMaster.ExtraFeatureList);
            userCharacter.ExtraFeatureBuildByList();
        }

        /// <summary>
        /// Same two steps for a CharacterModel, which is the form friend characters carry.
        /// </summary>
        public virtual void ExtraFeatureBuildByCharacter(CharacterModel userCharacter)
        {
            userCharacter.ExtraFeatureInitialize(EnterConditionMaster.ExtraFeatureList);
            userCharacter.ExtraFeatureBuildByList();
        }

        /// <summary>
        /// False whenever there is no entry condition, which lets the deck-limit and extra-feature
        /// paths skip their own null checks.
        /// </summary>
        public virtual bool HasEnterConditionType(EnterConditionType type)
        {
            return EnterConditionMaster != null &&
                EnterConditionMaster.Type == (uint)type;
        }

        /// <summary>
        /// 現在のデッキの総レアリティコストの上限を超えているかどう
        /// </summary>
        public bool IsGetCurrentDeckTotalRarityLimitOver(UserDeckModel deckUnitModel)
        {
            return GetDeckRarityCostLimit().HasValue ? deckUnitModel.TotalRarity > GetDeckRarityCostLimit().Value : false;
        } 

        /// <summary>
        /// Produces at most one clan setting and one attribute setting. Each fixes either ClanID or
        /// AttributeID and leaves the other unset, which FilterParameterBoostSettings relies on to
        /// decide which match to test.
        /// </summary>
        public virtual List<IUserWarFieldParameterBoostSettingData> CreateParameterBoostSettings()
        {
            var parameterBoostSettings = new List<IUserWarFieldParameterBoostSettingData>();

            var clanBoostData = GetSpecialEffectClanBoost();
            if (clanBoostData != null)
            {
                var boostSetting = new UserWarFieldParameterBoostSettingData();
                boostSetting.ClanID = clanBoostData.ClanID;
                boostSetting.Life = clanBoostData.Boost.Life;
                boostSetting.Atk = clanBoostData.Boost.Atk;
                boostSetting.Def = clanBoostData.Boost.Def;
                boostSetting.Wis = clanBoostData.Boost.Wis;
                parameterBoostSettings.Add(boostSetting);
            }

            var attrBoostData = GetSpecialEffectAttributeBoost();
            if (attrBoostData != null)
            {
                var boostSetting = new UserWarFieldParameterBoostSettingData();
                boostSetting.AttributeID = attrBoostData.AttributeID;
                boostSetting.Life = attrBoostData.Boost.Life;
                boostSetting.Atk = attrBoostData.Boost.Atk;
                boostSetting.Def = attrBoostData.Boost.Def;
                boostSetting.Wis = attrBoostData.Boost.Wis;
                parameterBoostSettings.Add(boostSetting);
            }

            return parameterBoostSettings;
        }

        /// <summary>
        /// Keeps the settings that apply to one character: a set ClanID must equal the character's
        /// ClanModel.ID and a set AttributeID must equal its AttributeID, while a setting with
        /// neither applies to everyone. A null input gives an empty list rather than null.
        /// </summary>
        public virtual List<IUserWarFieldParameterBoostSettingData> FilterParameterBoostSettings<T>(
            List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings,
            T characterModel) where T : IUserCharacter
        {
            if (parameterBoostSettings == null)
            {
                return new List<IUserWarFieldParameterBoostSettingData>();
            }

            var result = new List<IUserWarFieldParameterBoostSettingData>();

            foreach (var boostSetting in parameterBoostSettings)
            {
                if (boostSetting.ClanID != null)
                {
                    if ((uint)boostSetting.ClanID != characterModel.ClanModel.ID)
                    {
                        //クランIDが一致しないので
                        continue;
                    }
                }

                if (boostSetting.AttributeID != null)
                {
                    if ((byte)boostSetting.AttributeID != (byte)characterModel.AttributeID)
                    {
                        continue;
                    }
                }

                result.Add(boostSetting);
            }

            return result;
        }

        /// <summary>
        /// Null unless the effect is a BelongingToStatusBoost with a nonzero clan ID in Value1 and
        /// CreateBoostData accepts Value2 and Value3.
        /// </summary>
        public ClanBoostData GetSpecialEffectClanBoost()
        {
            if (SpecialEffectMaster == null)
            {
                return null;
            }

            if (SpecialEffectMaster.Type != (uint)SpecialEffectType.BelongingToStatusBoost)
            {
                return null;
            }

            if (SpecialEffectMaster.Value1 == 0)
            {
                return null;
            }

            uint clanID = SpecialEffectMaster.Value1;

            var boostData = CreateBoostData(SpecialEffectMaster);
            if (boostData == null)
            {
                return null;
            }

            var clanBoostData = new ClanBoostData(clanID, boostData);

            return clanBoostData;
        }

        /// <summary>
        /// Attribute counterpart: needs AttributeStatusBoost and a nonzero Value1, which is
        /// narrowed to a byte attribute ID.
        /// </summary>
        public AttributeBoostData GetSpecialEffectAttributeBoost()
        {
            if (SpecialEffectMaster == null)
            {
                return null;
            }

            if (SpecialEffectMaster.Type != (uint)SpecialEffectType.AttributeStatusBoost)
            {
                return null;
            }

            if (SpecialEffectMaster.Value1 == 0)
            {
                return null;
            }

            byte attrID = (byte)SpecialEffectMaster.Value1;

            var boostData = CreateBoostData(SpecialEffectMaster);
            if (boostData == null)
            {
                return null;
            }

            var attrBoostData = new AttributeBoostData(attrID, boostData);

            return attrBoostData;
        }

        /// <summary>
        /// Value2 selects the stat and Value3 gives the percent; both must be present. Unselected
        /// stats stay null rather than zero, so a consumer can tell "not boosted" from a zero
        /// boost. A selector outside 1 to 5 yields null, which also drops the clan or attribute
        /// boost built from it.
        /// </summary>
        private BoostData CreateBoostData(ChallengeWarFieldSpecialEffectMasterEntry SpecialEffectMaster)
        {
            if (SpecialEffectMaster.Value2 == null)
            {
                return null;
            }

            if (SpecialEffectMaster.Value3 == null)
            {
                return null;
            }

            float? lifeBoost = null;
            float? atkBoost = null;
            float? defBoost = null;
            float? wisBoost = null;

            //補正値を入れる（1％で1を入れる）
            float boostValue = (float)SpecialEffectMaster.Value3.Value * 0.01f;
            bool boostValueAddable = true;

            switch (SpecialEffectMaster.Value2.Value)
            {
                case 1: lifeBoost = boostValue; break;
                case 2: atkBoost = boostValue; break;
                case 3: defBoost = boostValue; break;
                case 4: wisBoost = boostValue; break;
                // Selector 5 applies the same fraction to all four stats.
                case 5:
                    lifeBoost = boostValue;
                    atkBoost = boostValue;
                    defBoost = boostValue;
                    wisBoost = boostValue;
                    break;

                default: boostValueAddable = false; break;
            }

            if (!boostValueAddable)
            {
                return null;
            }

            return new BoostData(lifeBoost, atkBoost, defBoost, wisBoost);
        }

        /// <summary>
        /// Per-stat boost fractions, set only by the constructor; a null stat is not boosted.
        /// </summary>
        public class BoostData
        {
            public BoostData(float? lifeBoost, float? atkBoost, float? defBoost, float? wisBoost)
            {
                this.Life = lifeBoost;
                this.Atk = atkBoost;
                this.Def = defBoost;
                this.Wis = wisBoost;
            }

            public float? Life { get; private set; }
            public float? Atk { get; private set; }
            public float? Def { get; private set; }
            public float? Wis { get; private set; }
        }

        /// <summary>
        /// Pairs a boost with the clan it targets; CreateParameterBoostSettings copies both into a
        /// setting.
        /// </summary>
        public class ClanBoostData
        {
            public ClanBoostData(uint clanID, BoostData boostData)
            {
                this.ClanID = clanID;
                this.Boost = boostData;
            }

            public uint ClanID { get; private set; }
            public BoostData Boost { get; private set; }
        }

        /// <summary>
        /// Pairs a boost with the attribute it targets.
        /// </summary>
        public class AttributeBoostData
        {
            public AttributeBoostData(byte attributeID, BoostData boostData)
            {
                this.AttributeID = attributeID;
                this.Boost = boostData;
            }

            public byte AttributeID { get; private set; }
            public BoostData Boost { get; private set; }
        }
    }
}
