using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Command {
	/// <summary>
	/// 行動可能 Unit が無くなってしまっているので、行動できる Unit を選び直させる。
	/// </summary>
	public class RestartUnitActionCommand : CommandBase {
		public RestartUnitActionCommand() {
		}
		
		/// <summary>
		/// Does nothing and finishes without waiting a single frame.
		/// </summary>
		public override IEnumerator Execute() {
			yield break;
		}
	}
}
