/*
 * Drives a HUD banner that slides in to show one message at a time and slides out when there is
 * nothing to show. A coroutine started on enable polls once a second and picks the message in this
 * order: a new city notification first, then a CBT survey prompt once three tutorials are cleared,
 * then the content manager's highest-priority active content. If none of these applies, the bar
 * hides. Show and hide requests move a four-state display machine driven by a position tween, and
 * OnMotionTweenFinished settles the sliding states and starts the looping glow. Clicks act on
 * whichever information state the last poll chose.
 */
using Landetix.GameComponent.City;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.InformationBarContents;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Hud
{
    public class CityInformationBar : GameBehaviour
    {
        /// <summary>
        /// Hiding and Showing are resting states. SlidingIn and SlidingOut last while slideInTween
        /// runs, and OnMotionTweenFinished turns them into Showing and Hiding.
        /// </summary>
        private enum EDisplayState
        {
            SlidingOut,
            Hiding,
            SlidingIn,
            Showing
        }

        /// <summary>
        /// Records which source the last poll chose, and OnClicked dispatches on it. Managed means
        /// currentContent holds the content that poll picked.
        /// </summary>
        private enum EInformationState
        {
            None,
            NewInformation,
            CBTSurvey,
            Managed
        }

        [SerializeField]
        private TweenPosition slideInTween;

        [SerializeField]
        private TweenAlpha textFadeInTween;

        [SerializeField]
        private TweenAlpha glowAlphaTween;

        [SerializeField]
        private UILabel informationLabel;

        [SerializeField]
        private string newInformationLocalization;

        /// <summary>
        /// Created only in ResetContentManager, so ResetAllContents must run before AddContent,
        /// RemoveContent, RemoveAllContents or any poll that reaches the content manager.
        /// </summary>
        private InformationBarContentManager contentManager;

        /// <summary>
        /// Assigned only when a poll picks managed content. It is not cleared when the state falls
        /// back to None.
        /// </summary>
        private IInformationBarContent currentContent;

        private CityInformationBar.EDisplayState displayState;

        private CityInformationBar.EInformationState informationState;

        private CityController cityController;

        /// <summary>
        /// Set by Hide and cleared by Show. While it is set, ShowProcess returns at once, so polls
        /// can still hide the bar but never bring it back.
        /// </summary>
        private bool forceHidden;

        private UIAtlas defaultAtlas;

        /// <summary>
        /// Copies of the tween's serialized endpoints, taken in Awake. HideProcess can overwrite
        /// slideInTween.to with SetEndToCurrentValue, and these restore the full path before the
        /// next full slide.
        /// </summary>
        private Vector3 originalSlidingFrom = Vector3.zero;

        private Vector3 originalSlidingTo = Vector3.zero;

        /// <summary>
        /// Seconds waited before each poll in UpdateInformationState.
        /// </summary>
        private readonly float updateFrequency = 1f;

        /// <summary>
        /// Clears forceHidden; the bar appears only if a poll has already found something to show,
        /// otherwise a later poll shows it.
        /// </summary>
        public void Show()
        {
            this.forceHidden = false;
            this.ShowProcess();
        }

        public void Hide(bool immediately = false)
        {
            this.forceHidden = true;
            this.HideProcess(immediately);
        }

        /// <summary>
        /// Returns early when there is nothing to show: the last poll found no notification, survey or
        /// content, and the content manager has no active content. Showing and SlidingIn need no
        /// work, because the tween is already running or finished in that direction.
        /// </summary>
        private void ShowProcess()
        {
            if (this.forceHidden || (this.informationState == CityInformationBar.EInformationState.None && this.contentManager.GetMostHighPriorityActiveContent() == null))
            {
                return;
            }
            switch (this.displayState)
            {
            case CityInformationBar.EDisplayState.Hiding:
                // Restores the full path, because an interrupted slide-in may have left
                // slideInTween.to at a midway position.
                this.slideInTween.from = this.originalSlidingFrom;
                this.slideInTween.to = this.originalSlidingTo;
                this.slideInTween.PlayForward();
                this.slideInTween.ResetToBeginning();
                this.displayState = CityInformationBar.EDisplayState.SlidingIn;
                // Restarts the glow so it begins fresh once the slide-in completes and
                // OnMotionTweenFinished loops it.
                this.glowAlphaTween.ResetToBeginning();
                break;
            case CityInformationBar.EDisplayState.SlidingIn:
                // Only re-enables the tween without changing its direction, so an already running
                // slide continues as it was.
                this.slideInTween.enabled = true;
                break;
            case CityInformationBar.EDisplayState.SlidingOut:
                // A show request during a slide-out does not turn it around. The bar finishes
                // hiding, and a later poll finds Hiding and slides it in again.
                this.slideInTween.enabled = true;
                break;
            default:
                return;
            }
        }

        private void HideProcess(bool immediately = false)
        {
            // Skips the slide: the tween stops, the bar snaps to the hidden position, and the
            // state becomes Hiding without waiting for OnMotionTweenFinished.
            if (immediately)
            {
                this.slideInTween.enabled = false;
                // Switching the glow to Once stops it from looping again.
                this.glowAlphaTween.style = UITweener.Style.Once;
                base.transform.localPosition = this.slideInTween.from;
                this.displayState = CityInformationBar.EDisplayState.Hiding;
                return;
            }
            switch (this.displayState)
            {
            case CityInformationBar.EDisplayState.Showing:
                this.glowAlphaTween.style = UITweener.Style.Once;
                this.slideInTween.from = this.originalSlidingFrom;
                this.slideInTween.to = this.originalSlidingTo;
                this.slideInTween.PlayReverse();
                this.slideInTween.ResetToBeginning();
                this.displayState = CityInformationBar.EDisplayState.SlidingOut;
                break;
            case CityInformationBar.EDisplayState.SlidingIn:
                this.glowAlphaTween.style = UITweener.Style.Once;
                // Interrupting a slide-in: SetEndToCurrentValue makes the reverse play start from
                // where the bar is now, so it does not jump to the fully shown position first.
                // Hiding and SlidingOut need no work.
                this.slideInTween.PlayReverse();
                this.slideInTween.SetEndToCurrentValue();
                this.displayState = CityInformationBar.EDisplayState.SlidingOut;
                break;
            }
        }

        public void OnMotionTweenFinished()
        {
            // Only the two sliding states change here; a finish event while Showing or Hiding is
            // ignored.
            CityInformationBar.EDisplayState eDisplayState = this.displayState;
            if (eDisplayState != CityInformationBar.EDisplayState.SlidingOut)
            {
                if (eDisplayState == CityInformationBar.EDisplayState.SlidingIn)
                {
                    this.displayState = CityInformationBar.EDisplayState.Showing;
                    this.glowAlphaTween.enabled = true;
                    // The glow loops for as long as the bar stays in Showing.
                    this.glowAlphaTween.style = UITweener.Style.Loop;
                    this.glowAlphaTween.PlayForward();
                    return;
                }
            }
            else
            {
                this.displayState = CityInformationBar.EDisplayState.Hiding;
            }
        }

        public void OnClicked()
        {
            // With no CityController cached, the NewInformation and CBTSurvey cases do nothing.
            switch (this.informationState)
            {
            case CityInformationBar.EInformationState.NewInformation:
                if (this.cityController != null)
                {
                    this.cityController.OpenNotificationDialog(null, null, null);
                    // Guards under this class's name and releases the guard one frame later
                    // through FrameDelayedAction.
                    string guardKey = base.GetType().Name;
                    TouchGuardManager.Guard(guardKey);
                    base.StartCoroutine(CityUITools.FrameDelayedAction(1, delegate
                    {
                        TouchGuardManager.Unguard(guardKey);
                    }));
                    return;
                }
                break;
            case CityInformationBar.EInformationState.CBTSurvey:
                if (this.cityController != null)
                {
                    this.cityController.OpenCBTSurveyDialog();
                    string guardKey = base.GetType().Name;
                    TouchGuardManager.Guard(guardKey);
                    base.StartCoroutine(CityUITools.FrameDelayedAction(1, delegate
                    {
                        TouchGuardManager.Unguard(guardKey);
                    }));
                    return;
                }
                break;
            case CityInformationBar.EInformationState.Managed:
                if (this.currentContent != null)
                {
                    // Runs the content's action as a coroutine on this behaviour.
                    base.StartCoroutine(this.currentContent.Execute());
                }
                break;
            default:
                return;
            }
        }

        public void Update()
        {
            // Content updates per frame only while the bar is fully shown and the content still
            // reports itself active.
            if (this.currentContent != null && this.currentContent.IsActive() && this.displayState == CityInformationBar.EDisplayState.Showing)
            {
                this.currentContent.Update();
            }
        }

        public void AddContent(int priority, IInformationBarContent content)
        {
            this.contentManager.Add(priority, content);
        }

        public void RemoveContent(int priority)
        {
            this.contentManager.Remove(priority);
        }

        public void RemoveAllContents()
        {
            this.contentManager.RemoveAll();
        }

        public void ResetAllContents(bool hideImmediately = false)
        {
            // The new manager discards every previously added content before the bar hides.
            this.ResetContentManager();
            this.HideProcess(hideImmediately);
        }

        private void Awake()
        {
            this.originalSlidingFrom = this.slideInTween.from;
            this.originalSlidingTo = this.slideInTween.to;
            base.transform.localPosition = this.slideInTween.from;
            this.glowAlphaTween.enabled = false;
            this.displayState = CityInformationBar.EDisplayState.Hiding;
            this.informationLabel.text = string.Empty;
            UISprite sprite = base.GetComponent<UISprite>();
            // The default atlas is captured only once, from the sibling UISprite if one exists.
            if (sprite != null && this.defaultAtlas == null)
            {
                this.defaultAtlas = sprite.atlas;
            }
        }

        private void OnEnable()
        {
            // Started by name so OnDisable can stop it by name. It restarts on each enable, so the
            // first poll comes one second later.
            base.StartCoroutine("UpdateInformationState");
        }

        private void OnDisable()
        {
            base.StopCoroutine("UpdateInformationState");
        }

        public IEnumerator UpdateInformationState()
        {
            while (true)
            {
                yield return new WaitForSeconds(this.updateFrequency);
                if (this.cityController == null)
                {
                    // The lookup repeats on every poll until a CityController exists, and the
                    // result is then cached.
                    this.cityController = UnityEngine.Object.FindObjectOfType<CityController>();
                }
                if (this.cityController != null)
                {
                    // A new notification outranks both the survey and managed content, and it
                    // updates the label before ShowProcess runs.
                    if (this.cityController.HasNewNotification())
                    {
                        this.informationState = CityInformationBar.EInformationState.NewInformation;
                        this.informationLabel.text = TeldaRel.Localize.Text.Get(this.newInformationLocalization, new object[0]);
                        this.ShowProcess();
                    }
                    else if (GlobalConfig.IsCBT && this.IsTutorialClear())
                    {
                        this.informationState = CityInformationBar.EInformationState.CBTSurvey;
                        this.informationLabel.text = TeldaRel.Localize.Text.Get("information_bar.cbt_survey_message", new object[0]);
                        this.ShowProcess();
                    }
                    else
                    {
                        IInformationBarContent mostHighPriorityActiveContent = this.contentManager.GetMostHighPriorityActiveContent();
                        if (mostHighPriorityActiveContent != null)
                        {
                            this.informationState = CityInformationBar.EInformationState.Managed;
                            // The banner text comes from the chosen content, which becomes the
                            // target of clicks and per-frame updates.
                            this.informationLabel.text = mostHighPriorityActiveContent.BannerText;
                            this.currentContent = mostHighPriorityActiveContent;
                            this.ShowProcess();
                        }
                        else
                        {
                            // With nothing to show, the state drops to None and the bar slides
                            // out.
                            this.informationState = CityInformationBar.EInformationState.None;
                            this.HideProcess(false);
                        }
                    }
                }
                else
                {
                    // Without a CityController, only managed content is considered.
                    IInformationBarContent mostHighPriorityActiveContent = this.contentManager.GetMostHighPriorityActiveContent();
                    if (mostHighPriorityActiveContent != null)
                    {
                        this.informationState = CityInformationBar.EInformationState.Managed;
                        this.informationLabel.text = mostHighPriorityActiveContent.BannerText;
                        this.currentContent = mostHighPriorityActiveContent;
                        this.ShowProcess();
                    }
                    else
                    {
                        this.informationState = CityInformationBar.EInformationState.None;
                        this.HideProcess(false);
                    }
                }
            }
        }

        private bool IsTutorialClear()
        {
            // True only when all three listed tutorials are cleared.
            return TeldaRel.Singleton<TutorialDirector>.Instance.IsCleared(TutorialID.City) && TeldaRel.Singleton<TutorialDirector>.Instance.IsCleared(TutorialID.ReturnToWorldMapFromWarField) && TeldaRel.Singleton<TutorialDirector>.Instance.IsCleared(TutorialID.CityLastCutScene);
        }

        public void ChangeBackgroundAtlas(UIAtlas atlas)
        {
            UISprite sprite = base.GetComponent<UISprite>();
            if (sprite.atlas == atlas)
            {
                return;
            }
            if (sprite != null)
            {
                sprite.atlas = atlas;
            }
            // Hides after an atlas change. The next poll re-evaluates the state and can show the
            // bar again within about a second.
            this.informationState = CityInformationBar.EInformationState.None;
            this.HideProcess(false);
        }

        public void ResetBackgroundAtlas()
        {
            // Does nothing if Awake found no UISprite atlas to remember.
            if (this.defaultAtlas != null)
            {
                this.ChangeBackgroundAtlas(this.defaultAtlas);
            }
        }

        private void ResetContentManager()
        {
            this.contentManager = new InformationBarContentManager();
            // Each scene gets its own content set: NpcWarField gets only GachaAppeal at priority
            // 0x50 (80), and Pvp gets none.
            if (Application.loadedLevelName.Equals(Scenes.NpcWarField.ToString()))
            {
                this.contentManager.Add(0x50, new GachaAppeal());
                return;
            }
            if (Application.loadedLevelName.Equals(Scenes.Pvp.ToString()))
            {
                return;
            }
            // All other scenes get five contents at priorities 100 through 104 (0x64 to 0x68).
            this.contentManager.Add(100, new NPCWarFieldSession());
            this.contentManager.Add(0x65, new EventResult(base.gameObject));
            this.contentManager.Add(0x66, new NewMessage());
            this.contentManager.Add(0x67, new AppReviewPrompt());
            this.contentManager.Add(0x68, new Survey());
        }
    }
}
