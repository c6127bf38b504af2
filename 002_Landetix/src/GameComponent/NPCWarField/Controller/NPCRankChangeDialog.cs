/*
 * Lets the player move the NPC war field to another rank, then reloads the scene with that rank's
 * progress. Initialize loads the user's progress for the current scenario, records which ranks are
 * cleared, and enables only the buttons that may be chosen. A rank button then starts ChangeRange.
 * ChangeRange restores the saved progress for that rank or builds a fresh starting point, clears
 * the session data, writes the changes and switches scene. The touch guard is held from the start
 * of ChangeRange until after the scene switch is requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.NPCWarField;
namespace Landetix.GameComponent.NPCWarField.Controller
{
    public class NPCRankChangeDialog : GameDialogBase
    {
        /// <summary>
        /// Copied from the controller in Initialize, and used by ChangeRange to look up master
        /// entries and range models.
        /// </summary>
        private uint scenarioID = 0;
        private UserNPCWarFieldModel userNPCWarFieldModel;
        private WarFieldController warFieldController;

        [SerializeField] private UIButton kingButton;
        [SerializeField] private UIButton highButton;
        [SerializeField] private UIButton middleButton;
        [SerializeField] private UIButton lowButton;

        [SerializeField] private UISprite kingClearSprite;
        [SerializeField] private UISprite highClearSprite;
        [SerializeField] private UISprite middleClearSprite;
        [SerializeField] private UISprite lowClearSprite;

        private static readonly string TouchGuardKey = "NPCRankChangeDialog.Guard";

        /// <summary>
        /// CheckCleared fills this with one entry for each rank that has saved progress. Ranks
        /// without progress, and Expert, have no key, and the ContainsKey checks treat a missing
        /// key as not cleared.
        /// </summary>
        private Dictionary<Range, bool> rangeClearDict = new Dictionary<Range, bool>();

        /// <summary>
        /// Initializes the <see cref="T:Landetix.GameComponent.NPCWarField.Controller.NPCRankChangeDialog"/>.
        /// </summary>
        public void Initialize(WarFieldController warFieldController)
        {
            this.warFieldController = warFieldController;

            scenarioID = this.warFieldController.NPCWarField.ScenarioID;
            // 現在のランク
            UserNPCWarFieldBuilder userNPCWarFieldBuilder = new UserNPCWarFieldBuilder();
            userNPCWarFieldModel = userNPCWarFieldBuilder.BuildByScenarioID(scenarioID, this.warFieldController.NPCWarField.WarFieldID);

            Debug.Log(this.warFieldController.NPCWarField.ScenarioID);

            // This must run before the button setup below, which reads rangeClearDict.
            CheckCleared ();

            // Expert stays unselectable unless Higher is cleared; clearing Higher also locks the
            // Higher button and shows its clear mark.
            kingButton.GetComponent<Collider>().enabled = false;
            if(rangeClearDict.ContainsKey(Range.Higher) && rangeClearDict[Range.Higher])
            {
                kingButton.GetComponent<Collider>().enabled = true;
                highButton.GetComponent<Collider>().enabled = false;
                highClearSprite.enabled = true;
            }

            // Middle and Beginner follow the same rule: once a rank is cleared, its button is
            // locked and its clear mark is shown.
            if (rangeClearDict.ContainsKey(Range.Middle) && rangeClearDict[Range.Middle])
            {
                middleButton.GetComponent<Collider>().enabled = false;
                middleClearSprite.enabled = true;
            }

            if (rangeClearDict.ContainsKey(Range.Beginner) && rangeClearDict[Range.Beginner])
            {
                lowButton.GetComponent<Collider>().enabled = false;
                lowClearSprite.enabled = true;
            }

            // The player's current rank is always locked, whatever its clear state, so any
            // selection moves to a different rank.
            UIButton button = GetButtonByRange(this.warFieldController.WarField.Range);
            button.GetComponent<Collider>().enabled = false;
        }

        /// <summary>
        /// rangeに対応したボタンを返す
        /// </summary>
        private UIButton GetButtonByRange(Range range)
        {
            switch (range)
            {
            case Range.Beginner:
                return lowButton;
            case Range.Middle:
                return middleButton;
            case Range.Higher:
                return highButton;
            case Range.Expert:
                return kingButton;
            default:
                // Any value outside the four handled ranks throws, so Initialize fails if the
                // current range is not one of them.
                throw new Exception("Invalid range: Input range is not defined");
            }
        }

        /// <summary>
        /// ボタン処理の時に触れないようタッチガードをしたり解除したりする
        /// </summary>
        private void SetButtonRoutineTouchGuard(bool guards)
        {
        }

        /// <summary>
        /// BackButtonを押した時の処理
        /// </summary>
        public void OnClickBackButton ()
        {
            Close ();
        }

        public void OnClickExpert()
        {
            StartCoroutine(this.ChangeRange(Range.Expert));
        }

        public void OnClickHigh()
        {
            StartCoroutine(this.ChangeRange(Range.Higher));
        }

        public void OnClickMiddle()
        {
            StartCoroutine(this.ChangeRange(Range.Middle));
        }

        public void OnClickLow()
        {
            StartCoroutine(this.ChangeRange(Range.Beginner));
        }

        /// <summary>
        /// 選択したランクに進行状況を切り替えてシーンを読み直す
        /// </summary>
        private IEnumerator ChangeRange(Range range)
        {
            // The guard is released only at the end of the coroutine, after the scene switch is
            // requested.
            TouchGuardManager.Guard(TouchGuardKey);

            UserNPCWarFieldDataEntry userNPCWarFieldData = this.userNPCWarFieldModel.userNPCWarFieldDataEntry;

            // A null map means the player has no saved progress for this rank, so a starting point
            // is built from master data.
            var progressMap = userNPCWarFieldData.GetProgressByRange((uint)range);
            if(progressMap == null)
            {
                NPCWarFieldMaster npcWarFieldMasterDao = TeldaRel.Transaction.HeapManager.Get(typeof(NPCWarFieldMaster).ToString()) as NPCWarFieldMaster;
                // This picks a master entry for this scenario and rank, and the comparer orders
                // the candidates by ascending WarFieldID.
                NPCWarFieldMasterEntry entry = npcWarFieldMasterDao.GetFirstMatchedEntry(instance => instance.ScenarioID == scenarioID && instance.Range == (uint)range, (a, b) => (int)(a.WarFieldID - b.WarFieldID));

                // AreaID 0 together with the chosen war field marks the start of the rank.
                userNPCWarFieldData.AreaID = 0;
                userNPCWarFieldData.WarFieldID = entry.WarFieldID;

                uint totalClearArea = 0;
                // TotalClearArea sums the enemy areas of every rank whose value runs from Beginner
                // up to the one just below the chosen rank, as if all of them were cleared. For
                // example, if those lower ranks have 10 and 12 areas, the total is 22; choosing
                // Beginner skips the loop and gives 0.
                if ((uint)range > (uint)Range.Beginner)
                {
                    UInt32 prevRange = (uint)range - 1;
                    for(int i = (int)Range.Beginner; i <= (int)prevRange; i++)
                    {
                        NPCWarFieldRangeModel rangeModel = new NPCWarFieldRangeModelBuilder().BuildByRange(scenarioID, (Range)i);
                        totalClearArea += rangeModel.GetTotalEnemyAreaCount();
                    }
                }
                userNPCWarFieldData.TotalClearArea = totalClearArea;
            }
            else
            {
                //選択したランクに進行中のものがあったら
                userNPCWarFieldData.AreaID = progressMap["AreaID"];
                // Saved progress is restored as stored, and the map's TotalClearCount key supplies
                // TotalClearArea.
                userNPCWarFieldData.WarFieldID = progressMap["WarFieldID"];
                userNPCWarFieldData.TotalClearArea = progressMap["TotalClearCount"];
            }

            UserNPCWarFieldSessionData userNPCWarFieldSessionDataDao = TeldaRel.Transaction.HeapManager.Get(typeof(UserNPCWarFieldSessionData).ToString()) as UserNPCWarFieldSessionData;
            // Every session entry is removed, so the reloaded scene starts without the previous
            // session's data.
            userNPCWarFieldSessionDataDao.RemoveMatchedEntries<UserNPCWarFieldSessionDataEntry>(entry => true);

            // All modified DAOs are written, and the coroutine waits one frame at a time until the
            // write reports success before it switches scene.
            var updateWaitObject = TeldaRel.Transaction.HeapManager.UpdateDirtyDao();
            while (!updateWaitObject.IsSuccess)
            {
                yield return null;
            }

            SceneSwitcher.SwitchScene(Scenes.NpcWarField);

            TouchGuardManager.Unguard(TouchGuardKey);
        }

        private void CheckCleared()
        {
            // IDが0だったら未攻略
            if(this.userNPCWarFieldModel.userNPCWarFieldDataEntry.WarFieldID == 0)
            {
                // With no war field recorded, rangeClearDict stays empty. Beginner, Middle and
                // Higher then remain selectable and Expert stays locked, apart from the current
                // rank, which is always locked.
                return;
            }


            foreach (Range range in Enum.GetValues(typeof(Range)))
            {
                // Expert's progress is never read here, so Expert gets no key and is never marked
                // cleared.
                if(range == Range.Expert)
                {
                }
                else
                {
                    Dictionary<string, uint> dict = userNPCWarFieldModel.userNPCWarFieldDataEntry.GetProgressByRange(Convert.ToUInt32(range));

                    if(dict != null)
                    {
                        // A rank counts as cleared only when IsCleared is present and non-zero; a
                        // map without that key counts as not cleared.
                        bool cleared = (dict.ContainsKey ("IsCleared") && (dict["IsCleared"] != 0));
                        rangeClearDict.Add(range, cleared);
                    }
                }
            }
        }
    }
}
