using UnityEngine;

using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller
{
	/// <summary>
	/// PvP バトルログを表示するボタン。
	/// </summary>
	public class PvpBattleLogButtonController : GameBehaviour
	{
		/// <summary>
		/// Click this instance.
		/// </summary>
		public void Click()
		{
			// Does nothing if no parent implements IPvpBehaviour.
			Component behaviour = gameObject.GetComponentInParent(typeof(IPvpBehaviour));
			if (behaviour == null) {
				return;
			}
			(behaviour as IPvpBehaviour).StartBattleLog();
		}
	}
}
