/*
 * Holds a character's innate and inherited traits and splits them by type into one passive skill,
 * a list of killers and a list of battle parameters. TraitModelBuilder turns trait ID lists into
 * ITrait objects, first asking TraitUtil for each ID's type and then calling the matching builder.
 * It skips ID 0 and drops traits that are not valid. The constructor requires at most one passive
 * skill among all traits. If none is given, it substitutes the invalid placeholder passive skill,
 * so PassiveSkill is never null afterwards.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.Trait
{
    public class TraitModel
    {
        private List<ITrait> innateTraits;
        private List<ITrait> inheritedTraits;

        /// <summary>
        /// Innate traits are processed before inherited ones, so Killers and BattleParameters keep
        /// that order.
        /// </summary>
        public TraitModel(List<ITrait> innateTraits, List<ITrait> inheritedTraits)
        {
            // The lists are stored by reference and not copied, so the caller should not change
            // them afterwards; the public getters hand out copies.
            this.innateTraits = innateTraits;
            this.inheritedTraits = inheritedTraits;

            Killers = new List<TraitKiller>();
            BattleParameters = new List<TraitBattleParameter>();


            var allTraits = new List<ITrait>();
            allTraits.AddRange(innateTraits);
            allTraits.AddRange(inheritedTraits);
            foreach(var trait in allTraits){
                switch (trait.TraitType){
                    case TraitType.PassiveSkill:
                        // A second passive skill, whether innate or inherited, throws instead of
                        // replacing the first one.
                        if (PassiveSkill != null)
                        { throw new System.Exception("Character can own only one TraitPassiveSkill!"); }
                        PassiveSkill = trait as TraitPassiveSkill;
                        break;
                    case TraitType.Killer:
                        Killers.Add(trait as TraitKiller);
                        break;
                    case TraitType.BattleParameter:
                        BattleParameters.Add(trait as TraitBattleParameter);
                        break;
                    default:
                        // Any TraitType other than the three handled here throws, so a new trait
                        // type needs a case both here and in BuildTraitsByTraitIDs.
                        throw new System.ArgumentException(string.Format("Unhandled TraitType:{0}!", trait.TraitType));
                }
            }
            if (PassiveSkill == null) {
                //パッシブスキルが無いと、当然だが、バトルが正常に遂行できない
                //Characterを生成する前にValidateしておくのが当然だが、
                //もしもこの処理を通ってしまった場合は、空のパッシブスキルを生成し
                //バトルがエラーして止まらないようにする
                PassiveSkill = Landetix.Model.Character.Trait.TraitPassiveSkillBuilder.BuildInvalidPassiveSkill();
            }
        }

        public TraitPassiveSkill PassiveSkill { get; protected set; }

        public System.Collections.Generic.List<TraitKiller> Killers { get; protected set; }
        
        public System.Collections.Generic.List<TraitBattleParameter> BattleParameters { get; protected set; }

        public List<ITrait> InnateTraits
        {
            get{
                // Returns a copy each time, so callers cannot change the stored list through it.
                return new List<ITrait>(innateTraits);
            }
        }

        public List<ITrait> InheritedTraits
        {
            get{
                return new List<ITrait>(inheritedTraits);
            }
        }

        public List<uint> InnateTraitIDs
        {
            get{
                var traitIDs = new List<uint>();
                // A null or empty list gives an empty ID list rather than null.
                if (innateTraits == null || innateTraits.Count == 0) { return traitIDs; }

                foreach (var trait in innateTraits) {
                    traitIDs.Add(trait.ID);
                }

                return traitIDs;
            }
         }

        public List<uint> InheritedTraitIDs
        {
            get{
                var traitIDs = new List<uint>();
                if (inheritedTraits == null || inheritedTraits.Count == 0) { return traitIDs; }

                foreach (var trait in inheritedTraits) {
                    traitIDs.Add(trait.ID);
                }

                return traitIDs;
            }
         }

        //isPowerUpのキャラクター相手なら特殊能力無効とか、BattleArmsの際は常に使ってくるとか、そういう場合は
        //TraitModelのHasTraitを使う。
        public bool HasTrait(uint id)
        {
            // Searches innate traits first and then inherited ones; each side copies its list
            // through the property before searching.
            return (0 <= InnateTraits.FindIndex((ITrait trait) => { 
                return trait.ID == id;
            })) 
            || (0 <= InheritedTraits.FindIndex((ITrait trait) => { 
                return trait.ID == id;
            }))
            ;
        }

        /// <summary>
        /// Empty or null trait lists are printed as "[]".
        /// </summary>
        public override string ToString()
        {
            var innateStr = "[]";
            if (innateTraits != null && innateTraits.Count > 0) {
                var innateTraitStrs = new List<string>();
                innateTraits.ForEach((ITrait trait) => {
                    innateTraitStrs.Add(trait.ToString());
                });
                innateStr = string.Format("[{0}]", string.Join(", ", innateTraitStrs.ToArray()));
            }

            var inheritedStr = "[]";
            if (inheritedTraits != null && inheritedTraits.Count > 0) {
                var innateTraitStrs = new List<string>();
                inheritedTraits.ForEach((ITrait trait) => {
                    innateTraitStrs.Add(trait.ToString());
                });
                inheritedStr = string.Format("[{0}]", string.Join(", ", innateTraitStrs.ToArray()));
            }

            return string.Format("[TraitModel: innateTraits={0}, inheritedTraits={1}]", innateStr, inheritedStr);
        }
    }

    public static class TraitModelBuilder
    {
        /// <summary>
        /// The holder's trait IDs are all treated as innate; the inherited list is always empty
        /// here.
        /// </summary>
        public static TraitModel BuildByTraitHolderData(ITraitHolderDataEntry traitHolderData)
        {
            return BuildByTraitIDs(traitHolderData.TraitIDs, new System.Collections.Generic.List<uint>());
        }

        public static TraitModel BuildByTraitIDs(IList<uint> innateTraitIds, IList<uint> inheritedTraitIds)
        {
            var innateTraits = BuildTraitsByTraitIDs(innateTraitIds);
            var inheritedTraits = BuildTraitsByTraitIDs(inheritedTraitIds);
            return new TraitModel(innateTraits, inheritedTraits);
        }

        /// <summary>
        /// The output keeps the input order; for example IDs [0, 12, 40] give at most two traits,
        /// because 0 is skipped and any trait whose entry is not valid is dropped.
        /// </summary>
        public static List<ITrait> BuildTraitsByTraitIDs(IList<uint> traitIds)
        {
            var traits = new List<ITrait>();
            foreach(uint id in traitIds) {
                if (id == 0) {continue;}

                // The trait type is derived from the ID alone, and that type chooses the master
                // that is looked up.
                TraitType type = TraitUtil.GetTraitTypeByTraitID(id);
                ITrait trait = null;
                switch (type) {
                    case TraitType.PassiveSkill:
                        trait = TraitPassiveSkillBuilder.BuildByTraitID(id);
                        break;
                    case TraitType.Killer:
                        trait = TraitKillerBuilder.BuildByTraitID(id);
                        break;
                    case TraitType.BattleParameter:
                        trait = TraitBattleParameterBuilder.BuildByTraitID(id);
                        break;
                    default:
                        throw new System.ArgumentException(string.Format("Unhandled TraitType:{0}!", type));
                }

                // The killer and passive-skill builders can return traits backed by the
                // invalid-data entry, so invalid traits are filtered out here.
                if (!trait.IsValid) {continue;}

                traits.Add(trait);
            }
            return traits;
        }

        /// <summary>
        /// Builds exactly one trait or throws; ID 0 and IDs whose trait is not valid both end in
        /// MasterNotFoundException.
        /// </summary>
        public static ITrait BuildTraitByTraitID(uint traitID)
        {
            var tempList = new List<uint>();
            tempList.Add(traitID);
            var traitList = TraitModelBuilder.BuildTraitsByTraitIDs(tempList);
            if (traitList.Count == 0)
            {
                tempList = new List<uint>();
                tempList.Add(traitID);
                throw new Landetix.Exceptions.MasterNotFoundException(tempList);
            }

            return traitList[0];
        }

    }
}
