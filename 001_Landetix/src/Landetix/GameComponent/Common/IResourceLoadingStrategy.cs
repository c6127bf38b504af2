namespace Landetix.GameComponent.Common
{
    /// <summary>
    /// Decides for each path whether a load may happen, and receives the path and duration of each
    /// load.
    /// </summary>
    public interface IResourceLoadingStrategy
    {
        /// <summary>
        /// 指定した場所がロードしてよい場所であるかを判定する
        /// </summary>
        bool IsQualifiedToLoad (string path);

        /// <summary>
        /// ロードした場所、時間を計測結果として記録する
        /// </summary>
        void LoadedResource (string path, float time);

        /// <summary>
        /// ロード状態を更新する
        /// </summary>
        void Updated ();
    }
}
