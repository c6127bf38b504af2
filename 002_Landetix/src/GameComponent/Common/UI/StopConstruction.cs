/*
 * Opens a stop-construction dialog for a facility panel and ends this flow once the dialog is
 * gone. Initialize fetches the panel's user facility entry and highlights the header's
 * money-and-material and rank areas. It then spawns the dialog prefab, initializes it, anchors it
 * and opens it. A coroutine polls each frame until the dialog object is destroyed, then calls
 * TerminateSelf.
 */
namespace Landetix.GameComponent.Common.UI
{
	using UnityEngine;
	using Landetix.Dao.MasterData;
	using Landetix.Dao.PlayerData;
	using Landetix.GameComponent.City;
	using Landetix.Model.City;
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using TeldaRel.Transaction;
	
	/// <summary>
	/// 建設中止初期化制御
	/// </summary>
	public class StopConstruction : MultiFlowDialogBase
	{
		/// <summary>
		/// 建設中止ダイアログ用Prefab
		/// </summary>
		[SerializeField]
		private GameObject prefabStopConstructionDialog = null;
		
		/// <summary>
		/// 生成された建設中止ダイアログのGameObject
		/// </summary>
		private GameObject StopConstructionDialogObj = null;
		
		/// <summary>
		/// 建設中止ダイアログの生成
		/// </summary>
		/// <param name="facilityPanel">表示元の施設パネル</param>
		/// <param name="anchorTarget">
		/// 建設中止の表示位置を基本揃えるTransform指定。
		/// ダイアログの表示中止タイミングで、親要素が破棄されている、中止が発生する可能性があるため、引数の型は抑えている。（表示が全画面の場合が考えられるので）
		/// UiRoot以下にあるUiAnchor付きのTransformを指定すること。
		/// </param>
		public void Initialize(FacilityPanel facilityPanel,
		                       Transform anchorTarget,
		                       Action onOveredAction = null)
		{
			base.Initialize(anchorTarget, onOveredAction);
			CityModel cityModel = Landetix.Model.ModelFacade.Get<CityModel>();
			UserFacilityDataEntry userFacilityDataEntry = cityModel.GetUserFacilityPanelInfoInCurrent(facilityPanel.PanelID);
			
			//表示元UIにハイライトを設定
			Hud.HudManager.Header.HighlightObject(Hud.Header.ObjectType.MoneyAndMeterial);
			Hud.HudManager.Header.HighlightObject(Hud.Header.ObjectType.Rank);
			
			// The spawned object is kept in a field because the observer coroutine watches this
			// reference to detect when the dialog closes.
			StopConstructionDialogObj = SpawnPrefab(prefabStopConstructionDialog);
			StopConstructionDialog stopConstructionDialog = StopConstructionDialogObj.GetComponent<StopConstructionDialog>();
			stopConstructionDialog.Initialize(facilityPanel, userFacilityDataEntry);
			// The dialog is anchored to the base-class anchorTarget field, not the anchorTarget
			// parameter.
			stopConstructionDialog.SetAnchor(this.anchorTarget);
			stopConstructionDialog.Open();
			StartCoroutine(ObserveStopConstructionDialog());
		}
		
		/// <summary>
		/// ダイアログが閉じられるまで監視
		/// 建設中止ダイアログが閉じたときに自身も破棄
		/// </summary>
		private IEnumerator ObserveStopConstructionDialog()
		{
			// A destroyed Unity object compares equal to null, so the loop ends in the frame after
			// the dialog is destroyed.
			while (StopConstructionDialogObj != null)
			{
				yield return null;
			}
			
			TerminateSelf();
			yield break;
		}
	}
}
