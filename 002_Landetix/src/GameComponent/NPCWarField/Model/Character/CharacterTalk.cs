/*
 * Chooses and plays one scripted conversation between characters on a war field. On first need, it
 * either reuses a talk ID restored from save data or picks one at random. The candidates are
 * mapping entries whose source character is on the user side and whose target character is present
 * on the named target side. It then loads that talk's lines sorted by play order. HasTalkToPlay,
 * GetBankNameSet and GetTalkContentIterator all trigger this lazy setup, so Initialize must have
 * supplied the players first unless a talk ID was loaded. The chosen talk ID and the completion
 * flag round-trip through ToSaveData and LoadSaveData.
 */
using System.Collections.Generic;
using System;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using System.Collections;

namespace Landetix.GameComponent.NPCWarField.Model.Character
{
    public class CharacterTalk : ModelBase
    {
        private List<IPlayer> players;

        private uint? talkID;
        private bool isCompleted;

        /// <summary>
        /// Probability from 0 to 1 that a talk is chosen when one is available. At 1, the random
        /// check never skips.
        /// </summary>
        private float playRate = 1;

        /// <summary>
        /// Cached answer of HasTalkToPlay, where null means not yet computed. Once set, it is
        /// returned as is, without checking isCompleted again.
        /// </summary>
        private bool? hasTalkToPlay;

        /// <summary>
        /// Set before the lookup runs, so setup is attempted only once, even when it ends with no
        /// talk.
        /// </summary>
        private bool isTalkContentInitialized;
        List<WarFieldCharacterTalkContentMasterEntry> talkContentMasters;

        public bool HasTalkToPlay
        {
            get
            {
                if( hasTalkToPlay != null ){
                    return hasTalkToPlay.Value;
                }
                if( isCompleted == true ){
                    hasTalkToPlay = false;
                    return hasTalkToPlay.Value;
                }
                if( isTalkContentInitialized == false ){                    
                    InitializeTalkContentMasters();
                }
                hasTalkToPlay = true;
                // A null content list covers every no-talk case: no matching mapping, a lost
                // random roll, or a talk ID with no content rows.
                if( talkContentMasters == null ){
                    hasTalkToPlay = false;
                }
                return hasTalkToPlay.Value;
            }
        }

        public void Initialize(List<IPlayer> players)
        {
            this.players = players;
        }

        /// <summary>
        /// Returns the distinct Bank values of the chosen talk's lines, or null when there is no
        /// talk. Unlike the other entry points, it does not check isCompleted.
        /// </summary>
        public HashSet<string> GetBankNameSet()
        {
            if( isTalkContentInitialized == false ){
                InitializeTalkContentMasters();
            }
            if( talkContentMasters == null ){
                return null;
            }
            HashSet<string> bankNameSet = new HashSet<string>();
            foreach( var contentMaster in talkContentMasters ){
                if( bankNameSet.Contains(contentMaster.Bank) == false ){
                    bankNameSet.Add(contentMaster.Bank);
                }
            }
            return bankNameSet;
        }

        /// <summary>
        /// Yields each content entry in play order. isCompleted is set only after the last entry
        /// has been yielded, so a caller that stops early leaves the talk playable again.
        /// </summary>
        public IEnumerator GetTalkContentIterator()
        {
            if( isCompleted == true ){
                yield break;
            }
            if( isTalkContentInitialized == false ){
                InitializeTalkContentMasters();
            }
            if( talkContentMasters == null ){
                yield break;
            }
            foreach( var contentMaster in talkContentMasters ){
                yield return contentMaster;
            }
            isCompleted = true;
        }

        private void InitializeTalkContentMasters()
        {
            isTalkContentInitialized = true;

            // A talk ID restored by LoadSaveData, or chosen earlier, skips the random selection so
            // the same talk is reused.
            if( talkID != null ){
                talkContentMasters = GetTalkContentMasterByTalkID(talkID.Value);
                return;
            }

            HashSet<uint> sourceCharacterIDSet = null;
            Dictionary<uint, HashSet<uint>> targetCharacterIDSetBySide = new Dictionary<uint, HashSet<uint>>();
            // Maps each player's side to the set of character IDs in its deck. Two players on the
            // same side make Dictionary.Add throw. The user side's set becomes the source for the
            // mapping lookup; with no user-side player it stays null.
            players.ForEach((IPlayer player) => {
                targetCharacterIDSetBySide.Add(player.Side, MakeCharacterIDSet(player));
                if( player.Side == WarFieldSide.User ){
                    sourceCharacterIDSet = targetCharacterIDSetBySide[player.Side];
                }
            });

            var mappingMaster = TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldCharacterTalkMappingMaster).ToString()) as WarFieldCharacterTalkMappingMaster;
            List<WarFieldCharacterTalkMappingMasterEntry> relatedMappingMaster = mappingMaster.FindAllByCharacterIDSet(sourceCharacterIDSet);
            if( relatedMappingMaster.Count == 0 ){
                talkContentMasters = null;
                return;
            }
            List<WarFieldCharacterTalkMappingMasterEntry> filteredMappingMaster = new List<WarFieldCharacterTalkMappingMasterEntry>();
            relatedMappingMaster.ForEach((WarFieldCharacterTalkMappingMasterEntry mappingMaster) => {
                uint targetCharacterID = mappingMaster.CharacterID;
                uint targetSide = mappingMaster.TargetSide;
                // For example, a mapping with CharacterID 7 and TargetSide 2 is kept only if a
                // player on side 2 has character 7 in one of its units.
                if( targetCharacterIDSetBySide.ContainsKey(targetSide) == true && targetCharacterIDSetBySide[targetSide].Contains(targetCharacterID) == true ){
                    filteredMappingMaster.Add(mappingMaster);
                }
            });
            if( filteredMappingMaster.Count == 0 ){
                talkContentMasters = null;
                return;
            }
            // When the roll loses, talkContentMasters stays null, so no talk is played.
            if( playRate < UnityEngine.Random.Range(0, 1f) ){
                return;
            }
            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // Count - 1 can be picked with equal chance.
            WarFieldCharacterTalkMappingMasterEntry mapping = filteredMappingMaster[UnityEngine.Random.Range(0, filteredMappingMaster.Count)];
            talkContentMasters = GetTalkContentMasterByTalkID(mapping.TalkID);
            if( talkContentMasters != null ){
                // talkID is remembered only when content exists, so save data records it only for
                // a playable talk.
                talkID = mapping.TalkID;
            }
        }

        private List<WarFieldCharacterTalkContentMasterEntry> GetTalkContentMasterByTalkID(uint talkID)
        {
            var contentMaster = TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldCharacterTalkContentMaster).ToString()) as WarFieldCharacterTalkContentMaster;
            Dictionary<uint, List<WarFieldCharacterTalkContentMasterEntry>> result = contentMaster.FindByTalkIDSet(new HashSet<uint>(){talkID});
            if( result.ContainsKey(talkID) == false ){
                return null;
            }
            result[talkID].Sort((WarFieldCharacterTalkContentMasterEntry a, WarFieldCharacterTalkContentMasterEntry b) => {
                // Orders the lines by ascending PlayOrder. The list inside the lookup result is
                // sorted in place and then returned.
                return (int)(a.PlayOrder - b.PlayOrder);
            });
            return result[talkID];
        }

        private HashSet<uint> MakeCharacterIDSet(IPlayer player)
        {
            HashSet<uint> characterIDSet = new HashSet<uint>();
            player.Deck.Units.ForEach((IUnit unit) => {
                unit.Characters.ForEach((ICharacter character) => {
                    if( characterIDSet.Contains(character.CharacterID) == false ){
                        characterIDSet.Add(character.CharacterID);
                    }
                });
            });
            return characterIDSet;
        }

        /// <summary>
        /// "IsCompleted" must be present, while "TalkID" is optional and its absence clears any
        /// chosen talk. Both values are parsed from ToString, so stored numbers or strings are
        /// accepted alike.
        /// </summary>
        public void LoadSaveData(Dictionary<string, object> saveData)
        {
            if( saveData.ContainsKey("TalkID") == true ){
                talkID = uint.Parse(saveData["TalkID"].ToString());
            }else{
                talkID = null;
            }
            isCompleted = bool.Parse(saveData["IsCompleted"].ToString());
        }

        /// <summary>
        /// TalkID is written only once a talk has been chosen, matching the optional handling in
        /// LoadSaveData.
        /// </summary>
        public virtual Dictionary<string, object> ToSaveData()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            if( talkID != null ){
                data.Add("TalkID", talkID.Value);
            }
            data.Add("IsCompleted", isCompleted);
            return data;
        }
    }
}
