
namespace Landetix.GameComponent.Message
{
    /// <summary>
    /// お役立ち情報の最終更新時刻同期
    /// </summary>
    public delegate void SyncInformationTimeCallback(long latestInformationTime);
}
