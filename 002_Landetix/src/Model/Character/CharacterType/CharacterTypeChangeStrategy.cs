/*
 * Works out which character types a user character may switch to, using the builder that turns
 * master data into type models. BaseCharacter must be set first: IsTypeChangable returns false
 * without it, while both list properties throw. Each list branches on a type's category
 * (Potential, Upper or Normal). It combines the Upper type named by a Potential type, the Normal
 * types from the builder, and the character's own or current type. PossibleCharacterTypes also
 * narrows its result to matured types while a maturing is unfinished, and a category outside the
 * three yields an empty list.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.CharacterType
{
    public class CharacterTypeChangeStrategy: ICharacterTypeChangeStrategy
    {
        private CharacterTypeBuilder characterTypeBuilder;
        public CharacterTypeChangeStrategy(CharacterTypeBuilder characterTypeBuilder){
            this.characterTypeBuilder = characterTypeBuilder;
        }

        public IUserCharacter BaseCharacter {
            get;
            set;
        }

        /// <summary>
        /// True once the current type has matured or at least one type ID is recorded as matured; a
        /// single matured entry is enough.
        /// </summary>
        public bool IsTypeChangable {
            get {
                if(BaseCharacter == null){
                    return false;
                }
                return BaseCharacter.IsCharacterTypeMatured || 1 <= BaseCharacter.MaturedCharacterTypeIDs.Count;
            }
        }

        /// <summary>
        /// Branches on the character's own type (CharacterTypeModel), not the current one.
        /// Potential gives its Upper type first and then the Normals; Upper and Normal give the
        /// Normals followed by the character's own type.
        /// </summary>
        public IList<CharacterTypeModel> PossiblePotentialCharacterTypes { 
            get {
                if(BaseCharacter == null){
                    throw new System.Exception("base character is null!");
                }

                var characterTypes = new List<CharacterTypeModel>();

                if(BaseCharacter.CharacterTypeModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Potential){

                    var upperCharacterTypeID = BaseCharacter.CharacterTypeModel.UpperCharacterTypeID;
                    
                    // A Potential type must name its Upper type, otherwise the list cannot be
                    // built, so this throws rather than return a partial list.
                    if(!upperCharacterTypeID.HasValue){
                        throw new System.Exception(string.Format("{0} does not have upper character type id!", BaseCharacter.CharacterTypeModel.Name));
                    }

                    characterTypes.Add(this.characterTypeBuilder.BuildByID(upperCharacterTypeID.Value));
                    var normalTypes = new List<CharacterTypeModel>(this.characterTypeBuilder.BuildNormals());
                    characterTypes.AddRange(normalTypes);
                }
                else if(BaseCharacter.CharacterTypeModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Upper){
                    var normalTypes = new List<CharacterTypeModel>(this.characterTypeBuilder.BuildNormals());
                    characterTypes.AddRange(normalTypes);
                    characterTypes.Add(BaseCharacter.CharacterTypeModel);
                }
                else if(BaseCharacter.CharacterTypeModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Normal){
                    var normalTypes = this.characterTypeBuilder.BuildNormals();
                    characterTypes.AddRange(normalTypes);
                    characterTypes.Add(BaseCharacter.CharacterTypeModel);
                }

                return characterTypes;
            }
        }

        /// <summary>
        /// Branches on the current type (CurrentCharacterTypeModel) first, and then, while that is
        /// Potential, on the character's own type.
        /// </summary>
        public IList<CharacterTypeModel> PossibleCharacterTypes {
            get {
                if(BaseCharacter == null){
                    throw new System.Exception("base character is null!");
                }

                var characterTypes = new List<CharacterTypeModel>();

                if(BaseCharacter.CurrentCharacterTypeModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Potential){

                    if(BaseCharacter.CharacterTypeModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Potential){
                        
                        var upperCharacterTypeID = BaseCharacter.CharacterTypeModel.UpperCharacterTypeID;
                        
                        if(!upperCharacterTypeID.HasValue){
                            throw new System.Exception(string.Format("{0} does not have upper character type id!", BaseCharacter.CharacterTypeModel.Name));
                        }

                        characterTypes.Add(this.characterTypeBuilder.BuildByID(upperCharacterTypeID.Value));

                        // Normals are offered only after the Upper type has matured; before that
                        // the list holds just the Upper type.
                        if(BaseCharacter.MaturedCharacterTypeIDs.Contains(upperCharacterTypeID.Value)){
                            var normalBoostTypes = new List<CharacterTypeModel>(this.characterTypeBuilder.BuildNormals());
                            characterTypes.AddRange(normalBoostTypes);
                        }
                        else {
                            this.characterTypeBuilder.BuildByID(BaseCharacter.CharacterTypeID);
                        }
                    }
                    else if(BaseCharacter.CharacterTypeModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Normal){
                        var normalTypes = new List<CharacterTypeModel>(this.characterTypeBuilder.BuildNormals());
                        characterTypes.AddRange(normalTypes);
                        characterTypes.Add(BaseCharacter.CharacterTypeModel);
                    }
                }
                else if(BaseCharacter.CurrentCharacterTypeModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Upper){
                    var normalTypes = new List<CharacterTypeModel>(this.characterTypeBuilder.BuildNormals());
                    characterTypes.AddRange(normalTypes);
                    characterTypes.Add(BaseCharacter.CurrentCharacterTypeModel);
                }
                else if(BaseCharacter.CurrentCharacterTypeModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Normal){
                    var normalTypes = this.characterTypeBuilder.BuildNormals();
                    characterTypes.AddRange(normalTypes);
                    characterTypes.Add(BaseCharacter.CurrentCharacterTypeModel);
                }

                // While the last type being matured is not yet in the matured set, only matured
                // types and that type remain. For example, with matured IDs {5}, last maturing ID
                // 7 and candidates 5, 7 and 9, the result keeps 5 and 7.
                if(!BaseCharacter.MaturedCharacterTypeIDs.Contains(BaseCharacter.LastMaturingCharacterTypeID)){
                    characterTypes = characterTypes.FindAll((characterType)=>{
                        return BaseCharacter.MaturedCharacterTypeIDs.Contains(characterType.ID) || characterType.ID == BaseCharacter.LastMaturingCharacterTypeID;
                    });
                }

                return characterTypes;
            }
        }
    }
}
