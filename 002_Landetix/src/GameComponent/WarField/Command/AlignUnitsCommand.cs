/*
 * Coroutine command that tidies the status icons in areas holding more than one live unit. It
 * stops at once when aligning is off or there is no current player. An area qualifies when the
 * current player is automatic, or when none of its live units is on that player's side. For each
 * such area, the first live unit's controller runs AlignStatusIcons, and the command yields until
 * every one of them reports back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command
{
	/// <summary>
	/// 表示すべきユニットを整理するコマンド
	/// </summary>
	public class AlignUnitsCommand : CommandBase
	{
		public AlignUnitsCommand() {
		}

		public override IEnumerator Execute ()
		{
			if (!WarFieldController.IsAligningUnits) {
				yield break;
			}

			List<UnitController> unitControllers = new List<UnitController>();

			// プレイヤーのターンでなければ終了する
			IPlayer currentPlayer = this.WarField.GetCurrentPlayer();
			if (currentPlayer == null) {
				yield break;
			}

			// 各エリアに
			foreach (IArea area in WarField.Areas) {
				List<IUnit> unitsAlive = area.GetUnitsAlive();

				// 敵をまとめるべきか
				bool shouldAlign = false;
				if (unitsAlive.Count > 1) {
					if (currentPlayer.IsAuto) {
						shouldAlign = true;
					} else {
						IUnit currentPlayerUnit = unitsAlive.Find(u => u.Side == currentPlayer.Side);
						if(currentPlayerUnit == null) {
							shouldAlign = true;
						}
					}
				}

				if (shouldAlign) {
					UnitController uc = WarFieldController.GetUnitControllerByUnit(unitsAlive[0]);
					unitControllers.Add (uc);
				}
			}

			// Counts down from the number of started coroutines; with none started, the loop below
			// ends at once.
			int remaining = unitControllers.Count;
			foreach (UnitController uc in unitControllers) {
				uc.StartCoroutine(uc.AlignStatusIcons(() => {
					remaining--;
				}));
			}

			while (remaining > 0) {
				yield return null;
			}

			yield break;
		}
	}
}
