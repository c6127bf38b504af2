/*
 * Shows a dimmed full-screen dialog whose child button, or the back key, cancels the current
 * player's pending skill. Start hooks the first child ButtonController and finds the child
 * Animation. Initialize supplies the war field and the UI root; both must have run before the
 * dialog is shown or closed. The show and hide coroutines play fade clips and copy
 * AlphaAnimationHelper.Value into the widget alpha every frame while the clip plays.
 */
using UnityEngine;
using System;
using System.Collections;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Controller
{
    
    /// <summary>
    /// スキル対象ユニットダイアログコントローラー
    /// </summary>
    public class SkillTargetUnitDialogController : FullScreenDialogController
    {
        private Animation anim;
        
        private IWarField warField;
        
        private UIRootController uiRootController;
        
        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Start()
        {
            base.Start();
            
            // The first ButtonController among the children; its click hook is removed again on
            // destroy.
            ButtonController buttonController = base.GetComponentInChildren<ButtonController>();
            buttonController.Click += this.OnClickClose;
            this.destroy += delegate
            {
                buttonController.Click -= this.OnClickClose;
            };
            
            this.anim = base.GetComponentInChildren<Animation>();
        }
        
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(WarFieldController warFieldController)
        {
            this.warField = warFieldController.WarField;
            this.uiRootController = warFieldController.UIRootController;
        }
        
        /// <summary>
        /// 戻る
        /// </summary>
        public override void Back()
        {
            this.OnClickClose();
        }
        
        /// <summary>
        /// クローズクリック
        /// </summary>
        private void OnClickClose()
        {
            // Ignored while input is locked. The dimmer goes away at once, while input is locked
            // and the skill cancelled only after the hide animation ends.
            if (this.UIRootController.IsInputLocked)
            {
                return;
            }
            
            this.uiRootController.HideDimmer();
            
            Action onHidden = delegate
            {
                this.UIRootController.LockInput();
                
                this.warField.GetCurrentPlayer().CancelSkill();
            };
            this.Hide(onHidden);
        }
        
        /// <summary>
        /// 開く
        /// </summary>
        protected override IEnumerator PlayShow()
        {
            this.uiRootController.ShowDimmer();
            
            this.anim.Play("ModalFadeIn");
            this.RemoveOffset();
            // Alpha starts at 0 so the widget stays transparent for the frame that passes before
            // the clip is polled.
            this.UIWidget.alpha = 0.0f;
            
            yield return null;
            
            while (this.anim.isPlaying)
            {
                this.UIWidget.alpha = AlphaAnimationHelper.Value;
                yield return null;
            }
            
            // One last copy after the clip stops, so the widget keeps the clip's final value.
            this.UIWidget.alpha = AlphaAnimationHelper.Value;
        }
        
        /// <summary>
        /// 閉じる
        /// </summary>
        protected override IEnumerator PlayHide()
        {
            this.anim.Play("ModalFadeOut");
            
            yield return null;
            
            while (this.anim.isPlaying)
            {
                this.UIWidget.alpha = AlphaAnimationHelper.Value;
                yield return null;
            }
            
            // Set to 0 instead of copied, so the hidden dialog ends fully transparent before the
            // offset is reset.
            this.UIWidget.alpha = 0.0f;
            this.ResetOffset();
        }
    }
}
