/*
 * Shows a skill's name and description in a dialog whose frame width grows with the length of the
 * description. Initialize caches the transform and Animation, collects the frame's child widgets
 * and hides the dialog. OpenSkillHelpWindow fills the labels, resizes the frame, re-anchors those
 * children and plays the open effect. Close plays the close effect and deactivates the object when
 * the effect ends.
 */
namespace Landetix.GameComponent.Battle
{
    using Landetix.GameComponent.Common.UI;
    using UnityEngine;
    using System.Collections.Generic;

    public class BattleSkillHelpWindow : GameDialogBase
    {
        [SerializeField]
        private UILabel skillNameLabel;

        [SerializeField]
        private UILabel skillDescriptionLabel;

        [SerializeField]
        private UIWidget frameWidget;
        
        private Transform cachedTransform;
        private Animation cachedAnimation;
        private bool isOpenAnimeFinished = false;
        private IList<UIWidget> widgetsToResetAnchor;

        public void Initialize()
        {
            this.cachedTransform = transform;
            this.cachedAnimation = GetComponent<Animation>();
            base.IsOpen = false;

            // These children are re-anchored after every width change so that they follow the
            // resized frame.
            this.widgetsToResetAnchor = GameBehaviour.GetComponentsInItsOwnChildren<UIWidget>(this.frameWidget.gameObject);

            this.GetComponent<UIWidget>().alpha = 0.0f;
            this.gameObject.SetActive(false);
            this.isOpenAnimeFinished = false;
        }

        /// <summary>
        /// Skill名と表示文字数を元にスキル説明枠のサイズ調整
        /// </summary>
        public void OpenSkillHelpWindow(string skillName, string skillDescription)
        {
            // If the name equals the localized no-skill title, the name is cleared and the
            // description is replaced by the localized no-skill text.
            if (skillName == TeldaRel.Localize.Text.Get("battle.no_skill_original_title"))
            {
                skillName = null;
                skillDescription = TeldaRel.Localize.Text.Get("battle.no_skill_description");
            }

            this.skillNameLabel.text = skillName;
            this.skillDescriptionLabel.text = skillDescription;
            this.gameObject.SetActive(true);
            this.cachedTransform.localPosition = Vector3.zero;
            this.cachedTransform.rotation = Quaternion.identity;
            // skillDescription must not be null, because its Length sets the frame width.
            this.frameWidget.width = this.CalcWidth(skillDescription.Length);
            foreach (var widget in this.widgetsToResetAnchor)
            {
                widget.ResetAnchors();
            }

            if (this.cachedAnimation.isPlaying)
            {
                this.cachedAnimation.Stop();
            }

            base.IsOpen = true;

            // The open effect is skipped while an earlier one has finished and Close has not yet
            // reset the flag.
            if (false == this.isOpenAnimeFinished)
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
            if (false == base.IsOpen)
            {
                return;
            }

            base.IsOpen = false;
            this.isOpenAnimeFinished = false;

            base.CloseEffect(() => this.gameObject.SetActive(false));

            PlaySEOnClose();
        }

        /// <summary>
        /// 表示する文字数に応じて説明枠のサイズを変更する
        /// 14文字以下は14で、24文字以上は24で丸める
        /// </summary>
        private int CalcWidth(int charNum)
        {
            // 14以下は14、24以上は24で桁数の丸めを行う
            charNum = Mathf.Clamp(charNum, 14, 24);

            // Example: 10 characters clamp to 14, giving 14*24+36 = 372; 30 characters clamp to
            // 24, giving 24*24+36 = 612.
            return charNum * 24 + 16 + 16 + 4;
        }
    }
}
