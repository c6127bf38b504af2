/*
 * Runs one facility panel as a five-state machine whose state is picked from the panel's player
 * data by StateOf each time Refresh re-reads that data from the city model. Touch and dialog input
 * enters through SendEvent: Press and Release only scale the panel, while Tap, QuickFinish and
 * Cancel reach the current state's handler as their enum names. A handler changes the city model
 * first, then moves carpenters and popups through the city controller, and most end with Refresh
 * so the state, sprite, progress bar and gauge match the model again. Update advances the
 * construction timer and the stock gauge each frame. Initialize must be called before any other
 * member.
 */
using System;
using Landetix.Dao.PlayerData;
using Landetix.Model.City;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// One facility panel of the territory: shows the facility built on it and runs its
    /// construction, harvest, storing and rebuilding on the city model. Its states (one a
    /// FacilityState) are held by a TmpFacilityStateMachine and take the touch events as messages.
    /// </summary>
    public class FacilityPanel : GameBehaviour
    {
        /// <summary>
        /// Press and Release are handled inside SendEvent; the other values reach the handlers
        /// through ToString, so renaming one changes the message the handlers compare against.
        /// </summary>
        public enum Event
        {
            Press,
            Release,
            Tap,
            QuickFinish,
            Cancel,
        }

        /// <summary>
        /// These names are matched as strings by GotoState and GetState, so each must equal a name
        /// added in Initialize.
        /// </summary>
        private const string StateEmpty = "empty";
        private const string StateUpgrading = "upgrading";
        private const string StateUpgradeFinish = "upgradeFinish";
        private const string StateComplete = "complete";
        private const string StateRebuilding = "rebuilding";

        /// <summary>
        /// The key this panel's data has in the city model; every model call passes it.
        /// </summary>
        [SerializeField] private int panelID;
        /// <summary>
        /// The path node where carpenters work on this panel; -1 for none.
        /// </summary>
        [SerializeField] private int buildNodeID = -1;
        /// <summary>
        /// All view fields are optional: each is checked for null before use.
        /// </summary>
        [SerializeField] private FacilitySprite facilitySprite;
        [SerializeField] private FacilityBuildProgress buildProgress;
        [SerializeField] private IconGauge stockGauge;
        [SerializeField] private GameObject prefabHarvestEffect;
        [SerializeField] private GameObject prefabLevelUpEffect;
        /// <summary>
        /// Seconds the level-up effect lives before it is destroyed; IsLevelUpEffectExist reads
        /// true until then.
        /// </summary>
        [SerializeField] private float levelUpEffectTime = 3.5f;

        private CityModel cityModel;
        /// <summary>
        /// The last data read for this panel; Refresh replaces it with the model's current entry,
        /// but keeps the old one when the model returns null.
        /// </summary>
        private UserFacilityDataEntry panelInfo;
        private CityController cityCtrl;
        private TmpFacilityStateMachine stateMachine;
        private GameObject levelUpEffect;

        public int PanelID { get { return panelID; } }

        public int BuildNodeID { get { return buildNodeID; } }

        /// <summary>
        /// The gems paid for the last quick finish; set before Event.QuickFinish is sent.
        /// </summary>
        public int QuickFinishGemCount { get; set; }

        /// <summary>
        /// A destroyed Unity object compares equal to null, so this turns false once the effect's
        /// lifetime has passed.
        /// </summary>
        public bool IsLevelUpEffectExist { get { return levelUpEffect != null; } }

        /// <summary>
        /// The handlers, Update and Refresh use the fields set here, so this runs first; Refresh at
        /// the end moves the new machine to the state the data calls for, without waiting for a
        /// touch.
        /// </summary>
        public void Initialize(CityModel cityModel, UserFacilityDataEntry panelInfo, CityController cityCtrl)
        {
            this.cityModel = cityModel;
            this.panelInfo = panelInfo;
            this.cityCtrl = cityCtrl;

            stateMachine = new TmpFacilityStateMachine();
            stateMachine.AddState(NewState(StateEmpty, OnEmptyEvent), true);
            stateMachine.AddState(NewState(StateUpgrading, OnUpgradingEvent));
            stateMachine.AddState(NewState(StateUpgradeFinish, OnUpgradeFinishEvent));
            stateMachine.AddState(NewState(StateComplete, OnCompleteEvent));
            stateMachine.AddState(NewState(StateRebuilding, OnRebuildingEvent));
            Refresh();
        }

        /// <summary>
        /// Sends a touch or dialog event to the current state; false when it was not handled.
        /// </summary>
        public bool SendEvent(Event ev)
        {
            // Press shrinks the panel to 95% and Release restores it, both reported as handled
            // without reaching the machine; any other event resets the scale first, so a tap that
            // skipped Release still ends at full size.
            switch (ev)
            {
                case Event.Press:
                    transform.localScale = Vector3.one * 0.95f;
                    return true;
                case Event.Release:
                    transform.localScale = Vector3.one;
                    return true;
            }
            transform.localScale = Vector3.one;
            // Returns false before Initialize, when the machine does not exist yet.
            return stateMachine != null && stateMachine.SendEventMessage(ev.ToString());
        }

        public bool IsBuilt()
        {
            // FacilityID -1 marks an empty panel; a facility still at level 0, as during its first
            // construction, is not counted as built.
            return panelInfo.FacilityID != -1 && panelInfo.FacilityLevel > 0;
        }

        public bool IsUpgrading()
        {
            return panelInfo.CurrentState == FacilityState.building;
        }

        /// <summary>
        /// Sends carpenters to the panels that are under construction when the city is loaded.
        /// </summary>
        public void InitializeCarpenter()
        {
            // IsUpgrading reads only the data state and not the timer, so a panel whose
            // construction time has passed but is not yet finished also gets a carpenter.
            if (IsUpgrading())
            {
                cityCtrl.SpawnCarpenterToBuild(buildNodeID, transform.position);
            }
        }

        /// <summary>
        /// The model records the new work first, then StartConstruction sends a carpenter and
        /// refreshes from the changed data; LevelUpFacility follows the same steps.
        /// </summary>
        public void BuildFacility(int facilityID)
        {
            cityModel.BuildFacility(panelID, facilityID);
            StartConstruction();
        }

        public void LevelUpFacility()
        {
            cityModel.UpgradeFacility(panelID);
            StartConstruction();
        }

        /// <summary>
        /// Unlike build and level-up, no carpenter is sent: only the data changes and the view is
        /// refreshed.
        /// </summary>
        public void RebuildFacility(int storageID)
        {
            cityModel.RebuildFacility(panelID, storageID);
            Refresh();
        }

        /// <summary>
        /// Takes the facility off the panel into the storage; the panel is empty afterwards.
        /// </summary>
        public void StoreFacility()
        {
            // Starting and finishing the store happen back to back, and carpenters are recounted
            // before Refresh reads the data.
            cityModel.StoreFacility(panelID);
            cityModel.FinishStoringFacility(panelID);
            cityModel.UpdateCarpenters();
            Refresh();
        }

        public void PlaySelectAnimation()
        {
            // A 0.1 s tween to 105%; PlayUnselectAnimation tweens back to 100% over the same time.
            TweenScale.Begin(gameObject, 0.1f, Vector3.one * 1.05f);
        }

        public void PlayUnselectAnimation()
        {
            TweenScale.Begin(gameObject, 0.1f, Vector3.one);
        }

        private void Update()
        {
            if (stateMachine == null)
            {
                return;
            }
            if (stateMachine.GetState() == StateUpgrading)
            {
                // The difference is taken as milliseconds, as FromMilliseconds below shows; for
                // example, a finish 90,000 ms ahead displays 1:30, and a negative remainder shows
                // as zero.
                long remaining = panelInfo.FinishUpgradingTime - DateUtil.UnixTime();
                if (buildProgress != null)
                {
                    buildProgress.SetTime(TimeSpan.FromMilliseconds(Math.Max(0L, remaining)));
                }
                // Reaching the finish time only changes the panel's state; the model is updated
                // later, when a tap in the finish state calls FinishConstruction.
                if (remaining <= 0)
                {
                    GotoState(StateUpgradeFinish);
                }
            }
            else if (stateMachine.GetState() == StateComplete && stockGauge != null)
            {
                var levelMaster = cityModel.GetFacilityLevelMasterData(panelInfo.FacilityID, panelInfo.FacilityLevel);
                // A MaxStock of 0 is skipped, so there is never a division by zero.
                if (levelMaster != null && levelMaster.MaxStock > 0)
                {
                    // Fill is stock over MaxStock, clamped to 0..1; for example, 30 of 120 gives
                    // 0.25.
                    stockGauge.SetValue(Mathf.Clamp01((float)CityModel.GetStockAmount(panelInfo, levelMaster) / levelMaster.MaxStock));
                }
            }
        }

        /// <summary>
        /// Every handler returns false for a message it does not take, and SendEvent passes that
        /// result back to its caller.
        /// </summary>
        private bool OnEmptyEvent(string message)
        {
            if (message != Event.Tap.ToString())
            {
                return false;
            }
            // Any open popup buttons are closed before the facility list opens for this panel.
            cityCtrl.CloseFacilityPopupButtons();
            cityCtrl.SpawnFacilityListBoard(this);
            return true;
        }

        private bool OnUpgradingEvent(string message)
        {
            if (message == Event.Tap.ToString())
            {
                cityCtrl.OpenFacilityPopupButtons(this);
                return true;
            }
            // QuickFinish finishes at once, even before the timer runs out.
            if (message == Event.QuickFinish.ToString())
            {
                FinishConstruction();
                return true;
            }
            if (message == Event.Cancel.ToString())
            {
                // The model is told first so that Refresh, afterwards, reads the canceled data;
                // this panel's carpenter is released on the way.
                cityModel.CancelBuildFacility(panelID);
                cityCtrl.ReleaseCarpenter(buildNodeID);
                cityCtrl.CloseFacilityPopupButtons(this);
                Refresh();
                return true;
            }
            return false;
        }

        private bool OnUpgradeFinishEvent(string message)
        {
            // Once the timer has run out, a plain Tap finishes the construction just as a quick
            // finish would.
            if (message != Event.Tap.ToString() && message != Event.QuickFinish.ToString())
            {
                return false;
            }
            FinishConstruction();
            return true;
        }

        private bool OnCompleteEvent(string message)
        {
            if (message != Event.Tap.ToString())
            {
                return false;
            }
            // Harvest returns the amount taken; above zero, an effect shows the number, and zero
            // or less opens the popup buttons instead, so tapping an empty facility shows its
            // menu.
            int harvested = cityModel.Harvest(panelID);
            if (harvested > 0)
            {
                if (prefabHarvestEffect != null)
                {
                    var effect = CityUITools.SpawnPrefab(prefabHarvestEffect, transform);
                    effect.GetComponent<IconEffectCtrl>().UpdatePointNumeric(harvested);
                }
            }
            else
            {
                cityCtrl.OpenFacilityPopupButtons(this);
            }
            return true;
        }

        private bool OnRebuildingEvent(string message)
        {
            if (message != Event.Tap.ToString())
            {
                return false;
            }
            // A Tap completes the rebuild in the model and plays the same level-up effect as a
            // finished construction.
            cityModel.FinishRebuildingFacility(panelID);
            cityModel.UpdateCarpenters();
            PlayLevelUpEffect();
            Refresh();
            return true;
        }

        private void StartConstruction()
        {
            cityCtrl.CloseFacilityPopupButtons(this);
            // The carpenter heads to buildNodeID, starting from the panel's position.
            cityCtrl.SpawnCarpenterToMoveForBuilding(buildNodeID, transform.position);
            Refresh();
        }

        private void FinishConstruction()
        {
            // Model first and carpenters recounted, then this panel's carpenter is freed; Refresh
            // comes last so it reads the new level's sprite.
            cityModel.FinishLevelUpFacility(panelID);
            cityModel.UpdateCarpenters();
            cityCtrl.ReleaseCarpenter(buildNodeID);
            cityCtrl.CloseFacilityPopupButtons(this);
            PlayLevelUpEffect();
            Refresh();
        }

        private void PlayLevelUpEffect()
        {
            if (prefabLevelUpEffect != null)
            {
                // Each call spawns a new effect; the field keeps only the latest one.
                levelUpEffect = CityUITools.SpawnPrefab(prefabLevelUpEffect, transform);
                Destroy(levelUpEffect, levelUpEffectTime);
            }
        }

        /// <summary>
        /// Puts the panel in the state of its player data and shows its facility.
        /// </summary>
        private void Refresh()
        {
            // The entry is re-read because model calls may replace it.
            panelInfo = cityModel.GetUserFacilityPanelInfoInCurrent(panelID) ?? panelInfo;
            GotoState(StateOf(panelInfo));

            // During a first construction the level is still 0, so the sprite stays visible and
            // Math.Max draws the level 1 texture; for example, building facility 7 at level 0
            // shows level 1's art.
            bool hasFacility = panelInfo.FacilityID != -1 && (panelInfo.FacilityLevel > 0 || IsUpgrading());
            if (facilitySprite != null)
            {
                facilitySprite.gameObject.SetActive(hasFacility);
                var levelMaster = hasFacility ? cityModel.GetFacilityLevelMasterData(panelInfo.FacilityID, Math.Max(1, panelInfo.FacilityLevel)) : null;
                if (levelMaster != null)
                {
                    facilitySprite.SetSprite(panelInfo.FacilityID, levelMaster.TextureIndex);
                }
            }
            if (buildProgress != null)
            {
                buildProgress.gameObject.SetActive(IsUpgrading());
            }
            if (stockGauge != null)
            {
                // The stock gauge appears only in the generating state.
                stockGauge.gameObject.SetActive(panelInfo.CurrentState == FacilityState.generating);
            }
        }

        private void GotoState(string name)
        {
            stateMachine.GotoState(name);
        }

        private static string StateOf(UserFacilityDataEntry info)
        {
            // An empty FacilityID is checked first; a building entry then splits on the timer: a
            // finish 5,000 ms ahead gives upgrading, and a finish equal to now or past gives
            // upgradeFinish. Any other state at level 0 falls back to empty.
            if (info.FacilityID == -1)
            {
                return StateEmpty;
            }
            if (info.CurrentState == FacilityState.building)
            {
                return info.FinishUpgradingTime > DateUtil.UnixTime() ? StateUpgrading : StateUpgradeFinish;
            }
            if (info.CurrentState == FacilityState.finishBuilding)
            {
                return StateUpgradeFinish;
            }
            if (info.CurrentState == FacilityState.finishRebuilding)
            {
                return StateRebuilding;
            }
            return info.FacilityLevel > 0 ? StateComplete : StateEmpty;
        }

        /// <summary>
        /// The name must be one of the state constants so that GotoState can find the state.
        /// </summary>
        private static TmpFacilityState NewState(string name, TmpFacilityState.HandleEventMessageFunc onEvent)
        {
            var state = new TmpFacilityState(name);
            state.HandleEventMessage = onEvent;
            return state;
        }
    }
}
