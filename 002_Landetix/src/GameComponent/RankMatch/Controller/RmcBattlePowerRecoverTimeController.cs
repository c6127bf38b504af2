/*
 * Shows a countdown to the next battle-power recovery as a two-digit "minutes:seconds" label. The
 * label is redrawn from the model's BattlePowerTick event, and the view is hidden through its
 * AnimatedAlpha component once power is at its maximum. Initialize must run before Show or Hide,
 * because it fetches that component.
 */
using UnityEngine;
using Landetix.Model;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch.Controller {
	/// <summary>
	/// BPが回復するまでの時間を管理するコントローラ.
	/// </summary>
	public class RmcBattlePowerRecoverTimeController : GameBehaviour {
		/// <summary>
		/// 時間のフォーマット.
		/// </summary>
		private const string TimeFormat = "{0}:{1}";

		[SerializeField]
		private UILabel timeToRecoverLabel = null;

		#region 変数

		private AnimatedAlpha animatedAlpha = null;
		/// <summary>
		/// Last whole-second count written to the label. The value -1 means nothing has been
		/// written yet, so the next tick with a positive remaining time always redraws.
		/// </summary>
		private int lastRemainingTimeInSec = 0;

		#endregion

		#region 公開関数

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="battlePowerModel">BattlePowerModel.</param>
		public void Initialize( Model.RankMatch.RmcBattlePowerModel battlePowerModel ) {
			battlePowerModel.BattlePowerTick += this.BattlePowerTick;
			this.lastRemainingTimeInSec = -1;
			this.animatedAlpha = this.GetComponent<AnimatedAlpha>();
		}

		/// <summary>
		/// 表示内容のセットアップ.
		/// </summary>
		/// <param name="battlePower">バトルパワー.</param>
		public void Setup( BattlePower battlePower ) {
			// 次の更新で必ず表示が更新されるよう、-1にしておく.
			this.lastRemainingTimeInSec = -1;
		}

		/// <summary>
		/// 表示する.
		/// </summary>
		public void Show() {
			this.animatedAlpha.alpha = 1f;
		}

		/// <summary>
		/// 非表示にする.
		/// </summary>
		public void Hide() {
			this.animatedAlpha.alpha = 0f;
		}

		#endregion

		#region 非公開関数

		/// <summary>
		/// バトルパワーが更新された.
		/// </summary>
		private void BattlePowerTick( BattlePower battlePower ) {
			if ( battlePower.IsMax ) {
				// BPが最大の場合、時計を非表示にする.
				this.Hide();

				return;
			}

			// Remaining time is truncated to a whole number and treated as seconds. Zero or
			// negative values, meaning recovery is due, leave the label unchanged. Example: 125
			// gives min 2 and second 5, shown as "02:05". 6000 gives min 100, which the clamp caps
			// to 99, shown as "99:00".
			int remainingTimeInSec = ( int )( battlePower.NextRecoverTime - RmcTime.Now );
			// Redraws only when the second count changes, so several ticks within the same second
			// write the label once.
			if ( ( remainingTimeInSec > 0 ) && ( remainingTimeInSec != this.lastRemainingTimeInSec ) ) {
				this.lastRemainingTimeInSec = remainingTimeInSec;

				// 分をもとめる.
				int min = remainingTimeInSec / 60;

				// 秒を求める.
				int second = remainingTimeInSec % 60;

				// 分と秒をclampする.
				min = Mathf.Clamp( min, 0, 99 );
				second = Mathf.Clamp( second, 0, 59 );

				// Displayデータを更新.
				this.timeToRecoverLabel.text = string.Format(
					RmcBattlePowerRecoverTimeController.TimeFormat,
					min.ToString( "D2" ),
					second.ToString( "D2" )
				);
			}
		}

		#endregion
	}
}
