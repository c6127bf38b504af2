/*
 * Drives one tutorial by wrapping each process of the tutorial master in a TutorialProcessModel
 * and listening to its finish, exit and clear events. The current step is not kept here: No reads
 * and writes the user's tutorial entry, so finishing a step advances the stored progress directly.
 * A finish logs the step and moves on to the next one. An exit marks the tutorial cleared and
 * raises EndProcess with the tutorial ID.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.HadoopLogs;

namespace Landetix.Model.Tutorial
{
    public class TutorialProcessManager
    {
        public event Action<uint> EndProcess = (a) => {};
		
        private TutorialMasterEntry tutorialMasterEntry;
        private UserTutorialModel userTutorialModel;
		List<TutorialProcessModel> tutorialProcessModels;
        
        private bool isExited;
		private uint numProcesses;
		/// <summary>
		/// No is 1-based, so step 1 maps to tutorialProcessModels[0].
		/// </summary>
		private uint No
		{
			get {
                return userTutorialModel.Process;
            }
			set {
                userTutorialModel.Process = value;
            }
		}

        public TutorialProcessManager(TutorialMasterEntry tutorialMasterEntry, UserTutorialModel userTutorialModel)
        {
            this.tutorialMasterEntry = tutorialMasterEntry;
            this.userTutorialModel = userTutorialModel;
            tutorialProcessModels = new List<TutorialProcessModel>();

            foreach ( TutorialProcess tutorialProcess in this.tutorialMasterEntry.Processes ) {
                TutorialProcessModel tutorialProcessModel = new TutorialProcessModel(tutorialProcess);
                tutorialProcessModels.Add(tutorialProcessModel);
                tutorialProcessModel.FinishProcess += OnFinishTutorialProcess;
                tutorialProcessModel.ExitProcess   += OnExitTutorialProcess;
                tutorialProcessModel.Clear         += OnClearTutorial;
            }
            numProcesses = (uint)tutorialProcessModels.Count;
        }

		public uint ID {
			get {
				return tutorialMasterEntry.ID;
			}
		}
		
        public bool IsCleared()
        {
            return userTutorialModel.IsCleared();
        }

        /// <summary>
        /// All three conditions must hold: a nonzero clear count, Process equal to the step count,
        /// and isExited, which only OnExitTutorialProcess sets on this instance.
        /// </summary>
        public bool IsClearedAll()
        {
            Debug.Log("userTutorialModel.Process: " + userTutorialModel.Process + " this.numProcesses: " + numProcesses);
            return (userTutorialModel.IsCleared() && userTutorialModel.Process == numProcesses && isExited);
        }
		
		public TutorialProcessModel CurrentProcessModel() {
			// With 5 steps, a No of 6 throws here; No must lie between 1 and the step count.
			if (numProcesses < No) {
                // オーバーしてたらイニシャライズ失敗
                throw new System.Exception("ID" + ID + " over max num processes. max:" + numProcesses + ", current:" + No);
            }

			return tutorialProcessModels[(int)No-1];
		}

		void OnFinishTutorialProcess ( TutorialProcessModel tutorialProcess )
		{
            Debug.Log("OnFinishTutorialProcess this.No: " + No);
			// A finish for any step other than the current one throws before logging, so No does
			// not advance.
			if (tutorialProcess.No != No) {
				throw new System.Exception("tutorial process is not processed. current: " + No + ", finish: " + tutorialProcess.No);
			}
			
			// ログ出力
			int typeID = (int)ID*1000 + (int)tutorialProcess.No;
			// The log type ID packs the tutorial and the step together: tutorial 3, step 12 gives
			// 3012.
			TutorialProgressLog tutorialProgressLog = new TutorialProgressLog(typeID, tutorialProcess.LogDescription);
        	tutorialProgressLog.Send();
			
			No++; // 消費
		}
		
		void OnExitTutorialProcess ( TutorialProcessModel tutorialProcess )
		{
			Debug.Log("OnExitTutorialProcess");
            if (tutorialProcess.No != numProcesses)
            {
                Debug.LogWarning("tutorial process no is not max. No:" + tutorialProcess.No + " max:" + numProcesses);
            }

			isExited = true;

			// 全て消費してたら一度は終了したという記録をする
            userTutorialModel.Clear();
			EndProcess(ID);
		}
		
		void OnClearTutorial( TutorialProcessModel tutorialProcess )
		{
            userTutorialModel.Clear();
		}
		
		// 指定プロセスをクリアしたことにして終了
		public void ClearTutorial() {
			// Marks every step as done and bumps the clear count, but leaves isExited unset, so
			// IsClearedAll stays false until an exit event arrives.
			userTutorialModel.Process = numProcesses;
            userTutorialModel.Clear();
        }
    }
}
