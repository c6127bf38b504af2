/*
 * Chooses and plays back one scripted conversation for a war field, based on which characters sit
 * in the decks. Content is resolved lazily on the first call to HasTalkToPlay, GetBankNameSet or
 * GetTalkContentIterator. It comes either from a talk ID restored from save data or from a random
 * pick among talk mappings that match the players' characters. The iterator yields entries in play
 * order and marks the talk completed when enumeration ends, and save data carries the chosen ID
 * and that flag. Initialize or LoadSaveData must run before those calls, because resolved content
 * is never recomputed.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Character
{
    public class CharacterTalk : ModelBase
    {
        private List<IPlayer> players;
        private uint? talkID;
        private bool isCompleted;
        private bool? hasTalkToPlay;

        /// <summary>
        /// The first answer is cached in hasTalkToPlay and returned unchanged on later reads, even
        /// after the talk has been played; it is false once completed or when no content was
        /// resolved.
        /// </summary>
        public bool HasTalkToPlay
        {
            get
            {
                if (hasTalkToPlay != null)
                {
                    return (bool)hasTalkToPlay;
                }
                if (isCompleted)
                {
                    hasTalkToPlay = false;
                    return (bool)hasTalkToPlay;
                }
                if (!isTalkContentInitialized)
                {
                    InitializeTalkContentMasters();
                }
                hasTalkToPlay = true;
                if (talkContentMasters == null)
                {
                    hasTalkToPlay = false;
                }
                return (bool)hasTalkToPlay;
            }
        }

        /// <summary>
        /// With the value 1 the check in InitializeTalkContentMasters never skips, since Unity's
        /// float Random.Range returns at most 1.
        /// </summary>
        private float playRate = 1f; // 再生比率（再生するかどうかを決める値）

        public void Initialize(List<IPlayer> players)
        {
            this.players = players;
        }

        /// <summary>
        /// Returns the distinct Bank names of the resolved content, or null when there is none, so
        /// the caller can learn which banks the talk needs before playing it.
        /// </summary>
        public HashSet<string> GetBankNameSet()
        {
            if (!isTalkContentInitialized)
            {
                InitializeTalkContentMasters();
            }
            if (talkContentMasters == null)
            {
                return null;
            }

            HashSet<string> talkContentBankNameSet = new HashSet<string>();
            foreach (WarFieldCharacterTalkContentMasterEntry contentMaster in talkContentMasters)
            {
                if (!talkContentBankNameSet.Contains(contentMaster.Bank))
                {
                    talkContentBankNameSet.Add(contentMaster.Bank);
                }
            }
            return talkContentBankNameSet;
        }

        /// <summary>
        /// Entries come out in ascending PlayOrder. isCompleted is set only when the caller
        /// enumerates to the end, so stopping early leaves the talk playable again.
        /// </summary>
        public IEnumerator GetTalkContentIterator()
        {
            if (isCompleted)
            {
                yield break;
            }
            if (!isTalkContentInitialized)
            {
                InitializeTalkContentMasters();
            }
            if (talkContentMasters == null)
            {
                yield break;
            }
            foreach (WarFieldCharacterTalkContentMasterEntry contentMaster in talkContentMasters)
            {
                yield return contentMaster;
            }
            isCompleted = true;
        }

        #region セリフ再生に必要な設定初期化関連

        private bool isTalkContentInitialized;
        private List<WarFieldCharacterTalkContentMasterEntry> talkContentMasters;

        private void InitializeTalkContentMasters()
        {
            isTalkContentInitialized = true;
            List<IPlayer> players = this.players;
            // A talk ID restored from save data wins over random selection, so a reloaded battle
            // replays the same conversation.
            if (talkID != null)
            {
                talkContentMasters = GetTalkContentMasterByTalkID((uint)talkID);
                return;
            }

            // 各サイド別のプレイヤーが持つキャラクターIDのセットを生成する
            HashSet<uint> sourceCharacterIDSet = null;
            Dictionary<uint, HashSet<uint>> targetCharacterIDSetBySide = new Dictionary<uint, HashSet<uint>>();
            // Each player's Side is used as a dictionary key, so two players on the same side make
            // Add throw; the user side's set is also kept as the source for the mapping query.
            players.ForEach(delegate (IPlayer player)
            {
                targetCharacterIDSetBySide.Add(player.Side, MakeCharacterIDSet(player));
                if (player.Side == Side.User)
                {
                    sourceCharacterIDSet = targetCharacterIDSetBySide[player.Side];
                }
            });

            // キャラクターIDでマスターデータを絞込む
            WarFieldCharacterTalkMappingMaster master = HeapManager.Get(typeof(WarFieldCharacterTalkMappingMaster).ToString()) as WarFieldCharacterTalkMappingMaster;
            List<WarFieldCharacterTalkMappingMasterEntry> sourceMappingMasters = master.FindAllByCharacterIDSet(sourceCharacterIDSet);
            if (sourceMappingMasters.Count == 0)
            {
                talkContentMasters = null;
                return;
            }
            List<WarFieldCharacterTalkMappingMasterEntry> filteredMappingMaster = new List<WarFieldCharacterTalkMappingMasterEntry>();
            sourceMappingMasters.ForEach(delegate (WarFieldCharacterTalkMappingMasterEntry mappingMaster)
            {
                uint characterID = mappingMaster.CharacterID;
                uint targetSide = mappingMaster.TargetSide;
                // An entry is kept only when its CharacterID is also among the characters of the
                // player on its TargetSide; entries naming a side with no player are dropped.
                if (targetCharacterIDSetBySide.ContainsKey(targetSide) && targetCharacterIDSetBySide[targetSide].Contains(characterID))
                {
                    filteredMappingMaster.Add(mappingMaster);
                }
            });
            if (filteredMappingMaster.Count == 0)
            {
                talkContentMasters = null;
                return;
            }

            // 再生するかどうかをチェックする
            if (playRate < Random.Range(0f, 1f))
            {
                // Returning here leaves talkContentMasters null, so the talk is treated as having
                // nothing to play.
                return;
            }

            // 絞込んだマスターデータからランダムで1つを選ぶ
            WarFieldCharacterTalkMappingMasterEntry selectedMappingMaster = filteredMappingMaster[Random.Range(0, filteredMappingMaster.Count)];

            // talkID is stored only when content was found for it, so the saved ID names a talk
            // that had entries.
            talkContentMasters = GetTalkContentMasterByTalkID(selectedMappingMaster.TalkID);
            if (talkContentMasters != null)
            {
                talkID = selectedMappingMaster.TalkID;
            }
        }

        private List<WarFieldCharacterTalkContentMasterEntry> GetTalkContentMasterByTalkID(uint talkID)
        {
            WarFieldCharacterTalkContentMaster master = HeapManager.Get(typeof(WarFieldCharacterTalkContentMaster).ToString()) as WarFieldCharacterTalkContentMaster;
            Dictionary<uint, List<WarFieldCharacterTalkContentMasterEntry>> contentMasters = master.FindByTalkIDSet(new HashSet<uint> { talkID });
            // An ID with no content entries yields null, which callers treat as no talk.
            if (!contentMasters.ContainsKey(talkID))
            {
                return null;
            }
            // Sorts the list in place by PlayOrder ascending, so entries with PlayOrder 1, 3, 2
            // play as 1, 2, 3.
            contentMasters[talkID].Sort((WarFieldCharacterTalkContentMasterEntry a, WarFieldCharacterTalkContentMasterEntry b) => (int)(a.PlayOrder - b.PlayOrder));
            return contentMasters[talkID];
        }

        private HashSet<uint> MakeCharacterIDSet(IPlayer player)
        {
            HashSet<uint> characterIDSet = new HashSet<uint>();
            // Collects each distinct character ID across every unit of the player's deck.
            player.Deck.Units.ForEach(delegate (IUnit unit)
            {
                unit.Characters.ForEach(delegate (ICharacter character)
                {
                    if (!characterIDSet.Contains(character.CharacterID))
                    {
                        characterIDSet.Add(character.CharacterID);
                    }
                });
            });
            return characterIDSet;
        }
        #endregion

        #region セーブデータ関連
        /// <summary>
        /// TalkID is parsed from its string form. IsCompleted must be present, or the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public void LoadSaveData(Dictionary<string, object> saveData)
        {
            if (saveData.ContainsKey("TalkID"))
            {
                talkID = uint.Parse(saveData["TalkID"].ToString());
            }
            else
            {
                talkID = null;
            }
            isCompleted = bool.Parse(saveData["IsCompleted"].ToString());
        }

        /// <summary>
        /// Omits TalkID when no talk has been chosen, which LoadSaveData reads back as null.
        /// </summary>
        public virtual Dictionary<string, object> ToSaveData()
        {
            Dictionary<string, object> saveData = new Dictionary<string, object>();
            if (talkID != null)
            {
                saveData.Add("TalkID", talkID);
            }
            saveData.Add("IsCompleted", isCompleted);
            return saveData;
        }
        #endregion
    }
}
