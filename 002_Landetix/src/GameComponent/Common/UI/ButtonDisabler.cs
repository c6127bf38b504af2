/*
 * Turns off every UIButton assigned in the inspector in one call by setting isEnabled to false on
 * each entry of the array.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// ボタンを制御する
	/// </summary>
	public class ButtonDisabler : Landetix.GameBehaviour {
		[SerializeField]
		private UIButton[] buttons;

		/// <summary>
		/// 設定されているすべてのボタンをロックする
		/// </summary>
		public void DisableAllButtons()
		{
			foreach(UIButton button in buttons)
			{
				button.isEnabled = false;
			}
		}
	}

}
