/*
 * Animates the portal's title, currency display, footer and the City and global buttons in and out
 * through a small state machine. Ready waits inAnimationDelay, then ReadyForIn brings in title and
 * footer and then the possession bar. In waits for the portal banner's wait state before springing
 * the buttons in and enabling them. Close runs the reverse through ReadyForOut and Out, and sets
 * isClosed once the footer has sprung out; the portal controller polls that flag. Meanwhile gold
 * and gem counts follow inventory events, and the City button badge counts finished builds,
 * refreshing when the next finish time passes.
 */
using TeldaRel;
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Login;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Gacha;
using Landetix.Model.Inventory;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
    public class GachaPortalFrame : GachaStateMachineObjectBase<GachaPortalFrame, GachaPortalFrame.State>, IGachaPortalObject
    {
        /// <summary>
        /// Anchored to the layer transform passed to Initialize(Transform); left unchanged when
        /// that transform is null.
        /// </summary>
        [SerializeField]
        private UIWidget[] anchorWidget;

        /// <summary>
        /// Seconds the Ready state waits before any part animates in.
        /// </summary>
        [SerializeField]
        private float inAnimationDelay;

        /// <summary>
        /// Seconds between the title and footer and the possession bar on the way in, and between
        /// the buttons and the title on the way out.
        /// </summary>
        [SerializeField]
        private float headerAnimationDelay;

        [SerializeField]
        private AnimationObject titleObj;

        [SerializeField]
        private AnimationObject possessionObj;

        [SerializeField]
        private AnimationObject footerObj;

        [SerializeField]
        private AnimationObject cityButtonObj;

        [SerializeField]
        private Badge cityButtonBadge;

        [SerializeField]
        private AnimationObject globalButtonObj;

        [SerializeField]
        private UILabel goldQuantity;

        [SerializeField]
        private UILabel gemQuantity;

        /// <summary>
        /// Shown only when no portal banner is in its valid period, which is decided once in
        /// Initialize(Transform).
        /// </summary>
        [SerializeField]
        private AnimationObject noGachaEvent;

        /// <summary>
        /// Set by the portal controller to its Close; invoked from OnCityButtonClick.
        /// </summary>
        public Action OnCityButtonClickAction;

        private UIButton cityButton;

        private GlobalButton globalButton;

        private CityModel cityModel;

        /// <summary>
        /// Unix time of the next build finish from CityModel. Zero or less stops the per-frame
        /// refresh check.
        /// </summary>
        private long cityUpdateTime;

        private bool isGachaEventExist;

        /// <summary>
        /// Spring strength for every part except the no-event notice, which uses 15. The
        /// constructor fixes it at 20.
        /// </summary>
        private readonly float SpringPositionStrength;

        public GachaPortalController GachaPortalCtrl
        {
            get;
            set;
        }

        public GachaModel GachaModel
        {
            get;
            set;
        }

        public GachaPortalFrame()
        {
            this.SpringPositionStrength = 20f;
        }

        public override void Initialize()
        {
            this.stateList.Add(new GachaPortalFrame.StateReady());
            this.stateList.Add(new GachaPortalFrame.StateReadyForIn());
            this.stateList.Add(new GachaPortalFrame.StateIn());
            this.stateList.Add(new GachaPortalFrame.StateWait());
            this.stateList.Add(new GachaPortalFrame.StateReadyForOut());
            this.stateList.Add(new GachaPortalFrame.StateOut());
            this.stateMachine = new StateMachine<GachaPortalFrame>(this);
            this.ChangeState(GachaPortalFrame.State.Ready);
        }

        /// <summary>
        /// Called by the portal controller after GachaPortalCtrl and GachaModel are set, since
        /// CheckGachaEventExist needs GachaModel. It prepares the animation objects, fills currency
        /// and badge, subscribes to inventory changes and registers the City button as a tutorial
        /// mask target. It builds the state machine last, starting in Ready.
        /// </summary>
        public void Initialize(Transform anchorTransform)
        {
            if (anchorTransform != null)
            {
                UIWidget[] anchorWidgets = this.anchorWidget;
                for (int i = 0; i < anchorWidgets.Length; i++)
                {
                    anchorWidgets[i].SetAnchor(anchorTransform);
                }
            }
            this.titleObj.Initialize();
            this.possessionObj.Initialize();
            this.footerObj.Initialize();
            this.cityButtonObj.Initialize();
            this.globalButtonObj.Initialize();
            this.noGachaEvent.Initialize();
            this.cityModel = ModelFacade.Get<CityModel>();
            this.UpdateCurrencyQuantity();
            this.AddInventoryModifiedEvent();
            this.SetCityButtonBadge();
            this.CheckGachaEventExist();
            Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.GachaPortalToCity, this.cityButtonObj.SelfObject);
            this.Initialize();
        }

        /// <summary>
        /// Both buttons start disabled and are enabled only by the In state's spring callbacks, so
        /// they cannot be pressed mid-animation.
        /// </summary>
        private void Awake()
        {
            this.cityButton = this.cityButtonObj.SelfObject.GetComponent<UIButton>();
            this.cityButton.isEnabled = false;
            this.globalButton = this.globalButtonObj.SelfObject.GetComponent<GlobalButton>();
            this.globalButton.EnableButton(false);
        }

        private void UpdateCurrencyQuantity()
        {
            InventoryItemGold inventoryItemGold = InventoryModel.Gold();
            InventoryItemGem inventoryItemGem = InventoryModel.Gem();
            // Both counts use the same localized quantity text key.
            this.goldQuantity.text = Text.Get("quantity", new object[] { inventoryItemGold.Count });
            this.gemQuantity.text = Text.Get("quantity", new object[] { inventoryItemGem.Count });
        }

        private void AddInventoryModifiedEvent()
        {
            // Subscribed here and removed in OnDestroy, so gem and gold changes update the labels
            // while the frame exists.
            InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.GemUpdated, new InventoryModifiedEvent.HandleFunc(this.UpdateCurrencyQuantity));
            InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.GoldUpdated, new InventoryModifiedEvent.HandleFunc(this.UpdateCurrencyQuantity));
        }

        private void RemoveInventoryModifiedEvent()
        {
            InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.GemUpdated, new InventoryModifiedEvent.HandleFunc(this.UpdateCurrencyQuantity));
            InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.GoldUpdated, new InventoryModifiedEvent.HandleFunc(this.UpdateCurrencyQuantity));
        }

        public override void Close()
        {
            this.ChangeState(GachaPortalFrame.State.ReadyForOut);
        }

        private void OnDestroy()
        {
            this.RemoveInventoryModifiedEvent();
        }

        public void OnCityButtonClick()
        {
            if (this.OnCityButtonClickAction != null)
            {
                this.OnCityButtonClickAction();
            }
        }

        /// <summary>
        /// Null and empty lists both mean no event. That result later decides whether the
        /// noGachaEvent notice animates.
        /// </summary>
        private void CheckGachaEventExist()
        {
            List<GachaPortalBannerMasterEntry> validPeriodPortalBanner = this.GachaModel.GetValidPeriodPortalBanner();
            if (validPeriodPortalBanner == null || (validPeriodPortalBanner != null && validPeriodPortalBanner.Count == 0))
            {
                this.isGachaEventExist = false;
                return;
            }
            this.isGachaEventExist = true;
        }

        protected override void Update()
        {
            // Runs the base update first, then the badge check.
            base.Update();
            this.UpdateCityButtonBadge();
        }

        /// <summary>
        /// Example: with cityUpdateTime 1000 and UnixTime 1001, SetCityButtonBadge runs and stores
        /// the next finish time. At 1000 or earlier, while inactive, or with no pending time,
        /// nothing happens.
        /// </summary>
        private void UpdateCityButtonBadge()
        {
            if (!base.gameObject.activeSelf)
            {
                return;
            }
            if (this.cityUpdateTime <= 0L || DateUtil.UnixTime() <= this.cityUpdateTime)
            {
                return;
            }
            this.SetCityButtonBadge();
        }

        private void SetCityButtonBadge()
        {
            // The same now feeds both the finished count and the next finish time, so the two
            // describe one moment.
            long now = DateUtil.UnixTime();
            this.cityButtonBadge.SetValue(this.cityModel.GetBuildFinishedNum(now));
            this.cityUpdateTime = this.cityModel.GetNextBuildFinishTime(now);
        }

        private class StateIn : State<GachaPortalFrame>
        {
            public StateIn()
            {
            }

            public override void Enter(GachaPortalFrame owner)
            {
            }

            /// <summary>
            /// Holds each frame until the banner reported by the portal controller is in its wait
            /// state, so the buttons come in after the banner. Each button is enabled in its own
            /// spring callback.
            /// </summary>
            public override void Execute(GachaPortalFrame owner)
            {
                if (!owner.GachaPortalCtrl.PortalBanner.IsWaitState)
                {
                    return;
                }
                owner.cityButtonObj.SpringPosition(() => owner.cityButton.isEnabled = true, true, owner.SpringPositionStrength);
                owner.globalButtonObj.SpringPosition(() => owner.globalButton.EnableButton(true), true, owner.SpringPositionStrength);
                if (!owner.isGachaEventExist)
                {
                    owner.noGachaEvent.TweenAlpha(null, true, 0.25f);
                    owner.noGachaEvent.SpringPosition(null, true, 15f);
                }
                owner.ChangeState(GachaPortalFrame.State.Wait);
            }

            public override void Exit(GachaPortalFrame owner)
            {
            }
        }

        private class StateOut : State<GachaPortalFrame>
        {
            public StateOut()
            {
            }

            /// <summary>
            /// isClosed is set only when the footer spring completes; the portal controller's exit
            /// states wait for that.
            /// </summary>
            public override void Enter(GachaPortalFrame owner)
            {
                owner.footerObj.SpringPosition(() => owner.isClosed = true, false, owner.SpringPositionStrength);
            }

            public override void Execute(GachaPortalFrame owner)
            {
            }

            public override void Exit(GachaPortalFrame owner)
            {
            }
        }

        private class StateReady : State<GachaPortalFrame>
        {
            private float timer;

            public StateReady()
            {
            }

            public override void Enter(GachaPortalFrame owner)
            {
                this.timer = 0f;
            }

            /// <summary>
            /// Example: with inAnimationDelay 0.5 at 60 fps, about 30 frames pass before
            /// ReadyForIn.
            /// </summary>
            public override void Execute(GachaPortalFrame owner)
            {
                this.timer += Time.deltaTime;
                if (this.timer < owner.inAnimationDelay)
                {
                    return;
                }
                owner.ChangeState(GachaPortalFrame.State.ReadyForIn);
            }

            public override void Exit(GachaPortalFrame owner)
            {
            }
        }

        private class StateReadyForIn : State<GachaPortalFrame>
        {
            private float timer;

            public StateReadyForIn()
            {
            }

            /// <summary>
            /// Keeps both buttons disabled for the whole entry animation while title and footer
            /// spring in.
            /// </summary>
            public override void Enter(GachaPortalFrame owner)
            {
                this.timer = 0f;
                owner.cityButton.isEnabled = false;
                owner.globalButton.EnableButton(false);
                owner.titleObj.SpringPosition(null, true, owner.SpringPositionStrength);
                owner.footerObj.SpringPosition(null, true, owner.SpringPositionStrength);
            }

            public override void Execute(GachaPortalFrame owner)
            {
                this.timer += Time.deltaTime;
                if (this.timer < owner.headerAnimationDelay)
                {
                    return;
                }
                owner.possessionObj.SpringPosition(null, true, owner.SpringPositionStrength);
                owner.ChangeState(GachaPortalFrame.State.In);
            }

            public override void Exit(GachaPortalFrame owner)
            {
            }
        }

        private class StateReadyForOut : State<GachaPortalFrame>
        {
            private float timer;

            public StateReadyForOut()
            {
            }

            /// <summary>
            /// Disables both buttons first so no click lands while they spring out. The no-event
            /// notice is reversed only when it was shown.
            /// </summary>
            public override void Enter(GachaPortalFrame owner)
            {
                this.timer = 0f;
                owner.cityButton.isEnabled = false;
                owner.globalButton.EnableButton(false);
                owner.cityButtonObj.SpringPosition(null, false, owner.SpringPositionStrength);
                owner.globalButtonObj.SpringPosition(null, false, owner.SpringPositionStrength);
                owner.possessionObj.SpringPosition(null, false, owner.SpringPositionStrength);
                if (!owner.isGachaEventExist)
                {
                    owner.noGachaEvent.TweenAlpha(null, false, 0.25f);
                    owner.noGachaEvent.SpringPosition(null, false, 15f);
                }
            }

            /// <summary>
            /// The title leaves headerAnimationDelay seconds after the other parts, and Out then
            /// moves the footer.
            /// </summary>
            public override void Execute(GachaPortalFrame owner)
            {
                this.timer += Time.deltaTime;
                if (this.timer < owner.headerAnimationDelay)
                {
                    return;
                }
                owner.titleObj.SpringPosition(null, false, owner.SpringPositionStrength);
                owner.ChangeState(GachaPortalFrame.State.Out);
            }

            public override void Exit(GachaPortalFrame owner)
            {
            }
        }

        /// <summary>
        /// Rest state once the entry animation is done; the frame leaves it only through Close.
        /// </summary>
        private class StateWait : State<GachaPortalFrame>
        {
            public StateWait()
            {
            }

            public override void Enter(GachaPortalFrame owner)
            {
            }

            public override void Execute(GachaPortalFrame owner)
            {
            }

            public override void Exit(GachaPortalFrame owner)
            {
            }
        }

        /// <summary>
        /// Same order as the states that Initialize adds to stateList.
        /// </summary>
        public enum State
        {
            Ready,
            ReadyForIn,
            In,
            Wait,
            ReadyForOut,
            Out
        }
    }
}
