/*
 * Starts a turn. Talk cut scenes play when the AreaID in the user's war field data is 0; otherwise
 * the user side gets a background character line. The background talk is stopped before any cut
 * scene plays. For a non-auto player, the user side hears the turn drum. Movable units are then
 * grouped by area, and status icons are realigned for every area holding more than one movable
 * unit, with the command waiting until all of those alignments report back.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.NPCWarField.Command
{
	public class BeginTurnCommand : CommandBase
	{
		public override IEnumerator Execute()
		{
			IPlayer currentPlayer = WarField.GetCurrentPlayer();
			
			/* ============================================================
			 * カットシーンとボイスをチェック
			 */
			//カットシーンがあり、ターン開始前にあるものを探す
			List<ICutScene> cutScenes = new List<ICutScene>();
			//ターン数が0はスタートターンしかあり得ないとしている。
			if(WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID == 0 ){

				// An AreaID of 0 is treated as the starting turn; with any other value the list
				// stays empty.
				cutScenes = WarField.NPCCutScenes.GetCutScenes(WarFieldEventType.Talk);
			}
			
			//背景キャラクターのセリフ
			BackgroundCharacterTalkController backgroundCharacterTalkController = WarFieldController.GetComponent<BackgroundCharacterTalkController>();
			
			// The background talk must confirm it has stopped before the cut scene is started.
			if (cutScenes.Count > 0)
			{
				bool isStoppingTalk = true;		
				backgroundCharacterTalkController.Stop(()=>isStoppingTalk = false);
				while(isStoppingTalk){
					yield return null;
				}
				bool isPlayingCutScene = true;
				WarFieldController.PlayCutScene(cutScenes, () => isPlayingCutScene = false);
				while (isPlayingCutScene)
				{
					yield return null;
				}
			}
			else
			{
				//カットシーンがないのなら、ターン開始音声を再生する。
				if (currentPlayer.Side == WarFieldSide.User)
				{
					// This depends only on side, so a user player on auto also gets the line.
					backgroundCharacterTalkController.Play(null);
				}
			}
			
			
			
			/* ============================================================
			 * ターン開始処理（マニュアルプレイヤーの場合のみ）
			 */
			if (!currentPlayer.IsAuto)
			{
				if (currentPlayer.Side == WarFieldSide.User)
				{
					//ターン開始の銅鑼
					Singleton<DeALAudio>.Instance.Play("Common3DSE", "Drum2");
				}

				/**
				 * 同じエリアのユニットが複数いて移動可能なら、画面中央にする。
				 */
				Dictionary<uint, List<IUnit>> unitsByAreaID = new Dictionary<uint, List<IUnit>>();
				
				// Only units on an area that can move are grouped, keyed by their current area ID.
				currentPlayer.Deck.UnitsOnAnyArea().ForEach(unit => {
					if (unit.CanMove())
					{
						if (!unitsByAreaID.ContainsKey(unit.CurrentArea.ID))
						{
							unitsByAreaID.Add(unit.CurrentArea.ID, new List<IUnit>());
						}
						unitsByAreaID[unit.CurrentArea.ID].Add(unit);	
					}
				});
				
								
				List<UnitController> unitControllers = new List<UnitController>();
				foreach (var unitsOnSameArea in unitsByAreaID.Values)
				{
					// One controller per crowded area is used, taken from the first unit. For
					// example, three movable units in area 5 and one in area 7 start one
					// alignment, for area 5 only.
					if (unitsOnSameArea.Count > 1)
					{
						UnitController uc = WarFieldController.GetUnitControllerByUnit(unitsOnSameArea[0]);
						if (uc != null)
						{
							unitControllers.Add(uc);
						}
					}
				}	

				if (unitControllers.Count > 0)
				{
					// Each alignment callback decrements remaining, and the loop below waits for
					// it to reach zero.
					int remaining = unitControllers.Count;
					unitControllers.ForEach(uc => uc.StartCoroutine(uc.AlignStatusIcons(() => remaining--)));
					// アイコンが少しでも中央にズレる必要がある時は待つようにする
					// （すでに中央にズレてるならこんな待機はいらない）
					while (remaining > 0)
					{
						yield return null;
					}
				}
			}
		}
		

	}
}
