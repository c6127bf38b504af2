/*
 * Rank match tutorial kinds; only VisitHowToPlay, value 1, exists.
 */
namespace Landetix.Model.RankMatch
{
	public enum RmcTutorialType
	{
		VisitHowToPlay = 1,
	}
}
