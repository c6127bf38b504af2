
namespace Landetix.GameComponent.Message
{
    /// <summary>
    /// メールボックスの最新状態を取得
    /// </summary>
    /// <param name='success'>
    /// 成功したらtrue
    /// </param>
    public delegate void SyncMailboxCallback(bool success);
}
