namespace TeldaRel
{
    /// <summary>
    /// A singleton that has work to finish before SingletonManager destroys it (closing its
    /// dialogs, ...).
    /// </summary>
    public interface IDestroyPrepareable
    {
        /// <summary> The order of the preparations: the lowest first. </summary>
        int PrepareDestroyPriority { get; }

        /// <summary> True: a reboot of the game leaves this singleton in place. </summary>
        bool IsIgnoredReBootDestroy { get; }

        IWaitObject PrepareDestroy(bool isReboot);
    }
}
