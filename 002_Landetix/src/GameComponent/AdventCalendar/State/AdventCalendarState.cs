namespace Landetix.GameComponent.AdventCalendar.State
{
    /// <summary>
    /// The states of the advent calendar screen; each has one IState component registered under it.
    /// </summary>
    public enum AdventCalendarState
    {
        Open,
        ShowHelpFirst,
        ShowGuideToday,
        PlayCutsceneOpening,
        PlayCutsceneToday,
        WaitInput,
        ShowHelp,
        ShowAreaPopup,
        PlayCutscene,
        GoToOtherScene,
    }
}
