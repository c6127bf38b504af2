/*
 * Prepares the UI for the current unit's action. If that unit's area holds living opponents, it
 * returns at once without touching the UI or the back key flag. Otherwise it removes a user-owned
 * connected area from the unit's current area, starts unit alignment and shows the HUD and
 * buttons. The auto button follows the user player, and buttons are enabled only when a manual
 * user player has the turn. For a non-auto turn player it also highlights the selectable areas and
 * routes and waits for the current-unit change. On every path past the early return, back key
 * input is then allowed.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Command
{
	public class BeginUnitActionCommand : CommandBase
	{
		public override IEnumerator Execute()
		{
			global::Debug.Log("BeginUnitActionCommand");
			IPlayer player = WarField.GetCurrentPlayer();
			IUnit currentUnit = player.Deck.CurrentUnit;	
			if (currentUnit != null)
			{
				List<IUnit> opponentUnits = currentUnit.CurrentArea.GetOpponentAliveUnits(player);
				if (opponentUnits.Count > 0)
				{
					// This exit skips every later step, including setting IsBackKeyAcceptable.
					yield break;
				}
			}
			/**
			 * 戦闘前の該当ユニットの初期位置からのエリア選択の条件が
			 * 侵略済みで再占領されていないエリアは選択不可なので、このタイミングで取り出す。
			 */
			IArea lastClearedArea = null;
			if (currentUnit != null)
			{
				// The last match wins: if several connected areas are owned by the user, only the
				// last one in ConnectedAreas order is removed from the model.
				currentUnit.CurrentArea.ConnectedAreas.ForEach (area => {
					if(area.CurrentOwnerSide == WarFieldSide.User){
						lastClearedArea = area;
					}
				});
			}
			
			if (lastClearedArea != null)
			{
				currentUnit.CurrentArea.RemoveConnectedArea(lastClearedArea);
			}


			
			WarFieldController.StartUnitAlignment();

			WarFieldController.UIRootController.ShowHud();
			
			WarFieldController.UIRootController.ShowButtons();			

			// The auto on/off button reflects the user player's auto state, whoever has the turn.
			if (WarField.GetPlayerBySide(WarFieldSide.User).IsAuto)
			{
				WarFieldController.UIRootController.ShowAutoOffButton();
				WarFieldController.UIRootController.EnableAutoOffButton();
			}
			else
			{
				WarFieldController.UIRootController.ShowAutoOnButton();
				WarFieldController.UIRootController.EnableAutoOnButton();
			}
			
			//ターンプレイヤーが自動プレイヤー
			if (player.IsAuto)
			{
				// With an auto turn player, the highlighting block and the status icon touch are
				// both skipped.
				WarFieldController.UIRootController.DisableButtons();
			}
			else
			{
				//ターンプレイヤーがユーザー
				bool isManual = player.Side == WarFieldSide.User;
				if (isManual)
				{
					WarFieldController.UIRootController.EnableButtons();
				}
				else
				{
					WarFieldController.UIRootController.DisableButtons();
				}
				
				/*============================================================
				 * カメラ移動～現在操作中のユニット表示
				 */	
				if (currentUnit != null)
				{
					bool changingUnit = true;
					// The highlights below are set up while the unit change runs; the loop at the
					// end waits for its callback.
					WarFieldController.UIRootController.ChangeCurrentUnit(currentUnit, () => changingUnit = false);
					// 表示処理と行動可能範囲の表示演出
					WarFieldController.AreaSetController.ShowSelectable();
					List<IArea> areas = currentUnit.GetCurrentSelectableAreas();
					IArea currentArea = currentUnit.CurrentArea;
					areas.ForEach(area => 
								  {
						AreaController ac = WarFieldController.GetAreaControllerByAreaID(area.ID);
						
						ac.ShowSelectable();
						// 現在参照しているコントローラーが現在エリアのコントローラーの場合は、
						// そこから接続しているエリアを選択可能状態にします。
						if(area == currentArea)
						{
							// Routes are highlighted only from the unit's current area, not from
							// the other selectable areas.
							ac.GetConnectedRouteControllers().ForEach(rc => rc.ShowSelectable());
						}
					});
					// ユニット表示
					WarFieldController.UnitSetController.ShowCurrent();
					UnitController uc = WarFieldController.GetUnitControllerByUnit(currentUnit);
					uc.PlaySelectable();

					while(changingUnit)
					{
						yield return null;
					}
				}
				// Status icons become touchable only when the turn player is not auto.
				WarFieldController.ForEachUnitController(eachUnitController => eachUnitController.EnableTouchingStatusIcon());
			}
			WarFieldController.IsBackKeyAcceptable = true;
		}
	}
}
