/*
 * Attaches event special-feature components to PvP characters. Initialize stores the event ID from
 * the user event scheme data, and must run before BuildSpecialFeature. For each character in the
 * unit, BuildSpecialFeature queries special-feature models for that event and character ID. When
 * any exist, it adds a PvpSpecialFeature component to the character's game object, initialised
 * with the first model.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Character;
using Landetix.Events.Common.UserEventData;

namespace Landetix.GameComponent.Pvp.Model
{
    /// <summary>
    /// Pvp special feature builder.
    /// </summary>
    public class PvpEventSpecialFeatureBuilder : GameBehaviour, IPvpSpecialFeatureBuilder
    {
        public PvpEventSpecialFeatureBuilder()
        {
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        /// <param name="pvpUserEventSchemeDataModel">Pvp user event scheme data model.</param>
        public void Initialize(PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel)
        {
            eventID = pvpUserEventSchemeDataModel.EventID;
        }
        int eventID;

        /// <summary>
        /// 特殊スキルを構築する。
        /// </summary>
        /// <param name="unit">Unit.</param>
        public void BuildSpecialFeature(IPvpUnit unit)
        {
            List<IPvpCharacter> characters = unit.Characters;
            // The single-event list is built once and reused for every character.
            List<int> eventIDs = new List<int>() { eventID };
            SpecialFeaturedCharacterBuilder specialFeaturedCharacterBuilder = new SpecialFeaturedCharacterBuilder();
            characters.ForEach(character =>
                {
                    // Queries one character at a time, so each result belongs to exactly this
                    // character.
                    List<uint> characterIDs = new List<uint>() { character.CharacterID };
                    IList<SpecialFeatureCharacterModel> specialFeatureCharacterModel = specialFeaturedCharacterBuilder.BuildByEventIdsAndCharacterIds(eventIDs, characterIDs);

                    if (specialFeatureCharacterModel.Count > 0)
                    {
                        // The component goes on the character's own game object, reached through
                        // the PvpCharacter cast; only the first model returned is used.
                        PvpSpecialFeature specialFeature = ((character as PvpCharacter).gameObject.AddComponent<PvpSpecialFeature>());
                        specialFeature.Initialize(character, specialFeatureCharacterModel[0]);
                    }
                });
        }
    }
}
