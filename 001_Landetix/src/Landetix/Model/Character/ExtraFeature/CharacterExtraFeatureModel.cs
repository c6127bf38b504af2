using System;
using System.Collections.Generic;
using System.Linq;

namespace Landetix.Model.Character.ExtraFeature
{
    /// <summary>
    /// A character's extra features (gender, killer type, hair, role, battles, places, era and
    /// others) and how they meet a list of wanted features: Initialize takes the wanted list,
    /// BuildByList works out which of them the character has, and HasMatchesAny / HasMatchesAll
    /// read the result.
    /// </summary>
    public class CharacterExtraFeatureModel : ICharacterExtraFeatureModel
    {
        private readonly List<uint> wantedFeatures = new List<uint>();
        private readonly List<uint> matchedFeatures = new List<uint>();

        public CharacterExtraFeatureModel(uint id, uint characterID, List<uint> genderList, List<uint> characterKillerTypeList,
            List<uint> characterHairTypeList, List<uint> roleTypeList, List<uint> battleFieldTypeList,
            List<uint> battledPlaceTypeList, List<uint> eraTypeList, List<uint> extraFeatureList)
        {
            ID = id;
            CharacterID = characterID;
            GenderList = genderList ?? new List<uint>();
            CharacterKillerTypeList = characterKillerTypeList ?? new List<uint>();
            CharacterHairTypeList = characterHairTypeList ?? new List<uint>();
            RoleTypeList = roleTypeList ?? new List<uint>();
            BattleFieldTypeList = battleFieldTypeList ?? new List<uint>();
            BattledPlaceTypeList = battledPlaceTypeList ?? new List<uint>();
            EraTypeList = eraTypeList ?? new List<uint>();
            ExtraFeatureList = extraFeatureList ?? new List<uint>();
        }

        public uint ID { get; private set; }
        public uint CharacterID { get; private set; }
        public List<uint> GenderList { get; private set; }
        public List<uint> CharacterKillerTypeList { get; private set; }
        public List<uint> CharacterHairTypeList { get; private set; }
        public List<uint> RoleTypeList { get; private set; }
        public List<uint> BattleFieldTypeList { get; private set; }
        public List<uint> BattledPlaceTypeList { get; private set; }
        public List<uint> EraTypeList { get; private set; }
        public List<uint> ExtraFeatureList { get; private set; }

        /// <summary>
        /// The first gender listed, or Unknown when none is.
        /// </summary>
        public GenderType CharacterGenderType
        {
            get { return GenderList.Count > 0 ? (GenderType)GenderList[0] : GenderType.Unknown; }
        }

        /// <summary>
        /// Every feature the character has, whatever its kind.
        /// </summary>
        private IEnumerable<uint> AllFeatures
        {
            get
            {
                return GenderList.Concat(CharacterKillerTypeList).Concat(CharacterHairTypeList).Concat(RoleTypeList)
                    .Concat(BattleFieldTypeList).Concat(BattledPlaceTypeList).Concat(EraTypeList).Concat(ExtraFeatureList);
            }
        }

        public void ClearAll()
        {
            wantedFeatures.Clear();
            matchedFeatures.Clear();
        }

        /// <summary>
        /// Takes the wanted features; empty entries are skipped.
        /// </summary>
        public void Initialize(IList<uint?> extraFeatureList)
        {
            if (extraFeatureList == null) { return; }
            wantedFeatures.AddRange(extraFeatureList.Where(feature => feature.HasValue).Select(feature => feature.Value));
        }

        public void BuildByList(Action callback = null)
        {
            matchedFeatures.Clear();
            HashSet<uint> features = new HashSet<uint>(AllFeatures);
            matchedFeatures.AddRange(wantedFeatures.Where(features.Contains).Distinct());
            if (callback != null) { callback(); }
        }

        public bool HasMatchesAny()
        {
            return matchedFeatures.Count > 0;
        }

        /// <summary>
        /// False when nothing is wanted.
        /// </summary>
        public bool HasMatchesAll()
        {
            return wantedFeatures.Count > 0 && wantedFeatures.Distinct().Count() == matchedFeatures.Count;
        }
    }
}
