/*
 * Shows one of three lists in a single label (innate traits, inherited traits or resistances) with
 * a matching button background, and cycles through them on each tap. The Set methods fill a
 * per-state text cache. Every change, of text or of state, ends in RefreshDisplay, which copies
 * the current state's cached text and sprite to the widgets. Initialize sets the starting state
 * and an optional callback that is told of each tap-driven state change.
 */
using System;
using System.Collections.Generic;
using TeldaRel.Localize;
using Landetix.Model.Character.Trait;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    public class CharacterStatusTraitController : GameBehaviour
    {
        [SerializeField]
        private UIButton button;

        [SerializeField]
        private UILabel traitNamesLabel;

        [SerializeField]
        private TweenAlpha blinkTweenAlpha;

        /// <summary>
        /// Which list is shown; it is changed by Initialize, SetTraitDisplayState and the tap
        /// cycle.
        /// </summary>
        private TraitDisplayState currentDisplayState;

        /// <summary>
        /// Cached label text per state. A state with no entry leaves the label untouched on
        /// refresh, so until a Set method runs the label keeps its previous text.
        /// </summary>
        private Dictionary<TraitDisplayState, string> textByDisplayState = new Dictionary<TraitDisplayState, string>();

        private Dictionary<TraitDisplayState, string> bgSpriteNameByDisplayStateCache;

        /// <summary>
        /// Built lazily on first read and reused afterwards. States other than these three keep the
        /// button's current sprites.
        /// </summary>
        private Dictionary<TraitDisplayState, string> bgSpriteNameByDisplayState
        {
            get
            {
                if (bgSpriteNameByDisplayStateCache == null)
                {
                    bgSpriteNameByDisplayStateCache = new Dictionary<TraitDisplayState, string>
                    {
                        { TraitDisplayState.InnateTrait, "ButtonTokusei" },
                        { TraitDisplayState.InheritedTrait, "ButtonKeisyou" },
                        { TraitDisplayState.Resistance, "ButtonTaisei" },
                    };
                }

                return bgSpriteNameByDisplayStateCache;
            }
        }

        private Action<TraitDisplayState> onChangeDisplayStateAction;

        public void Initialize(TraitDisplayState displayState, Action<TraitDisplayState> onChangeDisplayStateAction = null)
        {
            currentDisplayState = displayState;

            this.onChangeDisplayStateAction = onChangeDisplayStateAction;

            this.RefreshDisplay();
        }

        public void SetTraitDisplayState(TraitDisplayState traitDisplayState)
        {
            currentDisplayState = traitDisplayState;

            this.RefreshDisplay();
        }

        /// <summary>
        /// 与えられたリストを名前に変換し、改行で区切ってLabelに表示する
        /// </summary>
        public void SetTraitNames(IList<ITraitViewModel> innateTraitViewModels,
                                  IList<ITraitViewModel> inheritedTraitViewModels,
                                  IList<IResistanceViewModel> resistanceViewModels)
        {
            // A null list and an empty list both show the localized none text. Otherwise the names
            // are joined one per line, so two traits become two lines.
            if (innateTraitViewModels == null || innateTraitViewModels.Count == 0)
            {
                textByDisplayState[TraitDisplayState.InnateTrait] = Text.Get("none");
            }
            else
            {
                var traitNames = new List<string>();

                foreach (var traitViewModel in innateTraitViewModels)
                {
                    traitNames.Add(traitViewModel.Name);
                }

                textByDisplayState[TraitDisplayState.InnateTrait] = string.Join("\n", traitNames.ToArray());
            }


            var inheritedTraitNames = new List<string>();

            if (inheritedTraitViewModels != null)
            {
                foreach (var traitViewModel in inheritedTraitViewModels)
                {
                    var traitName = traitViewModel.Name;
                    // Inherited names that are null or empty are dropped, so a list holding only
                    // blank names still shows none.
                    if (!string.IsNullOrEmpty(traitName))
                    {
                        inheritedTraitNames.Add(traitName);
                    }
                }
            }

            if (inheritedTraitNames.Count == 0)
            {
                textByDisplayState[TraitDisplayState.InheritedTrait] = Text.Get("none");
            }
            else
            {
                textByDisplayState[TraitDisplayState.InheritedTrait] = string.Join("\n", inheritedTraitNames.ToArray());
            }


            if (resistanceViewModels == null || resistanceViewModels.Count == 0)
            {
                textByDisplayState[TraitDisplayState.Resistance] = Text.Get("none");
            }
            else
            {
                var resistanceNames = new List<string>();

                foreach (var resistanceViewModel in resistanceViewModels)
                {
                    resistanceNames.Add(resistanceViewModel.Name);
                }

                textByDisplayState[TraitDisplayState.Resistance] = string.Join("\n", resistanceNames.ToArray());
            }

            // Refreshes once, after all three entries have been written.
            this.RefreshDisplay();
        }

        /// <summary>
        /// 特性一覧欄には何も表示しない
        /// </summary>
        public void RemoveAllTraitNames()
        {
            textByDisplayState[TraitDisplayState.InnateTrait] = string.Empty;
            textByDisplayState[TraitDisplayState.InheritedTrait] = string.Empty;
            textByDisplayState[TraitDisplayState.Resistance] = string.Empty;

            this.RefreshDisplay();
        }

        /// <summary>
        /// 特性一覧欄を不明表示に変更する
        /// </summary>
        public void SetAllTraitNamesUnknown()
        {
            var unknownStr = Text.Get("battle.simple_chara_detail.unknown");

            textByDisplayState[TraitDisplayState.InnateTrait] = unknownStr;
            textByDisplayState[TraitDisplayState.InheritedTrait] = unknownStr;
            textByDisplayState[TraitDisplayState.Resistance] = unknownStr;

            this.RefreshDisplay();
        }

        public void SetResistanceTraitNames(string names)
        {
            textByDisplayState[TraitDisplayState.Resistance] = names;

            this.RefreshDisplay();
        }

        public void SetBlinkEnabled(bool isEnabled)
        {
            // Acts only on a real change, restarting the tween from its beginning before enabling
            // it so the blink starts from its first frame.
            if (blinkTweenAlpha.enabled != isEnabled)
            {
                blinkTweenAlpha.ResetToBeginning();
                blinkTweenAlpha.enabled = isEnabled;
            }
        }

        public void SetButtonEnabled(bool isEnabled)
        {
            button.isEnabled = isEnabled;
        }

        public void OnTapChangeStateButton( )
        {
            ChangeDisplayState();
        }

        private void ChangeDisplayState()
        {
            // 特性一覧⇒継承⇒耐性⇒特性一覧⇒繰り返し
            switch (currentDisplayState)
            {
                case TraitDisplayState.InnateTrait:
                    currentDisplayState = TraitDisplayState.InheritedTrait;
                    break;
                case TraitDisplayState.InheritedTrait:
                    currentDisplayState = TraitDisplayState.Resistance;
                    break;
                case TraitDisplayState.Resistance:
                    currentDisplayState = TraitDisplayState.InnateTrait;
                    break;
                default:
                    // States other than the three that are cycled cannot be advanced and raise an
                    // ArgumentException.
                    throw new ArgumentException(string.Format("Unhandled TraitDisplayState:{0}!", currentDisplayState));
            }

            // The callback receives the new state before the widgets are refreshed.
            if(onChangeDisplayStateAction != null)
            {
                onChangeDisplayStateAction(currentDisplayState);
            }

            this.RefreshDisplay();
        }

        private void RefreshDisplay()
        {
            if (textByDisplayState.ContainsKey(currentDisplayState))
            {
                traitNamesLabel.text = textByDisplayState[currentDisplayState];
            }

            if (bgSpriteNameByDisplayState.ContainsKey(currentDisplayState))
            {
                // Normal and hover use the same sprite, so hovering does not change the
                // background.
                button.normalSprite = bgSpriteNameByDisplayState[currentDisplayState];
                button.hoverSprite = bgSpriteNameByDisplayState[currentDisplayState];
            }
        }
    }
}
