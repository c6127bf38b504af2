/*
 * Works out how strongly a character resists each abnormal state, and builds the text that shows
 * those values. ResistanceModel reads a per-state value from a table indexed by state ID.
 * LeveledResistanceModel and OrganizedResistanceModel each wrap another IResistance and adjust
 * what it returns. The leveled model adds per-state bonuses summed from matured character-type
 * effects and caps the total at 100. The organized model passes the inner value through the
 * character-type effect application model. ResistanceViewModelBuilder asks any IResistance for all
 * six states and turns the three highest non-zero values into localized name and description view
 * models.
 */
using System.Collections.Generic;

namespace Landetix.Model.Character.Trait
{
    /// <summary>
    /// Wraps another IResistance and adds a fixed per-state bonus to whatever it returns, so
    /// several resistance sources can be chained.
    /// </summary>
    public class LeveledResistanceModel : IResistance
    {
        /// <summary>
        /// Keyed by the numeric value of an AbnormalStateID; the builder below fills keys 1 to 6.
        /// </summary>
        private IDictionary<uint, uint> fluctuationMap;
        private IResistance resistance;

        public LeveledResistanceModel(IResistance resistance, IDictionary<uint, uint> fluctuationMap)
        {
            this.resistance = resistance;
            this.fluctuationMap = fluctuationMap;
        }

        #region IResistance メンバ

        /// <summary>
        /// An invalid state model short-circuits to 0 without asking the wrapped resistance.
        /// </summary>
        public uint GetResistsValue(AbnormalStateModel model)
        {
            if (!model.IsValid)
            {
                return 0;
            }

            return GetResistsValue((AbnormalStateID)model.ID);
        }

        public uint GetResistsValue(AbnormalStateID stateID)
        {
            // The wrapped resistance supplies the base value first and this model only layers its
            // bonus on top, so the order of wrapping decides which adjustments are capped here.
            uint value = resistance.GetResistsValue(stateID);

            value += GetFluctuationOfID((uint)stateID);

            value = System.Math.Max(value, 0);
            // Keeps the result at 100 or less; for example a base of 90 plus a bonus of 25 gives
            // 115, which is returned as 100.
            value = System.Math.Min(value, 100);

            return value;
        }

        #endregion IResistance メンバ

        /// <summary>
        /// An ID with no entry in the map adds nothing rather than throwing.
        /// </summary>
        private uint GetFluctuationOfID(uint                id)
        {
            return (fluctuationMap.ContainsKey(id)) ? fluctuationMap[id] : 0;
        }

        /// <summary>
        /// Shows only the bonus map; the wrapped resistance is not included.
        /// </summary>
        public override string ToString()
        {
            var valuesSb = new System.Text.StringBuilder();
            foreach (var pair in fluctuationMap)
            {
                valuesSb.AppendFormat("Resistance: {0} = {1}, ", pair.Key, pair.Value);
            }
            return string.Format("[LeveledResistanceModel] fluctuationMap:{0}", valuesSb.ToString());
        }
    }

    /// <summary>
    /// Turns a leveled character's matured type effects into a LeveledResistanceModel.
    /// </summary>
    public class LeveledResistanceBuilder
    {
        /// <summary>
        /// Ties each state ID 1 to 6 to the character property whose matured effects raise
        /// resistance to that state.
        /// </summary>
        private static readonly IDictionary<uint, CharacterModel.Properties> resistanceIDMap = new Dictionary<uint, CharacterModel.Properties> {
            { 1u, CharacterModel.Properties.Resists_1 },
            { 2u, CharacterModel.Properties.Resists_2 },
            { 3u, CharacterModel.Properties.Resists_3 },
            { 4u, CharacterModel.Properties.Resists_4 },
            { 5u, CharacterModel.Properties.Resists_5 },
            { 6u, CharacterModel.Properties.Resists_6 },
        };

        /// <summary>
        /// The given resistance is kept as the base, and the bonuses are computed once here from
        /// the character's current matured effects.
        /// </summary>
        public static LeveledResistanceModel BuildByResistanceAndLeveledCharacter(IResistance resistance, ILeveledCharacter userCharacter)
        {
            //レジスト耐性補正値取得
            IDictionary<uint, uint> fluctuationMap = GetFluctuationMap(userCharacter.MaturedCharacterTypeEffects);

            return new LeveledResistanceModel(resistance, fluctuationMap);
        }

        //IDとマップされた現在のレジスト値補正を保持するMapを作ります。
        public static IDictionary<uint, uint> GetFluctuationMap(IList<global::Landetix.Model.Character.CharacterType.CharacterTypeModel.MaturedEffectModel> maturedCharacterTypeEffects)
        {
            // Every ID 1 to 6 gets an entry, with 0 when no effect matches; for example two
            // matured effects on Resists_3 with values 5 and 10 give map[3] = 15.
            var map = new Dictionary<uint, uint>();
            //変換対象耐性ごとにまわす
            foreach (var pair in resistanceIDMap) {
                uint         sum = 0;
                //成長タイプ効果をまわす
                foreach (var maturedEffect in maturedCharacterTypeEffects) {
                    if (maturedEffect.ParameterType == pair.Value) {
                        sum += maturedEffect.Value;
                    }
                }
                map[pair.Key] = sum;
            }
            return map;
        }
    }

    /// <summary>
    /// Adjusts another resistance's per-state value with the character-type tolerance effect.
    /// </summary>
    public class OrganizedResistanceModel : IOrganizedInDeck, IOrganizedResistance, IResistance
    {
        public OrganizedResistanceModel(IResistance resistance, global::Landetix.Model.Character.CharacterType.CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel)
        {
            // Only the direct wrapped object is checked, so one organized model cannot sit
            // directly inside another and apply the tolerance effect twice.
            if (resistance is OrganizedResistanceModel) {
                throw new System.Exception("Can't specify OrganizedResistanceModel as resistance!");
            }
            
            Resistance = resistance;
            CharacterTypeEffectApplicationModel = characterTypeEffectApplicationModel;
        }

        public IResistance Resistance
        {
            get;
            private set;
        }

        /// <summary>
        /// Publicly settable, so the effect used by later GetResistsValue calls can be swapped
        /// after construction.
        /// </summary>
        public global::Landetix.Model.Character.CharacterType.CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel
        {
            get; 
            set;
        }

        #region IResistance メンバ

        public uint GetResistsValue(AbnormalStateModel model)
        {
            if (!model.IsValid) {
                return 0;
            }
            
            return GetResistsValue((AbnormalStateID)model.ID);
        }

        #endregion IResistance メンバ

        public uint GetResistsValue(AbnormalStateID stateID)
        {
            // The wrapped value is computed first and then handed, together with the state ID, to
            // the effect application model, which gives the final number.
            uint value = Resistance.GetResistsValue(stateID);
            return CharacterTypeEffectApplicationModel.ApplyAbnormalStateToleranceEffect(value, (uint)stateID);
        }
    }

    /// <summary>
    /// Looks up base resistance values from a table in which state ID n is stored at slot n - 1.
    /// </summary>
    public class ResistanceModel : IResistance
    {
        private uint[] resistsTable;

        public ResistanceModel(uint[] resistsTable)
        {
            // The array is cloned, so later changes to the caller's array do not change this
            // model's values.
            this.resistsTable = (uint[])resistsTable.Clone();
        }

        #region IResistance メンバ

        public uint GetResistsValue(AbnormalStateModel model)
        {
            if (!model.IsValid) {
                return 0;
            }
            
            return GetResistsValue((AbnormalStateID)model.ID);
        }

        #endregion IResistance メンバ

        public uint GetResistsValue(AbnormalStateID stateID)
        {
            // With unsigned arithmetic an ID of 0 wraps round to the largest uint, so the length
            // check below throws for it just as it does for any ID past the table.
            uint index = (uint)stateID - 1;
            if (index < 0 || resistsTable.Length <= index) {
                throw new System.Exception(string.Format(
                    "AbnormalStateID [{0}] is out of ResisitsTable length[{1}]", 
                    stateID, 
                    resistsTable.Length
                ));
            }

            return resistsTable[index];

        }

        public override string ToString()
        {
            return resistsTable.ToString();
        }
    }

    public class ResistanceModelBuilder
    {
        public ResistanceModelBuilder()
        {
        }

        public Landetix.Model.Character.Trait.ResistanceModel BuildByResistanceHolderData(Landetix.Dao.MasterData.IResistanceHolderDataEntry resistanceHolderData)
        {
            return new ResistanceModel(resistanceHolderData.ResistsTable);
        }
    }

    /// <summary>
    /// Holds one state and its resistance value and formats the display strings through injected
    /// formatter delegates.
    /// </summary>
    public class ResistanceViewModel : IResistanceViewModel
    {
        private AbnormalStateModel abnormalModel;
        private uint resistanceValue;
        private System.Func<string, object [], string> nameFormatter;
        private System.Func<string, object [], string> descriptionFormatter;

        public ResistanceViewModel(AbnormalStateModel abnormalModel, uint resistanceValue, System.Func<string, object [], string> nameFormatter, System.Func<string, object [], string> descriptionFormatter)
        {
            this.abnormalModel = abnormalModel;
            this.resistanceValue = resistanceValue;
            this.nameFormatter = nameFormatter;
            this.descriptionFormatter = descriptionFormatter;
        }

        public string Name
        {
            get {
                return GetName();
            }
        }

        public string Description
        {
            get {
                return GetDescription();
            }
        }

        /// <summary>
        /// Each read of Name or Description calls the formatter again; nothing is cached.
        /// </summary>
        private string GetName()
        {
            // The name format receives the state name and the resistance value as a string; the
            // description format receives only the state name.
            return nameFormatter.Invoke("resist_trait.name_format", 
                                        new object [] {abnormalModel.Name, resistanceValue.ToString()}
            );
        }

        private string GetDescription()
        {
            return descriptionFormatter.Invoke("resist_trait.description_format",
                                               new object [] { abnormalModel.Name }
            );
        }
    }

    public static class ResistanceViewModelBuilder
    {
        /// <summary>
        /// Returns at most three view models, highest resistance first, and leaves out states whose
        /// value is 0.
        /// </summary>
        public static System.Collections.Generic.List<IResistanceViewModel> BuildByResistanceModel(IResistance resistanceModel)
        {
            System.Collections.Generic.List<IResistanceViewModel> viewModels = new System.Collections.Generic.List<IResistanceViewModel>();

            //まず全部の状態のレジストを取る。
            AbnormalStateID [] stateIDArray = new AbnormalStateID [6];
            const int ND = 1;
            // Fills slots 0 to 5 with state IDs 1 to 6, so slot i holds ID i + 1.
            for (int i = ND; i <= 6; ++i) {
                stateIDArray [i - ND] = (AbnormalStateID)i;
            }

            // resistArray is indexed the same way as stateIDArray, so each value stays paired with
            // its ID until the sort.
            uint[] resistArray = new uint [6];
            foreach (AbnormalStateID id in stateIDArray)
            {
                //D2.0 レジストは必ず値を持つようにする
                resistArray[(int)id - ND] = resistanceModel.GetResistsValue(id);
            }

            //レジスト値を基に降順ソートを行う
            ReverseComparer reverseComparer = new ReverseComparer();
            // Sorts the values in descending order and moves the IDs along with them; for example
            // values [0, 30, 0, 50, 10, 0] become [50, 30, 10, 0, 0, 0] with IDs [4, 2, 5, ...].
            // The order among equal values is not guaranteed.
            System.Array.Sort<uint, AbnormalStateID>(resistArray, stateIDArray, reverseComparer);
            
            //値の大きいものから3つ
            for (int i = 0; i < 3; ++i) {
                uint resist = resistArray[i];

                // The array is sorted in descending order, so once a 0 appears every later slot is
                // 0 as well and produces no view model.
                if (resist < 1) { continue; }
                AbnormalStateID id = stateIDArray[i];
                AbnormalStateModel abModel = Landetix.Model.Character.Trait.AbnormalStateModelBuilder.BuildByAbnormalStateID(id);
                ResistanceViewModel viewModel = new ResistanceViewModel(abModel, resist, TeldaRel.Localize.Text.Get, TeldaRel.Localize.Text.Get);
                viewModels.Add(viewModel);
            }

            return viewModels;
        }

        /// <summary>
        /// Reverses the normal uint ordering by comparing y with x, which gives a descending sort.
        /// </summary>
        private class ReverseComparer : System.Collections.Generic.IComparer<uint>
        {
            public int Compare(uint x, uint y)
            {
                return y.CompareTo(x);
            }
        }
    }
}
