/*
 * Lines up the status icons of the living units in one area so they overlap in a row, then runs
 * their hide, slide, skill-effect and label steps in order. Initialize must run first; it caches
 * the unit's controllers, the status icon, and the widget and animation of the "Content" child.
 * Align waits on counters that each started coroutine or effect callback decrements, so every
 * phase finishes before the next one starts and the caller's callback runs last. Slide tweens
 * CurrentSlideOffset and asks the unit controller to reposition the icon after each write, but
 * only while the warfield is aligning units.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    public class UnitStatusIconAlignmentController : GameBehaviour
    {
        /// <summary>
        /// Fraction of an icon's frame width that stays in the row when it sits behind another
        /// icon: with a width of 100, a trailing icon takes 12 units.
        /// </summary>
        float defaultStatusIconSlideRate = 0.12f;
        /// <summary>
        /// Written by the Slide tween each frame; it keeps its last tweened value until
        /// ClearSlideOffset sets it back to zero.
        /// </summary>
        public float CurrentSlideOffset { get; private set; }

        GameObject statusIconGameObject;
        UIWidget statusContentUIWidget;
        Animation statusContentAnim;

        IUnit unit;
        UnitController unitController;
        UnitAppearanceController unitAppearanceController;
        UnitStatusIconDepthController unitStatusIconDepthController;
        WarFieldController warFieldController;

        /// <summary>
        /// Set when Slide starts its tween and cleared by the tween's completion callback; Slide
        /// polls it to know when to finish.
        /// </summary>
        bool isSlidingStatusIcon;

        public void Initialize(UnitController unitController, WarFieldController warFieldController)
        {
            this.unit = unitController.Unit;
            this.unitController = unitController;
            this.warFieldController = warFieldController;

            this.statusIconGameObject = unitController.StatusIcon;
            this.unitAppearanceController = unitController.GetComponent<UnitAppearanceController>();
            this.unitStatusIconDepthController = GetComponent<UnitStatusIconDepthController>();

            Transform content = transform.FindChild("Content");
            this.statusContentUIWidget = content.GetComponent<UIWidget>();
            this.statusContentAnim = content.GetComponent<Animation>();

            this.isSlidingStatusIcon = false;
            this.CurrentSlideOffset = 0;
        }

        public void ClearSlideOffset()
        {
            CurrentSlideOffset = 0;
        }

        public IEnumerator Align(Action callback)
        {
            return Align(callback, null);
        }
        public IEnumerator Align(List<UnitController> unitControllers, Action callback)
        {
            return Align(unitControllers, callback, null, false);
        }
        /// <summary>
        /// Skips units that have no controller or whose status icon is inactive in the hierarchy;
        /// the first remaining entry becomes the foremost icon.
        /// </summary>
        public IEnumerator Align(Action callback, float? slideRate)
        {
            IArea currentArea = this.unit.CurrentArea;
            List<IUnit> unitsAliveAligned = currentArea.GetAlignedUnitsAlive();
            List<UnitController> unitControllers = new List<UnitController>();
            unitsAliveAligned.ForEach(unit => {
                UnitController controller = warFieldController.GetUnitControllerByUnit(unit);
                if(controller != null && controller.StatusIcon.activeInHierarchy) {
                    unitControllers.Add(controller);
                }
            });

            return Align(unitControllers, callback, slideRate, false);
        }
        /// <summary>
        /// Runs in phases: hide icons that move back in the order, renumber depths, slide every
        /// icon while effects and labels show, then show the hidden icons again and invoke the
        /// callback. With an empty list only the callback runs.
        /// </summary>
        public IEnumerator Align(List<UnitController> unitControllers, Action callback, float? forcedSlideRate, bool alignLastOne)
        {
            float slideRate = defaultStatusIconSlideRate;
            if (forcedSlideRate.HasValue) {
                slideRate = forcedSlideRate.Value;
            }

            if (unitControllers.Count == 0) {
                if (callback != null) {
                    callback();
                }
                yield break;
            }

            UnitController foremostUnitController = unitControllers[0];
            float totalWidth = 0;
            List<IUnit> units = new List<IUnit>();
            List<UnitController> unitControllersToHide = new List<UnitController>();
            List<float> slideWidths = new List<float>();
            List<float> defaultOffsets = new List<float>();

            for(int unitIndex = 0; unitIndex < unitControllers.Count; unitIndex++) {
                UnitController uc = unitControllers[unitIndex];
                // An icon other than the first whose new position is later than its current
                // StatusIconIndex is hidden before the move and shown again at the end. The
                // comparison uses the index from before UpdateDepthOfUnits renumbers it below.
                if(uc != foremostUnitController) {
                    if(unitIndex > uc.StatusIconIndex) {
                        unitControllersToHide.Add(uc);
                    }
                }
                IUnit unit = uc.Unit;
                units.Add(unit);

                float defaultOffset = uc.StatusIconFrameWidth;
                defaultOffsets.Add(defaultOffset);
                float offset = defaultOffset;
                // With the default rate the first icon always keeps its full width, and later
                // icons shrink only when the condition below holds. A forced rate shrinks every
                // icon, the first included.
                if (!forcedSlideRate.HasValue) {
                    if (unitIndex > 0) {
                        if(unit.Side != WarFieldSide.User || (!unit.CanMove() && warFieldController.WarField.Players.Find(player => false) == null)) {
                            offset *= slideRate;
                        }
                    }
                }
                else {
                    offset *= slideRate;
                }
                slideWidths.Add(offset);

                totalWidth += offset;
            }

            // Centres the row. With frame width 100, rate 0.12 and three icons, the widths are
            // 100, 12 and 12, for a total of 124. The first icon goes to 62 - 50 = 12, the second
            // to 0 and the third to -12.
            float xOffset = 0.5f * totalWidth - 0.5f * slideWidths[0];

            if(unitControllersToHide.Count > 0) {
                int hidingStatusCount = 0;
                int hidingSkillEffectCount = 0;
                foreach(UnitController uc in unitControllersToHide) {
                    hidingStatusCount++;
                    hidingSkillEffectCount++;
                    foremostUnitController.StartCoroutine(uc.PlayStatusIconAlignmentHide(() => {
                        hidingStatusCount--;
                    }));
                    unitAppearanceController.HideSkillEffect(()=> {
                        hidingSkillEffectCount--;
                    });
                }
                // Each hidden icon adds one to both counters and each callback removes one, so
                // this loop waits until every hide animation and skill-effect hide has reported
                // back.
                while(hidingStatusCount > 0 || hidingSkillEffectCount > 0) {
                    yield return null;
                }
            }

            // Gives each unit a depth index equal to its position in the list, so earlier icons
            // get a higher panel depth and draw in front.
            unitStatusIconDepthController.UpdateDepthOfUnits(units);

            int slideCount = 0;
            int skillEffectShowingCount = 0;
            int textShowingCount = 0;
            // A single icon slides only when alignLastOne is set; otherwise the code goes straight
            // to showing the foremost icon's effect and label.
            if (alignLastOne || unitControllers.Count > 1) {
                slideCount = unitControllers.Count;
                foremostUnitController.StartCoroutine(foremostUnitController.SlideStatusIcon(xOffset, () => {
                    slideCount--;
                }));

                for(int unitIndex = 1; unitIndex < unitControllers.Count; unitIndex++) {

                    UnitController uc = unitControllers[unitIndex];
                    
                    // Clears the label before the move; only icons kept at full width get it shown
                    // again below.
                    uc.ClearTextLabel();

                    float offsetDelta = slideWidths[unitIndex];
                    xOffset -= offsetDelta;
                    foremostUnitController.StartCoroutine(uc.SlideStatusIcon(xOffset, () => {
                        slideCount--;
                    }));

                    // An icon kept at full width has room to show its content, so it plays its
                    // own skill effect and label.
                    if(offsetDelta >= defaultOffsets[unitIndex]) {
                        skillEffectShowingCount++;
                        uc.GetComponent<UnitAppearanceController>().ShowSkillEffect(()=>{
                            skillEffectShowingCount--;
                        });
                        textShowingCount++;
                        foremostUnitController.StartCoroutine(uc.ShowTextLabel(() => {
                            textShowingCount--;
                        }));
                    }
                }
            }

            // The foremost icon always shows its skill effect and label, whether or not any slide
            // ran.
            skillEffectShowingCount++;
            foremostUnitController.GetComponent<UnitAppearanceController>().ShowSkillEffect(()=>
                                                                                    {
                skillEffectShowingCount--;
            });
            textShowingCount++;
            foremostUnitController.StartCoroutine(foremostUnitController.ShowTextLabel(() => {
                textShowingCount--;
            }));
            while(slideCount > 0 || skillEffectShowingCount > 0 || textShowingCount > 0) {
                yield return null;
            }

            if(unitControllersToHide.Count > 0) {
                int showingCount = 0;
                foreach(UnitController uc in unitControllersToHide) {
                    showingCount++;
                    foremostUnitController.StartCoroutine(uc.PlayStatusIconAlignmentShow(() => {
                        showingCount--;
                    }));
                }
                while(showingCount > 0) {
                    yield return null;
                }
            }

            if (callback != null) {
                callback();
            }

            yield break;
        }
        /// <summary>
        /// Stops a running show animation so the two never overlap. It restarts the hide only if
        /// the hide is not already playing, so a second call just waits on the same run. The yield
        /// after Play gives the animation a frame to start before IsPlaying is polled.
        /// </summary>
        public IEnumerator PlayAlignmentHide(Action callback)
        {
            if(statusContentAnim.IsPlaying("UnitIconAlignmentShow")) {
                statusContentAnim.Stop("UnitIconAlignmentShow");
            }

            if(!statusContentAnim.IsPlaying("UnitIconAlignmentHide")) {
                statusContentAnim.Play("UnitIconAlignmentHide");
                yield return 0;
            }
            while (statusContentAnim.IsPlaying("UnitIconAlignmentHide")) {
                // 速度ボタンの更新が途中で切れるのでマニュアルで更新
                statusContentUIWidget.MarkAsChanged();
                yield return 0;
            }
            // 速度ボタンの更新が途中で切れるのでマニュアルで更新
            statusContentUIWidget.MarkAsChanged();

            if(callback != null) {
                callback();
            }
            yield break;
        }
        public void StopAlignmentHide()
        {
            if(statusContentAnim.IsPlaying("UnitIconAlignmentHide")) {
                statusContentAnim.Stop("UnitIconAlignmentHide");
            }
        }
        /// <summary>
        /// Unlike PlayAlignmentHide, this always restarts the show animation and leaves any running
        /// hide alone; StopAlignmentHide can be called first to end it.
        /// </summary>
        public IEnumerator PlayAlignmentShow(Action callback)
        {
            statusContentAnim.Play("UnitIconAlignmentShow");
            yield return 0;

            while(statusContentAnim.IsPlaying("UnitIconAlignmentShow")) {
                // 速度ボタンの更新が途中で切れるのでマニュアルで更新
                statusContentUIWidget.MarkAsChanged();
                yield return 0;
            }
            // 速度ボタンの更新が途中で切れるのでマニュアルで更新
            statusContentUIWidget.MarkAsChanged();

            if(callback != null) {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// Tweens from 0 to offsetX over 0.3 seconds with a quintic ease-out, always starting at
        /// zero rather than at the current offset. Frames that arrive while the warfield is not
        /// aligning units are ignored, so the offset and the icon position stay put.
        /// </summary>
        public IEnumerator Slide(float offsetX, Action callback)
        {
            Action<float> onUpdate = val => {
                if(warFieldController.IsAligningUnits) {
                    CurrentSlideOffset = val;
                    unitController.UpdateStatusIconPosition();
                }
            };
            Action onComplete = () => {
                isSlidingStatusIcon = false;
            };

            Hashtable param = iTween.Hash(
                "from", 0f,
                "to", offsetX,
                "easetype", iTween.EaseType.easeOutQuint,
                "time", 0.3f,
                "onupdate", onUpdate,
                "oncomplete", onComplete);

            iTween.ValueTo(statusIconGameObject, param);
            isSlidingStatusIcon = true;
            yield return 0;

            while(isSlidingStatusIcon) {
                yield return 0;
            }

            if(callback != null) {
                callback();
            }
            yield break;
        }
    }
}
