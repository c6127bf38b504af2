/*
 * Strategy that picks recommended enhancement materials out of a candidate character list.
 */
namespace Landetix.Model.Character.Enhancement
{
	using System.Collections.Generic;
	
	public interface IEnhancementAutoMaterialSelectionStrategy
	{
		IList<UserCharacterModel> GetRecommendedMaterials(IList<UserCharacterModel> candidates);
	}
}
