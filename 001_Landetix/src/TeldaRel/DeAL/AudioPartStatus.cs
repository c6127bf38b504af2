namespace TeldaRel.DeAL
{
    /// <summary>
    /// Where a part of the audio (the project, a bank) stands. READY (also named Loaded), ERROR,
    /// BrokenData and DISABLE do not change any more by themselves: they are the eternal statuses.
    /// </summary>
    public enum AudioPartStatus
    {
        Loading,
        READY,
        Loaded = READY,
        WillBeRemoved,
        Removed,
        ERROR,
        BrokenData,
        DISABLE,
    }
}
