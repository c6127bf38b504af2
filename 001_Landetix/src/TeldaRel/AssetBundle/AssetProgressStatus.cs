namespace TeldaRel.AssetBundle
{
    /// <summary> Where an asset update stands. </summary>
    public enum AssetProgressStatus
    {
        NONE,
        CHECKING,
        DOWNLOADING,
        SAVING,
        DONE,
        ERROR,
    }
}
