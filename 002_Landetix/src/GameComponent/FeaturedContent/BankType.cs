using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.FeaturedContent
{
	/// <summary>
	/// The voice a featured character plays: its value is the voice situation that DeALAudio.PlayVoice takes.
	/// </summary>
	public enum BankType
	{
		APPEARANCE = PlayVoiceSituations.GachaCharacterAppear,
		PROMOTE = PlayVoiceSituations.EvolutionResult,
	}
}
