/*
 * Builds the opponent GameObjects for a PvP event, either from opponent models or from the
 * dictionaries held in the event scheme data. Each opponent becomes a root object with a child
 * "Unit". The unit holds one child per character, and the root also carries components for the
 * opponent data, special features, name, rating grade and skill gauge weights. On the model path,
 * the lineup comes from deck 1 unit 1 or, if that has no main character, from an automatic pick of
 * up to five characters. An opponent that yields no main character is skipped and written to the
 * blacklist DAO. Initialize should run first so that those entries carry the event ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using Landetix.Model;
using Landetix.Dao;
using Landetix.Dao.PlayerData;
using Landetix.Events.Common.UserEventData;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;
using Landetix.Events.Common.UserEventResultData;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Model.City;
using static Landetix.Model.City.CityModel;
using Landetix.Model.Pvp;

namespace Landetix.GameComponent.Pvp.Model
{
    public class PvpEventOpponentsBuilder : GameBehaviour
    {
        /// <summary>
        /// Upper bound on characters picked automatically when an opponent has no usable deck, so
        /// automatic slots run from 1 to at most 5.
        /// </summary>
        private readonly byte maxSlotID = 5;
        /// <summary>
        /// Read by AddToBlackUserListData; it stays 0 until Initialize sets it.
        /// </summary>
        public uint eventID { get; private set; }

        public void Initialize(int eventID)
        {
            // Under the default unchecked conversion, a negative argument wraps to a large
            // unsigned value.
            this.eventID = (uint)eventID;
        }

        public void BuildOpponents(GameObject rootGameObject, List<PvpOpponentModel> opponentModels, PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel, PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel, IPvpUserStatus pvpUserStatus, Action<List<GameObject>> callback)
        {
            // The coroutine reaches no yield before its end, so all building and the callback
            // finish inside this StartCoroutine call, before it returns.
            StartCoroutine(BuildOpponentsRoutine(rootGameObject, opponentModels, pvpUserEventSchemeDataModel, pvpUserEventResultSchemeDataModel, pvpUserStatus, callback));
        }

        private IEnumerator BuildOpponentsRoutine(GameObject rootGameObject, List<PvpOpponentModel> opponentModels, PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel, PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel, IPvpUserStatus pvpUserStatus, Action<List<GameObject>> callback)
        {
            List<GameObject> opponentGOs = new List<GameObject>();
            // Advances only for opponents that were built, so names run Opponent_0, Opponent_1 and
            // so on without gaps; if the second of three models is rejected, the third becomes
            // Opponent_1.
            int index = 0;
            opponentModels.ForEach(opponent =>
            {
                GameObject opponentGO = this.BuildOpponent(rootGameObject, index, opponent, pvpUserEventSchemeDataModel, pvpUserEventResultSchemeDataModel, pvpUserStatus);
                if (opponentGO != null)
                {
                    opponentGOs.Add(opponentGO);
                    index++;
                }
                //skip build GameObject for invalid opponent
                else
                {
                    // A null result means the opponent had no user or no main character; it is
                    // recorded in the blacklist DAO and left out of the callback list.
                    AddToBlackUserListData(opponent);
                }
            });
            if (callback != null)
            {
                // Receives only the built objects, which may be an empty list if every model was
                // rejected.
                callback(opponentGOs);
            }
            yield break;
        }

        private GameObject BuildOpponent(GameObject rootGameObject, int index, PvpOpponentModel opponent, PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel, PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel, IPvpUserStatus pvpUserStatus)
        {
            if (opponent.User == null)
            {
                Debug.LogWarning("Skip building GameObject for invalid opponent. UserID:" + opponent.ID);
                return null;
            }

            // Unit
            byte unitID;

            var opponentCharacters = new List<PvpOpponentCharacter>();
            // unitID always comes back as 1, and it is used for the unit whichever branch below
            // fills the characters.
            List<UserDeckCharacterDataEntry> userDeckCharacters = SelectUserDeckCharacters(out unitID, opponent);
            var isValidDeck = false;

            // An empty selection means deck 1 unit 1 had no slot-1 entry, so characters are picked
            // automatically instead.
            if (userDeckCharacters.Count == 0)
            {
                byte slotID = 1;
                var userCharacters = SelectUserCharacters(opponent);
                if (userCharacters.Count > 0)
                {
                    isValidDeck = true;
                }
                userCharacters.ForEach(userCharacter =>
                {
                    // Automatic picks get consecutive slots from 1 in the returned order, with
                    // unit 0; three picks fill slots 1, 2 and 3, so any pick at all fills the main
                    // slot.
                    var opponentCharacter = new PvpOpponentCharacter(userCharacter, 0, slotID);
                    opponentCharacters.Add(opponentCharacter);
                    slotID++;
                });
            }
            else
            {
                var userCharacterIDSet = new HashSet<uint>();
                userDeckCharacters.ForEach(userDeckCharacter =>
                {
                    userCharacterIDSet.Add(userDeckCharacter.UserCharacterID);
                });
                // Deck path: resolves each deck entry's user character ID to one of the opponent's
                // owned characters.
                List<UserCharacterDataEntry> userCharacters = opponent.UserCharacters.FindAll(userCharacter => userCharacterIDSet.Contains(userCharacter.ID));
                var userCharacterByID = new Dictionary<uint, UserCharacterDataEntry>();
                userCharacters.ForEach(userCharacter =>
                {
                    // Dictionary.Add throws ArgumentException if two owned characters share an ID,
                    // because the owned list is not deduplicated here.
                    userCharacterByID.Add(userCharacter.ID, userCharacter);
                });
                userDeckCharacters.ForEach(userDeckCharacter =>
                {
                    // Deck entries whose character is not owned are dropped, so the deck counts as
                    // valid only if the slot-1 character is actually found.
                    if (userCharacterByID.ContainsKey(userDeckCharacter.UserCharacterID))
                    {
                        var userCharacter = userCharacterByID[userDeckCharacter.UserCharacterID];
                        var opponentCharacter = new PvpOpponentCharacter(userCharacter, userDeckCharacter.UnitID, userDeckCharacter.SlotID);
                        if (opponentCharacter.SlotID == 1)
                        {
                            isValidDeck = true;
                        }
                        opponentCharacters.Add(opponentCharacter);
                    }
                });
            }
            if (!isValidDeck)
            {
                Debug.LogWarning("Skip building GameObject for invalid opponent. Main character slot is empty. UserID:" + opponent.ID);
                return null;
            }

            // Root GameObject構築
            var opponentGO = new GameObject();
            opponentGO.transform.parent = rootGameObject.transform;
            opponentGO.name = string.Format("Opponent_{0}", index);

            // Unit構築
            var unitGO = new GameObject();
            unitGO.transform.parent = opponentGO.transform;
            unitGO.name = "Unit";

            var characterGOs = new List<GameObject>();
            var cityParams = opponent.CityParams;
            // Attribute IDs 2 to 5 map to the city's spear, horse, bow and gun power-up params; a
            // character with any other attribute is initialized with null.
            var cityPowerUpParamsByAttribute = new Dictionary<uint, PowerUpParams>
            {
                { 2u, cityParams.SpearParams },
                { 3u, cityParams.HorseParams },
                { 4u, cityParams.BowParams },
                { 5u, cityParams.GunParams },
            };
            opponentCharacters.ForEach(opponentCharacter =>
            {
                var characterGO = new GameObject();
                characterGO.transform.parent = unitGO.transform;
                characterGO.name = string.Format("Character_{0}", opponentCharacter.SlotID);
                var character = characterGO.AddComponent<PvpCharacter>();
                PowerUpParams? cityPowerUpParams = null;
                if (cityPowerUpParamsByAttribute.ContainsKey(opponentCharacter.AttributeID))
                {
                    cityPowerUpParams = cityPowerUpParamsByAttribute[opponentCharacter.AttributeID];
                }
                character.Initialize(opponentCharacter, cityPowerUpParams);
                characterGOs.Add(characterGO);
            });
            // The unit is added after every character object exists and receives their
            // PvpCharacter components in list order, along with unitID.
            var unit = unitGO.AddComponent<PvpUnit>();
            var characters = new List<IPvpCharacter>();
            characterGOs.ForEach(go =>
            {
                characters.Add(go.GetComponent<PvpCharacter>());
            });
            unit.Initialize(unitID, characters);

            // PvpEventOpponent構築
            var pvpEventOpponent = opponentGO.AddComponent<PvpEventOpponent>();
            // The opponent takes its event ID from the scheme data, not from this builder's
            // eventID field.
            pvpEventOpponent.Initialize(pvpUserEventSchemeDataModel.EventID, index, opponent.ID, opponent.User.Rank, opponent.InternalRating, opponent.Rating, opponent.RatingGrade, opponent.OwnerInternalRating, opponent.OwnerRating, pvpUserStatus);

            // 特殊効果適用
            var specialFeatureBuilder = opponentGO.AddComponent<PvpEventSpecialFeatureBuilder>();
            specialFeatureBuilder.Initialize(pvpUserEventSchemeDataModel);
            // Special features are applied to the unit only after it has been initialized with its
            // characters.
            specialFeatureBuilder.BuildSpecialFeature(unit);

            // ユーザー名
            var pvpUserName = opponentGO.AddComponent<PvpUserName>();
            pvpUserName.Initialize(opponent.User.Name);

            // ユーザー段位
            var pvpEventOpponentUserRating = opponentGO.AddComponent<PvpEventOpponentUserRating>();
            pvpEventOpponentUserRating.Initialize(opponent.Rating, opponent.RatingGrade);

            // スキルゲージ
            var pvpSkillGaugeWeights = opponentGO.AddComponent<PvpSkillGaugeWeights>();
            pvpSkillGaugeWeights.Initialize(opponent.OwnerSkillGaugeWeights, opponent.SkillGaugeWeights);

            return opponentGO;
        }

        private List<UserDeckCharacterDataEntry> SelectUserDeckCharacters(out byte outUnitID, PvpOpponentModel opponent)
        {
            byte deckID = 1;
            byte unitID = 1;
            // Keeps only entries in deck 1, unit 1, and drops those whose user character ID is 0.
            var userDeckCharacters = opponent.UserDeckCharacters.FindAll(userDeckCharacter =>
            {
                return (userDeckCharacter.DeckID == deckID)
                       && (userDeckCharacter.UnitID == unitID)
                       && (userDeckCharacter.UserCharacterID != 0u);
            });
            // The main character slot is filled only by a slot-1 entry with a character in deck 1
            // unit 1, that is, by a slot-1 entry among those selected.
            bool isMainCharacterSlotEmpty = !userDeckCharacters.Exists(userDeckCharacter => userDeckCharacter.SlotID == 1);
            // If no slot-1 entry survives the filter, the whole selection is discarded, which
            // makes the caller fall back to automatic picking.
            if (isMainCharacterSlotEmpty)
            {
                userDeckCharacters = new List<UserDeckCharacterDataEntry>();
            }
            // Always reports unit 1, even when the returned list is empty.
            outUnitID = unitID;
            return userDeckCharacters;
        }

        private List<IUserCharacterDataEntry> SelectUserCharacters(PvpOpponentModel opponent)
        {
            // Keeps the first entry per ID, so a repeated ID cannot make Add throw here.
            var userCharacterMap = new Dictionary<uint, UserCharacterDataEntry>();
            var opponentCharacters = new List<PvpOpponentCharacter>();
            var validAttributeSet = new HashSet<uint>
            {
                2u,
                3u,
                4u,
                5u,
            };
            opponent.UserCharacters.ForEach( userCharacter =>
            {
                if (!userCharacterMap.ContainsKey(userCharacter.ID))
                {
                    userCharacterMap.Add(userCharacter.ID, userCharacter);
                }

                var opponentCharacter = new PvpOpponentCharacter(userCharacter, 0, 0);
                // Only characters with attribute 2 to 5 are eligible for an automatic slot.
                if (validAttributeSet.Contains(opponentCharacter.AttributeID))
                {
                    opponentCharacters.Add(opponentCharacter);
                }
            });
            // Orders by rarity descending, then by Exp descending; List.Sort is not stable, so
            // characters tied on both may come out in any order.
            opponentCharacters.Sort((a, b) =>
            {
                int diff = (int)(b.Rarity - a.Rarity);
                if (diff!=0)
                {
                    return diff;
                }
                return (int)(b.Exp - a.Exp);
            });
            List<PvpOpponentCharacter> uniqueOpponentCharacters = new List<PvpOpponentCharacter>();
            var jobIDSet = new HashSet<uint>();
            // Because the list is sorted first, the entry kept for each JobID is the
            // highest-rarity one, with the highest Exp among those, so each job fills at most one
            // slot.
            opponentCharacters.ForEach(opponentCharacter =>
            {
                if (!jobIDSet.Contains(opponentCharacter.JobID))
                {
                    uniqueOpponentCharacters.Add(opponentCharacter);
                    jobIDSet.Add(opponentCharacter.JobID);
                }
            });
            List<IUserCharacterDataEntry> userCharacters = new List<IUserCharacterDataEntry>();
            // Eight eligible characters spread over six jobs give six unique ones, trimmed here to
            // the first five; three unique ones are all kept; none gives an empty list, and the
            // caller then rejects the opponent.
            var slotCount = Math.Min(maxSlotID, uniqueOpponentCharacters.Count);
            var validUniqueOpponentCharacters = uniqueOpponentCharacters.GetRange(0, slotCount);
            validUniqueOpponentCharacters.ForEach(opponentCharacter =>
            {
                // Maps each pick back to its stored user character entry through the wrapper's ID.
                userCharacters.Add(userCharacterMap[opponentCharacter.ID]);
            });
            return userCharacters;
        }

        /// <summary>
        /// Dictionary path: builds one object for each entry in the scheme's Opponents list, with
        /// no filtering, and returns them in that list's order.
        /// </summary>
        public List<GameObject> BuildOpponents(GameObject rootGameObject, PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel, PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel)
        {
            List<Dictionary<string, object>> opponents = pvpUserEventSchemeDataModel.Opponents;

            List<GameObject> opponentGOs = new List<GameObject>();
            opponents.ForEach(opponentDict =>
            {
                GameObject opponentGO = this.BuildOpponent(rootGameObject, opponentDict, pvpUserEventSchemeDataModel.PlayerSkillGaugeWeights, pvpUserEventSchemeDataModel.OpponentSkillGaugeWeights, pvpUserEventSchemeDataModel, pvpUserEventResultSchemeDataModel);
                opponentGOs.Add(opponentGO);
            });

            return opponentGOs;
        }

        public GameObject BuildLastOpponent(GameObject rootGameObject, PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel, PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel)
        {
            Dictionary<string, object> opponentDict = pvpUserEventSchemeDataModel.LastOpponent;
            // Returns null when the scheme data holds no last opponent.
            if (opponentDict == null)
            {
                return null;
            }

            GameObject opponentGO = this.BuildOpponent(rootGameObject, opponentDict, pvpUserEventSchemeDataModel.LastPlayerSkillGaugeWeights, pvpUserEventSchemeDataModel.LastOpponentSkillGaugeWeights, pvpUserEventSchemeDataModel, pvpUserEventResultSchemeDataModel);
            // The marker component and the fixed name override the Opponent_{n} name that
            // BuildOpponent gave the object.
            opponentGO.AddComponent<PvpEventLastOpponent>();
            opponentGO.name = "LastOpponent";

            return opponentGO;
        }

        private GameObject BuildOpponent(GameObject rootGameObject, Dictionary<string, object> opponentDict, List<object> playerSkillGaugeWeightObjects, List<object> opponentSkillGaugeWeightObjects, PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel, PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel)
        {
            // Root GameObject構築
            GameObject opponentGO = new GameObject();
            opponentGO.transform.parent = rootGameObject.transform;


            // Unit構築
            GameObject unitGO = new GameObject();
            unitGO.transform.parent = opponentGO.transform;
            unitGO.name = "Unit";

            // The dictionary must hold the keys Unit (with Characters), Opponent, UserName and
            // OpponentUserRating; a missing key throws KeyNotFoundException, and a value of
            // another type becomes null through the as casts.
            Dictionary<string, object> unitDict = opponentDict["Unit"] as Dictionary<string, object>;

            //Characters
            List<object> characterObjects = unitDict["Characters"] as List<object>;

            var characterGOs = new List<GameObject>();
            characterObjects.ForEach(characterObj =>
            {
                Dictionary<string, object> characterDict = characterObj as Dictionary<string, object>;

                // PvpCharcter構築
                var characterGO = new GameObject();
                characterGO.transform.parent = unitGO.transform;
                PvpCharacter pvpCharacter = characterGO.AddComponent<PvpCharacter>();
                pvpCharacter.Initialize(characterDict);
                // Named after Initialize because the slot ID is read from the initialized
                // character.
                characterGO.name = string.Format("Character_{0}", pvpCharacter.SlotID);
                characterGOs.Add(characterGO);
            });

            PvpUnit pvpUnit = unitGO.AddComponent<PvpUnit>();
            var characters = new List<IPvpCharacter>();
            characterGOs.ForEach(go =>
            {
                characters.Add(go.GetComponent<PvpCharacter>());
            });
            pvpUnit.Initialize(opponentDict["Unit"] as Dictionary<string, object>, characters);

            // PvpEventOpponent構築
            PvpEventOpponent pvpEventOpponent = opponentGO.AddComponent<PvpEventOpponent>();
            pvpEventOpponent.Initialize(opponentDict["Opponent"] as Dictionary<string, object>);

            // 特殊効果適用
            PvpEventSpecialFeatureBuilder specialFeatureBuilder = opponentGO.AddComponent<PvpEventSpecialFeatureBuilder>();
            specialFeatureBuilder.Initialize(pvpUserEventSchemeDataModel);

            // As on the model path, special features are applied once the unit holds its
            // characters.
            specialFeatureBuilder.BuildSpecialFeature(pvpUnit);


            // ユーザー名
            PvpUserName pvpUserName = opponentGO.AddComponent<PvpUserName>();
            pvpUserName.Initialize(opponentDict["UserName"] as Dictionary<string, object>);
            
            // ユーザー段位
            PvpEventOpponentUserRating pvpEventOpponentUserRating = opponentGO.AddComponent<PvpEventOpponentUserRating>();
            pvpEventOpponentUserRating.Initialize(opponentDict["OpponentUserRating"] as Dictionary<string, object>);

            PvpSkillGaugeWeights pvpSkillGaugeWeights = opponentGO.AddComponent<PvpSkillGaugeWeights>();
            pvpSkillGaugeWeights.Initialize(playerSkillGaugeWeightObjects, opponentSkillGaugeWeightObjects);
            // Named last because the index is read from the opponent component after its
            // Initialize has run.
            opponentGO.name = string.Format("Opponent_{0}", pvpEventOpponent.Index);

            return opponentGO;
        }

        /// <summary>
        /// ゲストユーザー取得不可情報をDBに上書き保存
        /// </summary>
        public void AddToBlackUserListData(PvpOpponentModel model)
        {
            // Records per event and player; eventID is the value given to Initialize.
            var userBlackListData = TeldaRel.Transaction.Dao.GetInstance<UserBlackListData>();
            var entry = default(UserBlackListDataEntry);
            // An unseen player for this event gets a new entry with the model's update time; an
            // existing entry is found and reset with that time instead, both passing 0 as the last
            // argument.
            if (!userBlackListData.IsCurrentContainsPlayer(eventID, model.ID))
            {
                entry = new UserBlackListDataEntry(model.ID, model.UpdateTime, eventID, 0);
                userBlackListData.InsertEntry(entry);
            }
            else
            {
                entry = userBlackListData.FindByEventUserData(eventID, model.ID);
                entry.ResetStatus(model.UpdateTime, 0);
            }
        }
    }
}
