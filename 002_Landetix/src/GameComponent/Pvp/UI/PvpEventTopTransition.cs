/*
 * Plays the legacy Animation clips of the PvP event top screen: its entrance, choosing one of
 * three enemies on the current route, deciding on one, battle preparation, the after-battle win,
 * advance and lose moves, and a flag-count cut-in. Most public steps start a coroutine that
 * launches clips together through PlayAnimation and counts them in a local waitCount that each
 * clip's callback lowers. The caller's callback runs once that count is back to zero. Start builds
 * maps keyed by route pattern 1 to 3 and enemy index 0 to 2, and SelectRoutePattern and
 * SelectEnemy set the keys that later steps read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.UI
{
    public class PvpEventTopTransition : GameBehaviour
    {
        [SerializeField] Animation header;

        [SerializeField] Animation footer;

        [SerializeField] Animation buttonDecide;

        [SerializeField] Animation vignetting;

        [SerializeField] Animation flagField;

        [SerializeField] Animation buttonTutorial;

        [SerializeField] Animation buttonTutorialBlink;

        [SerializeField] Animation flagCount1;

        [SerializeField] Animation flagCount2;

        [SerializeField] Animation flagCount3;

        [SerializeField] Animation flagCount4;

        [SerializeField] Animation flagCount5;

        [SerializeField] Animation flagCount6;

        [SerializeField] Animation victoriesBonus;

        [SerializeField] Animation panelEnemy;

        [SerializeField] Animation playerDeck;

        [SerializeField] Animation battlePreparationFooter;

        [SerializeField] Animation briefing;

        [SerializeField] Animation field;

        [SerializeField] Animation iconPlayer;

        /// <summary>
        /// Start maps each enemyXY component by route pattern and slot: the letters A, B, C stand
        /// for patterns 1, 2, 3 and slots 0, 1, 2, so enemyAB is pattern 1, slot 1.
        /// </summary>
        [SerializeField] Animation enemyAA;

        [SerializeField] Animation enemyAB;

        [SerializeField] Animation enemyAC;

        [SerializeField] Animation enemyBA;

        [SerializeField] Animation enemyBB;

        [SerializeField] Animation enemyBC;

        [SerializeField] Animation enemyCA;

        [SerializeField] Animation enemyCB;

        [SerializeField] Animation enemyCC;

        [SerializeField] Animation pvpFlagCount;

        /// <summary>
        /// EventTopInRoutine shows or hides this at first depending on IsAfterBattle, then always
        /// shows it before the route appears.
        /// </summary>
        [SerializeField] GameObject fieldGameObject;

        /// <summary>
        /// Only one of the tutorial and help buttons is active at a time. EventTopInRoutine,
        /// EventTopEnemySelectRoutine and EventTopEnemySelectOutRoutine pick which one from
        /// EnableTutorialButton.
        /// </summary>
        [SerializeField] UIWidget tutorialButtonWidget;

        [SerializeField] UIWidget helpButtonWidget;

        /// <summary>
        /// The routines below read these three flags to pick buttons and entrance clips. Start sets
        /// each to false, so a value set before Start runs is overwritten.
        /// </summary>
        public bool EnableTutorialButton { get; set; }

        /// <summary>
        /// When true, EventTopInRoutine shows the field and the return route at once and skips the
        /// player icon entrance.
        /// </summary>
        public bool IsAfterBattle { get; set; }

        /// <summary>
        /// Only read when IsAfterBattle is true; a win adds the PlayerRouteAppear clip on the field
        /// to the entrance.
        /// </summary>
        public bool DidPlayerWin { get; set; }

        /// <summary>
        /// These are the route objects for patterns 1, 2 and 3 in routeGameObjectMap. PlayerWin,
        /// PlayerAdvance and PlayerLose hide all three directly.
        /// </summary>
        [SerializeField] GameObject routePatternA;

        [SerializeField] GameObject routePatternB;

        [SerializeField] GameObject routePatternC;

        /// <summary>
        /// Shown together with the field from the start only when EventTopIn runs after a battle.
        /// </summary>
        [SerializeField] GameObject routeReturn;

        /// <summary>
        /// Both alphas are set to zero when enemy selection starts and by StopVictoriesBonus, so
        /// the bonus badge and label start hidden until the VictoriesBonus clip plays.
        /// </summary>
        [SerializeField] AnimatedAlpha victoriesBonusBadgeAnimatedAlpha;

        [SerializeField] AnimatedAlpha victoriesBonusLabelAnimatedAlpha;

        /// <summary>
        /// Outer key into the three maps below. Start sets 1, and SelectRoutePattern changes it
        /// without a range check, while only 1 to 3 are keys.
        /// </summary>
        int currentRoutePattern;

        /// <summary>
        /// Inner key of enemyAnimationMap and enemyDecideFieldAnimationClipNameMap. Only 0 to 2 are
        /// present, and SelectEnemy stores any value, so another index throws KeyNotFoundException
        /// at the next lookup.
        /// </summary>
        int currentEnemyIndex;

        /// <summary>
        /// Maps a route pattern to the starter that makes that route's three enemies appear;
        /// EventTopInRoutine looks it up with currentRoutePattern.
        /// </summary>
        Dictionary<int, Action<Action>> appearRouteActionMap;

        Dictionary<int, GameObject> routeGameObjectMap;

        /// <summary>
        /// Route pattern, then enemy index, gives the enemy's Animation component; for example,
        /// pattern 2 with index 2 gives enemyBC.
        /// </summary>
        Dictionary<int, Dictionary<int, Animation>> enemyAnimationMap;

        /// <summary>
        /// Uses the same keys as enemyAnimationMap and gives the field clip played when that enemy
        /// is decided, so pattern 3 with index 0 plays RoutePatternCA.
        /// </summary>
        Dictionary<int, Dictionary<int, string>> enemyDecideFieldAnimationClipNameMap;

        /// <summary>
        /// Builds all lookup maps, prepares the enemy selection clips and resets state. The other
        /// public methods read these maps, so they rely on Start having run first.
        /// </summary>
        protected void Start()
        {
            this.routeGameObjectMap = new Dictionary<int, GameObject>
            {
                { 1, routePatternA },
                { 2, routePatternB },
                { 3, routePatternC },
            };
            this.appearRouteActionMap = new Dictionary<int, Action<Action>>
            {
                { 1, (callback) => this.AppearRoutePatternA(callback) },
                { 2, (callback) => this.AppearRoutePatternB(callback) },
                { 3, (callback) => this.AppearRoutePatternC(callback) },
            };
            this.enemyAnimationMap = new Dictionary<int, Dictionary<int, Animation>>
            {
                {
                    1, new Dictionary<int, Animation>
                    {
                        { 0, enemyAA },
                        { 1, enemyAB },
                        { 2, enemyAC },
                    }
                },
                {
                    2, new Dictionary<int, Animation>
                    {
                        { 0, enemyBA },
                        { 1, enemyBB },
                        { 2, enemyBC },
                    }
                },
                {
                    3, new Dictionary<int, Animation>
                    {
                        { 0, enemyCA },
                        { 1, enemyCB },
                        { 2, enemyCC },
                    }
                }
            };
            this.enemyDecideFieldAnimationClipNameMap = new Dictionary<int, Dictionary<int, string>>
            {
                {
                    1, new Dictionary<int, string>
                    {
                        { 0, "RoutePatternAA" },
                        { 1, "RoutePatternAB" },
                        { 2, "RoutePatternAC" },
                    }
                },
                {
                    2, new Dictionary<int, string>
                    {
                        { 0, "RoutePatternBA" },
                        { 1, "RoutePatternBB" },
                        { 2, "RoutePatternBC" },
                    }
                },
                {
                    3, new Dictionary<int, string>
                    {
                        { 0, "RoutePatternCA" },
                        { 1, "RoutePatternCB" },
                        { 2, "RoutePatternCC" },
                    }
                },
            };

            // UnitSelecting loops until something stops it. Sharing layer 2 with UnitSelectStop
            // lets the cross-fades in PlaySelectOutEnemyRoutine and PlayEnemyDecideRoutine, which
            // use PlayMode.StopSameLayer, end that loop. All nine enemy components must have both
            // clips, since the indexer returns null for a missing state.
            ForEachEnemyAnimation(animation =>
            {
                animation["UnitSelecting"].wrapMode = WrapMode.Loop;
                animation["UnitSelecting"].layer = 2;
                animation["UnitSelectStop"].layer = 2;
            });

            this.IsAfterBattle = false;
            this.DidPlayerWin = false;
            this.EnableTutorialButton = false;
            // Route pattern 1 (routePatternA) is the one shown until SelectRoutePattern and a
            // later activation change it.
            this.currentRoutePattern = 1;
            this.ActivateCurrentRoutePattern();
            this.currentEnemyIndex = 0;
        }

        /// <summary>
        /// Only stores the pattern; nothing changes on screen until ActivateCurrentRoutePattern or
        /// EventTopIn runs.
        /// </summary>
        public void SelectRoutePattern(int pattern)
        {
            this.currentRoutePattern = pattern;
        }

        /// <summary>
        /// Hides all three route pattern objects. routeReturn is not in the map and keeps its
        /// state.
        /// </summary>
        public void InactivateRoutePatterns()
        {
            foreach (var pair in this.routeGameObjectMap)
            {
                pair.Value.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the object whose key equals currentRoutePattern and hides the others; with a
        /// pattern outside 1 to 3, all three end up hidden.
        /// </summary>
        public void ActivateCurrentRoutePattern()
        {
            foreach (var pair in this.routeGameObjectMap)
            {
                if (pair.Key == currentRoutePattern)
                {
                    pair.Value.SetActive(true);
                }
                else
                {
                    pair.Value.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Visits all nine enemy Animation components, three per route pattern.
        /// </summary>
        void ForEachEnemyAnimation(Action<Animation> action)
        {
            foreach (var routePattern in this.enemyAnimationMap)
            {
                foreach (var pair in routePattern.Value)
                {
                    action(pair.Value);
                }
            }
        }

        /// <summary>
        /// Only stores the index; the next select, select-out or decide step reads it together with
        /// currentRoutePattern.
        /// </summary>
        public void SelectEnemy(int index)
        {
            this.currentEnemyIndex = index;
        }

        /// <summary>
        /// The clip runs in its own coroutine, and callback, which may be null, runs when the clip
        /// stops. StartCoroutine runs the routine up to its first yield at once. So if the clip is
        /// not playing right after Play, or the component is disabled, callback runs before
        /// PlayAnimation returns. That is why the routines below raise waitCount before each call:
        /// an immediate decrement then never comes first.
        /// </summary>
        public void PlayAnimation(Animation animationName, string animationClipName, Action callback)
        {
            StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));
        }

        private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback)
        {
            // Play uses its default StopSameLayer mode, so starting this clip stops other clips on
            // the same layer of this component.
            animationName.Play(animationClipName);

            // Polls once per frame. A looping clip such as UnitSelecting keeps this loop going
            // until it is stopped or faded out, or the component is disabled.
            while (animationName.enabled && animationName.IsPlaying(animationClipName))
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// onAfterShowUI and onShowUnits each receive a completion action they must call. The
        /// routine waits on both, so a handler that never calls it keeps callback from ever
        /// running.
        /// </summary>
        public void EventTopIn(Action<Action> onAfterShowUI, Action<Action> onShowUnits, Action callback)
        {
            StartCoroutine(EventTopInRoutine(onAfterShowUI, onShowUnits, callback));
        }

        private IEnumerator EventTopInRoutine(Action<Action> onAfterShowUI, Action<Action> onShowUnits, Action callback)
        {
            // After a battle, the field and return route are visible from the start; otherwise
            // they stay hidden until the UI has come in.
            if (this.IsAfterBattle)
            {
                this.fieldGameObject.SetActive(true);
                this.routeReturn.SetActive(true);
            }
            else
            {
                this.fieldGameObject.SetActive(false);
                this.routeReturn.SetActive(false);
            }

            // Each ++waitCount pairs with one --waitCount in a clip callback. The lambdas capture
            // this local, so the while loops below see the decrements.
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(header, "PvpEventHeaderIn", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(flagField, "PvpFlagFieldIn", () =>
            {
                --waitCount;
            });

            if (this.EnableTutorialButton)
            {
                this.helpButtonWidget.gameObject.SetActive(false);
                this.tutorialButtonWidget.gameObject.SetActive(true);

                ++waitCount;
                ButtonTutorialIn(() =>
                {
                    --waitCount;
                });
            }
            else
            {
                this.helpButtonWidget.gameObject.SetActive(true);
                this.tutorialButtonWidget.gameObject.SetActive(false);
            }

            // Waits for the header, the flag field and, when shown, the tutorial button. waitCount
            // is zero again afterwards and is reused for the second phase.
            while (0 < waitCount)
            {
                yield return null;
            }

            // A short pause between the UI entrance and the caller's follow-up step.
            yield return new WaitForSeconds(0.1f);

            // This step is awaited before the field appears, unlike onShowUnits below.
            if (onAfterShowUI != null)
            {
                var onAfterShowUIFinished = false;
                onAfterShowUI(() =>
                {
                    onAfterShowUIFinished = true;
                });

                while (!onAfterShowUIFinished)
                {
                    yield return null;
                }
            }

            // Starts true so that a null onShowUnits adds no wait. When one is given, it runs
            // alongside the field and enemy entrance and is only awaited at the end.
            var onShowUnitsFinished = true;

            if (onShowUnits != null)
            {
                onShowUnitsFinished = false;

                onShowUnits(() =>
                {
                    onShowUnitsFinished = true;
                });
            }

            this.fieldGameObject.SetActive(true);
            ActivateCurrentRoutePattern();

            // There are three cases. After a won battle the field plays PlayerRouteAppear, after a
            // lost battle no player clip plays, and on a fresh visit the player icon plays
            // PlayerAppear.
            if (this.IsAfterBattle)
            {
                if (this.DidPlayerWin)
                {
                    ++waitCount;
                    PlayAnimation(field, "PlayerRouteAppear", () =>
                    {
                        --waitCount;
                    });
                }
            }
            else
            {
                ++waitCount;
                PlayAnimation(iconPlayer, "PlayerAppear", () =>
                {
                    --waitCount;
                });
            }

            // Makes the current route's three enemies appear; a currentRoutePattern outside 1 to 3
            // throws here.
            ++waitCount;
            appearRouteActionMap[currentRoutePattern](() =>
            {
                --waitCount;
            });

            // Ends only when every clip of this phase and the onShowUnits step have finished.
            while (0 < waitCount || !onShowUnitsFinished)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// Plays UnitAppear on enemyAA, enemyAB and enemyAC together and calls callback once all
        /// three have stopped.
        /// </summary>
        public void AppearRoutePatternA(Action callback)
        {
            StartCoroutine(AppearRoutePatternARoutine(callback));
        }

        private IEnumerator AppearRoutePatternARoutine(Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(enemyAA, "UnitAppear", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(enemyAB, "UnitAppear", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(enemyAC, "UnitAppear", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Same as AppearRoutePatternA, for the three pattern 2 enemies.
        /// </summary>
        public void AppearRoutePatternB(Action callback)
        {
            StartCoroutine(AppearRoutePatternBRoutine(callback));
        }

        private IEnumerator AppearRoutePatternBRoutine(Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(enemyBA, "UnitAppear", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(enemyBB, "UnitAppear", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(enemyBC, "UnitAppear", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Same as AppearRoutePatternA, for the three pattern 3 enemies.
        /// </summary>
        public void AppearRoutePatternC(Action callback)
        {
            StartCoroutine(AppearRoutePatternCRoutine(callback));
        }

        private IEnumerator AppearRoutePatternCRoutine(Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(enemyCA, "UnitAppear", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(enemyCB, "UnitAppear", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(enemyCC, "UnitAppear", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Plays ButtonTutorialIn on buttonTutorial and reports when it stops. EventTopIn and
        /// EventTopEnemySelectOut use it when EnableTutorialButton is set.
        /// </summary>
        public void ButtonTutorialIn(Action callback)
        {
            StartCoroutine(ButtonTutorialInRoutine(callback));
        }

        private IEnumerator ButtonTutorialInRoutine(Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(buttonTutorial, "ButtonTutorialIn", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Counterpart of ButtonTutorialIn on the same component; EventTopEnemySelect plays it when
        /// enemy selection first opens.
        /// </summary>
        public void ButtonTutorialOut(Action callback)
        {
            StartCoroutine(ButtonTutorialOutRoutine(callback));
        }

        private IEnumerator ButtonTutorialOutRoutine(Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(buttonTutorial, "ButtonTutorialOut", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Uses the separate buttonTutorialBlink component, so it does not stop ButtonTutorialIn or
        /// ButtonTutorialOut on buttonTutorial.
        /// </summary>
        public void ButtonTutorialBlink(Action callback)
        {
            StartCoroutine(ButtonTutorialBlinkRoutine(callback));
        }

        private IEnumerator ButtonTutorialBlinkRoutine(Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(buttonTutorialBlink, "ButtonTutorialBlink", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// With isFirst, the screen switches from the flag field to the enemy panel; later calls
        /// only highlight the current enemy. Only the isFirst switch clips are awaited. The enemy
        /// highlight, money label and victories bonus run on outside waitCount, so with isFirst
        /// false, callback runs before this method returns.
        /// </summary>
        public void EventTopEnemySelect(bool isFirst, bool bonusMoneyExists, Action<float, Action> showMoneyLabelAction, Action callback)
        {
            StartCoroutine(EventTopEnemySelectRoutine(isFirst, bonusMoneyExists, showMoneyLabelAction, callback));
        }

        private IEnumerator EventTopEnemySelectRoutine(bool isFirst, bool bonusMoneyExists, Action<float, Action> showMoneyLabelAction, Action callback)
        {
            var waitCount = 0;

            // Hides the bonus badge and label first, so they stay hidden when bonusMoneyExists is
            // false.
            this.victoriesBonusBadgeAnimatedAlpha.alpha = 0;
            this.victoriesBonusLabelAnimatedAlpha.alpha = 0;

            if (isFirst)
            {
                ++waitCount;
                PlayAnimation(panelEnemy, "PanelEnemySwitch", () =>
                {
                    --waitCount;
                });

                ++waitCount;
                PlayAnimation(flagField, "FlagFieldSwitch", () =>
                {
                    --waitCount;
                });

                ++waitCount;
                PlayAnimation(vignetting, "VignettingIn", () =>
                {
                    --waitCount;
                });

                ++waitCount;
                PlayAnimation(buttonDecide, "ButtonDecideIn", () =>
                {
                    --waitCount;
                });

                // Keeps the tutorial widget active while its out clip plays; without
                // EnableTutorialButton, the help button is shown instead.
                if (this.EnableTutorialButton)
                {
                    this.helpButtonWidget.gameObject.SetActive(false);
                    this.tutorialButtonWidget.gameObject.SetActive(true);

                    ++waitCount;
                    ButtonTutorialOut(() =>
                    {
                        --waitCount;
                    });
                }
                else
                {
                    this.helpButtonWidget.gameObject.SetActive(true);
                    this.tutorialButtonWidget.gameObject.SetActive(false);
                }
            }

            // Starts the highlight of currentEnemyIndex on currentRoutePattern with no callback.
            // Its looping UnitSelecting part continues until PlaySelectOutEnemy or PlayEnemyDecide
            // cross-fades it out.
            PlaySelectEnemy(this.enemyAnimationMap[this.currentRoutePattern][this.currentEnemyIndex], null);

            if (showMoneyLabelAction != null)
            {
                // Passed to the caller's label action as its first argument, with a null
                // completion action, so this routine does not wait for the label.
                var waitBeforeCountUp = 0.5f;
                showMoneyLabelAction(waitBeforeCountUp, null);
            }

            if (bonusMoneyExists)
            {
                VictoriesBonus(null);
            }

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// Plays the VictoriesBonus clip once. StopVictoriesBonus can cut it short, which also ends
        /// this routine's wait and runs callback.
        /// </summary>
        public void VictoriesBonus(Action callback)
        {
            StartCoroutine(VictoriesBonusRoutine(callback));
        }

        private IEnumerator VictoriesBonusRoutine(Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(victoriesBonus, "VictoriesBonus", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Works whether or not the clip is running: it stops the clip only if it is playing, then
        /// always sets the badge and label alpha to zero.
        /// </summary>
        public void StopVictoriesBonus()
        {
            var animationClipName = "VictoriesBonus";

            if (this.victoriesBonus.enabled && this.victoriesBonus.IsPlaying(animationClipName))
            {
                this.victoriesBonus.Stop(animationClipName);
            }

            this.victoriesBonusBadgeAnimatedAlpha.alpha = 0;
            this.victoriesBonusLabelAnimatedAlpha.alpha = 0;
        }

        /// <summary>
        /// Plays UnitSelect once and starts UnitSelecting straight after; callback waits only for
        /// UnitSelect.
        /// </summary>
        public void PlaySelectEnemy(Animation animation, Action callback)
        {
            StartCoroutine(PlaySelectEnemyRoutine(animation, callback));
        }

        private IEnumerator PlaySelectEnemyRoutine(Animation animation, Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(animation, "UnitSelect", () =>
            {
                --waitCount;
            });

            // Started without a callback because it loops. Start put it on layer 2, so this play
            // stops only other layer-2 clips, and UnitSelect keeps running unless it shares that
            // layer.
            PlayAnimation(animation, "UnitSelecting", null);

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Plays PanelEnemySlideL forward from its start. Time and speed are set on each call
        /// because the SlideIn methods leave this state at speed -1.
        /// </summary>
        public void EventTopEnemySlideOutToLeft(Action callback)
        {
            var animationClipName = "PanelEnemySlideL";
            this.panelEnemy[animationClipName].time = 0;
            this.panelEnemy[animationClipName].speed = 1;
            PlayAnimation(this.panelEnemy, animationClipName, callback);
        }

        /// <summary>
        /// Same as EventTopEnemySlideOutToLeft, with PanelEnemySlideR.
        /// </summary>
        public void EventTopEnemySlideOutToRight(Action callback)
        {
            var animationClipName = "PanelEnemySlideR";
            this.panelEnemy[animationClipName].time = 0;
            this.panelEnemy[animationClipName].speed = 1;
            PlayAnimation(this.panelEnemy, animationClipName, callback);
        }

        /// <summary>
        /// Plays the same PanelEnemySlideL clip backwards from its end, so the panel returns along
        /// the path it left by. For a clip 0.5 seconds long, time starts at 0.5 and speed -1 runs
        /// it down to 0.
        /// </summary>
        public void EventTopEnemySlideInFromLeft(Action callback)
        {
            var animationClipName = "PanelEnemySlideL";
            this.panelEnemy[animationClipName].time = this.panelEnemy[animationClipName].length;
            this.panelEnemy[animationClipName].speed = -1;
            PlayAnimation(this.panelEnemy, animationClipName, callback);
        }

        /// <summary>
        /// Reverse of EventTopEnemySlideOutToRight, set up like EventTopEnemySlideInFromLeft.
        /// </summary>
        public void EventTopEnemySlideInFromRight(Action callback)
        {
            var animationClipName = "PanelEnemySlideR";
            this.panelEnemy[animationClipName].time = this.panelEnemy[animationClipName].length;
            this.panelEnemy[animationClipName].speed = -1;
            PlayAnimation(this.panelEnemy, animationClipName, callback);
        }

        /// <summary>
        /// Removes the highlight from the current enemy. With exitSelection, it also reverses the
        /// EventTopEnemySelect switch back to the flag field.
        /// </summary>
        public void EventTopEnemySelectOut(bool exitSelection, Action callback)
        {
            StartCoroutine(EventTopEnemySelectOutRoutine(exitSelection, callback));
        }

        private IEnumerator EventTopEnemySelectOutRoutine(bool exitSelection, Action callback)
        {
            var waitCount = 0;

            if (exitSelection)
            {
                ++waitCount;
                PlayAnimation(panelEnemy, "PanelEnemySwitchOut", () =>
                {
                    --waitCount;
                });

                ++waitCount;
                PlayAnimation(flagField, "FlagFieldSwitchIn", () =>
                {
                    --waitCount;
                });

                ++waitCount;
                PlayAnimation(vignetting, "VignettingOut", () =>
                {
                    --waitCount;
                });

                ++waitCount;
                PlayAnimation(buttonDecide, "ButtonDecideOut", () =>
                {
                    --waitCount;
                });

                if (this.EnableTutorialButton)
                {
                    this.helpButtonWidget.gameObject.SetActive(false);
                    this.tutorialButtonWidget.gameObject.SetActive(true);

                    ++waitCount;
                    ButtonTutorialIn(() =>
                    {
                        --waitCount;
                    });
                }
                else
                {
                    this.helpButtonWidget.gameObject.SetActive(true);
                    this.tutorialButtonWidget.gameObject.SetActive(false);
                }
            }

            // Played with or without exitSelection; callback waits for this as well as any switch
            // clips.
            ++waitCount;
            PlaySelectOutEnemy(this.enemyAnimationMap[this.currentRoutePattern][this.currentEnemyIndex], () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// Plays UnitSelectOut and at once cross-fades to UnitSelectStop on layer 2, which ends the
        /// looping UnitSelecting; callback waits only for UnitSelectOut.
        /// </summary>
        public void PlaySelectOutEnemy(Animation animation, Action callback)
        {
            StartCoroutine(PlaySelectOutEnemyRoutine(animation, callback));
        }

        private IEnumerator PlaySelectOutEnemyRoutine(Animation animation, Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(animation, "UnitSelectOut", () =>
            {
                --waitCount;
            });

            // The fade-in takes the full length of the UnitSelectStop clip.
            animation.CrossFade("UnitSelectStop", animation["UnitSelectStop"].length, PlayMode.StopSameLayer);

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// onMove is called as the field clip starts and onCrash a fixed delay later. callback runs
        /// after the field clip for the chosen route and enemy has stopped.
        /// </summary>
        public void EventTopEnemyDecide(Action onMove, Action onCrash, Action callback)
        {
            StartCoroutine(EventTopEnemyDecideRoutine(onMove, onCrash, callback));
        }

        private IEnumerator EventTopEnemyDecideRoutine(Action onMove, Action onCrash, Action callback)
        {
            var waitCount = 0;

            // First clears the enemy panel, header and decide button, and waits for all three.
            ++waitCount;
            PlayAnimation(panelEnemy, "PanelEnemyPreparationOut", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(header, "PvpEventHeaderOut", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(buttonDecide, "ButtonDecideOut", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.1f);

            ++waitCount;
            // Both the field clip and the enemy Animation come from the current keys: for pattern
            // 2 and index 1, the field plays RoutePatternBB and enemyBB fades to UnitSelectStop.
            PlayEnemyDecide(enemyDecideFieldAnimationClipNameMap[currentRoutePattern][currentEnemyIndex], enemyAnimationMap[currentRoutePattern][currentEnemyIndex], () =>
            {
                --waitCount;
            });

            // onCrash follows onMove by this fixed delay in scaled game time (WaitForSeconds),
            // independent of the field clip's length.
            const float onMoveTime = 19f / 30f; // 0.633333

            if (onMove != null)
            {
                onMove();
            }

            yield return new WaitForSeconds(onMoveTime);

            if (onCrash != null)
            {
                onCrash();
            }

            // The field clip is still counted here, so callback waits for whichever ends later,
            // the clip or the delay.
            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// Plays the given field clip and cross-fades the enemy to UnitSelectStop, ending its
        /// UnitSelecting loop; callback waits only for the field clip.
        /// </summary>
        public void PlayEnemyDecide(string fieldAnimationClipName, Animation enemyAnimation, Action callback)
        {
            StartCoroutine(PlayEnemyDecideRoutine(fieldAnimationClipName, enemyAnimation, callback));
        }

        private IEnumerator PlayEnemyDecideRoutine(string fieldAnimationClipName, Animation enemyAnimation, Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(field, fieldAnimationClipName, () =>
            {
                --waitCount;
            });

            enemyAnimation.CrossFade("UnitSelectStop", enemyAnimation["UnitSelectStop"].length, PlayMode.StopSameLayer);

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Brings in the battle preparation screen. Header, enemy panel, footer, player deck and
        /// briefing background start together while the vignette goes out, and callback runs once
        /// all six clips have stopped.
        /// </summary>
        public void BattlePreparaitonTop(Action callback)
        {
            StartCoroutine(BattlePreparaitonTopRoutine(callback));
        }

        private IEnumerator BattlePreparaitonTopRoutine(Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(header, "PvpEventHeaderIn", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(panelEnemy, "PanelEnemyPreparation", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(battlePreparationFooter, "BattlePreparationFooterIn", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(playerDeck, "PlayerDeckAppear", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(briefing, "BattlePreparationBG", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(vignetting, "VignettingOut", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// Reverses BattlePreparaitonTop; withBackground also plays the blurred briefing
        /// background's out clip.
        /// </summary>
        public void BattlePreparaitonTopOut(bool withBackground, Action callback)
        {
            StartCoroutine(BattlePreparaitonTopOutRoutine(withBackground, callback));
        }

        private IEnumerator BattlePreparaitonTopOutRoutine(bool withBackground, Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(header, "PvpEventHeaderOut", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(panelEnemy, "PanelEnemyPreparationOut", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(battlePreparationFooter, "BattlePreparationFooterOut", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(playerDeck, "PlayerDeckOut", () =>
            {
                --waitCount;
            });

            ++waitCount;
            PlayAnimation(briefing, "BattlePreparationBGOut", () =>
            {
                --waitCount;
            });

            if (withBackground)
            {
                ++waitCount;
                // Moving this clip to layer 1 keeps Play's StopSameLayer from stopping
                // BattlePreparationBGOut, started just above on the same briefing component, as
                // long as that clip sits on another layer. The layer setting stays for later
                // plays.
                this.briefing["BattlePreparationBlurredBGOut"].layer = 1;
                PlayAnimation(briefing, "BattlePreparationBlurredBGOut", () =>
                {
                    --waitCount;
                });
            }

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// Hides the three route patterns and plays PlayerWin on the field; routeReturn is left as
        /// it is.
        /// </summary>
        public void PlayerWin(Action callback)
        {
            StartCoroutine(PlayerWinRoutine(callback));
        }

        private IEnumerator PlayerWinRoutine(Action callback)
        {
            this.routePatternA.SetActive(false);
            this.routePatternB.SetActive(false);
            this.routePatternC.SetActive(false);

            var waitCount = 0;

            ++waitCount;
            PlayAnimation(field, "PlayerWin", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// Runs two field clips in sequence, RouteReturnHide and then RouteReturnWithPin. onMove is
        /// called as the second starts, and callback follows its end.
        /// </summary>
        public void PlayerAdvance(Action onMove, Action callback)
        {
            StartCoroutine(PlayerAdvanceRoutine(onMove, callback));
        }

        private IEnumerator PlayerAdvanceRoutine(Action onMove, Action callback)
        {
            this.routePatternA.SetActive(false);
            this.routePatternB.SetActive(false);
            this.routePatternC.SetActive(false);

            var waitCount = 0;

            ++waitCount;
            PlayAnimation(field, "RouteReturnHide", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            ++waitCount;
            PlayAnimation(field, "RouteReturnWithPin", () =>
            {
                --waitCount;
            });

            if (onMove != null)
            {
                onMove();
            }

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// Hides the routes and plays RouteReturn on the field, calling onMove as the clip starts
        /// rather than when it ends.
        /// </summary>
        public void PlayerLose(Action onMove, Action callback)
        {
            StartCoroutine(PlayerLoseRoutine(onMove, callback));
        }

        private IEnumerator PlayerLoseRoutine(Action onMove, Action callback)
        {
            this.routePatternA.SetActive(false);
            this.routePatternB.SetActive(false);
            this.routePatternC.SetActive(false);

            var waitCount = 0;

            ++waitCount;
            PlayAnimation(field, "RouteReturn", () =>
            {
                --waitCount;
            });

            if (onMove != null)
            {
                onMove();
            }

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// Runs the vignette and the flag-count cut-in side by side and calls callback when the
        /// longer one ends. The vignette alone takes its in clip, 1.2 seconds and its out clip.
        /// </summary>
        public void FlagCountCutin(Action callback)
        {
            StartCoroutine(FlagCountCutinRoutine(callback));
        }

        private IEnumerator FlagCountCutinRoutine(Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            this.VinettingInOut(() =>
            {
                --waitCount;
            });

            ++waitCount;
            this.FlagCount(() =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// Fades the vignette in, holds it for 1.2 seconds and fades it out, awaiting each step.
        /// </summary>
        public void VinettingInOut(Action callback)
        {
            StartCoroutine(VinettingInOutRoutine(callback));
        }

        private IEnumerator VinettingInOutRoutine(Action callback)
        {
            var waitCount = 0;

            ++waitCount;
            PlayAnimation(vignetting, "VignettingIn", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            yield return new WaitForSeconds(1.2f);

            ++waitCount;
            PlayAnimation(vignetting, "VignettingOut", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// Waits 0.2 seconds, then plays FlagCountCutin on pvpFlagCount and reports when it stops.
        /// </summary>
        public void FlagCount(Action callback)
        {
            StartCoroutine(FlagCountRoutine(callback));
        }

        private IEnumerator FlagCountRoutine(Action callback)
        {
            // The alpha is zeroed before the delay so the flag count stays hidden until the clip
            // starts. The pvpFlagCount object needs an AnimatedAlpha component, or this line
            // throws.
            var animatedAlpha = pvpFlagCount.GetComponent<AnimatedAlpha>();
            animatedAlpha.alpha = 0;

            var waitCount = 0;

            yield return new WaitForSeconds(0.2f);

            ++waitCount;

            PlayAnimation(pvpFlagCount, "FlagCountCutin", () =>
            {
                --waitCount;
            });

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }
    }
}
