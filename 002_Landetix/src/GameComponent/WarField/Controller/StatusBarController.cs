/*
 * Drives the war field's status bar. What it shows is chosen by a small state machine whose states
 * are MonoBehaviour components added to the controller's own GameObject. Initialize hides every
 * widget, counts war-field skills and adds InitialState. After that, callers send StartAuto,
 * StopAuto, BeginUnitAction and skill add or remove requests, which are raised on the Message
 * event. The current state then asks GetNextState which state fits the current player; if that
 * differs, it plays its leave animation and enters the next state, which destroys the old
 * component. Callbacks sent with messages fire once the chosen state has finished entering, while
 * Show and Hide move the whole bar independently of the states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.WarField.Controller
{
    public class StatusBarController : GameBehaviour
    {
        /// <summary>
        /// Requests raised through Message. WarFieldSkillState and TurnState do extra work for
        /// specific values, and every state treats each value as a cue to re-evaluate which state
        /// should be shown.
        /// </summary>
        public enum MessageType
        {
            StartAuto,
            StopAuto,
            BeginUnitAction,
            AddWarFieldSkill,
            RemoveWarFieldSkill
        }

        /// <summary>
        /// Container of the whole bar. Initialize parks it at local y = 30 with alpha 0, which is
        /// also where HideRoutine leaves it, and ShowRoutine brings it to the origin.
        /// </summary>
        [SerializeField]
        private UIWidget baseWidget = null;
        [SerializeField]
        private UIWidget autoStatusWidget = null;
        [SerializeField]
        private UISprite autoStatusIconSprite = null;
        [SerializeField]
        private UILabel autoStatusLabel = null;
        [SerializeField]
        private UIWidget winConditionStatusWidget = null;
        [SerializeField]
        private UISprite winConditionStatusIconSprite = null;
        [SerializeField]
        private UILabel winConditionStatusLabel = null;
        [SerializeField]
        private UIWidget warFieldSkillStatusWidget = null;
        [SerializeField]
        private UISprite warFieldSkillStatusIconSprite = null;
        [SerializeField]
        private UILabel warFieldSkillStatusLabel = null;
        [SerializeField]
        private UIWidget turnStatusWidget = null;
        [SerializeField]
        private UILabel turnStatusLabel = null;
        [SerializeField]
        private UISprite turnStatusOverlaySprite = null;
        /// <summary>
        /// Label text TurnState shows when the recorded side value is 2; friendTurnStatusText is
        /// used for any side value other than 1 and 2.
        /// </summary>
        [SerializeField]
        private String enemyTurnStatusText;
        [SerializeField]
        private String friendTurnStatusText;

        public UIWidget AutoStatusWidget { get { return autoStatusWidget; } }
        public UISprite AutoStatusIconSprite { get { return autoStatusIconSprite; } }
        public UILabel AutoStatusLabel { get { return autoStatusLabel; } }
        public UIWidget WinConditionStatusWidget { get { return winConditionStatusWidget; } }
        public UISprite WinConditionStatusIconSprite { get { return winConditionStatusIconSprite; } }
        public UILabel WinConditionStatusLabel { get { return winConditionStatusLabel; } }
        public UIWidget WarFieldSkillStatusWidget { get { return warFieldSkillStatusWidget; } }
        public UISprite WarFieldSkillStatusIconSprite { get { return warFieldSkillStatusIconSprite; } }
	    public UILabel WarFieldSkillStatusLabel { get { return warFieldSkillStatusLabel; } }
        public UIWidget TurnStatusWidget { get { return turnStatusWidget; } }
        public UILabel TurnStatusLabel { get { return turnStatusLabel; } }
        public UISprite TurnStatusOverlaySprite { get { return turnStatusOverlaySprite; } }
        public string EnemyTurnStatusText { get { return enemyTurnStatusText; } }
        public string FriendTurnStatusText { get { return friendTurnStatusText; } }
        /// <summary>
        /// The skill label's text as authored, captured by Initialize and then used as a
        /// string.Format pattern whose {0} receives the skill name.
        /// </summary>
        public string WarFieldSkillStatusLabelFormat { get; private set; }

        /// <summary>
        /// Returns a fresh, endless enumerator each time it is read, cycling the counted skills in
        /// ascending RequiredRank; ranks 3, 1, 2 give 1, 2, 3, 1, 2, 3 and so on. MoveNext never
        /// returns false, so a consumer must stop on its own condition. Because the body runs
        /// lazily, the key list is copied at the first MoveNext, not when the property is read, and
        /// later dictionary changes are seen only by a newly read enumerator.
        /// </summary>
        public IEnumerator WarFieldSkillIterator {
            get {
                // With no dictionary yet, or with no skills in it, the enumerator yields null
                // forever; WarFieldSkillState treats a null Current as nothing to show.
                if (warFieldSkillCountBySkill == null) {
                    while (true) {
                        yield return null;
                    }
                }
                List<ISkill> warFieldSkills = new List<ISkill>(warFieldSkillCountBySkill.Keys);
                if (warFieldSkills.Count == 0) {
                    while (true) {
                        yield return null;
                    }
                }
                // List.Sort is not stable, so skills with equal RequiredRank may come out in
                // either order.
                warFieldSkills.Sort((ISkill a, ISkill b) => {
                    return a.RequiredRank - b.RequiredRank;
                });
                while (true) {
                    int count = warFieldSkills.Count;
                    for (int i = 0; i < count; i++) {
                        yield return warFieldSkills[i];
                    }
                }
            }
        }

        private IWarField warField = null;
        /// <summary>
        /// Number of skill effects per skill across every unit on any area of every player's deck.
        /// ResetWarFieldSkillCount rebuilds it from scratch, and it is null only before Initialize.
        /// </summary>
        private Dictionary<ISkill, int> warFieldSkillCountBySkill = null;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check. The subscribed
        /// state decides when the passed callback runs.
        /// </summary>
        public event System.Action<MessageType, System.Action> Message = (message, callback) => {};
        private event System.Action destroy = () => {};

        void OnDestroy() {
            destroy();
        }

        /// <summary>
        /// Must run before any other call, because it stores the war field that
        /// ResetWarFieldSkillCount and the states read. It then puts the bar and every section into
        /// the hidden pose so that Show and the states animate from a known start.
        /// </summary>
        public void Initialize(WarFieldController warFieldController) {
            warField = warFieldController.WarField;

            WarFieldSkillStatusLabelFormat = WarFieldSkillStatusLabel.text;
            WarFieldSkillStatusLabel.text = String.Empty;
            // The win-condition label is set once here from the user player's first description
            // and is not changed by any state.
            winConditionStatusLabel.text = warField.GetPlayerBySide(Side.User).WinConditionDescriptions[0][0];

            baseWidget.transform.localPosition = new Vector3(0, 30, 0);

            // A duration of 0 makes each fade jump straight to alpha 0.
            TweenAlpha.Begin(baseWidget.gameObject, 0, 0);
            TweenAlpha.Begin(autoStatusWidget.gameObject, 0, 0);
            TweenAlpha.Begin(winConditionStatusWidget.gameObject, 0, 0);
            TweenAlpha.Begin(warFieldSkillStatusWidget.gameObject, 0, 0);
            TweenAlpha.Begin(turnStatusWidget.gameObject, 0, 0);

            // Counts must exist before the first GetNextState, which reads
            // GetCurrentWarFieldSkillCount.
            ResetWarFieldSkillCount();

            // InitialState enters itself inside Initialize and shows nothing; the first Message it
            // receives makes it pick and move to a visible state.
            var state = gameObject.AddComponent<InitialState>();
            state.Initialize(this, warField);
        }

        /// <summary>
        /// Replaces the dictionary rather than clearing it, so an enumerator that has already
        /// copied its key list keeps cycling the old skills. Example: units holding effects of
        /// skills A, A and B give {A: 2, B: 1}.
        /// </summary>
        public void ResetWarFieldSkillCount() {
            warFieldSkillCountBySkill = new Dictionary<ISkill, int>();

            warField.Players.ForEach(player => {
                player.Deck.UnitsOnAnyArea().ForEach(unit => {
                    unit.SkillEffects.ForEach(skillEffect => {
                        // The first occurrence of a skill inserts 0, so the increment below always
                        // hits an existing key.
                        if (!warFieldSkillCountBySkill.ContainsKey(skillEffect.Skill)) {
                            warFieldSkillCountBySkill.Add(skillEffect.Skill, 0);
                        }
                        warFieldSkillCountBySkill[skillEffect.Skill]++;
                    });
                });
            });
        }

        public void Show(System.Action callback) {
            StartCoroutine(ShowRoutine(callback));
        }

        /// <summary>
        /// waitCount holds the number of animations still running, and each completion callback
        /// decrements it. callback runs only after both the fade to alpha 1 and the slide from y =
        /// 30 to the origin have finished, 0.2 s here.
        /// </summary>
        IEnumerator ShowRoutine(System.Action callback) {
            var duration = 0.2f;
            var waitCount = 0;

            waitCount++;
            var tweenAlpha = TweenAlpha.Begin(baseWidget.gameObject, duration, 1);
            tweenAlpha.method = UITweener.Method.EaseOut;
            tweenAlpha.SetOnFinished(() => {
                waitCount--;
            });

            waitCount++;
            var onCompleteMove = new Action(() => {
                waitCount--;
            });
            iTween.MoveTo(baseWidget.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "easetype", iTween.EaseType.easeOutSine, "time", duration, "oncomplete", onCompleteMove));

            while (waitCount > 0) {
                yield return null;
            }

            if (callback != null) {
                callback();
            }
        }

        public void Hide(System.Action callback) {
            StartCoroutine(HideRoutine(callback));
        }

        /// <summary>
        /// Mirrors ShowRoutine over 0.1333 s: fades to 0 and slides back to y = 30, the pose
        /// Initialize starts from, then runs callback.
        /// </summary>
        IEnumerator HideRoutine(System.Action callback) {
            var duration = 0.13333334f;
            var waitCount = 0;

            waitCount++;
            var tweenAlpha = TweenAlpha.Begin(baseWidget.gameObject, duration, 0);
            tweenAlpha.method = UITweener.Method.EaseIn;
            tweenAlpha.SetOnFinished(() => {
                waitCount--;
            });

            waitCount++;
            var onCompleteMove = new Action(() => {
                waitCount--;
            });
            iTween.MoveTo(baseWidget.gameObject, iTween.Hash("position", new Vector3(0, 30, 0), "islocal", true, "easetype", iTween.EaseType.easeInSine, "time", duration, "oncomplete", onCompleteMove));

            while (waitCount > 0) {
                yield return null;
            }

            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// The callback is not run here. The current state runs it at once if it stays put, or
        /// after the state it switches to has entered.
        /// </summary>
        public void StartAuto(System.Action callback) {
            Message(MessageType.StartAuto, callback);
        }

        public void StopAuto(System.Action callback) {
            Message(MessageType.StopAuto, callback);
        }

        public void BeginUnitAction(System.Action callback) {
            Message(MessageType.BeginUnitAction, callback);
        }

        /// <summary>
        /// Counts are rebuilt before the message so that GetNextState and WarFieldSkillState's
        /// fresh enumerator see the new set of skills.
        /// </summary>
        public void AddWarFieldSkill(System.Action callback = null) {
            ResetWarFieldSkillCount();
            Message(MessageType.AddWarFieldSkill, callback);
        }

        public void RemoveWarFieldSkill(System.Action callback = null) {
            ResetWarFieldSkillCount();
            Message(MessageType.RemoveWarFieldSkill, callback);
        }

        public void ChangeState(IState state) {
        }

        /// <summary>
        /// Returns the number of distinct skills, not the summed effect count: {A: 2, B: 1} gives
        /// 2. Returns 0 before Initialize.
        /// </summary>
        public int GetCurrentWarFieldSkillCount() {
            return warFieldSkillCountBySkill == null ? 0 : warFieldSkillCountBySkill.Keys.Count;
        }

        /// <summary>
        /// Shared lifecycle of the status bar states. Each state is a component on the controller's
        /// GameObject and is subscribed to Message while current. It hands over by leaving and then
        /// calling the next state's OnEnter with itself, so the next state can destroy it.
        /// </summary>
        public abstract class StateBase : GameBehaviour, IState
        {
            protected StatusBarController StatusBarController;
            protected IWarField WarField;

            /// <summary>
            /// Target chosen by the latest message while a transition is pending. It is null when
            /// none is pending and is reset once the target has been entered.
            /// </summary>
            protected IState NextState;
            protected bool IsEntering = false;
            /// <summary>
            /// True from the start of a leave until its completion callback. Subclass wait loops
            /// check it to cut enter animations short, and UpdateState checks it so only one leave
            /// runs at a time.
            /// </summary>
            protected bool IsLeaving = false;

            /// <summary>
            /// Length in seconds of each section's fade, scale and slide. defaultSlideWidth is the
            /// local x offset that labels slide in from (+40) and out to (-40).
            /// </summary>
            protected float defaultAnimationDuration = 0.13333334f;
            protected float defaultSlideWidth = 40;

            /// <summary>
            /// One-shot callback run after the enter routine completes; UpdateState fills it with
            /// the callbacks of the messages that led to this state.
            /// </summary>
            public virtual System.Action OnEntered { get; set; }

            public virtual void Initialize(StatusBarController statusBarController, IWarField warField) {
                StatusBarController = statusBarController;
                WarField = warField;

                OnEntered = null;
            }

            private event System.Action destroy = () => {};

            protected virtual void OnDestroy() {
                destroy();
            }

            /// <summary>
            /// Makes this the listening state, disposes of the previous one, runs the enter
            /// animation and then fires OnEntered once.
            /// </summary>
            public virtual void OnEnter(IState lastState) {
                IsEntering = true;

                // Removing before adding keeps a single subscription if OnEnter runs again on the
                // same component, as happens when a pending change reverts to this state.
                StatusBarController.Message -= OnMessage;
                StatusBarController.Message += OnMessage;

                // Unsubscribes when this component is destroyed, so a replaced state stops
                // reacting to messages.
                destroy += () => {
                    StatusBarController.Message -= OnMessage;
                };

                // The previous state is destroyed only after this one has subscribed. A re-entry
                // passes this state as lastState, which keeps the component alive.
                if (lastState != null && lastState != this) {
                    Destroy(lastState as Component);
                }

                StartCoroutine(GetOnEnterRoutine(() => {
                    IsEntering = false;

                    if (OnEntered != null) {
                        // OnEntered is cleared before it runs, so callbacks it triggers can set a
                        // new OnEntered without it being wiped or run twice.
                        var _OnEnterd = OnEntered;
                        OnEntered = null;
                        _OnEnterd();
                    }
                }));
            }

            /// <summary>
            /// The base enter and leave routines call their callback synchronously. Subclasses
            /// start them with StartCoroutine, which runs them up to their first yield, so their
            /// waitingBase loops end without spending a frame.
            /// </summary>
            protected virtual IEnumerator GetOnEnterRoutine(System.Action callback) {
                if (callback != null) {
                    callback();
                }
                yield break;
            }

            public virtual void OnLeave(System.Action callback) {
                StartCoroutine(GetOnLeaveRoutine(() => {
                    if (callback != null) {
                        callback();
                    }
                }));
            }

            protected virtual IEnumerator GetOnLeaveRoutine(System.Action callback) {
                if (callback != null) {
                    callback();
                }
                yield break;
            }

            /// <summary>
            /// Any message re-evaluates the target state; subclasses do their message-specific work
            /// first and then call this.
            /// </summary>
            protected virtual void OnMessage(MessageType message, System.Action callback) {
                UpdateState(callback);
            }

            /// <summary>
            /// Merges this message into any transition already in progress; currentNextState is the
            /// target set by an earlier message whose leave has not finished. If the new target is
            /// this state and nothing else is pending, the callback runs at once. Otherwise the new
            /// target's OnEntered gets the earlier target's callbacks followed by this one, so no
            /// caller is dropped when a target is replaced.
            /// </summary>
            private void UpdateState(System.Action callback) {
                var currentNextState = NextState;
                NextState = GetNextState();

                if (NextState == this) {
                    if (currentNextState == null || currentNextState == NextState) {
                        if (callback != null) {
                            callback();
                        }
                        return;
                    }
                }

                var prevOnEntered = currentNextState == null ? null : currentNextState.OnEntered;
                System.Action setupOnEntered = null;
                if (prevOnEntered == null) {
                    setupOnEntered = callback;
                }
                else {
                    setupOnEntered = () => {
                        prevOnEntered();
                        if (callback != null) {
                            callback();
                        }
                    };
                }
                NextState.OnEntered = setupOnEntered;

                // Only a superseded pending component, which was never entered, is destroyed; this
                // state and a pending target chosen again are kept.
                if (currentNextState != null && currentNextState != this && currentNextState != NextState) {
                    Destroy(currentNextState as Component);
                }

                // A leave already under way is not restarted. Its completion handler reads
                // NextState when it finishes, so it enters the latest target; if that target is
                // this state, OnEnter(this) re-enters it without destroying it.
                if (NextState != this && !IsLeaving) {
                    IsLeaving = true;
                    OnLeave(() => {
                        IsLeaving = false;
                        StatusBarController.ChangeState(NextState);
                        NextState.OnEnter(this);
                        // Clearing NextState marks the transition as done, so the next message
                        // starts with no pending target.
                        NextState = null;
                    });
                }
            }

            /// <summary>
            /// Picks the state for the current player: no current player gives WinConditionState,
            /// and a user-side player gives AutoState when auto is on. Otherwise a user-side player
            /// gets WarFieldSkillState when at least one skill is counted, else WinConditionState,
            /// and any other side gives TurnState. This component or the pending one is reused when
            /// it already has the wanted type; otherwise a new component is added and initialized.
            /// Example: a user player with auto off and two counted skills, seen from a TurnState,
            /// yields a new WarFieldSkillState.
            /// </summary>
            public IState GetNextState() {
                var prevState = NextState;
                var prevStateType = prevState == null ? null : prevState.GetType();

                var currentPlayer = WarField.GetCurrentPlayer();
                if (currentPlayer == null) {
                    if (GetType() == typeof(WinConditionState)) {
                        return this;
                    }
                    if (prevStateType != null && prevStateType == typeof(WinConditionState)) {
                        return prevState;
                    }
                    var winConditionState = StatusBarController.gameObject.AddComponent<WinConditionState>();
                    winConditionState.Initialize(StatusBarController, WarField);
                    return winConditionState;
                }

                if (currentPlayer.Side == Side.User) {
                    if (currentPlayer.IsAuto) {
                        if (GetType() == typeof(AutoState)) {
                            return this;
                        }
                        if (prevStateType != null && prevStateType == typeof(AutoState)) {
                            return prevState;
                        }
                        var autoState = StatusBarController.gameObject.AddComponent<AutoState>();
                        autoState.Initialize(StatusBarController, WarField);
                        return autoState;
                    }
                    if (StatusBarController.GetCurrentWarFieldSkillCount() > 0) {
                        if (GetType() == typeof(WarFieldSkillState)) {
                            return this;
                        }
                        if (prevStateType != null && prevStateType == typeof(WarFieldSkillState)) {
                            return prevState;
                        }
                        var warFieldSkillState = StatusBarController.gameObject.AddComponent<WarFieldSkillState>();
                        warFieldSkillState.Initialize(StatusBarController, WarField);
                        return warFieldSkillState;
                    }
                    if (GetType() == typeof(WinConditionState)) {
                        return this;
                    }
                    if (prevStateType != null && prevStateType == typeof(WinConditionState)) {
                        return prevState;
                    }
                    var winConditionState = StatusBarController.gameObject.AddComponent<WinConditionState>();
                    winConditionState.Initialize(StatusBarController, WarField);
                    return winConditionState;
                }

                if (GetType() == typeof(TurnState)) {
                    return this;
                }
                if (prevStateType != null && prevStateType == typeof(TurnState)) {
                    return prevState;
                }
                var turnState = StatusBarController.gameObject.AddComponent<TurnState>();
                turnState.Initialize(StatusBarController, WarField);
                return turnState;
            }
        }

        /// <summary>
        /// Entry state with no visuals. It enters itself during Initialize, so it is subscribed to
        /// Message before any request arrives and moves to a visible state on the first one.
        /// </summary>
        public class InitialState : StateBase
        {
            public override void Initialize(StatusBarController statusBarController, IWarField warField) {
                base.Initialize(statusBarController, warField);
                OnEnter(null);
            }
        }

        /// <summary>
        /// Animates the auto section. On enter the section widget becomes visible at once; then its
        /// label fades in while sliding from x = 40 to 0, and its icon fades in while growing from
        /// 0.9 to full scale. On leave the same parts fade out, the icon shrinks to 0.9 and the
        /// label slides to x = -40, and only then is the widget hidden.
        /// </summary>
        public class AutoState : StateBase
        {
            protected override IEnumerator GetOnEnterRoutine(System.Action callback) {
                var waitingBase = true;
                StartCoroutine(base.GetOnEnterRoutine(() => {
                    waitingBase = false;
                }));
                while (waitingBase) {
                    yield return null;
                }

                TweenAlpha.Begin(StatusBarController.AutoStatusWidget.gameObject, 0, 1);

                var waitCount = 0;

                waitCount++;
                var labelTweenAlpha = TweenAlpha.Begin(StatusBarController.AutoStatusLabel.gameObject, defaultAnimationDuration, 1);
                labelTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var iconTweenAlpha = TweenAlpha.Begin(StatusBarController.AutoStatusIconSprite.gameObject, defaultAnimationDuration, 1);
                iconTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var onCompleteScaleIcon = new Action(() => {
                    waitCount--;
                });
                var initialScale = new Vector3(0.9f, 0.9f, 1);
                StatusBarController.AutoStatusIconSprite.gameObject.transform.localScale = initialScale;
                iTween.ScaleTo(StatusBarController.AutoStatusIconSprite.gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.linear, "time", defaultAnimationDuration, "oncomplete", onCompleteScaleIcon));

                waitCount++;
                var onCompleteMove = new Action(() => {
                    waitCount--;
                });
                var initialPos = new Vector3(defaultSlideWidth, 0, 0);
                StatusBarController.AutoStatusLabel.gameObject.transform.localPosition = initialPos;
                iTween.MoveTo(StatusBarController.AutoStatusLabel.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "easetype", iTween.EaseType.easeInSine, "time", defaultAnimationDuration, "oncomplete", onCompleteMove));

                // The wait ends early if a leave starts, so the OnEntered chain is not held back
                // while the leave animation runs.
                while (!IsLeaving && waitCount > 0) {
                    yield return null;
                }

                if (callback != null) {
                    callback();
                }
            }

            protected override IEnumerator GetOnLeaveRoutine(System.Action callback) {
                var waitingBase = true;
                StartCoroutine(base.GetOnLeaveRoutine(() => {
                    waitingBase = false;
                }));
                while (waitingBase) {
                    yield return null;
                }

                var waitCount = 0;

                waitCount++;
                var labelTweenAlpha = TweenAlpha.Begin(StatusBarController.AutoStatusLabel.gameObject, defaultAnimationDuration, 0);
                labelTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var iconTweenAlpha = TweenAlpha.Begin(StatusBarController.AutoStatusIconSprite.gameObject, defaultAnimationDuration, 0);
                iconTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var onCompleteScaleIcon = new Action(() => {
                    waitCount--;
                });
                var targetScale = new Vector3(0.9f, 0.9f, 1);
                iTween.ScaleTo(StatusBarController.AutoStatusIconSprite.gameObject, iTween.Hash("scale", targetScale, "easetype", iTween.EaseType.linear, "time", defaultAnimationDuration, "oncomplete", onCompleteScaleIcon));

                waitCount++;
                var onCompleteMove = new Action(() => {
                    waitCount--;
                });
                var targetPos = new Vector3(-defaultSlideWidth, 0, 0);
                iTween.MoveTo(StatusBarController.AutoStatusLabel.gameObject, iTween.Hash("position", targetPos, "islocal", true, "easetype", iTween.EaseType.easeInSine, "time", defaultAnimationDuration, "oncomplete", onCompleteMove));

                // Leave waits for all four animations before hiding the section and running
                // callback, which is what lets the next state enter.
                while (waitCount > 0) {
                    yield return null;
                }

                TweenAlpha.Begin(StatusBarController.AutoStatusWidget.gameObject, 0, 0);

                if (callback != null) {
                    callback();
                }
            }
        }

        /// <summary>
        /// Uses the same enter and leave animation pattern as AutoState, applied to the
        /// win-condition icon, label and widget.
        /// </summary>
        public class WinConditionState : StateBase
        {
            protected override IEnumerator GetOnEnterRoutine(System.Action callback) {
                var waitingBase = true;
                StartCoroutine(base.GetOnEnterRoutine(() => {
                    waitingBase = false;
                }));
                while (waitingBase) {
                    yield return null;
                }

                TweenAlpha.Begin(StatusBarController.WinConditionStatusWidget.gameObject, 0, 1);

                var waitCount = 0;

                waitCount++;
                var labelTweenAlpha = TweenAlpha.Begin(StatusBarController.WinConditionStatusLabel.gameObject, defaultAnimationDuration, 1);
                labelTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var iconTweenAlpha = TweenAlpha.Begin(StatusBarController.WinConditionStatusIconSprite.gameObject, defaultAnimationDuration, 1);
                iconTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var onCompleteScaleIcon = new Action(() => {
                    waitCount--;
                });
                var initialScale = new Vector3(0.9f, 0.9f, 1);
                StatusBarController.WinConditionStatusIconSprite.gameObject.transform.localScale = initialScale;
                iTween.ScaleTo(StatusBarController.WinConditionStatusIconSprite.gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.linear, "time", defaultAnimationDuration, "oncomplete", onCompleteScaleIcon));

                waitCount++;
                var onCompleteMove = new Action(() => {
                    waitCount--;
                });
                var initialPos = new Vector3(defaultSlideWidth, 0, 0);
                StatusBarController.WinConditionStatusLabel.gameObject.transform.localPosition = initialPos;
                iTween.MoveTo(StatusBarController.WinConditionStatusLabel.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "easetype", iTween.EaseType.easeInSine, "time", defaultAnimationDuration, "oncomplete", onCompleteMove));

                while (!IsLeaving && waitCount > 0) {
                    yield return null;
                }

                if (callback != null) {
                    callback();
                }
            }

            protected override IEnumerator GetOnLeaveRoutine(System.Action callback) {
                var waitingBase = true;
                StartCoroutine(base.GetOnLeaveRoutine(() => {
                    waitingBase = false;
                }));
                while (waitingBase) {
                    yield return null;
                }

                var waitCount = 0;

                waitCount++;
                var labelTweenAlpha = TweenAlpha.Begin(StatusBarController.WinConditionStatusLabel.gameObject, defaultAnimationDuration, 0);
                labelTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var iconTweenAlpha = TweenAlpha.Begin(StatusBarController.WinConditionStatusIconSprite.gameObject, defaultAnimationDuration, 0);
                iconTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var onCompleteScaleIcon = new Action(() => {
                    waitCount--;
                });
                var targetScale = new Vector3(0.9f, 0.9f, 1);
                iTween.ScaleTo(StatusBarController.WinConditionStatusIconSprite.gameObject, iTween.Hash("scale", targetScale, "easetype", iTween.EaseType.linear, "time", defaultAnimationDuration, "oncomplete", onCompleteScaleIcon));

                waitCount++;
                var onCompleteMove = new Action(() => {
                    waitCount--;
                });
                var targetPos = new Vector3(-defaultSlideWidth, 0, 0);
                iTween.MoveTo(StatusBarController.WinConditionStatusLabel.gameObject, iTween.Hash("position", targetPos, "islocal", true, "easetype", iTween.EaseType.easeInSine, "time", defaultAnimationDuration, "oncomplete", onCompleteMove));

                while (waitCount > 0) {
                    yield return null;
                }

                TweenAlpha.Begin(StatusBarController.WinConditionStatusWidget.gameObject, 0, 0);

                if (callback != null) {
                    callback();
                }
            }
        }

        /// <summary>
        /// Cycles through the counted war-field skills, showing each skill's icon and formatted
        /// name for two seconds before swapping to the next. The cycle runs in GetToggleRoutine
        /// alongside the enter and leave routines and is stopped through isStoppingToggle.
        /// </summary>
        public class WarFieldSkillState : StateBase
        {
            /// <summary>
            /// Endless enumerator taken from WarFieldSkillIterator. It is replaced wholesale when
            /// skills change, and GetToggleRoutine reads this field afresh on each pass.
            /// </summary>
            private IEnumerator warFieldSkillIterator = null;
            /// <summary>
            /// Set by the leave routine so that GetToggleRoutine and any Wait it started end their
            /// loops at the next check; cleared on enter.
            /// </summary>
            private bool isStoppingToggle = false;

            protected override void OnMessage(MessageType message, System.Action callback) {
                switch (message) {
                    case MessageType.AddWarFieldSkill:
                        // The controller has already rebuilt its counts, so the newly read
                        // enumerator copies the new skill list on its first MoveNext, and the
                        // running toggle loop switches to it on its next pass.
                        warFieldSkillIterator = StatusBarController.WarFieldSkillIterator;
                        break;
                    case MessageType.RemoveWarFieldSkill:
                        warFieldSkillIterator = StatusBarController.WarFieldSkillIterator;
                        break;
                }

                // Runs after the enumerator swap, so a drop to zero skills still lets UpdateState
                // move to another state.
                base.OnMessage(message, callback);
            }

            protected override IEnumerator GetOnEnterRoutine(System.Action callback) {
                if (warFieldSkillIterator == null) {
                    warFieldSkillIterator = StatusBarController.WarFieldSkillIterator;
                }
                isStoppingToggle = false;

                var waitingBase = true;
                StartCoroutine(base.GetOnEnterRoutine(() => {
                    waitingBase = false;
                }));
                while (waitingBase) {
                    yield return null;
                }

                TweenAlpha.Begin(StatusBarController.WarFieldSkillStatusWidget.gameObject, 0, 1);

                var waitCount = 0;

                // The toggle loop runs on its own. waitCount stays 0 here, so the enter callback
                // runs without waiting for any skill to appear.
                StartCoroutine(GetToggleRoutine());

                while (!IsLeaving && waitCount > 0) {
                    yield return null;
                }

                if (callback != null) {
                    callback();
                }

            }

            protected override IEnumerator GetOnLeaveRoutine(System.Action callback) {
                var waitingBase = true;
                StartCoroutine(base.GetOnLeaveRoutine(() => {
                    waitingBase = false;
                }));
                while (waitingBase) {
                    yield return null;
                }

                isStoppingToggle = true;


                var waitCount = 0;

                waitCount++;
                StartCoroutine(GetHideRoutine(() => {
                    waitCount--;
                }));

                while (waitCount > 0) {
                    yield return null;
                }

                TweenAlpha.Begin(StatusBarController.WarFieldSkillStatusWidget.gameObject, 0, 0);

                if (callback != null) {
                    callback();
                }
            }

            /// <summary>
            /// Uses the same fade, scale and slide-in as AutoState's enter, applied to the skill
            /// icon and label; the caller sets the sprite and text before starting it.
            /// </summary>
            private IEnumerator GetShowRoutine(System.Action callback) {
                var waitCount = 0;

                waitCount++;
                var labelTweenAlpha = TweenAlpha.Begin(StatusBarController.WarFieldSkillStatusLabel.gameObject, defaultAnimationDuration, 1);
                labelTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var iconTweenAlpha = TweenAlpha.Begin(StatusBarController.WarFieldSkillStatusIconSprite.gameObject, defaultAnimationDuration, 1);
                iconTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var onCompleteScaleIcon = new Action(() => {
                    waitCount--;
                });
                var initialScale = new Vector3(0.9f, 0.9f, 1);
                StatusBarController.WarFieldSkillStatusIconSprite.gameObject.transform.localScale = initialScale;
                iTween.ScaleTo(StatusBarController.WarFieldSkillStatusIconSprite.gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.linear, "time", defaultAnimationDuration, "oncomplete", onCompleteScaleIcon));

                waitCount++;
                var onCompleteMove = new Action(() => {
                    waitCount--;
                });
                var initialPos = new Vector3(defaultSlideWidth, 0, 0);
                StatusBarController.WarFieldSkillStatusLabel.gameObject.transform.localPosition = initialPos;
                iTween.MoveTo(StatusBarController.WarFieldSkillStatusLabel.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "easetype", iTween.EaseType.easeInSine, "time", defaultAnimationDuration, "oncomplete", onCompleteMove));

                while (!IsLeaving && waitCount > 0) {
                    yield return null;
                }

                if (callback != null) {
                    callback();
                }
            }

            /// <summary>
            /// Reverses GetShowRoutine: fades the skill icon and label out, shrinks the icon to 0.9
            /// and slides the label to x = -40.
            /// </summary>
            private IEnumerator GetHideRoutine(System.Action callback) {
                var waitCount = 0;

                waitCount++;
                var labelTweenAlpha = TweenAlpha.Begin(StatusBarController.WarFieldSkillStatusLabel.gameObject, defaultAnimationDuration, 0);
                labelTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var iconTweenAlpha = TweenAlpha.Begin(StatusBarController.WarFieldSkillStatusIconSprite.gameObject, defaultAnimationDuration, 0);
                iconTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var onCompleteScaleIcon = new Action(() => {
                    waitCount--;
                });
                var targetScale = new Vector3(0.9f, 0.9f, 1);
                iTween.ScaleTo(StatusBarController.WarFieldSkillStatusIconSprite.gameObject, iTween.Hash("scale", targetScale, "easetype", iTween.EaseType.linear, "time", defaultAnimationDuration, "oncomplete", onCompleteScaleIcon));

                waitCount++;
                var onCompleteMove = new Action(() => {
                    waitCount--;
                });
                var targetPos = new Vector3(-defaultSlideWidth, 0, 0);
                iTween.MoveTo(StatusBarController.WarFieldSkillStatusLabel.gameObject, iTween.Hash("position", targetPos, "islocal", true, "easetype", iTween.EaseType.easeInSine, "time", defaultAnimationDuration, "oncomplete", onCompleteMove));

                while (waitCount > 0) {
                    yield return null;
                }

                if (callback != null) {
                    callback();
                }
            }

            /// <summary>
            /// Each pass takes the next skill from the enumerator. A skill different from the one
            /// shown causes the shown one to be hidden first, then the new icon and label are set,
            /// shown and held for showDuration seconds. With skills A and B the bar shows A, waits
            /// 2 s, hides A, shows B, waits 2 s, hides B and shows A again.
            /// </summary>
            private IEnumerator GetToggleRoutine() {
                isStoppingToggle = false;
                ISkill currentWarFieldSkill = null;
                ISkill nextWarFieldSkill;
                float showDuration = 2f;
                var isWaitingHide = false;
                var isWaitingShow = false;

                // The enumerator never ends, so the loop stops only through isStoppingToggle,
                // IsLeaving or a null enumerator.
                while (!isStoppingToggle && !IsLeaving && (warFieldSkillIterator != null && warFieldSkillIterator.MoveNext())) {
                    nextWarFieldSkill = null;
                    if (warFieldSkillIterator.Current != null) {
                        nextWarFieldSkill = warFieldSkillIterator.Current as ISkill;
                    }
                    showDuration = 2f;


                    if (currentWarFieldSkill != null && nextWarFieldSkill != currentWarFieldSkill) {
                        isWaitingHide = true;
                        StartCoroutine(GetHideRoutine(() => {
                            isWaitingHide = false;
                        }));
                        while (!isStoppingToggle && isWaitingHide) {
                            yield return null;
                        }
                    }

                    // A repeated skill, as with a single counted skill, stays on screen and the
                    // pass only waits another 2 s. A null Current while nothing is shown, from an
                    // empty skill list, takes this path too.
                    if (nextWarFieldSkill == currentWarFieldSkill) {
                        isWaitingShow = true;
                        StartCoroutine(Wait(showDuration, () => {
                            isWaitingShow = false;
                        }));
                        while (!isStoppingToggle && isWaitingShow) {
                            yield return null;
                        }
                        continue;
                    }

                    // A null Current after a skill was shown blanks the icon and label and moves
                    // on after one frame.
                    if (nextWarFieldSkill == null) {
					    StatusBarController.WarFieldSkillStatusIconSprite.spriteName = String.Empty;
					    StatusBarController.WarFieldSkillStatusLabel.text = String.Empty;

                        yield return null;
                        continue;
                    }

                    currentWarFieldSkill = nextWarFieldSkill;
                    isWaitingShow = false;

                    isWaitingShow = true;
                        // Icon sprite names follow the skill id; for example, SkillID 12 gives
                        // WarFieldSkillIcon12.
                        StatusBarController.WarFieldSkillStatusIconSprite.spriteName = string.Format ("WarFieldSkillIcon{0}", nextWarFieldSkill.SkillID.ToString ());
                    StatusBarController.WarFieldSkillStatusLabel.text = string.Format(StatusBarController.WarFieldSkillStatusLabelFormat, nextWarFieldSkill.Name);
                    StartCoroutine(GetShowRoutine(() => {
                        isWaitingShow = false;
                    }));

                    while (!isStoppingToggle && isWaitingShow) {
                        yield return null;
                    }
                    // A stop requested during the show abandons the loop before the hold.
                    if (isStoppingToggle) {
                        break;
                    }

                    isWaitingShow = true;
                    StartCoroutine(Wait(showDuration, () => {
                        isWaitingShow = false;
                    }));
                    while (!isStoppingToggle && isWaitingShow) {
                        yield return null;
                    }
                }
            }

            /// <summary>
            /// Counts left down by frame time; 2 s at 60 frames per second takes about 120 frames.
            /// It returns early once isStoppingToggle is set but always runs callback, so the
            /// waiting loop sees its flag cleared.
            /// </summary>
            private IEnumerator Wait(float left, System.Action callback) {
                while (!isStoppingToggle && left > 0) {
                    yield return null;
                    left -= Time.deltaTime;
                }

                if (callback != null) {
                    callback();
                }
            }
        }

        /// <summary>
        /// Shown while the current player is not on Side.User. It labels the turn with text chosen
        /// from the recorded side value and pulses an overlay sprite named after that value, and
        /// BeginUnitAction messages refresh the side and re-run the label animation when the text
        /// changes.
        /// </summary>
        public class TurnState : StateBase
        {
            /// <summary>
            /// Side value of the current player when last checked; null when there was no current
            /// player, which gives an empty label and sprite name.
            /// </summary>
            private uint? currentSide = null;

            protected override void OnMessage(MessageType message, System.Action callback) {

                switch (message) {
                    case MessageType.BeginUnitAction:
                        {
                            var isShowing = false;
                            // A recorded side means a label is on screen, so it is hidden before
                            // the new text slides in.
                            if (currentSide != null) {
                                isShowing = true;
                            }

                            var nextPlayer = WarField.GetCurrentPlayer();
                            if (nextPlayer == null) {
                                currentSide = null;
                            }
                            else {
                                currentSide = nextPlayer.Side;
                            }

                            var labelText = GetLabelText();
                            // Only a change of label text re-animates, and nothing starts while a
                            // leave is already hiding the label.
                            if (StatusBarController.TurnStatusLabel.text != labelText && !IsLeaving) {
                                var show = new Action(() => {
                                    StatusBarController.TurnStatusLabel.text = labelText;
                                    StartCoroutine(GetShowRoutine(null));
                                });

                                if (isShowing) {
                                    StartCoroutine(GetHideRoutine(() => {
                                        show();
                                    }));
                                }
                                else {
                                    show();
                                }
                            }

                            break;
                        }
                }

                // The transition check runs for every message, after the label update.
                base.OnMessage(message, callback);
            }

            protected override IEnumerator GetOnEnterRoutine(System.Action callback) {
                // The side is recorded before the base routine so that GetShowRoutine's text and
                // sprite reflect the current player.
                var nextPlayer = WarField.GetCurrentPlayer();
                if (nextPlayer == null) {
                    currentSide = null;
                }
                else {
                    currentSide = nextPlayer.Side;
                }

                var waitingBase = true;
                StartCoroutine(base.GetOnEnterRoutine(() => {
                    waitingBase = false;
                }));
                while (waitingBase) {
                    yield return null;
                }

                TweenAlpha.Begin(StatusBarController.TurnStatusWidget.gameObject, 0, 1);

                var waitCount = 0;

                waitCount++;
                // Enter completes once the label fade, the slide and the overlay's first fade-in
                // end; the overlay keeps pulsing afterwards.
                StartCoroutine(GetShowRoutine(() => {
                    waitCount--;
                }));

                while (!IsLeaving && waitCount > 0) {
                    yield return null;
                }

                if (callback != null) {
                    callback();
                }
            }

            protected override IEnumerator GetOnLeaveRoutine(System.Action callback) {
                var waitingBase = true;
                StartCoroutine(base.GetOnLeaveRoutine(() => {
                    waitingBase = false;
                }));
                while (waitingBase) {
                    yield return null;
                }

                var waitCount = 0;

                waitCount++;
                StartCoroutine(GetHideRoutine(() => {
                    waitCount--;
                }));

                while (waitCount > 0) {
                    yield return null;
                }

                TweenAlpha.Begin(StatusBarController.TurnStatusWidget.gameObject, 0, 0);

                if (callback != null) {
                    callback();
                }
            }

            private IEnumerator GetShowRoutine(System.Action callback) {
                // Text and overlay sprite are refreshed from currentSide on each call, so a show
                // started after a side change uses the new values.
                StatusBarController.TurnStatusLabel.text = GetLabelText();
                StatusBarController.TurnStatusOverlaySprite.spriteName = GetOverlaySpriteName();

                var waitCount = 0;

                waitCount++;
                var labelTweenAlpha = TweenAlpha.Begin(StatusBarController.TurnStatusLabel.gameObject, defaultAnimationDuration, 1);
                labelTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var onCompleteMove = new Action(() => {
                    waitCount--;
                });
                var initialPos = new Vector3(defaultSlideWidth, 0, 0);
                StatusBarController.TurnStatusLabel.gameObject.transform.localPosition = initialPos;
                iTween.MoveTo(StatusBarController.TurnStatusLabel.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "easetype", iTween.EaseType.easeInSine, "time", defaultAnimationDuration, "oncomplete", onCompleteMove));

                waitCount++;
                StartOverlayAnimation(() => {
                    waitCount--;
                });

                while (!IsLeaving && waitCount > 0) {
                    yield return null;
                }

                if (callback != null) {
                    callback();
                }
            }

            private IEnumerator GetHideRoutine(System.Action callback) {
                var waitCount = 0;

                waitCount++;
                var labelTweenAlpha = TweenAlpha.Begin(StatusBarController.TurnStatusLabel.gameObject, defaultAnimationDuration, 0);
                labelTweenAlpha.SetOnFinished(() => {
                    waitCount--;
                });

                waitCount++;
                var onCompleteMove = new Action(() => {
                    waitCount--;
                });
                var targetPos = new Vector3(-defaultSlideWidth, 0, 0);
                iTween.MoveTo(StatusBarController.TurnStatusLabel.gameObject, iTween.Hash("position", targetPos, "islocal", true, "easetype", iTween.EaseType.easeInSine, "time", defaultAnimationDuration, "oncomplete", onCompleteMove));

                waitCount++;
                StartCoroutine(StopOverlayAnimationRoutine(() => {
                    waitCount--;
                }));

                while (waitCount > 0) {
                    yield return null;
                }

                if (callback != null) {
                    callback();
                }
            }

            /// <summary>
            /// Fades the overlay from 0 to 0.4, then starts a ping-pong tween between 0.4 and 0.9
            /// over 0.5 s that keeps running until StopOverlayAnimationRoutine removes it. callback
            /// fires when the first fade ends, not when pulsing stops.
            /// </summary>
            private void StartOverlayAnimation(System.Action callback) {
                StatusBarController.TurnStatusOverlaySprite.alpha = 0f;
                var tweenAlpha = TweenAlpha.Begin(StatusBarController.TurnStatusOverlaySprite.gameObject, defaultAnimationDuration, 0.4f);
                tweenAlpha.SetOnFinished(() => {
                    StatusBarController.TurnStatusOverlaySprite.alpha = 0.4f;
                    var newTweenAlpha = TweenAlpha.Begin(StatusBarController.TurnStatusOverlaySprite.gameObject, 0.5f, 0.9f);
                    newTweenAlpha.style = UITweener.Style.PingPong;
                    if (callback != null) {
                        callback();
                    }
                });
            }

            /// <summary>
            /// Unity destroys components at the end of the frame, so after destroying the pulsing
            /// tween this waits one frame before TweenAlpha.Begin, which looks up an existing
            /// TweenAlpha on the object. That frame is taken off the fade: 0.1333 - 0.0333 = 0.1 s.
            /// </summary>
            private IEnumerator StopOverlayAnimationRoutine(System.Action callback) {
                var durationDelta = 0f;
        
                var currentOverlayTweenAlpha = StatusBarController.TurnStatusOverlaySprite.GetComponent<TweenAlpha>();
                if (currentOverlayTweenAlpha != null) {
                    Destroy(currentOverlayTweenAlpha);
                    durationDelta = 0.033333335f;
                    yield return null;
                }
                var fading = true;
                var overlayTweenAlpha = TweenAlpha.Begin(StatusBarController.TurnStatusOverlaySprite.gameObject, defaultAnimationDuration - durationDelta, 0);
                var elapsed = 0f;
                overlayTweenAlpha.SetOnFinished(() => {
                    fading = false;
                });

                // elapsed caps the wait at defaultAnimationDuration even if the finish callback
                // never arrives, and the alpha is then forced to 0.
                while (overlayTweenAlpha != null && fading && elapsed <= defaultAnimationDuration) {
                    yield return null;
                    elapsed += Time.deltaTime;
                }
                StatusBarController.TurnStatusOverlaySprite.alpha = 0f;
                if (callback != null) {
                    callback();
                }
            }

            /// <summary>
            /// A null side or a side value of 1 gives an empty label, 2 gives EnemyTurnStatusText,
            /// and any other value gives FriendTurnStatusText.
            /// </summary>
            private string GetLabelText() {
                if (currentSide == null || currentSide.Value == 1) {
                    return String.Empty;
                }
                return currentSide.Value == 2 ? StatusBarController.EnemyTurnStatusText : StatusBarController.FriendTurnStatusText;
            }

            /// <summary>
            /// A side value of 2 gives StatusBarOverlay2; a null side gives an empty name.
            /// </summary>
            private string GetOverlaySpriteName() {
                if (currentSide == null) {
                    return String.Empty;
                }
                return String.Format("StatusBarOverlay{0}", currentSide.Value);
            }
        }

        /// <summary>
        /// Contract the controller's states share. OnEntered is the one-shot callback slot into
        /// which UpdateState chains message callbacks.
        /// </summary>
        public interface IState
        {
            void Initialize(StatusBarController statusBarController, IWarField warField);
            void OnEnter(IState lastState);
            void OnLeave(System.Action callback);
            IState GetNextState();
            System.Action OnEntered { get; set; }

        }
    }
}
