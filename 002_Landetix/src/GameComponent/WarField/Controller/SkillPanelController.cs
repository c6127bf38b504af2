/*
 * Runs the full-screen skill selection panel for the player's turn. Initialize hooks the war
 * field's skill button and the close button, and builds one cell controller per player skill by
 * matching it to a child named Skill1, Skill2 and so on under Container; it must run before the
 * panel is shown. Opening stops unit and area selection on the field, then plays the dialog and
 * cell animations. Tapping a cell asks the player to prepare that skill. If it can be used, a
 * confirmation sequence shows Yes and No; otherwise the panel hides and an alert gives the reason.
 * The onBack field decides what the back key does at each stage, and every event hook added in
 * Initialize is removed again through the destroy delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.Tutorial;
using static Landetix.Dao.MasterData.TutorialProcess;
using TeldaRel.DeAL;
using TeldaRel.Localize;

namespace Landetix.GameComponent.WarField.Controller
{
    
    /// <summary>
    /// スキルパネルコントローラー
    /// </summary>
    public class SkillPanelController : FullScreenModalController
    {
        /// <summary>
        /// Parent of the Container child that holds the cell objects looked up by name in
        /// Initialize.
        /// </summary>
        [SerializeField]
        private GameObject contentRoot;
        
        [SerializeField]
        private UILabel guideLabel;
        
        [SerializeField]
        private UILabel confirmationLabel;
        
        [SerializeField]
        private UILabel descriptionLabel;
        
        [SerializeField]
        private ButtonController yesButton;
        
        [SerializeField]
        private ButtonController noButton;
        
        [SerializeField]
        private ButtonController closeButton;
        
        /// <summary>
        /// Handed to every cell in Initialize along with its skill and the resource cache.
        /// </summary>
        [SerializeField]
        private GameObject positionOnSelectedMarker;
        
        /// <summary>
        /// Parent for the alert opened when a skill cannot be prepared; its FullScreenTouch child
        /// is stretched over it while the alert is open.
        /// </summary>
        [SerializeField]
        private UIPanel alertPanel;
        
        /// <summary>
        /// Run by Back. It is OnClickClose while the list is showing and the No handler while a
        /// skill awaits confirmation, so the back key either closes the panel or steps back one
        /// stage.
        /// </summary>
        private Action onBack;
        
        private IWarField warField;
        
        /// <summary>
        /// Cells in skill order. It holds only skills whose SkillN child exists, so it can be
        /// shorter than the player's skill list.
        /// </summary>
        private List<SkillPanelCellController> skillPanelCellControllers;
        
        private WarFieldController warFieldController;
        
        /// <summary>
        /// 確認ラベルフォーマット
        /// </summary>
        private string confirmationLabelFormat;
        
        /// <summary>
        /// The player whose skills fill the cells and who prepares and selects them in
        /// OnClickSkill.
        /// </summary>
        private IPlayer Player
        {
            get;
            set;
        }
        
        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Start()
        {
            base.Start();
        }
        
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(WarFieldController warFieldController, IPlayer player)
        {
            this.warFieldController = warFieldController;
            this.warField = warFieldController.WarField;
            this.Player = player;
            
            // The label text set in the scene is kept as a format before PlayShow clears the
            // label. It is later filled with the skill name through string.Format, so it may only
            // refer to placeholder {0}.
            this.confirmationLabelFormat = this.confirmationLabel.text;
            
            // SkillButtonにイベント登録
            ButtonController skillButtonController = warFieldController.UIRootController.SkillButtonController;
            // The handler is kept in a local so the same delegate instance can be removed from the
            // skill button on destroy.
            Action onClickOpen = this.OnClickOpen;
            skillButtonController.Click += onClickOpen;
            this.destroy += delegate
            {
                skillButtonController.Click -= onClickOpen;
            };
            
            this.closeButton.Click += this.OnClickClose;
            this.destroy += delegate
            {
                this.closeButton.Click -= this.OnClickClose;
            };
            
            // SkillPanelCell
            uint position = 1;
            this.skillPanelCellControllers = new List<SkillPanelCellController>();
            Transform containerTransform = this.contentRoot.transform.FindChild("Container");
            // Position starts at 1 and advances for every skill, whether its cell is found or not.
            // If Skill2 is missing, the third skill still maps to Skill3, and the second skill
            // gets no cell.
            player.Skills.ForEach(delegate(ISkill skill)
            {
                string cellName = "Skill" + position;
                Transform cellTransform = containerTransform.FindChild(cellName);
                if (cellTransform != null)
                {
                    SkillPanelCellController skillPanelCellController = cellTransform.GetComponent<SkillPanelCellController>();
                    skillPanelCellController.Initialize(skill, this.positionOnSelectedMarker, warFieldController.ResourceCache);
                    // Each cell's click goes through a closure that passes that cell to
                    // OnClickSkill, and exactly that closure is removed on destroy.
                    Action onClick = delegate
                    {
                        this.OnClickSkill(skillPanelCellController);
                    };
                    skillPanelCellController.Click += onClick;
                    this.destroy += delegate
                    {
                        skillPanelCellController.Click -= onClick;
                    };
                    this.skillPanelCellControllers.Add(skillPanelCellController);
                }
                position++;
            });
            
            // Until a skill is picked, the back key closes the panel.
            this.onBack = this.OnClickClose;
        }
        
        /// <summary>
        /// 戻る
        /// </summary>
        public override void Back()
        {
            if (this.onBack != null)
            {
                this.onBack();
            }
        }
        
        /// <summary>
        /// スキルボタンクリック
        /// </summary>
        private void OnClickOpen()
        {
            // The panel opens only when input is not locked and the current player is on the User
            // side.
            if (this.UIRootController.IsInputLocked)
            {
                return;
            }
            
            if (this.warField.GetCurrentPlayer().Side != Side.User)
            {
                return;
            }
            
            // These flags make the base dialog hide the HUD and footer and show the background
            // when opening; OnClickClose sets the matching restore flags.
            this.HideHudBeforeShow = true;
            this.HideFooterBeforeShow = true;
            this.ShowBackgroundOnShow = true;
            
            this.DialogTransitionMode = DialogTransitionMode.Normal;
            
            this.Show();
            
            // Prepares the first-open tutorial step; PlayShow sends the tutorial director a Notify
            // trigger once the opening animation ends.
            TeldaRel.Singleton<TutorialDirector>.Instance.PrepareFirstTime(TutorialID.FirstSkillPanelOpen);
        }
        
        /// <summary>
        /// クローズクリック
        /// </summary>
        private void OnClickClose()
        {
            if (this.UIRootController.IsInputLocked)
            {
                return;
            }
            
            // These undo what OnClickOpen set: the background hides, and the HUD and footer come
            // back after hiding.
            this.HideBackgroundOnHide = true;
            this.ShowHudAfterHide = true;
            this.ShowFooterAfterHide = true;
            
            this.DialogTransitionMode = DialogTransitionMode.Normal;
            
            // After the hide animation finishes, input is locked and the war field restarts unit
            // action.
            this.Hide(() =>
            {
                this.UIRootController.LockInput();
                this.warField.RestartUnitAction();
            });
        }
        
        /// <summary>
        /// 開く
        /// </summary>
        protected override IEnumerator PlayShow()
        {
            // Every opening resets each cell through Setup and Show, and collects its Animation
            // for the enlarge clip played below.
            List<Animation> skillPanelCellAnimations = new List<Animation>();
            
            this.skillPanelCellControllers.ForEach(delegate(SkillPanelCellController skillPanelCellController)
            {
                skillPanelCellController.Setup();
                skillPanelCellController.Show();
                
                skillPanelCellAnimations.Add(skillPanelCellController.GetComponent<Animation>());
            });
            
            // Back is reset to closing the panel, because the list is what is showing after
            // opening.
            this.onBack = this.OnClickClose;
            
            // These tweens have zero duration, so they take effect at once. The guide label
            // becomes fully visible, the confirmation and description labels become transparent,
            // and Yes and No are hidden, so the panel opens in list mode.
            TweenAlpha.Begin(this.guideLabel.gameObject, 0.0f, 1.0f);
            
            this.closeButton.Visible = true;
            this.closeButton.Enabled = true;
            
            this.confirmationLabel.text = string.Empty;
            TweenAlpha.Begin(this.confirmationLabel.gameObject, 0.0f, 0.0f);
            TweenAlpha.Begin(this.descriptionLabel.gameObject, 0.0f, 0.0f);
            this.yesButton.Visible = false;
            this.noButton.Visible = false;
            
            // stopCount goes up once for the unit set, once per unit, once for the area set and
            // once per area, and each completion callback brings it down by one.
            int stopCount = 0;
            
            // ユニット達を停止
            stopCount++;
            // Hides the current unit set and stops every unit's selectable state, so the field
            // does not react while the panel is up.
            this.warFieldController.UnitSetController.HideCurrent(delegate
            {
                stopCount--;
            });
            
            this.warFieldController.ForEachUnitController(delegate(UnitController uc)
            {
                ++stopCount;
                uc.StartCoroutine(uc.StopSelectable(delegate
               {
                    --stopCount;
                }));
            });
            
            // エリア達を停止
            stopCount++;
            this.warFieldController.AreaSetController.HideSelectable(delegate
            {
                stopCount--;
            });
            
            // Areas are hidden the same way. The routes connected to each area are hidden as well,
            // without callbacks.
            this.warFieldController.ForEachAreaController(delegate(AreaController ac)
            {
                ++stopCount;
                ac.HideSelectable(delegate
                {
                    --stopCount;
                });
                ac.GetConnectedRouteControllers().ForEach(delegate(RouteController rc)
                {
                    rc.HideSelectable();
                });
            });
            
            // Paired with ResetOffset at the end of PlayHide.
            this.RemoveOffset();
            
            // アニメーション
            int waitCount = 1;
            this.BasicDialogAnimationController.Show(this.DialogTransitionMode, delegate
            {
                waitCount--;
            });
            
            skillPanelCellAnimations.ForEach(delegate(Animation animation)
            {
                animation.Play("SkillPanelCell@Enlarge");
            });
            
            while (waitCount > 0)
            {
                yield return null;
            }
            
            // Once the dialog is shown, displacement input is unlocked and the tutorial director
            // receives a Notify trigger.
            this.warFieldController.UIRootController.UnlockDisplacementInput();
            
            TeldaRel.Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.Notify, null);
        }
        
        /// <summary>
        /// 閉じる
        /// </summary>
        protected override IEnumerator PlayHide()
        {
            // waitCount starts at 1 for the dialog animation and gains one per cell. With three
            // cells it reaches 4, and the routine resumes only after all four hide callbacks have
            // run.
            int waitCount = 1;
            this.BasicDialogAnimationController.Hide(this.DialogTransitionMode, delegate
            {
                waitCount--;
            });
            
            this.skillPanelCellControllers.ForEach(delegate(SkillPanelCellController skillPanelCellController)
            {
                waitCount++;
                skillPanelCellController.Hide(delegate
                {
                    waitCount--;
                });
            });
            
            while (waitCount > 0)
            {
                yield return null;
            }
            
            this.ResetOffset();
        }
        
        /// <summary>
        /// スキルクリック
        /// </summary>
        /// <param name="skillPanelCellController">Skill panel cell controller.</param>
        private void OnClickSkill(SkillPanelCellController skillPanelCellController)
        {
            // Taps are ignored while input is locked, which also covers the confirm and cancel
            // sequences, since they hold the lock.
            if (this.UIRootController.IsInputLocked)
            {
                return;
            }
            
            string errorMessage = null;
            // PrepareSkill returns the effect when it can be used; otherwise the callback gets the
            // rejected effect. The reason is chosen in this order: no selectable target unit, then
            // no selectable target area, then a general not-available text. The alert branch
            // relies on the callback running before PrepareSkill returns; if it gets null,
            // errorMessage stays null and the tap does nothing.
            ISkillEffect skillEffect = this.Player.PrepareSkill(skillPanelCellController.Skill, delegate(ISkillEffect invalidSkillEffect)
            {
                if (invalidSkillEffect != null)
                {
                    if (invalidSkillEffect.RequiresTargetUnit() && invalidSkillEffect.GetSelectableTargetUnit().Count == 0)
                    {
                        errorMessage = Text.Get("war_field.skill.no_target_unit");
                    }
                    else if (invalidSkillEffect.RequiresTargetArea() && invalidSkillEffect.GetSelectableTargetArea().Count == 0)
                    {
                        errorMessage = Text.Get("war_field.skill.no_target_area");
                    }
                    else
                    {
                        errorMessage = Text.Get("war_field.skill.not_available_now");
                    }
                }
            });
            
            if (skillEffect != null)
            {
                // Both handlers are declared before either is assigned, so each can unsubscribe
                // itself and the other; after one fires, a second tap on Yes or No does nothing.
                Action onClickYes = null;
                Action onClickNo = null;
                
                onClickYes = delegate
                {
                    this.yesButton.Click -= onClickYes;
                    this.noButton.Click -= onClickNo;
                    
                    // If SelectSkill reports that the skill did not start, the panel goes back to
                    // the list exactly as if No had been pressed.
                    bool starting = this.Player.SelectSkill(skillEffect);
                    if (!starting)
                    {
                        onClickNo();
                    }
                };
                
                // No plays the close sound, makes back close the panel again, drops both button
                // hooks and runs the cancel sequence for this cell.
                onClickNo = delegate
                {
                    TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "CloseWindow");
                    this.onBack = this.OnClickClose;
                    this.yesButton.Click -= onClickYes;
                    this.noButton.Click -= onClickNo;
                    
                    StartCoroutine(this.GetCancelSelectedSkillPanelCellRoutine(skillPanelCellController));
                };
                
                TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "OpenWindow");
                // While a skill awaits confirmation, the back key acts like No.
                this.onBack = onClickNo;
                this.yesButton.Click += onClickYes;
                this.noButton.Click += onClickNo;
                
                StartCoroutine(this.GetShowSelectedSkillPanelCellRoutine(skillPanelCellController));
            }
            else if (errorMessage != null)
            {
                Transform alertPanelTransform = this.alertPanel.transform;
                // Given to AlertDialog as its activation hook. On open, it anchors FullScreenTouch
                // to all four edges of the alert panel with zero offsets and sizes the BoxCollider
                // to the resulting widget size, so a tap anywhere on the panel is caught. On
                // close, it only disables the collider.
                Action<bool> activateAction = delegate(bool isOpen)
                {
                    Transform fullScreenTouchTransform = alertPanelTransform.FindChild("FullScreenTouch");
                    BoxCollider fullScreenTouchCollider = fullScreenTouchTransform.GetComponent<BoxCollider>();
                    
                    if (isOpen)
                    {
                        UIWidget fullScreenTouchWidget = fullScreenTouchTransform.GetComponent<UIWidget>();
                        fullScreenTouchWidget.SetAnchor(alertPanelTransform);
                        fullScreenTouchWidget.leftAnchor.Set(0.0f, 0.0f);
                        fullScreenTouchWidget.rightAnchor.Set(1.0f, 0.0f);
                        fullScreenTouchWidget.bottomAnchor.Set(0.0f, 0.0f);
                        fullScreenTouchWidget.topAnchor.Set(1.0f, 0.0f);
                        fullScreenTouchCollider.size = new Vector3(fullScreenTouchWidget.localSize.x, fullScreenTouchWidget.localSize.y, 1.0f);
                        
                        fullScreenTouchCollider.enabled = true;
                    }
                    else
                    {
                        fullScreenTouchCollider.enabled = false;
                    }
                };
                
                // Dismissing the alert reopens the panel with every show flag off. The hide below
                // left the HUD, footer and background untouched, so they need no change.
                Action onClickOk = delegate
                {
                    this.HideHudBeforeShow = false;
                    this.HideFooterBeforeShow = false;
                    this.ShowBackgroundOnShow = false;
                    
                    this.DialogTransitionMode = DialogTransitionMode.Normal;
                    
                    this.Show();
                };
                
                // The panel hides with all restore flags off, so the HUD and footer stay hidden
                // and the background stays up while the alert shows.
                this.HideBackgroundOnHide = false;
                this.ShowHudAfterHide = false;
                this.ShowFooterAfterHide = false;
                
                this.DialogTransitionMode = DialogTransitionMode.Normal;
                
                this.Hide(delegate
                {
                    AlertDialog dialog = AlertDialog.OpenOk(alertPanelTransform, string.Empty, errorMessage, onClickOk, true, onClickOk, activateAction);
                    dialog.GrayMask = false;
                });
            }
        }
        
        /// <summary>
        /// 選択されたスキルを見せるまでのコルーチン
        /// </summary>
        /// <param name="skillPanelCellController">Skill panel cell controller.</param>
        /// <param name="callback">Callback.</param>
        private IEnumerator GetShowSelectedSkillPanelCellRoutine(SkillPanelCellController skillPanelCellController, Action callback = null)
        {
            // Input stays locked for the whole sequence, so no cell, Yes, No or close tap is
            // handled mid-animation. Each stage waits on flags or counters that completion
            // callbacks clear.
            this.UIRootController.LockInput();
            
            // 他のスキルパネルセルを隠す
            int hidingOthersCount = 0;
            // Every cell except the chosen one hides first. With four cells the counter goes to 3,
            // and the stage ends when all three report back.
            this.skillPanelCellControllers.ForEach(delegate(SkillPanelCellController eachSkillPanelCellController)
            {
                if (skillPanelCellController != eachSkillPanelCellController)
                {
                    hidingOthersCount++;
                    eachSkillPanelCellController.Hide(delegate
                    {
                        hidingOthersCount--;
                    });
                }
            });
            while (hidingOthersCount > 0)
            {
                yield return null;
            }
            
            // ガイドラベルを消す
            bool hidingGuide = true;
            // The guide fade lasts 0.2 / 1.5, about 0.133 seconds, and runs alongside the close
            // button's hide.
            TweenAlpha guideTween = TweenAlpha.Begin(this.guideLabel.gameObject, 0.2f / 1.5f, 0.0f);
            guideTween.SetOnFinished(delegate
            {
                hidingGuide = false;
            });
            
            bool hidingCloseButton = true;
            this.closeButton.Hide(delegate
            {
                hidingCloseButton = false;
            });
            
            while (hidingGuide || hidingCloseButton)
            {
                yield return null;
            }
            
            // 選択されたスキルを見せる
            bool showingSelectedCell = true;
            // The selected cell's animation and the 0.2-second description fade-in run together.
            // The description text is set right after its tween starts, while the label is still
            // transparent.
            skillPanelCellController.Select(delegate
            {
                showingSelectedCell = false;
            });
            
            bool showingDescriptionLabel = true;
            TweenAlpha descriptionLabelTween = TweenAlpha.Begin(this.descriptionLabel.gameObject, 0.2f, 1.0f);
            descriptionLabelTween.SetOnFinished(delegate
            {
                showingDescriptionLabel = false;
            });
            this.descriptionLabel.text = skillPanelCellController.Skill.Description;
            
            while (showingSelectedCell || showingDescriptionLabel)
            {
                yield return null;
            }
            
            // 確認ラベルを見せる
            this.confirmationLabel.text = string.Format(this.confirmationLabelFormat, skillPanelCellController.Skill.Name);
            bool hidingConfirmationLabel = true;
            TweenAlpha confirmationLabelTween = TweenAlpha.Begin(this.confirmationLabel.gameObject, 0.2f / 1.5f, 1.0f);
            confirmationLabelTween.SetOnFinished(delegate
            {
                hidingConfirmationLabel = false;
            });
            
            this.yesButton.Show();
            this.noButton.Show();
            
            // showingSelectedCell is already false by this point, so this waits on the
            // confirmation fade alone. Showing Yes and No is not awaited.
            while (showingSelectedCell || hidingConfirmationLabel)
            {
                yield return null;
            }
            
            // Unlocking here is what lets OnClickSkill and the Yes and No handlers respond again.
            this.UIRootController.UnlockInput();
            
            if (callback != null)
            {
                callback();
            }
        }
        
        /// <summary>
        /// 選ばれたスキルを隠すまでのコルーチン
        /// </summary>
        /// <param name="skillPanelCellController">Skill panel cell controller.</param>
        private IEnumerator GetCancelSelectedSkillPanelCellRoutine(SkillPanelCellController skillPanelCellController, Action callback = null)
        {
            // Reverses the confirmation sequence under an input lock. The chosen cell runs Cancel
            // while the other cells show again, and the confirmation and description labels fade
            // out, all at the same time.
            this.UIRootController.LockInput();
            
            // 0.2 / 1.5, about 0.133 seconds, used by every fade in this routine.
            float duration = 0.2f / 1.5f;
            
            // 選ばれなかったスキルを見せる
            // 選められたスキルが縮こむ
            int waitCellCount = 0;
            // One counter covers every cell, since the chosen cell and the others each add one and
            // their callbacks remove it.
            this.skillPanelCellControllers.ForEach(delegate(SkillPanelCellController eachSkillPanelCellController)
            {
                if (skillPanelCellController == eachSkillPanelCellController)
                {
                    waitCellCount++;
                    eachSkillPanelCellController.Cancel(delegate
                    {
                        waitCellCount--;
                    });
                }
                else
                {
                    waitCellCount++;
                    eachSkillPanelCellController.Show(delegate
                    {
                        waitCellCount--;
                    });
                }
            });
            
            // 確認ラベルの非表示
            // 説明ラベルの非表示
            bool hidingConfirmationLabel = true;
            TweenAlpha confirmationLabelTween = TweenAlpha.Begin(this.confirmationLabel.gameObject, duration, 0.0f);
            confirmationLabelTween.SetOnFinished(delegate
            {
                hidingConfirmationLabel = false;
            });
            
            bool hidingDescriptionLabel = true;
            TweenAlpha descriptionLabelTween = TweenAlpha.Begin(this.descriptionLabel.gameObject, duration, 0.0f);
            descriptionLabelTween.SetOnFinished(delegate
            {
                hidingDescriptionLabel = false;
            });
            
            this.yesButton.Hide();
            this.noButton.Hide();
            
            // Moves on only when every cell has reported and both label fades have finished.
            while (waitCellCount > 0 || hidingConfirmationLabel || hidingDescriptionLabel)
            {
                yield return null;
            }
            
            // ガイドラベルを表示
            bool hidingGuideLabel = true;
            // The guide label fades back to full alpha; only this tween is awaited, not the close
            // button's Show.
            TweenAlpha guideLabelTween = TweenAlpha.Begin(this.guideLabel.gameObject, duration, 1.0f);
            guideLabelTween.SetOnFinished(delegate
            {
                hidingGuideLabel = false;
            });
            
            this.closeButton.Show();
            
            while (hidingGuideLabel)
            {
                yield return null;
            }
            
            // The panel is back in list mode, with back set to close by the No handler before this
            // routine started.
            this.UIRootController.UnlockInput();
            
            if (callback != null)
            {
                callback();
            }
        }
    }
}
