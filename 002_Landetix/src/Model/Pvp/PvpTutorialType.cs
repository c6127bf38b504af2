/*
 * PvP tutorial kinds; only VisitHowToPlay, value 1, exists.
 */
namespace Landetix.Model.Pvp
{
	public enum PvpTutorialType
	{
		VisitHowToPlay = 1,
	}
}
