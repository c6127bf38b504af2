namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// The game's scenes. SceneSwitcher loads each by its name; the scene's root component is
	/// named after it (Title: TitleRoot; OpeningMovie: OpeningMovieSceneRoot).
	/// </summary>
	public enum Scenes
	{
		Title,
		Loading,
		OpeningMovie,
		OpeningTitleMovie,
		City,
		WorldScenario,
		EventScenario,
		ReinforcementScenario,
		WarField,
		WarFieldResult,
		NpcWarField,
		ChallengeWarField,
		Battle,
		Pvp,
		RankMatch,
		Gacha,
		DeckOrganize,
		CharacterOwnList,
		CharacterDictionary,
		CharacterEnhancement,
		CharacterEvolution,
		CharacterBanishment,
		CharacterTraitInheritance,
		CharacterTraitTransmission,
		Profile,
		AdventCalendar,
		FeaturedContent,
	}
}
