/*
 * Coordinates the battle character detail overlay: a status dialog, an optional skill help window,
 * a close button and a dimming backdrop, all laid out in a grid. Initialize must run before Open;
 * it initializes both dialogs, wires up the close button and hides the button and the backdrop.
 * Open shows the status dialog and, for characters that are not AI-driven, the skill help. It then
 * fades the backdrop in and asks the grid to reposition. Close reverses these steps, and the
 * isOpen flag makes repeated calls do nothing.
 */
namespace Landetix.GameComponent.Battle
{
    using System;
    using Landetix.GameComponent.Common.UI;
    using Landetix.Model.Battle;
    using UnityEngine;

    public class BattleSimpleCharaDetailRoot : GameBehaviour
    {
        [SerializeField]
        private BattleSimpleCharaDetail simpleDetail;

        [SerializeField]
        private BattleSkillHelpWindow skillHelp;

        [SerializeField]
        private UISimpleButton closeButton;

        [SerializeField]
        private UIWidget backFilter;

        [SerializeField]
        private UIGrid grid;
        
        [SerializeField]
        private GameObject simpleDetailGridRoot;
        
        [SerializeField]
        private GameObject skillHelpGridRoot;

        private bool isOpen = false;
        /// <summary>
        /// When set, the close button calls this callback instead of closing directly, so the owner
        /// decides when Close runs.
        /// </summary>
        private Action onClose = null;

        [SerializeField]
        private float filterFadeAlpha = 0.8f;

        [SerializeField]
        private float filterFadeTime = 0.2f;

        public bool IsOpen {get {return this.isOpen;}}

        public void Initialize(Action onClose)
        {
            this.isOpen = false;

            this.simpleDetail.Initialize();
            this.skillHelp.Initialize();

            this.onClose = onClose;

            // The close handler goes on the UIButton of the close button's object. If there is
            // none, only an error is logged and clicking does nothing.
            var uiButton = this.closeButton.GetComponent<UIButton>();
            
            if(null == uiButton)
            {
                global::Debug.LogError(string.Format("UIButton is null"));
            }
            else
            {
                uiButton.onClick.Add(new EventDelegate(this.CloseCallback));
            }

            this.closeButton.gameObject.SetActive(false);

            // The backdrop starts fully transparent, and Open fades it up to filterFadeAlpha.
            this.backFilter.alpha = 0.0f;
        }

        private void CloseCallback()
        {
            if(this.onClose != null)
            {
                this.onClose();
            }
            else
            {
                this.Close();
            }
        }
        
        public void Open(IBattleChara chara)
        {
            this.isOpen = true;
            
            this.simpleDetailGridRoot.SetActive(true);
            this.simpleDetail.OpenSimpleCharaDetail(chara);

            // AI-driven characters get no skill help. Its grid cell is deactivated, so the grid
            // leaves no gap for it.
            if(chara.IsAIDriven())
            {
                this.skillHelpGridRoot.SetActive(false);
            }
            else
            {
                this.skillHelpGridRoot.SetActive(true);
                // Shows the name of the current skill parameter without abnormal-state text,
                // together with its description.
                this.skillHelp.OpenSkillHelpWindow(
                    chara.GetActiveSkillIF().CurrentSkillParam.NameWithoutAbnormalState,
                    chara.GetActiveSkillIF().CurrentSkillParam.Description);
            }
            
            this.closeButton.gameObject.SetActive(true);
            
            // Fades the backdrop to filterFadeAlpha, 0.8 by default, over filterFadeTime, 0.2 s by
            // default.
            TweenAlpha.Begin(this.backFilter.gameObject, this.filterFadeTime, this.filterFadeAlpha);

            // Requests a grid layout pass so the visible cells move into place after the skill
            // help cell has been shown or hidden.
            this.grid.repositionNow = true;
            
            this.PlaySEOnOpen();
        }

        private void PlaySEOnOpen()
        {

        }
        
        private void PlaySEOnClose()
        {

        }
        
        public void Close()
        {
            if(false == this.isOpen)
            {
                return;
            }
            
            this.isOpen = false;
            
            this.simpleDetail.Close();
            
            // Skill help is closed only when its grid cell is active, matching the branch Open
            // took.
            if(skillHelpGridRoot.activeSelf)
            {
                this.skillHelp.Close();
            }
            
            this.closeButton.gameObject.SetActive(false);

            // The backdrop fades back to 0 over the same filterFadeTime used when opening.
            TweenAlpha.Begin(this.backFilter.gameObject, this.filterFadeTime, 0.0f);
            
            this.PlaySEOnClose();
        }
    }
}
