/*
 * Strategy that picks recommended banishment targets out of a candidate character list.
 */
namespace Landetix.Model.Character.Banishment
{
	using System.Collections.Generic;
	
	public interface IBanishmentAutoTargetSelectionStrategy
	{
		IList<UserCharacterModel> GetRecommendedTarget(IList<UserCharacterModel> candidates);
	}
}
