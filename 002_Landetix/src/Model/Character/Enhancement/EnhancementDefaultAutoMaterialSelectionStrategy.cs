/*
 * Recommends which of a user's characters to use as enhancement material. It drops protected,
 * Money-attribute and favorite characters, then orders the rest so the most expendable come first.
 */
using System.Collections.Generic;

namespace Landetix.Model.Character.Enhancement
{
    public class EnhancementDefaultAutoMaterialSelectionStrategy: IEnhancementAutoMaterialSelectionStrategy
    {
        public EnhancementDefaultAutoMaterialSelectionStrategy ()
        {
        }

        public IList<UserCharacterModel> GetRecommendedMaterials(IList<UserCharacterModel> candidates){

            var resultCandidates = new List<UserCharacterModel>();
            var detector = new FavoriteCharacterDetectionModel();

            // An empty candidate list gives an empty result; the input list itself is never
            // modified.
            foreach(var candidate in candidates){

                //hide protected mark
                if(candidate.IsProtected){
                    continue;
                }

                //hide has money attribute
                if(candidate.IsAttribute(CharacterAttributeModel.Types.Money)){
                    continue;
                }

                //hide favorite character
                if(detector.IsFavoriteCharacter(candidate)){
                    continue;
                }

                resultCandidates.Add(candidate);
            }

            // Material-attribute characters sort ahead of others. Ties fall through to lower
            // rarity, then lower experience, then earlier creation time. List.Sort is not stable,
            // so characters equal on every key may come back in any order.
            resultCandidates.Sort((UserCharacterModel a, UserCharacterModel b)=>{

                //a has material attribute
                if(a.IsAttribute(CharacterAttributeModel.Types.Material) && !b.IsAttribute(CharacterAttributeModel.Types.Material)){
                    return -1;
                }

                //b has material attribute
                if(!a.IsAttribute(CharacterAttributeModel.Types.Material) && b.IsAttribute(CharacterAttributeModel.Types.Material)){
                    return 1;
                }
                
                int result = 0;

                //low rarity
                result = a.Rarity.CompareTo(b.Rarity);
                if(result!=0){
                    return result;
                }
                
                //low exp
                result = a.CharacterExp.CompareTo(b.CharacterExp);
                if(result!=0){
                    return result;
                }
                
                //older first
                result = a.CreatedAt.CompareTo(b.CreatedAt);
                return result; //-1,0,1
            });
            
            return resultCandidates;
        }
    }
}
