/*
 * Shows a 0–1 progress value as a percentage label; 0.756 becomes 75.6 and the uint cast truncates
 * it to 75 before formatting with the "percent_num" text.
 */
using TeldaRel.Localize;
using UnityEngine;

namespace Landetix.GameComponent.Title.ProgressBar {
	public class ProgressBarText : GameBehaviour {
		[SerializeField] private global::UILabel label;

		private void Start() {
			
		}
		
		private void Update() {
			
		}
		public void OnValueChange(float value) {
			label.text = Text.Get("percent_num", (uint)(value * 100));
		}
	}
}
