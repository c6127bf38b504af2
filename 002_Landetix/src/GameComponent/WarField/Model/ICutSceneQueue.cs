using Landetix.Dao.MasterData;
using Landetix.Model.CutScene;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model {
    /// <summary>
    ///     カットシーンのキューインターフェイス
    /// </summary>
    public interface ICutSceneQueue {
        /// <summary>
        ///     カットシーンをキューに入れる。
        /// </summary>
        void Enqueue(ICutScene cutScene);

        /// <summary>
        ///     カットシーンのリストをキューに入れる。
        /// </summary>
        void Enqueue(List<ICutScene> cutScenes);

        /// <summary>
        ///     指定したイベントが使うカットシーンをキューに入れる。
        /// </summary>
        void Enqueue(WarFieldEventMasterEntry warFieldEventMaster);

        /// <summary>
        ///     指定したイベントが使うカットシーンのリストをキューに入れる。
        /// </summary>
        void Enqueue(List<WarFieldEventMasterEntry> warFieldEventMasters);

        /// <summary>
        ///     カットシーンを取り出す。
        /// </summary>
        ICutScene Dequeue();

        /// <summary>
        ///     全てのキューを再生する。
        /// </summary>
        IEnumerator PlayAll();
    }
}
