/*
 * Bundles a serialize job with an action for the loading screen. The constructor stores both into
 * properties with private setters, so they cannot change after construction.
 */
namespace Landetix.SceneRoot
{
    using System;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent.Common;
    using Landetix.GameComponent.Common.UI;
    using Landetix.GameComponent.WarField.Model;
    using Landetix.Model;
    using Landetix.Model.WarFieldResult;
    using Landetix.Library;
    using TeldaRel;
    using TeldaRel.Transaction;

    /// <summary>
    /// Load画面に渡すパラメータのクラス
    /// </summary>
    public class LoadingSceneParam
    {
        public LoadingSceneParam(SerializeJob serializeJob, Action viewGameSceneAction)
        {
            Job = serializeJob;
            ViewGameSceneAction = viewGameSceneAction;
        }

        public SerializeJob Job { get; private set; }
        public Action ViewGameSceneAction { get; private set; }
    }
}
