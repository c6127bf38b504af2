/*
 * Builds and animates the main rank-match view: the opponent at the current spot, icons for the
 * remaining spots behind it, and up to two selectable user units. Initialize must run first to
 * store the resource cache and initialize the fixed child icons. Setup validates the data for
 * spots one to five, rebuilds the backup icons and configures each unit, leaving the view
 * inactive; Show activates it and staggers the in-animations, and Hide reverses them. The recovery
 * flags set in Setup are consumed once by Show and then cleared, and touch input is guarded while
 * Show or Hide runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Landetix.Library;
using Landetix.Library.Resource;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;

using Landetix.GameComponent.Hud;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcUITopControler : RmcResourceUIBase, IBackKeyAcceptable
    {
        /// <summary>
        /// Unit keys looked up in userUnits and passed to the selection-tag controller; a unit
        /// missing from the dictionary is treated as not selectable.
        /// </summary>
        private const byte FirstUnitID = 1;
        private const byte SecondUnitID = 2;

        [SerializeField]
        private RmcFrontOpponentIconController frontOpponentIconCtrl;
        [SerializeField]
        private RmcUnitSelectionIconController firstUnitSelectionIconCtrl;
        [SerializeField]
        private RmcUnitSelectionIconController secondUnitSelectionIconCtrl;
        [SerializeField]
        private RmcBattleSkipButtonController battleSkipButton;
        [SerializeField]
        private GameObject backupOpponentIconCtrlPrefab;
        [SerializeField]
        private GameObject backupOpponentIconParentGO;

        [SerializeField]
        private Animation userUnitsAnim;
        [SerializeField]
        private Animation messageAnim;

        private List<RmcBackupOpponentIconController> backupOpponentIconCtrls;

        private IResourceCache resourceCache;
        private GameObject cachedGO;

        private bool isFirstUnitSelectable;
        private bool isSecondUnitSelectable;

        private bool showFirstUnitRecoveryAnim;
        private bool showSecondUnitRecoveryAnim;

        /// <summary>
        /// X offsets for one to four backup icons, indexed by the icon's slot behind the current
        /// spot; neighbouring offsets are 162 apart, e.g. -78 to 84.
        /// </summary>
        private float[] backupOpponentIconXPosArray1 = new float[] { 3f };
        private float[] backupOpponentIconXPosArray2 = new float[] { -78f, 84f };
        private float[] backupOpponentIconXPosArray3 = new float[] { -159f, 3f, 165f };
        private float[] backupOpponentIconXPosArray4 = new float[] { -240f, -78f, 84f, 246f };

        /// <summary>
        /// Static, so shared by all instances: Initialize clears it and only the end of Setup sets
        /// it, so a Setup that throws leaves it false.
        /// </summary>
        public static bool IsSetupDone { get; set; }

        public void Initialize(IResourceCache resourceCache)
        {
            InitializeAnchors();

            this.resourceCache = resourceCache;

            frontOpponentIconCtrl.Initialize(this.resourceCache);
            firstUnitSelectionIconCtrl.Initialize(this.resourceCache);
            secondUnitSelectionIconCtrl.Initialize(this.resourceCache);

            RmcUIController.Instance.UIPrepareCtrl.InstantiateIfNecessary();

            IsSetupDone = false;
            cachedGO = gameObject;
            cachedGO.SetActive(false);
        }

        public void Setup(
            uint currentSpotID, 
            Dictionary<byte, IRmcUnitModel> userUnits,
            Dictionary<uint, RmcOpponentModel> opponents,
            long enemyRetreatTime,
            long retreatInterval,
            Dictionary<uint, RmcPointAPI.BattlePoint> battlePoints,
            Action<IRmcUnitModel> onSelectUnit,
            bool justWonBattle)
        {
            // Spot IDs run from 1 to 5; anything else throws before any state is changed.
            if (currentSpotID <= 0 || currentSpotID > 5u)
            {
                throw new ArgumentException(string.Format("Invalid currentSpotID:{0}!", currentSpotID));
            }

            // Every spot from 1 to 5 needs both an opponent and battle points, not only the
            // current and later spots that are actually shown.
            for (uint i = 1u; i <= 5u; i++)
            {
                if (!opponents.ContainsKey(i))
                {
                    throw new Exception(string.Format("opponents Dict does not contain SpotID:{0}!", i));
                }
                if (!battlePoints.ContainsKey(i))
                {
                    throw new Exception(string.Format("opponentPoints Dict does not contain SpotID:{0}!", i));
                }
            }

            // The view is active while the children are configured and is deactivated again at the
            // end of Setup; Show reactivates it.
            cachedGO.SetActive(true);

            {
                RmcOpponentModel opponent = opponents[currentSpotID];
                RmcPointAPI.BattlePoint point = battlePoints[currentSpotID];
                frontOpponentIconCtrl.Setup(opponent, currentSpotID, enemyRetreatTime, retreatInterval, (uint)point.Base, (uint)point.Total);
            }

            {
                // Icons from a previous Setup are destroyed and the list replaced, so repeated
                // Setup calls do not stack icons.
                if (backupOpponentIconCtrls != null && backupOpponentIconCtrls.Count > 0)
                {
                    for (int i = 0; i < backupOpponentIconCtrls.Count; i++)
                    {
                        if (backupOpponentIconCtrls[i] != null)
                        {
                            Destroy(backupOpponentIconCtrls[i].gameObject);
                        }
                    }
                }
                backupOpponentIconCtrls = new List<RmcBackupOpponentIconController>();

                // Spots after the current one become backup icons: spot 2 gives 5 - 2 = 3 icons at
                // -159, 3 and 165; spot 5 gives none and leaves the array null, which the loop
                // below never reads because it does not run.
                uint numOfBackupOpponents = 5 - currentSpotID;
                float[] backupOpponentIconXPosArray = null;
                switch (numOfBackupOpponents)
                {
                    case 0:
                        backupOpponentIconXPosArray = null;
                        break;
                    case 1:
                        backupOpponentIconXPosArray = backupOpponentIconXPosArray1;
                        break;
                    case 2:
                        backupOpponentIconXPosArray = backupOpponentIconXPosArray2;
                        break;
                    case 3:
                        backupOpponentIconXPosArray = backupOpponentIconXPosArray3;
                        break;
                    case 4:
                        backupOpponentIconXPosArray = backupOpponentIconXPosArray4;
                        break;
                    default:
                        throw new Exception(string.Format("Invalid numOfBackupOpponents:{0}!", numOfBackupOpponents));
                }

                for (uint index = currentSpotID + 1; index <= 5u; index++)
                {
                    GameObject newGO = NGUITools.AddChild(backupOpponentIconParentGO, backupOpponentIconCtrlPrefab);
                    // index - currentSpotID - 1 maps the first spot after the current one to slot
                    // 0; with spot 2, spots 3, 4 and 5 go to slots 0, 1 and 2.
                    newGO.transform.localPosition = new Vector3(backupOpponentIconXPosArray[index - currentSpotID - 1], 0f, 0f);
                    RmcBackupOpponentIconController backupOpponentIconCtrl = newGO.GetComponent<RmcBackupOpponentIconController>();
                    backupOpponentIconCtrl.Initialize(resourceCache);
                    RmcPointAPI.BattlePoint point = battlePoints[index];
                    backupOpponentIconCtrl.Setup(opponents[index], index, (uint)point.Base, (uint)point.Total);
                    backupOpponentIconCtrls.Add(backupOpponentIconCtrl);
                }
            }

            // At least one of the two units must be present; a missing unit has its icon and
            // selection tag disabled instead.
            isFirstUnitSelectable = userUnits.ContainsKey(FirstUnitID);
            isSecondUnitSelectable = userUnits.ContainsKey(SecondUnitID);

            if (!isFirstUnitSelectable && !isSecondUnitSelectable)
            {
                throw new Exception(string.Format("UserUnits does not contain UnitID {0} or {1}!", FirstUnitID, SecondUnitID));
            }

            if (isFirstUnitSelectable)
            {
                IRmcUnitModel firstUnitModel = userUnits[FirstUnitID];

                // The recovery animation is flagged only right after a won battle and only for a
                // unit below full life; ShowRecoveryEffectRoutine reads the flag.
                showFirstUnitRecoveryAnim = justWonBattle && !firstUnitModel.IsLifeMax;

                firstUnitSelectionIconCtrl.EnableSelection();
                firstUnitSelectionIconCtrl.Setup(firstUnitModel, onSelectUnit, showFirstUnitRecoveryAnim);
                RmcUIController.Instance.UnitSelectionTagsCtrl.EnableSelection(FirstUnitID);
            }
            else
            {
                showFirstUnitRecoveryAnim = false;

                RmcUIController.Instance.UnitSelectionTagsCtrl.DisableSelection(FirstUnitID);
                firstUnitSelectionIconCtrl.DisableSelection();
            }
            if (isSecondUnitSelectable)
            {
                IRmcUnitModel secondUnitModel = userUnits[SecondUnitID];

                showSecondUnitRecoveryAnim = justWonBattle && !secondUnitModel.IsLifeMax;

                secondUnitSelectionIconCtrl.EnableSelection();
                secondUnitSelectionIconCtrl.Setup(secondUnitModel, onSelectUnit, showSecondUnitRecoveryAnim);
                RmcUIController.Instance.UnitSelectionTagsCtrl.EnableSelection(SecondUnitID);
            }
            else
            {
                showSecondUnitRecoveryAnim = false;

                RmcUIController.Instance.UnitSelectionTagsCtrl.DisableSelection(SecondUnitID);
                secondUnitSelectionIconCtrl.DisableSelection();
            }

            battleSkipButton.Setup();

            ResetAnimation();

            IsSetupDone = true;
            cachedGO.SetActive(false);
        }

        public void Show(Action onFinish = null)
        {
            cachedGO.SetActive(true);
            StartCoroutine(ShowRoutine(onFinish));
        }

        private IEnumerator ShowRoutine(Action onFinish)
        {
            TouchGuardManager.Guard("RmcUITopController.Show");

            HistoryManager.PushBackableElem(this);

            RmcUIController ui = RmcUIController.Instance;

            // Stops any running selection-tag animations before the selectable animation is
            // restarted for each present unit.
            ui.UnitSelectionTagsCtrl.StopSelectionTagsAnim();

            if (isFirstUnitSelectable)
            {
                ui.UnitSelectionTagsCtrl.PlaySelectableAnim(FirstUnitID);
            }
            if (isSecondUnitSelectable)
            {
                ui.UnitSelectionTagsCtrl.PlaySelectableAnim(SecondUnitID);
            }

            // The front icon and skip button start at once, and the coroutine then blocks on the
            // units' in-clip, so the recovery effect, backup icons and message start only after
            // it. waitCount covers the skip button, the recovery routine, the backup icons and the
            // message; the front icon's Show is not waited on.
            int waitCount = 0;

            frontOpponentIconCtrl.Show();
            waitCount++;
            battleSkipButton.Show(() => { waitCount--; });

            {
                // This increment is held through the wait below and released only when the
                // recovery routine finishes.
                waitCount++;
                bool hasShownMyUnits = false;
                StartCoroutine(userUnitsAnim.PlayWithCallback("MyUnitsAllSetIn", () => { hasShownMyUnits = true; }));
                while (!hasShownMyUnits)
                {
                    yield return null;
                }

                StartCoroutine(ShowRecoveryEffectRoutine(() => { waitCount--; }));
            }

            waitCount++;
            StartCoroutine(ShowBackupOpponentIconsRoutine(() => { waitCount--; }));

            waitCount++;
            StartCoroutine(messageAnim.PlayWithCallback("MainViewMessageIn", () => { waitCount--; }));

            while (waitCount > 0)
            {
                yield return null;
            }

            // onFinish runs before the touch guard is lifted, so input is still blocked while it
            // executes.
            if (onFinish != null)
            {
                onFinish();
            }

            TouchGuardManager.Unguard("RmcUITopController.Show");
        }

        /// <summary>
        /// Shows the backup icons one after another, 0.03 s apart, so four icons take 0.12 s of
        /// waits before onFinish; an empty list calls onFinish at once. Relies on Setup having
        /// built the list.
        /// </summary>
        private IEnumerator ShowBackupOpponentIconsRoutine(Action onFinish = null)
        {
            foreach (RmcBackupOpponentIconController backupOpponetIconCtrl in backupOpponentIconCtrls)
            {
                backupOpponetIconCtrl.Show();

                yield return new WaitForSeconds(0.03f);
            }

            if (onFinish != null)
            {
                onFinish();
            }
        }

        private IEnumerator ShowRecoveryEffectRoutine(Action onFinish = null)
        {
            if (showFirstUnitRecoveryAnim)
            {
                firstUnitSelectionIconCtrl.ShowRecoverAnim();
            }
            if (showSecondUnitRecoveryAnim)
            {
                secondUnitSelectionIconCtrl.ShowRecoverAnim();
            }

            // The sound and the 0.4 s wait happen once even if both units recover; with neither,
            // onFinish is called before the routine first yields.
            if (showFirstUnitRecoveryAnim || showSecondUnitRecoveryAnim)
            {
                Singleton<DeALAudio>.Instance.Play("BattleSkillRepairSE", "SkillRecovery");
                yield return new WaitForSeconds(0.4f);
            }

            // Cleared so that a later Show without a new Setup does not replay the recovery.
            showFirstUnitRecoveryAnim = false;
            showSecondUnitRecoveryAnim = false;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        public void Hide(Action onFinish = null)
        {
            StartCoroutine(HideRoutine(onFinish));
        }

        private IEnumerator HideRoutine(Action onFinish)
        {
            TouchGuardManager.Guard("RmcUITopController.Hide");

            int waitCount = 0;

            waitCount++;
            frontOpponentIconCtrl.Hide(() => { waitCount--; });
            waitCount++;
            battleSkipButton.Hide(() => { waitCount--; });

            waitCount++;
            StartCoroutine(userUnitsAnim.PlayWithCallback("MyUnitsAllSetOut", () => { waitCount--; }));
            waitCount++;
            StartCoroutine(messageAnim.PlayWithCallback("MainViewMessageOut", () => { waitCount--; }));

            // Each backup icon adds to the counter, so Hide waits for all of them plus the four
            // fixed parts.
            foreach (RmcBackupOpponentIconController backupOpponentIconCtrl in backupOpponentIconCtrls)
            {
                waitCount++;
                backupOpponentIconCtrl.Hide(() => { waitCount--; });
            }

            while (waitCount > 0)
            {
                yield return null;
            }

            // onFinish runs before the recovery effects are destroyed, the view is deactivated and
            // the history entry is removed.
            if (onFinish != null)
            {
                onFinish();
            }

            firstUnitSelectionIconCtrl.DestroyRecoveryEffect();
            secondUnitSelectionIconCtrl.DestroyRecoveryEffect();

            cachedGO.SetActive(false);

            HistoryManager.RemoveBackableElem(this);

            TouchGuardManager.Unguard("RmcUITopController.Hide");
        }

        /// <summary>
        /// Samples the out clip before the in clip, so the in clip is the last one applied to the
        /// units.
        /// </summary>
        private void ResetAnimation()
        {
            userUnitsAnim.SampleBegin("MyUnitsAllSetOut");
            userUnitsAnim.SampleBegin("MyUnitsAllSetIn");

            messageAnim.SampleBegin("MainViewMessageIn");
        }

        public void InstantiateIfNecessary()
        {

        }

        /// <summary>
        /// The back key drops the view's history entry and goes through the footer's city-button
        /// handler, without running the Hide animation.
        /// </summary>
        public void Back()
        {
            HistoryManager.RemoveBackableElem(this);
            HudManager.Footer.OnClickGoToCityButton();
        }
    }
}
