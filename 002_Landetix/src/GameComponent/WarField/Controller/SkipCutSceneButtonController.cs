/*
 * Lets a button or the back key skip a playing cut scene once per arming. Initialize wires the
 * child button to Skip, and Reset arms it. Skip fades the cut scene object out over about 0.133
 * seconds and then tells the CutSceneController to finish, with no argument. Setting AcceptBackKey
 * pushes this object onto HistoryManager's back-key stack, or removes it, only when the value
 * actually changes.
 */
using UnityEngine;

using TeldaRel.Scene;

using Landetix.GameComponent.CutScene.Controller;

namespace Landetix.GameComponent.WarField.Controller
{
    /// <summary>
    /// カットシーンスキップコントローラ
    /// </summary>
    public class SkipCutSceneButtonController : GameBehaviour, IBackKeyAcceptable
    {
        CutSceneController cutSceneController;
        ButtonController buttonController;
        
        /// <summary>
        /// Starts false, so Reset must run before the first skip takes effect. Skip clears it, so
        /// repeated taps or back presses during the fade do nothing.
        /// </summary>
        bool canSkip;
        
        private bool _acceptBackKey = false;
        /// <summary>
        /// アクセプトバックキー
        /// </summary>
        /// <value>The accept back key.</value>
        public bool AcceptBackKey
        {
            get{ return _acceptBackKey; }
            set
            {
                // Only a change from true to false removes the object, and only a change from
                // false to true pushes it. Setting the same value twice leaves HistoryManager
                // untouched, so this setter never pushes the object twice in a row.
                if (_acceptBackKey)
                {
                    if (value == false)
                    {
                        HistoryManager.RemoveBackableElem(this);
                    }
                }
                else
                {
                    if (value == true)
                    {
                        HistoryManager.PushBackableElem(this);
                    }
                }
                _acceptBackKey = value;
            }
        }
        
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cutSceneController">Cut scene controller.</param>
        public void Initialize(CutSceneController cutSceneController)
        {
            this.cutSceneController = cutSceneController;
            this.buttonController = GetComponentInChildren<ButtonController>();
            this.buttonController.Click += this.Skip;
        }
        
        public void Reset()
        {
            this.canSkip = true;
        }

        /// <summary>
        /// スキップ
        /// </summary>
        void Skip()
        {
            if (canSkip)
            {
                canSkip = false;
                // Fades the cut scene object to alpha 0 over 0.2 / 1.5 seconds; FinishPlay runs
                // only after the fade finishes.
                TweenAlpha alpha = TweenAlpha.Begin(this.cutSceneController.gameObject, 0.2f / 1.5f, 0);
                alpha.SetOnFinished(delegate
                {
                    cutSceneController.FinishPlay(null);
                });
            }
        }
        
        /// <summary>
        /// 戻る
        /// </summary>
        public void Back()
        {
            this.Skip();
        }
    }
}
