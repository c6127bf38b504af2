namespace Landetix.Events
{
	/// <summary>
	/// The kind of an event. The SCHEME_* names are the same kinds as the trophy master names them:
	/// solo play is the NPC war field, multiplayer is Pvp and leagues are the rank match.
	/// </summary>
	public enum EventSchemeType : uint
	{
		NPCWarField = 1,
		Pvp = 2,
		RankMatch = 3,
		SCHEME_SOLO_PLAY = NPCWarField,
		SCHEME_MU_PLAY = Pvp,
		SCHEME_LEAGUES_PLAY = RankMatch
	}
}
