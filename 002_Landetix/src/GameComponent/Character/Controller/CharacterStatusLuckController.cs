/*
 * Fades a luck display in and out. While it is shown and the inherited trait slot is open, it
 * keeps cross-fading between the luck widget and a slot-open notice. Show can first write the
 * before value and color, fade the whole object in over 0.2 s, then write the after value; if the
 * display is already fully shown, it writes the after value at once. Reaching the shown state
 * restarts the alternation coroutine, and hiding stops it. A State field tracks the fades so that
 * a Show while fully shown skips the fade-in and a Hide while hidden skips the fade-out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Localize;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    public class CharacterStatusLuckController : GameBehaviour
    {
        [SerializeField]
        private GameObject luckGameObject;
        [SerializeField]
        private GameObject inheritedSlotOpenGameObject;
        [SerializeField]
        private UILabel luckLabel;
        [SerializeField]
        private UINumber luckNumber;
        /// <summary>
        /// Starts as Hidden, the enum's first member. It becomes Shown or Hidden only in the tween
        /// finish callbacks.
        /// </summary>
        private State state;
        private IEnumerator luckAndSlotSwitchRoutine;
        private uint luckMax;
        private bool isInheritedTraitSlotOpened;

        private void Awake()
        {
            // The slot-open notice starts invisible, so only the luck widget shows until the
            // alternation runs.
            inheritedSlotOpenGameObject.GetComponent<UIWidget>().alpha = 0;
        }

        public void Show(uint? beforeLuck, Color? beforeColor, uint afterLuck, Color afterColor, uint luckMax, bool isInheritedTraitSlotOpened)
        {
            this.luckMax = luckMax;
            this.isInheritedTraitSlotOpened = isInheritedTraitSlotOpened;
            // Resets both widgets to the luck-visible starting pair before either branch, since an
            // earlier alternation may have left the notice showing.
            OnShowing();

            if (state == State.Shown)
            {
                luckLabel.color = afterColor;
                SetLuckLabel(afterLuck);
                OnShown();
            }
            else
            {
                state = State.Showing;
                // The before values are applied only when both are given; otherwise the label
                // keeps its previous content while fading in.
                if (beforeLuck != null && beforeColor != null)
                {
                    luckLabel.color = (Color)beforeColor;
                    SetLuckLabel((uint)beforeLuck);
                }

                var tween = TweenAlpha.Begin(gameObject, 0.2f, 1);
                tween.SetOnFinished(() =>
                {
                    // The after values are written only once the fade-in completes, and then the
                    // alternation starts.
                    state = State.Shown;
                    luckLabel.color = afterColor;
                    SetLuckLabel(afterLuck);
                    DestroyImmediate(tween);
                    OnShown();
                });
            }
        }

        public void Hide(uint? luck, Color? color)
        {
            OnHiding();

            // An already hidden controller skips the fade. The given luck is written here as a
            // plain number, without the max check that SetLuckLabel makes.
            if (state != State.Hidden)
            {
                if (luck != null && color != null)
                {
                    luckLabel.color = (Color)color;
                    luckNumber.Number = (int)luck;
                }

                state = State.Hiding;

                var tween = TweenAlpha.Begin(gameObject, 0.2f, 0);
                tween.SetOnFinished(() =>
                {
                    state = State.Hidden;
                    DestroyImmediate(tween);
                });
            }
        }

        private void SetLuckLabel(uint luck)
        {
            // At the cap, the number widget is set to 0 and the label shows the localized max text
            // instead.
            if (luck == luckMax)
            {
                luckNumber.SetNumber(0, true, true, null);
                luckLabel.text = Text.Get("max");
            }
            else
            {
                luckNumber.Number = (int)luck;
            }
        }

        private void OnShowing()
        {
            luckGameObject.GetComponent<UIWidget>().alpha = 1;
            inheritedSlotOpenGameObject.GetComponent<UIWidget>().alpha = 0;
        }

        private void OnShown()
        {
            StopLuckAndSlotSwitchRoutine();
            StartLuckAndSlotSwitchRoutine();
        }

        private void OnHiding()
        {
            StopLuckAndSlotSwitchRoutine();
        }

        private void StopLuckAndSlotSwitchRoutine()
        {
            if (luckAndSlotSwitchRoutine != null)
            {
                StopCoroutine(luckAndSlotSwitchRoutine);
            }
        }

        private void StartLuckAndSlotSwitchRoutine()
        {
            luckAndSlotSwitchRoutine = GetLuckAndSlotSwitchRoutine(isInheritedTraitSlotOpened);
            StartCoroutine(luckAndSlotSwitchRoutine);
        }

        private IEnumerator GetLuckAndSlotSwitchRoutine(bool isInheritedTraitSlotOpened)
        {
            // Without an open slot there is nothing to alternate, so the luck widget stays shown.
            if (!isInheritedTraitSlotOpened)
            {
                yield break;
            }

            var widgetEnumerator = GetWidgerEnumerator();
            var animationFinished = false;
            var formerGameObject = luckGameObject;
            TweenAlpha tween = null;

            // The enumerator never ends, so this loop runs until the coroutine is stopped.
            // Starting from the luck widget, each round waits 1.2 s, fades the current widget out
            // over 0.2 s, then fades the next one in, giving notice, luck, notice and so on.
            while (widgetEnumerator.MoveNext())
            {
                yield return new WaitForSeconds(1.2f);

                animationFinished = false;
                tween = TweenAlpha.Begin(formerGameObject, 0.2f, 0);
                tween.SetOnFinished(() =>
                {
                    animationFinished = true;
                    DestroyImmediate(tween);
                });

                // Waits frame by frame for the fade-out callback before switching widgets, so the
                // two widgets never fade at the same time.
                while (!animationFinished)
                {
                    yield return null;
                }

                formerGameObject = widgetEnumerator.Current;

                animationFinished = false;
                tween = TweenAlpha.Begin(formerGameObject, 0.2f, 1);
                tween.SetOnFinished(() =>
                {
                    animationFinished = true;
                    DestroyImmediate(tween);
                });

                while (!animationFinished)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Yields the two widgets in turn forever. The index wraps to 0 after the last widget, so
        /// the sequence is notice, luck, notice, luck.
        /// </summary>
        private IEnumerator<GameObject> GetWidgerEnumerator()
        {
            var index = 0;
            var widgets = new List<GameObject>
            {
                inheritedSlotOpenGameObject,
                luckGameObject
            };

            while (true)
            {
                yield return widgets[index++];

                if (widgets.Count <= index)
                {
                    index = 0;
                }
            }
        }

        private enum State
        {
            Hidden,
            Showing,
            Shown,
            Hiding
        }
    }
}
