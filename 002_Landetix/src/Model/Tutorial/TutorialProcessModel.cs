/*
 * Wraps one TutorialProcess master row, exposing its fields read-only and adding a settable
 * Triggered flag that starts false. Finish, Exit and ClearTutorial only raise the matching events;
 * the work is done by whoever subscribes, such as TutorialProcessManager.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Tutorial
{
    public class TutorialProcessModel
    {
        /// <summary>
        /// Each event starts with an empty handler, so the raising methods need no null check, even
        /// before anyone subscribes.
        /// </summary>
        public event Action<TutorialProcessModel> FinishProcess = (a) => {};
        public event Action<TutorialProcessModel> ExitProcess   = (a) => {};
        public event Action<TutorialProcessModel> Clear         = (a) => {};
		
		private TutorialProcess	tutorialProcess;

        public TutorialProcessModel(TutorialProcess tutorialProcess)
        {
			this.tutorialProcess = tutorialProcess;
			this.Triggered = false;
        }

        public uint No                  { get { return tutorialProcess.No; } }
        public TutorialProcess.TutorialCommand   Command       { get { return tutorialProcess.Command; } }
        public bool   Triggered     { get; set; }
        public TutorialProcess.TutorialFlowTrigger FlowTrigger { get { return tutorialProcess.FlowTrigger; } }
        public TutorialProcess.TutorialFlowTrigger? AnotherFlowTrigger { get { return tutorialProcess.AnotherFlowTrigger; } }
        public string LogDescription {
            get {
                return tutorialProcess.LogDescription;
            }
        }

        public Dictionary<string, object>  CommandSettings { get { return tutorialProcess.CommandSettings; } }

		public void Finish() {
			this.FinishProcess(this);
		}

		public void Exit() {
            this.ExitProcess(this);
		}
		
		public void ClearTutorial() {
			this.Clear(this);
		}

		/// <summary>
		/// Settings are concatenated with no separator between key-value pairs.
		/// </summary>
		public override string ToString ()
		{
			string settings = string.Empty;
			foreach(var setting in CommandSettings) {
				settings += "key: " + setting.Key + " value: " + setting.Value;
			}
			return string.Format ("[TutorialProcessModel: No={0}, Command={1}, FlowTrigger={2}, CommandSettings={3}]", No, Command, FlowTrigger, settings);
		}
	}
}
