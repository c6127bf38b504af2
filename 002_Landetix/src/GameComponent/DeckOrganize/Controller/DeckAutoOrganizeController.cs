/*
 * Drives the automatic deck-organize screen: the player taps deck units to mark them as targets,
 * then picks an attribute toggle (all attributes, or attribute IDs 2 to 5). That choice sets the
 * filter on a UnitAndAttributeBased model and runs its auto-organize at once against the deck, the
 * user's characters and the cost cap. GetInitializer has to run first; it wires the buttons, wraps
 * each unit controller of the base deck view in an AutoOrganizeUnitController stored by unit ID,
 * and registers tutorial targets. Whether any unit is selected decides if the attribute toggles
 * are usable, and every change of targets turns the active toggle off again. The opening and
 * closing coroutines wait on flags set by OpeningAnimationFinished and ClosingAnimationFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.Tutorial;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckOrganize.AutoOrganize;
using Landetix.Model.DeckUnit;
using UnityEngine;

namespace Landetix.GameComponent.DeckOrganize.Controller
{
    public class DeckAutoOrganizeController : GameBehaviour
    {
        [SerializeField]
        private UISwitchingLabel switchTimingLabel = default(UISwitchingLabel);
        [SerializeField]
        private UIButton uiCancelButton = default(UIButton);
        [SerializeField]
        private UIButton uiCompleteButton = default(UIButton);
        [SerializeField]
        private TmpSpecialFeatureUserDeckBaseController baseController = default(TmpSpecialFeatureUserDeckBaseController);
        [SerializeField]
        private UIToggleButtonController uiAOBalanceButton = default(UIToggleButtonController);
        [SerializeField]
        private UIToggleButtonController uiAO2Button = default(UIToggleButtonController);
        [SerializeField]
        private UIToggleButtonController uiAO3Button = default(UIToggleButtonController);
        [SerializeField]
        private UIToggleButtonController uiAO4Button = default(UIToggleButtonController);
        [SerializeField]
        private UIToggleButtonController uiAO5Button = default(UIToggleButtonController);
        [SerializeField]
        private UIAtlas uiAtlas = default(UIAtlas);
        [SerializeField]
        private string selectedFrameSpriteName = default(string);
        [SerializeField]
        private GameObject selectGuideSpritePrefab = default(GameObject);
        [SerializeField]
        private Vector2 selectedFrameSizeForCharacter = default(Vector2);
        [SerializeField]
        private RenderTextureController renderTextureController = default(RenderTextureController);
        [SerializeField]
        private UITexture dummyDeckTexture = default(UITexture);
        [SerializeField]
        private AutoOrganizeButtonsController autoOrganizeButtonsController = default(AutoOrganizeButtonsController);

        private UnitAndAttributeBased autoOrganizeModel;
        private IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, Landetix.Model.Character.ISpecialFeatureUserCharacter> deckModel;
        private IList<Landetix.Model.Character.ISpecialFeatureUserCharacter> userCharacters;
        private uint deckCostMax;
        /// <summary>
        /// Keyed by each unit's UnitID; filled in GetInitializer and used to route taps, guide
        /// changes and resets to the per-unit selection controllers.
        /// </summary>
        private IDictionary<byte, AutoOrganizeUnitController> autoOrganizeUnitControllerMap;
        private MateAnimatorExt.AnimatorData animatorData;
        /// <summary>
        /// Set by the public OpeningAnimationFinished and ClosingAnimationFinished methods; the
        /// animation coroutines poll them every frame.
        /// </summary>
        private bool isOpeningAnimationFinished = false;
        private bool isClosingAnimationFinished = false;
        private UIAtlas additiveDeckUIAtlas;

        public event Action CancelButtonTapped;
        public event Action CompleteButtonTapped;

        /// <summary>
        /// Must complete before other members are used, since the unit map and the model are
        /// created here. Steps of the base deck initializer are passed through to the caller, while
        /// the buttons initializer is drained within a single step.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache, IDeck<TmpSpecialFeatureUserDeckUnitModel, Landetix.Model.Character.IOrganizedSpecialFeatureUserCharacter, Landetix.Model.Character.ISpecialFeatureUserCharacter> deckModel, IList<Landetix.Model.Character.ISpecialFeatureUserCharacter> userCharacters, uint deckCostMax, TimeLine timeLine, UIAtlas additiveDeckUIAtlas)
        {
            this.deckModel = deckModel;
            this.userCharacters = userCharacters;
            this.deckCostMax = deckCostMax;
            this.animatorData = this.GetComponent<MateAnimatorExt.AnimatorData>();
            this.additiveDeckUIAtlas = additiveDeckUIAtlas;

            // ここからUIボタン初期化
            global::EventDelegate.Add(this.uiCompleteButton.onClick, new global::EventDelegate.Callback(this.OnCompleteButtonTapped));
            global::EventDelegate.Add(this.uiCancelButton.onClick, new global::EventDelegate.Callback(this.OnCancelButtonTapped));

            // 色属性IDが入る。全属性ならnull
            this.autoOrganizeModel = new UnitAndAttributeBased();
            // Balance toggle: turning it on disables its own collider so it can't be tapped again
            // while active, applies a null (all-attribute) filter, stops the button blinking and
            // reports the tutorial step. Turning it off only restores the collider.
            this.uiAOBalanceButton.ValueChanged += isOn =>
            {
                if (isOn)
                {
                    this.SetColliderEnabled(this.uiAOBalanceButton, false);
                    this.SetAttributeFilter(this.autoOrganizeModel, null);
                    this.OnFilterExecuted();
                    this.TutorialAutoOrganizeDone();
                }
                else
                {
                    // この属性を選択している状態で他の属性を選んだ時はここで処理しない
                    this.SetColliderEnabled(this.uiAOBalanceButton, true);
                }
            };
            // チュートリアルに必要なのでコライダ再生成余裕をもって登録しておく
            Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.AllAttributeSelection, this.uiAOBalanceButton.gameObject);
            Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.AutoDeckOrganizeDoneSelection, this.uiCompleteButton.gameObject);
            // Toggles for attribute IDs 2 to 5 follow the same pattern without the tutorial step;
            // SetAttributeFilter turns the previous toggle off, and each off branch restores its
            // collider once its toggle goes off.
            this.uiAO2Button.ValueChanged += isOn =>
            {
                if (isOn)
                {
                    this.SetColliderEnabled(this.uiAO2Button, false);
                    this.SetAttributeFilter(this.autoOrganizeModel, 2);
                    this.OnFilterExecuted();
                }
                else
                {
                    // この属性を選択している状態で他の属性を選んだ時はここで処理しない
                    this.SetColliderEnabled(this.uiAO2Button, true);
                }
            };
            this.uiAO3Button.ValueChanged += isOn =>
            {
                if (isOn)
                {
                    this.SetColliderEnabled(this.uiAO3Button, false);
                    this.SetAttributeFilter(this.autoOrganizeModel, 3);
                    this.OnFilterExecuted();
                }
                else
                {
                    // この属性を選択している状態で他の属性を選んだ時はここで処理しない
                    this.SetColliderEnabled(this.uiAO3Button, true);
                }
            };
            this.uiAO4Button.ValueChanged += isOn =>
            {
                if (isOn)
                {
                    this.SetColliderEnabled(this.uiAO4Button, false);
                    this.SetAttributeFilter(this.autoOrganizeModel, 4);
                    this.OnFilterExecuted();
                }
                else
                {
                    // この属性を選択している状態で他の属性を選んだ時はここで処理しない
                    this.SetColliderEnabled(this.uiAO4Button, true);
                }
            };
            this.uiAO5Button.ValueChanged += isOn =>
            {
                if (isOn)
                {
                    this.SetColliderEnabled(this.uiAO5Button, false);
                    this.SetAttributeFilter(this.autoOrganizeModel, 5);
                    this.OnFilterExecuted();
                }
                else
                {
                    // この属性を選択している状態で他の属性を選んだ時はここで処理しない
                    this.SetColliderEnabled(this.uiAO5Button, true);
                }
            };

            // The base initializer gets the label's GetTimingInfo method as a delegate, not a
            // value.
            var baseInitializer = this.baseController.GetInitializer(resourceCache, deckModel, this.deckCostMax, timeLine, this.additiveDeckUIAtlas, this.switchTimingLabel.GetTimingInfo);
            while (baseInitializer.MoveNext())
            {
                yield return baseInitializer.Current;
            }
            // Set only after the base initializer has finished.
            this.baseController.IsLongTapIconEnabled = false;

            this.autoOrganizeUnitControllerMap = new Dictionary<byte, AutoOrganizeUnitController>();
            this.baseController.ForEachUnit(unitController =>
            {
                unitController.CharacterTapped += this.CharacterTapped;
                var autoOrganizeUnitController = unitController.gameObject.AddComponent<AutoOrganizeUnitController>();
                // オートオーガナイズのユニット成功、解除イベントをimplされたメソッドにつなぐ
                autoOrganizeUnitController.ValueChanged += this.UnitValueChanged;
                autoOrganizeUnitController.UiAtlas = this.uiAtlas;
                autoOrganizeUnitController.SelectedSpriteName = this.selectedFrameSpriteName;
                autoOrganizeUnitController.SelectedFrameSizeForCharacter = this.selectedFrameSizeForCharacter;
                autoOrganizeUnitController.SelectGuideSpritePrefab = this.selectGuideSpritePrefab;

                // One entry per unit; a repeated UnitID would replace the earlier controller in
                // the map.
                this.autoOrganizeUnitControllerMap[unitController.DeckUnitViewModel.DeckUnitModel.UnitID] = autoOrganizeUnitController;
            });

            // Unit 1 is the one whose collider is registered for the tutorial.
            byte tutorialUnitID = 1;
            this.baseController.RegisterUnitColliderForTutorial(tutorialUnitID);

            // Run to completion without yielding, so its steps add no frames to the caller.
            var buttonsInitializer = this.autoOrganizeButtonsController.GetInitializer(this.additiveDeckUIAtlas);
            while (buttonsInitializer.MoveNext())
            {
            }
        }

        public IEnumerator GetOpeningAnimation()
        {
            // Cleared before playing so a flag left from an earlier run can't end the wait early.
            this.isOpeningAnimationFinished = false;
            this.animatorData.Stop();
            this.animatorData.PlayAtTime("Opening", 0, false);

            this.SetSelectGuideEnabled(true);

            while (!this.isOpeningAnimationFinished)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Before the closing animation, a snapshot of the deck widget is rendered into
        /// dummyDeckTexture and shown at full alpha; the texture is destroyed once
        /// ClosingAnimationFinished has been called.
        /// </summary>
        public IEnumerator GetClosingAnimation()
        {
            this.isClosingAnimationFinished = false;
            yield return null;
            // The capture happens one frame after the coroutine starts, and the animation starts
            // one frame after the capture.
            var deck = this.baseController.gameObject.GetComponent<UIWidget>();
            var texture = this.renderTextureController.GetTexture(deck);
            this.dummyDeckTexture.mainTexture = texture;
            this.dummyDeckTexture.alpha = 1f;
            yield return null;
            this.animatorData.Stop();
            this.animatorData.PlayAtTime("Closing", 0, false);


            this.SetSelectGuideEnabled(false); 

            while (!this.isClosingAnimationFinished)
            {
                yield return null;
            }
            Destroy(texture);
        }

        /// <summary>
        /// Returns the screen to its no-selection state: toggles disabled, the active toggle turned
        /// off, all units deselected and targets cleared, guides hidden, then mark animations
        /// re-synced.
        /// </summary>
        public void Reset()
        {
            this.SetAllToggleEnabled(false);
            this.ResetAttributeFilter();
            this.ResetUnitFilter();
            this.SetSelectGuideEnabled(false);
            this.baseController.SyncAllMarkAnimation();
        }

        public void OpeningAnimationFinished()
        {
            this.isOpeningAnimationFinished = true;
        }

        public void ClosingAnimationFinished()
        {
            this.isClosingAnimationFinished = true;
        }

        public void UpdateUserCharacter()
        {
            this.baseController.UpdateUserCharacter();
        }

        /// <summary>
        /// Only x and y follow the given world position; the deck keeps its own z.
        /// </summary>
        public void SetDeckWorldPosition(Vector3 worldDeckPosition)
        {
            var localPos = this.baseController.gameObject.transform.position;
            localPos.x = worldDeckPosition.x;
            localPos.y = worldDeckPosition.y;
            this.baseController.gameObject.transform.position = localPos;
        }

        public void ResetAttributeFilter()
        {
            this.ToggleOffCurrent();
            this.currentAttributeFilter = 0;
        }

        /// <summary>
        /// Clears each unit's flag and then empties the model's targets, so the model ends up with
        /// no targets whatever the flags were.
        /// </summary>
        public void ResetUnitFilter()
        {
            foreach (var autoOrganizeUnitController in this.autoOrganizeUnitControllerMap.Values)
            {
                autoOrganizeUnitController.Selected = false;
            }

            this.autoOrganizeModel.RemoveAllTargets();
        }

        private void TutorialAutoOrganizeDone()
        {
            this.StartCoroutine(this.GetTutorialAutoOrganizeDoneRoutine());
        }

        /// <summary>
        /// Waits for the end of the frame before advancing the tutorial, so the step advances after
        /// the current frame has rendered.
        /// </summary>
        private IEnumerator GetTutorialAutoOrganizeDoneRoutine()
        {
            yield return new WaitForEndOfFrame();
            Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.AutoOrganizeDone);
        }

        /// <summary>
        /// Once an attribute is applied, the buttons stop blinking and blinking is switched off.
        /// </summary>
        private void OnFilterExecuted()
        {
            this.autoOrganizeButtonsController.OnStopBlink();
            this.autoOrganizeButtonsController.IsBlinkEnabled = false;
        }

        private void OnCancelButtonTapped()
        {
            this.CancelButtonTapped();
        }

        private void OnCompleteButtonTapped()
        {
            this.CompleteButtonTapped();
        }

        /// <summary>
        /// Flips the tapped unit's selection flag on its AutoOrganizeUnitController, whose
        /// ValueChanged UnitValueChanged subscribes to, and tells the tutorial a deck character was
        /// selected.
        /// </summary>
        private void CharacterTapped(TmpSpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
        {
            bool next = !this.autoOrganizeUnitControllerMap[unitController.DeckUnitViewModel.DeckUnitModel.UnitID].Selected;
            this.autoOrganizeUnitControllerMap[unitController.DeckUnitViewModel.DeckUnitModel.UnitID].Selected = next;
            Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.DeckCharacterSelected);
        }

        /// <summary>
        /// Keeps the model's target set in step with the unit's flag, then recounts selected units
        /// across the whole map.
        /// </summary>
        private void UnitValueChanged(AutoOrganizeUnitController autoOrganizeUnitController)
        {
            if (autoOrganizeUnitController.Selected)
            {
                this.autoOrganizeModel.AddTargetUnit(autoOrganizeUnitController.DeckUnitModel.UnitID);
            }
            else
            {
                this.autoOrganizeModel.RemoveTargetUnit(autoOrganizeUnitController.DeckUnitModel.UnitID);
            }

            byte targetUnitCount = 0;
            foreach (var key in this.autoOrganizeUnitControllerMap.Keys)
            {
                if (this.autoOrganizeUnitControllerMap[key].Selected)
                {
                    targetUnitCount++;
                }
            }

            // Any change of targets cancels the applied attribute, so the player has to choose one
            // again.
            this.ToggleOffCurrent();

            // With no targets the select guide returns, toggles are disabled and blinking stops;
            // with one or more the guide hides, toggles enable and the buttons blink to prompt an
            // attribute choice.
            if (targetUnitCount == 0)
            {
                this.SetSelectGuideEnabled(true);
                this.SetAllToggleEnabled(false);
                this.autoOrganizeButtonsController.OnStopBlink();
            }
            else
            {
                this.SetSelectGuideEnabled(false);
                this.SetAllToggleEnabled(true);
                this.autoOrganizeButtonsController.OnStartBlink();
            }
        }

        /// <summary>
        /// Maps the filter value back to its toggle: null is the balance button, 0 means no toggle
        /// is active and returns null, 2 to 5 return their buttons, and any other value, 1
        /// included, throws.
        /// </summary>
        private UIToggleButtonController GetToggleControllerByAttributeID(byte? attributeID)
        {
            if (!attributeID.HasValue)

            {
                return this.uiAOBalanceButton;
            }
            switch (attributeID.Value)
            {
                case 0:
                    return null;
                case 2:
                    return this.uiAO2Button;
                case 3:
                    return this.uiAO3Button;
                case 4:
                    return this.uiAO4Button;
                case 5:
                    return this.uiAO5Button;
                default:
                    throw new Exception("Impossible");
            }
        }

        // attributeIDは、全色だったらnull, 色属性のIDだったらそのID, 色属性がない属性だったら0
        private byte? currentAttributeFilter;

        /// <summary>
        /// currentAttributeFilter holds null for all attributes, an attribute ID for one attribute,
        /// or 0 for none. The field starts as null, which the lookup treats as the balance button.
        /// </summary>
        private void SetAttributeFilter(UnitAndAttributeBased unitAndAttributeBased, byte? attributeID)
        {
            // Turns off the previously active toggle before the new value is recorded.
            this.ToggleOffCurrent();
            this.currentAttributeFilter = attributeID;
            if (!attributeID.HasValue)
            {
                unitAndAttributeBased.AttributeFilter = null;
            }
            else
            {
                // A single attribute ID becomes the model's filter through
                // CharacterAttributeBuilder; null leaves the filter empty for all attributes.
                var builder = new CharacterAttributeBuilder();
                unitAndAttributeBased.AttributeFilter = builder.BuildByAttributeID(attributeID.Value);
            }

            // Every filter choice reruns organizing immediately.
            this.AutoOrganize();
        }

        private void ToggleOffCurrent()
        {
            var toggleController = this.GetToggleControllerByAttributeID(this.currentAttributeFilter);
            if (toggleController != null)
            {
                toggleController.On = false;
            }
            // Afterwards the value is 0, so a second call finds no toggle and changes nothing.
            this.currentAttributeFilter = 0;
        }

        private void SetAllToggleEnabled(bool isEnabled)
        {
            this.uiAOBalanceButton.ToggleEnabled = isEnabled;
            this.uiAO2Button.ToggleEnabled = isEnabled;
            this.uiAO3Button.ToggleEnabled = isEnabled;
            this.uiAO4Button.ToggleEnabled = isEnabled;
            this.uiAO5Button.ToggleEnabled = isEnabled;
        }

        private void SetSelectGuideEnabled(bool isEnabled)
        {
            foreach (var autoOrganizeUnitController in this.autoOrganizeUnitControllerMap.Values)
            {
                autoOrganizeUnitController.SelectGuideEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Drains the model's enumerator in one call, blocking this frame, then refreshes the
        /// deck's characters from the updated model.
        /// </summary>
        private void AutoOrganize()
        {
            var enumerator = this.autoOrganizeModel.AutoOrganize(this.deckModel, this.userCharacters, this.deckCostMax);
            while (enumerator.MoveNext())
            {
                // デフォルトはブロッキングで処理する。
            }
            this.baseController.UpdateUserCharacter();
        }

        /// <summary>
        /// NGUI input reaches widgets through their colliders, so with this off, taps on that
        /// toggle are ignored.
        /// </summary>
        private void SetColliderEnabled(UIToggleButtonController uiToggleButtonController, bool enabled)
        {
            uiToggleButtonController.GetComponent<Collider>().enabled = enabled;
        }
    }
}
