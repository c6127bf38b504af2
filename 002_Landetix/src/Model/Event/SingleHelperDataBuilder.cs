/*
 * Creates SingleHelperData either from a friend's character listing or from a dictionary produced
 * by SingleHelperData.ToDictionary. Both paths pass TraitModelBuilder.BuildByTraitIDs as the trait
 * builder, so the resulting object builds its traits the same way whichever source it came from.
 */
using Landetix.Model.Character.Trait;
using Landetix.Model.Friend;
using System.Collections.Generic;

namespace Landetix.Model.Event
{
    public class SingleHelperDataBuilder
    {
        /// <summary>
        /// フレンドのキャラModelから元ヘルパーデータを作成する
        /// </summary>
        /// <returns>The by friend character model.</returns>
        /// <param name="friendCharacterModel">Friend character model.</param>
        public SingleHelperData BuildByFriendCharacterModel(FriendCharacterModel friendCharacterModel)
        {
            var life = friendCharacterModel.Life;
            // A friend's helper starts with a full skill gauge taken from the master model, and
            // any other owner's helper starts at 0. The slot is left unset until
            // UpdateCharacterStatus assigns one.
            var skillGauge = friendCharacterModel.IsOwnerFriend ? friendCharacterModel.CharacterModel.BattleSkillGaugeMax : 0;
            var slotID = default(byte?);

            return new SingleHelperData(
                friendCharacterModel.OwnerPlayerID,
                friendCharacterModel.IsOwnerFriend,
                friendCharacterModel.OwnerName,
                friendCharacterModel.Rank,
                friendCharacterModel.LastPlayTime,
                friendCharacterModel.CharacterID,
                friendCharacterModel.CharacterExp,
                friendCharacterModel.Luck,
                friendCharacterModel.CharacterLimitBreakLevel,
                friendCharacterModel.CurrentCharacterTypeID,
                friendCharacterModel.MaturedCharacterTypeIDs,
                life,
                skillGauge,
                slotID,
                friendCharacterModel.GetInheritedTraits(),
                TraitModelBuilder.BuildByTraitIDs);
        }

        /// <summary>
        /// SingleHelperData.ToDictionaryで得られたデータを元にSingleHelperDataを再構築する
        /// </summary>
        /// <returns>The by dictionary.</returns>
        /// <param name="dict">Dict.</param>
        public SingleHelperData BuildByDict(Dictionary<string, object> dict)
        {
            // Values are read through ToString and then Parse, so a number stored as uint, long or
            // string parses alike. Non-numeric text throws FormatException, and out-of-range text
            // throws OverflowException.
            byte? slotID = null;
            if (dict.ContainsKey("SlotID"))
            {
                slotID = byte.Parse(dict["SlotID"].ToString());
            }

            var inheritedTraits = new Dictionary<uint, uint>();
            // A missing key, or a value that isn't a Dictionary<string, object>, leaves the
            // inherited traits empty rather than failing.
            if (dict.ContainsKey("InheritedTraits"))
            {
                var inheritedTraitsDict = dict["InheritedTraits"] as Dictionary<string, object>;

                if (inheritedTraitsDict != null)
                {
                    foreach (var entry in inheritedTraitsDict)
                    {
                        var traitID = uint.Parse(entry.Key);
                        var traitLevel = uint.Parse(entry.Value.ToString());
                        inheritedTraits.Add(traitID, traitLevel);
                    }
                }
            }

            // A missing current type ID or limit break level defaults to 0.
            var characterCurrentCharacterTypeID = 0u;
            if (dict.ContainsKey("CharacterCurrentCharacterTypeID"))
            {
                characterCurrentCharacterTypeID = uint.Parse(dict["CharacterCurrentCharacterTypeID"].ToString());
            }

            var MaturedCharacterTypeIDs = new List<uint>();

            // The value must be a List<object>, as ToDictionary writes it; any other type yields
            // no matured IDs.
            if (dict.ContainsKey("CharacterMaturedCharacterTypeIDs") && dict["CharacterMaturedCharacterTypeIDs"] != null)
            {
                var objList = dict["CharacterMaturedCharacterTypeIDs"] as List<object>;
                if (objList != null)
                {
                    foreach (var characterTypeID in objList)
                    {
                        MaturedCharacterTypeIDs.Add(uint.Parse(characterTypeID.ToString()));
                    }
                }
            }

            var characterLimitBreakLevel = 0u;
            if (dict.ContainsKey("CharacterLimitBreakLevel"))
            {
                characterLimitBreakLevel = uint.Parse(dict["CharacterLimitBreakLevel"].ToString());
            }

            // The remaining keys are required: a missing one throws KeyNotFoundException and
            // unparsable text throws FormatException. Luck is read as written, and ToDictionary
            // writes luck after the getter maps 0 to 1.
            return new SingleHelperData(
                uint.Parse(dict["OwnerPlayerID"].ToString()),
                bool.Parse(dict["IsOwnerFriend"].ToString()),
                dict["OwnerName"].ToString(),
                uint.Parse(dict["Rank"].ToString()),
                long.Parse(dict["LastPlayTime"].ToString()),
                uint.Parse(dict["CharacterID"].ToString()),
                uint.Parse(dict["CharacterExp"].ToString()),
                uint.Parse(dict["CharacterLuck"].ToString()),
                characterLimitBreakLevel,
                characterCurrentCharacterTypeID,
                MaturedCharacterTypeIDs,
                uint.Parse(dict["CurrentLife"].ToString()),
                uint.Parse(dict["CurrentSkillGauge"].ToString()),
                slotID,
                inheritedTraits,
                TraitModelBuilder.BuildByTraitIDs);
        }
    }
}
