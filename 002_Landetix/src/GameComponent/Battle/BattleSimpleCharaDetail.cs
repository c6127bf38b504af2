/*
 * Shows a battle character's status in a dialog built on GameDialogBase. Initialize must run
 * first: it caches the transform and Animation, makes the widget transparent and deactivates the
 * object. OpenSimpleCharaDetail reactivates the object, fills the status controller, resets the
 * pose and plays the open effect. Close plays the close effect and deactivates the object only
 * when that effect finishes.
 */
namespace Landetix.GameComponent.Battle
{
    using Landetix.GameComponent.Common.UI;
    using Landetix.Model.Battle;
    using UnityEngine;

    public class BattleSimpleCharaDetail : GameDialogBase
    {
        [SerializeField]
        private BattleCharacterStatusController characterStatusController;
        
        private Transform cachedTransform;
        private Animation cachedAnimation;
        private bool isOpenAnimeFinished = false;

        public void Initialize()
        {
            this.cachedTransform = transform;
            // Cached only here, and OpenSimpleCharaDetail relies on it, so Initialize must be
            // called before the dialog is opened.
            this.cachedAnimation = GetComponent<Animation>();
            base.IsOpen = false;
            
            var widget = GetComponent<UIWidget>();
            widget.alpha = 0;
            
            gameObject.SetActive(false);
            isOpenAnimeFinished = false;
            
            this.characterStatusController.Initialize();
        }
        
        public void OpenSimpleCharaDetail(IBattleChara chara)
        {
            gameObject.SetActive(true);
            
            this.characterStatusController.UpdateDisplay(chara);

            // Position and rotation are reset before the open effect, so every opening starts from
            // the same pose.
            this.cachedTransform.localPosition = Vector3.zero;
            this.cachedTransform.rotation = Quaternion.identity;

            // Any animation still running is stopped before the open effect starts.
            if (this.cachedAnimation.isPlaying)
            {
                this.cachedAnimation.Stop();
            }

            base.IsOpen = true;

            // The open effect plays only while the flag is false. Close resets the flag, so
            // opening again while the dialog is still open does not replay the effect.
            if (!this.isOpenAnimeFinished)
            {
                base.OpenEffect(() => this.isOpenAnimeFinished = true);
            }

            PlaySEOnOpen();
        }

        public override void Open()
        {
            throw new System.Exception("Do not call Open of BattleSkillHelpWindow! Use OpenSkillHelpWindow instead.");
        }

        public override void Close()
        {
            if (!base.IsOpen)
            {
                return;
            }

            base.IsOpen = false;
            isOpenAnimeFinished = false;

            // Deactivation waits for the close effect to complete, so the effect stays visible
            // until it ends.
            base.CloseEffect(() => gameObject.SetActive(false));

            PlaySEOnClose();
        }
    }
}
