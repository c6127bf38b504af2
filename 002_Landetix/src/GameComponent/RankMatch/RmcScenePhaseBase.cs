/*
 * Base class for phase components. The state machine finds a phase by its serialized phaseName and
 * calls OnBegin and OnFinish with the name of the neighbouring phase; both methods do nothing
 * unless overridden.
 */
using UnityEngine;

namespace Landetix.GameComponent.RankMatch {
    /// <summary>
    /// ゲームコンポーネントのステートマシンのフェイズスクリプトの基底クラス
    /// </summary>
    public abstract class RmcScenePhaseBase : GameBehaviour {
        [SerializeField]
        string phaseName = "default";


        public string PhaseName { get { return phaseName; } }

        public virtual void OnBegin(string prevPhase) {
        }

        public virtual void OnFinish(string nextPhase) {
        }
    }
}
