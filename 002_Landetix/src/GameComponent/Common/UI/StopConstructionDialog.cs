/*
 * Shows the facility being built, with its icon, name and next level, and lets the player cancel
 * construction or go back. Initialize must be called with the panel and its user facility entry.
 * It fills the display and starts a watcher that closes the dialog once the entry's state is no
 * longer building. Both buttons first disable every button. The stop button also sends Cancel to
 * the panel before closing. Start loads the black popup background from the resource cache.
 */
namespace Landetix.GameComponent.Common.UI
{
	using UnityEngine;
	using TeldaRel.DeAL;
	using TeldaRel.Transaction;
	using System.Collections;
	using Landetix.Dao.MasterData;
	using Landetix.Dao.PlayerData;
	using Landetix.GameComponent.City;
	using Landetix.Model.City;
	using Landetix.Library.Resource;
	
	/// <summary>
	/// 建設中止ダイアログ
	/// </summary>
	public class StopConstructionDialog : CityDialogBase
	{
		/// <summary>
		/// 施設アイコン
		/// </summary>
		[SerializeField]
		private FacilityIcon facilityIcon = null;
		
		/// <summary>
		/// 施設名
		/// </summary>
		[SerializeField]
		private UILabel facilityName = null;
		
		/// <summary>
		/// 施設レベル
		/// </summary>
		[SerializeField]
		private UILabel facilityLevel = null;
		
		/// <summary>
		/// ボタン制御
		/// </summary>
		[SerializeField]
		private ButtonDisabler buttonDisabler = null;
		
		/// <summary>
		/// 背景テクスチャ
		/// </summary>
		[SerializeField]
		private UITexture backgroundTexture = null;
		
		/// <summary>
		/// 施設パネル
		/// </summary>
		private FacilityPanel facilityPanel = null;
		
		/// <summary>
		/// 施設パネル情報
		/// </summary>
		private UserFacilityDataEntry panelInfo;
		
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="facilityPanel">施設パネル</param>
		/// <param name="panelInfo">施設パネル情報</param>
		public void Initialize(FacilityPanel facilityPanel, UserFacilityDataEntry panelInfo)
		{
			this.facilityPanel = facilityPanel;
			this.panelInfo = panelInfo;
			
			SetFacilityInfo();
			
			StartCoroutine(ObserveFacilityPanelState());
		}
		
		#region MonoBehaviourメソッド.
		
		private void Start()
		{
			string filePath = Path.Common.PopupBGPath(Path.Common.EPopupBG.Black);
			backgroundTexture.mainTexture = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(filePath);
		}
		
		#endregion MonoBehaviourメソッド.
		
		#region プライベートメソッド.
		
		/// <summary>
		/// 施設情報の設定
		/// </summary>
		private void SetFacilityInfo()
		{
			CityModel cityModel = Landetix.Model.ModelFacade.Get<CityModel>();
			FacilityMasterEntry facilityMasterEntry = cityModel.GetFacilityMasterData(this.panelInfo.FacilityID);
			// The level shown is the level under construction. For example, FacilityLevel 2 puts
			// level 3 on both the icon and the label.
			int level = this.panelInfo.FacilityLevel + 1;
			
			this.facilityIcon.SetFacility(this.panelInfo.FacilityID, level);
			this.facilityName.text = facilityMasterEntry.Name;
			// The label text is passed through CityUITools.NumericStringHalfToFull rather than
			// shown directly.
			this.facilityLevel.text = CityUITools.NumericStringHalfToFull(level.ToString());
		}
		
		#endregion プライベートメソッド.
		
		#region Eventハンドラ.
		
		/// <summary>
		/// 建設中止ボタンクリック
		/// </summary>
		public void OnStopButtonClick()
		{
			// 二重に処理が走るのを防ぐためにこのタイミングで無効に
			this.buttonDisabler.DisableAllButtons();
			
			// Without a panel, the dialog still closes but no cancel event is sent.
			if (this.facilityPanel != null)
			{
				this.facilityPanel.SendEvent(FacilityPanel.Event.Cancel);
			}
			
			Close();
		}

		/// <summary>
		/// もどるボタンクリック
		/// </summary>
		public void OnNoButtonClick()
		{
			// 二重に処理が走るのを防ぐためにこのタイミングで無効に
			this.buttonDisabler.DisableAllButtons();
			
			Close();
		}
		
		#endregion Eventハンドラ.
		
		#region コルーチン.
		
		/// <summary>
		/// 施設パネルのステートを監視
		/// ダイアログで建設中止を行っている間に施設パネル側で強制的にステートが変更されていた場合閉じる
		/// </summary>
		private IEnumerator ObserveFacilityPanelState()
		{
			// The first check happens only after one frame has passed. After that, the entry's
			// state is read once per frame.
			while (this.gameObject != null)
			{
				yield return null;
				
				// 施設パネルが建設中でなくなっていたら閉じる
				if (this.panelInfo.CurrentState != FacilityState.building)
				{
					Close();
					yield break;
				}
			}
		}
		
		#endregion コルーチン.
	}
}
