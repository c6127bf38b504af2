/*
 * Shows the evolution tree panel as a popup. It starts invisible, fills the tree, and plays its
 * Open animation behind a touch guard. It then registers itself with the back history so the back
 * key closes it. Closing plays the Close animation and destroys the panel, while a scene jump from
 * the tree drops the history entry and forwards the JumpScene event.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.CharacterDetail
{
    using TeldaRel.Scene;
    using Model.Character;
    using Common;

    /// <summary>
    ///     進化ツリーコントローラ
    /// </summary>
    public class EvolutionPanelController : GameBehaviour, IBackKeyAcceptable
    {
        #region inspector
        [SerializeField]
        private EvolutionTreeController treeController;

        [SerializeField]
        private UIWidget widget;
        #endregion

        private const string TouchGuardKey = "CharacterDetail.EvolutionPanel.OnClose";

        public event System.Action JumpScene = () => {};
        private Animation anim;

        #region Unity event methods
        private void Awake()
        {
            // Kept at zero alpha until the Open animation has finished, so the panel does not show
            // before it opens.
            widget.alpha = 0.0f;
        }
        #endregion

        #region public methods
        public void Initialize( IUserCharacter characterModel )
        {
            // Initialize must run before Fadein or ToClose, since both play this Animation.
            anim = GetComponent< Animation >();
            
            Debug.Log( "EvolutionPanelController:Initialize:" + characterModel.Name );
            treeController.Initialize( characterModel );
            treeController.JumpScene += OnJumpScene;
            
            // タッチガードを開始
            TouchGuardManager.Guard( TouchGuardKey );

            // 開く
            StartCoroutine( Fadein() );
        }

        private IEnumerator Fadein()
        {
            // Waits one frame before playing Open.
            yield return 0;

            anim.Play( "Open" );

            while( anim.isPlaying ) 
                yield return 0;

            // Setting alpha and calling MarkAsChanged leave the panel visible once Open ends; only
            // then is it pushed to the history, so the back key can reach Back.
            widget.alpha = 1.0f;
            widget.MarkAsChanged();

            // 戻る
            HistoryManager.PushBackableElem( this );
            
            // タッチガードを解除
            TouchGuardManager.Unguard( TouchGuardKey );

            yield return 0;
        }

        public void Back()
        {
            OnClose();
        }
        #endregion

        #region action method
        /// <summary>
        /// 終了時に呼ばれる。
        /// </summary>
        public void OnJumpScene()
        {
            // 戻る禁止
            HistoryManager.PopBackableElem();
            
            // Forwards the tree's jump to this panel's subscribers after the history entry has
            // been removed.
            JumpScene();
        }

        /// <summary>
        /// キャラ詳細に戻る。
        /// </summary>
        public void OnClose()
        {
            Debug.Log( "EvolutionPanelController:Close" );

            // タッチガードを開始
            TouchGuardManager.Guard( TouchGuardKey );
            
            // 戻る禁止
            HistoryManager.PopBackableElem();

            // The history entry is popped before the Close animation starts, so back input cannot
            // trigger a second close; the guard is released and the object destroyed when Close
            // finishes.
            StartCoroutine( ToClose() );
        }

        /// <summary>
        /// 進化ボタンが押された時ここに来る
        /// </summary>
        public void OnJumpToEvolution()
        {
            Debug.Log( "EvolutionPanelController:JumpToEvolution" );
            treeController.OnJumpToEvolution();
        }
        #endregion

        #region private methods
        private IEnumerator ToClose()
        {
            // 閉じる
            anim.Play( "Close" );

            while( anim.isPlaying ) yield return 0;

            // 戻す
            TouchGuardManager.Unguard( TouchGuardKey );

            GameObject.Destroy( this.gameObject );
        }
        #endregion
    }
}
