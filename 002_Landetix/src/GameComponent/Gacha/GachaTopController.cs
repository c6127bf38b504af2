/*
 * Drives the gacha top screen as a state machine: it spawns the screen's UI objects, keeps the
 * selected portal banner entry, and moves through fetching product data, switching modes, the
 * purchase request, the close animation, the draw movie and the result screen. Public entry points
 * such as LaunchAllObjectsWithItemSetComm, GetBoxCommunication and OpenConfirmPopup store a label,
 * count or callback in controller fields and then change state. The nested state classes read
 * those fields through their owner. The fetch states run their stored callback once and then clear
 * it, so the callback decides what follows. Touch guards and the HUD filter are raised when a
 * request or transition starts and released when it ends.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.CharacterBanishment;
using AutoBanishment = Landetix.GameComponent.CharacterBanishment.AutoBanishment;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Shop;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Login;
using Landetix.GameComponent.Tutorial;
using UnityEngine;
using Landetix.GameComponent.Common.Sound;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Inventory;
using Landetix.Model.Gacha;
using Landetix.TransactionObject;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Localize;
using TeldaRel.Scene;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Gacha {

public class GachaTopController : GachaStateMachineObjectBase<GachaTopController, GachaTopController.State>, IBackKeyAcceptable
{
	
	/////////  状態定義 ////////
	public enum State
	{
		Wait,
		ItemSetCommunication,
		BoxCommunication,
		Switch,
		WaitForCommunication,
		PrepareToMovie,
		Movie,
		Result,
		BackToPortal,
	}

	/// <summary>
	/// Idle state that does nothing each frame, so the screen objects and their callbacks start the
	/// next change.
	/// </summary>
	private class StateWait : State<GachaTopController>
	{
		public override void Enter ( GachaTopController owner ) {}
		public override void Execute ( GachaTopController owner ) {}
		public override void Exit ( GachaTopController owner ) {}
	}
	

	/// <summary>
	/// ガチャ商品取得の通信中（Item = 商品）
	/// </summary>
	private class StateItemSetCommunication : State<GachaTopController>                 //“1”ガチャ選択画面に戻る時の通信を待つ（どこのガチャ商品もこれを使用）
	{
		/// <summary>
		/// Only created when at least one item set is missing locally, and polled in Execute.
		/// </summary>
		private IJob		loadItemSet;  //通信処理が用意され次第、描画します
		private LoadingIndicator	loadingIndicator = null;
		/// <summary>
		/// Names for the label being fetched; EndProcess also passes them to the expired-character
		/// check.
		/// </summary>
		private string[]            itemSetName;
		/// <summary>
		/// Guard in Enter and Unguard in Execute use the same key, so the guard raised here is the
		/// one lifted.
		/// </summary>
		readonly private string touchGuardKey = "GachaTopController.StateItemSetCommunication";

		public override void Enter ( GachaTopController owner )
		{
			this.itemSetName = owner.gachaModel.GetItemSetNameBySakashoProductLabel( owner.sakashoProductLabelForGetItemSet );
			
			// A null result means the label maps to no product, so the state throws instead of
			// fetching nothing.
			if (itemSetName == null) {
				throw new Exception("商品取得失敗：Label [ " + owner.sakashoProductLabelForGetItemSet + " ]");
			}

			// item set が全てローカルにある場合は通信しない
			bool isExistAllItemSetInLocal = true;
			// A set counts as local only if its record exists and holds at least one entry; for
			// example, with set A cached and set B empty, B forces a fetch.
			foreach (var itemSetNameUnit in itemSetName) {
				var gachaItem = owner.gachaModel.GetGachaItemSetRecordByItemSetName(itemSetNameUnit);

				if (gachaItem == null ||
					(gachaItem != null && gachaItem.Count <= 0)) {
					isExistAllItemSetInLocal = false;
					break;
				}
			}
			// When every set is cached, no job, indicator or guard is created, so Execute's
			// cleanup is not needed for this visit; EndProcess runs the callback, and then the
			// state is set to Wait.
			if (isExistAllItemSetInLocal == true) {
				EndProcess ( owner );
				owner.ChangeState ( State.Wait );
				return;
			}

			loadItemSet = LoadProductsInfo.GetLotItemSetJob ( itemSetName );
			JobManager.Run ( loadItemSet );
			loadingIndicator = LoadingIndicator.Open ( null, false, LoadingIndicatorTextType.Communicating );
			HudManager.Filter.Show();
			TouchGuardManager.Guard ( touchGuardKey );
		}
		public override void Execute ( GachaTopController owner )
		{
			// Returns each frame until the job has finished.
			if ( !loadItemSet.IsDone ) {
				return;
			}
			
			// On failure only an error is logged, and the stored callback is neither run nor
			// cleared, so it stays pending until the next GetItemSetCommunication replaces it.
			if ( loadItemSet.IsSuccess ) {
				EndProcess ( owner );
			} else if ( !loadItemSet.IsSuccess ) {
				Debug.LogError ( loadItemSet.ErrorObj );
			}

			// This cleanup runs after either outcome and matches what Enter opened.
			loadingIndicator.Close();
			HudManager.Filter.Hide();
			TouchGuardManager.Unguard ( touchGuardKey );
			owner.ChangeState ( State.Wait );
		}
		public override void Exit ( GachaTopController owner ) {}

		/// <summary>
		/// Clearing the field after the call means the callback runs at most once per request.
		/// </summary>
		private void DoAfterGetItemSetCallBack ( GachaTopController owner ) {
			if (owner.afterGetItemSetCallBack != null) {
					owner.afterGetItemSetCallBack ();
					owner.afterGetItemSetCallBack = null;
			}
		}
		/// <summary>
		/// IsExpirationCharacterExist opens an error dialog when it returns true; in that case the
		/// callback is skipped, so the launch or switch it would start does not happen.
		/// </summary>
		private void EndProcess ( GachaTopController owner ) {
			if ( !owner.IsExpirationCharacterExist(itemSetName) )
			{
				this.DoAfterGetItemSetCallBack( owner );
			}
		}
	}
	

	private class StateBoxCommunication : State<GachaTopController>                 //“2”ガチャ選択画面に戻る時の通信を待つ（BOXガチャ専用）
	{
		/// <summary>
		/// Holds one or two transaction jobs, one for each box table that is missing locally.
		/// </summary>
		private ParallelJob   	loadBoxJob;
		private LoadingIndicator	loadingIndicator = null;
		/// <summary>
		/// Kept from Enter so that EndProcess checks expired characters for the same product.
		/// </summary>
		private int               	productID;
		readonly private string touchGuardKey = "GachaTopController.StateBoxCommunication";

		public override void Enter ( GachaTopController owner )
		{
			// productID(boxの種類) に対応して、BOXの情報を取得
			this.productID = owner.gachaModel.GetBoxGachaProductID ( owner.currentPortalBannerEntry );

			// マスター, プレイヤーのテーブル確認
			List<MasterLotBoxDaoEntry> lotBoxEntry = owner.gachaModel.GetMasterLotBoxEntry( productID );
			List<PlayerLotBoxDaoEntry> playLotBoxEntry = owner.gachaModel.GetPlayerLotBoxEntry( productID );
			// Master and player box rows are both cached, so no request is made and EndProcess
			// picks the next step at once.
			if ( lotBoxEntry.Count > 0 && playLotBoxEntry.Count > 0 )
			{
				EndProcess ( owner );
				owner.ChangeState( State.Wait );
				return;
			}
			// Only the missing tables are requested; for example, a cached master with no player
			// rows adds just SakashoGetLotBoxForPlayer.
			loadBoxJob = new ParallelJob ( "LoadBoxJob" );

			// マスターが存在しない場合
			if( lotBoxEntry.Count == 0 )
			{
				loadBoxJob.AddJob ( new TransactionJob (new SakashoGetLotBoxMaster(productID), "SakashoGetLotBoxMaster::ProductID::" + productID) );
			}

			// プレーヤー情報が存在しない場合
			if( playLotBoxEntry.Count == 0 )
			{
				loadBoxJob.AddJob ( new TransactionJob (new SakashoGetLotBoxForPlayer( productID ), "SakashoGetLotBoxForPlayer::ProductID::" + productID) );
			}
			JobManager.Run ( loadBoxJob );
			loadingIndicator = LoadingIndicator.Open ( null, false, LoadingIndicatorTextType.Communicating );
			HudManager.Filter.Show();
			TouchGuardManager.Guard ( touchGuardKey );
		}
		public override void Execute ( GachaTopController owner )
		{
			//ここで通信成功・ダイアログ待ち
			if ( !loadBoxJob.IsDone ) {
				return;
			}
			
			// On success the state change comes from EndProcess or from the stored callback. On
			// failure a warning is logged and the state returns to Wait.
			if ( loadBoxJob.IsSuccess ) {
				EndProcess ( owner );
			} else {
				Debug.LogWarning ( loadBoxJob.ErrorObj.ErrorCode + " : " + loadBoxJob.ErrorObj.ErrorMessage );
				owner.ChangeState ( State.Wait );
			}
			// The indicator, filter and guard are released after either branch, matching what
			// Enter opened.
			loadingIndicator.Close();
			HudManager.Filter.Hide();
			TouchGuardManager.Unguard ( touchGuardKey );
		}
		public override void Exit ( GachaTopController owner ) {}

		/// <summary>
		/// The callback is invoked and then cleared, so it runs once per request.
		/// </summary>
		private void DoAfterBoxCommCallBack ( GachaTopController owner ) 
		{
			if( owner.afterBoxCommCallBack != null ) 
			{
				owner.afterBoxCommCallBack ();
				owner.afterBoxCommCallBack = null;
			}
		}
		/// <summary>
		/// When an expired character exists, the error dialog opens and the state returns to Wait
		/// without running the callback; otherwise the callback alone chooses the next state.
		/// </summary>
		private void EndProcess ( GachaTopController owner ) 
		{
			if ( owner.IsExpirationCharacterExist( this.productID ))
			{
				owner.ChangeState ( State.Wait );
				return;
			}
			else
			{
				this.DoAfterBoxCommCallBack( owner );
			}
		}
	}
	
	/// <summary>
	/// Waits until every spawned object reports IsSwitching false after SwitchSceneType, then
	/// returns to Wait.
	/// </summary>
	class StateSwitch : State<GachaTopController>
	{
		public override void Enter ( GachaTopController owner ) {}

		public override void Execute( GachaTopController owner )
		{
			// The keys run from 0 to Count-1 because SpawnObject keys each object by its prefab
			// index, which makes the cast to GachaTopObject valid.
			for (var i=0; i<owner.allObjectDic.Count; i++) {
				var  ctrl = owner.allObjectDic[(GachaTopObject)i].GetComponent(typeof(IGachaTopObject)) as IGachaTopObject;
				if (ctrl.IsSwitching == true) {
					return;
				}
			}

			// 切り替え終わり
			owner.ChangeState(State.Wait);
		}

		public override void Exit ( GachaTopController owner ) {}
	}
	
	private class StateWaitForCommunication : State<GachaTopController>             //“3”ガチャを引く通信中
	{	//チュートリアル１０連専用の処理ある！==> 通信成功ダイアログ処理ない！
		/// <summary>
		/// Kept because the purchase callbacks take no parameters but still need the controller.
		/// </summary>
		private GachaTopController 	owner;

		public override void Enter(GachaTopController owner)
		{
			this.owner = owner;
			// Buttons are disabled and touches guarded here; StatePrepareToMovie lifts this guard
			// when it enters the movie state.
			owner.DisableAllButton();
			TouchGuardManager.Guard(owner.communicationGuardKey);

			// 申請情報の取得
			GachaProductDao gachaProductDao = (GachaProductDao)(HeapManager.Get(typeof(GachaProductDao).ToString()));
			// The product ID is looked up from the label that the confirm popup's Yes handler
			// stored.
			int productID = gachaProductDao.GetFirstMatchedEntry<GachaProductDaoEntry>(obj => obj.SakashoProductLabel == owner.sakashoProductLabelForPurchase).ProductID;

			// 使用通貨の取得
			CurrencyType? currencyType = owner.gachaModel.GetCurrencyTypeBySakashoProductLabel( owner.sakashoProductLabelForPurchase );
			
			// If there is no currency type, or a Ticket product's ticket inventory is null, no
			// request is sent and the state does not advance.
			if ( currencyType != null)
			{
				switch ( currencyType.Value )
				{
				case CurrencyType.Gem:
					// ジェムで支払う場合
					InventoryItemGem inventoryItemGem = InventoryModel.Gem ();

					inventoryItemGem.PurchaseGacha ( productID, (int)owner.purchaseTimes, OnCommunicationSuccess, OnCommunicationError );

					break;
				case CurrencyType.Gold:
					// ゴールドで支払う場合
					ProductLabel productLabel = owner.gachaModel.GetProductLabelBySakashoProductLabel( owner.sakashoProductLabelForPurchase );

					InventoryItemGold inventoryItemGold = InventoryModel.Gold ();
					// GoldFirst uses its own purchase call, which takes neither a product ID nor a
					// count.
					if ( productLabel == ProductLabel.GoldFirst )
					{
						// チュートリアルの1回10連の場合のみ
						inventoryItemGold.PurchaseFirstGacha ( OnCommunicationSuccess, OnCommunicationError );
					}
					else
					{
						// にこにーガチャの場合
						inventoryItemGold.PurchaseGacha ( productID, (int)owner.purchaseTimes, OnCommunicationSuccess, OnCommunicationError );
					}
					break;
				case CurrencyType.Ticket:
					// ゴールドか、チケットを使用する場合
					ProductLabel ticketProductLabel = owner.gachaModel.GetProductLabelBySakashoProductLabel( owner.sakashoProductLabelForPurchase );
					InventoryItemGachaTicket inventoryItemGachaTicket = owner.gachaModel.GetTicketInventoryByProductLabel ( ticketProductLabel );

					// ガチャ申請
					if ( inventoryItemGachaTicket != null) {
						inventoryItemGachaTicket.PurchaseGacha ( productID, (int)owner.purchaseTimes, OnCommunicationSuccess, OnCommunicationError );
					}
					break;

				case CurrencyType.BoxGachaTicket:
					// BOXガチャ券
					InventoryItemBoxGachaTicket inventoryItemBoxGachaTicket = InventoryModel.BoxGachaTicket ();
					inventoryItemBoxGachaTicket.PurchaseGacha ( productID, (int)owner.purchaseTimes, OnCommunicationSuccess, OnCommunicationError );
					break;
					
				case CurrencyType.TimeLimitedTicket:
					// 期間限定ガチャ券
					ProductLabel productLabelForLimitedGacha = owner.gachaModel.GetProductLabelBySakashoProductLabel( owner.sakashoProductLabelForPurchase );
					uint ticketRarity = owner.gachaModel.GetTicketRarityByProductLabel (productLabelForLimitedGacha);
					// Time-limited tickets are chosen by the banner's ticket group and by the
					// rarity tied to the product label.
					InventoryItemTimeLimitedGachaTicket inventoryItemTimeLimitedGachaTicket = InventoryModel.TimeLimitedGachaTicket ( owner.currentPortalBannerEntry.TicketGroupID, ticketRarity );
					inventoryItemTimeLimitedGachaTicket.PurchaseGacha ( productID, owner.currentPortalBannerEntry.TicketGroupID, (int)owner.purchaseTimes,
						OnCommunicationSuccess, OnCommunicationError );
					break;
				}
			}
		}
		public override void Execute( GachaTopController owner ) {}
		public override void Exit( GachaTopController owner ) {}

		/// <summary>
		/// Refreshes the possession displays, records the bought quantity, and then starts the
		/// close animation through PrepareToMovie.
		/// </summary>
		private void OnCommunicationSuccess()
		{
			// 確認ポップアップが開かれていれば、その所持Gemを更新
			if ( owner.confirmPopup != null) {
				owner.confirmPopup.UpdatePossession();
			}
			
			// 所持Gem更新
			if ( owner.allObjectDic.ContainsKey(GachaTopObject.Possession) ) {
				GachaTopPossession possession = owner.allObjectDic[GachaTopObject.Possession].GetComponent<GachaTopPossession> ();
				possession.UpdatePossessionNum();
			}

			// 購入したロット商品の数を記録
			owner.gachaModel.IncreaseLotProductBoughtQuantity( owner.sakashoProductLabelForPurchase, (int)owner.purchaseTimes );
			
			owner.ChangeState( State.PrepareToMovie );
		}

		private void OnCommunicationError()
		{
		}
	}
	
	
	private class StatePrepareToMovie : State<GachaTopController>                 //“4”ガチャ演出に切り替える前にアニメーション再生
	{
		public override void Enter ( GachaTopController owner )
		{
			// Starts each object's close animation; Execute then waits for all of them to finish.
			owner.Close();
		}
		public override void Execute ( GachaTopController owner )
		{
			// Returns each frame until every object reports IsClosed true.
			for(int i=0; i<owner.allObjectDic.Count; i++){
				GachaObjectBase gachaObjectBase = owner.allObjectDic[(GachaTopObject)i].GetComponent<GachaObjectBase> ();
				if(gachaObjectBase.IsClosed == false){
					return;
				}
			}

			// ムービーに向けての前処理
			System.Action gta = () => 
			{
				// Removes the glowfly effect spawned by LaunchAllObjects, enters Movie, and lifts
				// the touch guard raised in StateWaitForCommunication.
				owner.gachaRoot.DestroyGlowflyEffect ();
				owner.ChangeState(State.Movie);
				TouchGuardManager.Unguard ( owner.communicationGuardKey );
			};

			// 通信処理 (BOXガチャ専用処理：ストックさせた Box 種別情報を削除させ通信を行う)
			if ( owner.currentPortalBannerEntry.ProductType == ProductType.Normal ) // ノーマル商品（ロットガチャ）
			{
				// A lot gacha needs no further request, so the movie starts at once.
				gta ();
			}
			else if ( owner.currentPortalBannerEntry.ProductType == ProductType.Box ) // BOXガチャ
			{
				// Clears the cached player box data before going through StateBoxCommunication,
				// which requests whichever box table it does not find locally; gta then runs from
				// that state's callback once the data is back.
				owner.gachaModel.RemovePlayerLotBoxCache();
				// BOXガチャチケットマスターエントリ情報を取得
				owner.GetBoxCommunication ( 
					delegate() { // 通信成功ダイアログ完了後のコールバック
							gta ();
				} );
			}
		}

		public override void Exit ( GachaTopController owner ) {}
	}
	
	
	private class StateMovie : State<GachaTopController>                             //“5”ガチャ演出
	{
		/// <summary>
		/// Seconds since Enter, advanced by Time.deltaTime in Execute.
		/// </summary>
		private float timer;
		/// <summary>
		/// Time at which the lightning sound plays, taken from the drawn movie style.
		/// </summary>
		private float playLightningSETime;
		/// <summary>
		/// The spawned movie; gta destroys it, and Execute uses Unity's null comparison on a
		/// destroyed object to detect that the movie has ended.
		/// </summary>
		private GameObject	movieObj;

		public override void Enter ( GachaTopController owner )
		{
			timer = 0f;

			// ガチャがかかるまでのBGM音をストップさせる
			owner.audioPlayer.Stop();

			HudManager.Filter.Hide();		//ルート画面は通信開始から隠しています（StateWaitForCommunication参照）

			//非表示にする
			owner.SetAllObjectsActive(false);

			// 6, 8, 10 連の演出のムービー再生前に演出用ボイスを再生する為に、ボイスをロードしておく
			var gachaResults = owner.gachaModel.GetGachaResult();
			GachaCharacterVoicePlayer.LoadVoiceBank(gachaResults);
			
			// Starts at 0, so it stays 0 when there are no results; with rarities 3, 5 and 4, the
			// loops end with 5.
			uint maxRarity = 0;
			
			// 演出に渡す一番レアリティが高いキャラのレアリティを求める
			CharacterBuilder characterBuilder = new CharacterBuilder();
			List<uint> rarityList = new List<uint>();
			foreach (GachaResultDaoEntry gachaResult in gachaResults)
			{
				CharacterModel characterModel = characterBuilder.BuildByCharacterID(gachaResult.CharacterID);
				rarityList.Add(characterModel.Rarity);
			}
			foreach (uint rarity in rarityList)
			{
				if(rarity > maxRarity){
					maxRarity = rarity;
				}
			}

			// 演出タイプの取得
			CurrencyType? currencyType = owner.gachaModel.GetCurrencyTypeBySakashoProductLabel( owner.sakashoProductLabelForPurchase );
			// currencyType.Value throws if the purchased label has no currency type.
			uint? resultType = owner.gachaModel.DrawGachaMovieStyleLots(currencyType.Value, maxRarity);
			// If no style is drawn, the method returns before a movie is created or
			// playLightningSETime is set.
			if ( resultType == null ) {
				return;
			}
			
			playLightningSETime = owner.gachaModel.GetPlayLightningSETime(resultType);
			
			//ムービー生成
			movieObj = NGUITools.AddChild ( owner.frontPanelTransfrom.gameObject, owner.prefabMovie);
			
			FullScreenMovie movie = movieObj.GetComponent<FullScreenMovie>();
			string moviePath = Path.Gacha.ResultMovie((uint)resultType);
			movie.Initialize ( moviePath );
			// gta is passed as the finish callback and removes the movie object.
			movie.Play( gta );
			
			//隕石ムービー火の玉を演出音に合わせ再生
			uint?[] meteorMovieType = {4, 7};
			foreach(uint? movieType in meteorMovieType) {
				if(resultType == movieType) {
					TeldaRel.Singleton<DeALAudio>.Instance.Play("GachaCutSE", "MeteorSign");
					break;
				}
			}
		}
		public override void Execute ( GachaTopController owner )
		{
			// Comparing the previous and new timer values fires each timed event once, on the
			// frame that crosses it; for example, going from 0.99 to 1.006 crosses 1.0 exactly
			// once.
			float preTime = timer;
			timer += Time.deltaTime;
			
			if ( timer >= 1.0f && preTime < 1.0f ) {//1秒後に白くする
				// The camera background stays white until destroyGachaResult in StateResult sets
				// it back to black.
				owner.uiCamera.backgroundColor = Color.white;
			}

			if ( timer >= playLightningSETime && preTime < playLightningSETime  ) {//稲光の音
				TeldaRel.Singleton<DeALAudio>.Instance.Play("GachaCutSE", "SimpleCharacterAppear");
			}
			
			//ムービーが削除されたらムービー終了
			if ( movieObj == null ) {
				// After the movie is gone, Result is entered only when no audio event exists or
				// the event reports IsEternalStatus.
				if ( owner.audioPlayer.AudioEvent == null || 
					 (owner.audioPlayer.AudioEvent != null && owner.audioPlayer.AudioEvent.IsEternalStatus) )
				{ // ムービーが終了後に、ボイス再生が終わるまで待つ
					owner.ChangeState(State.Result);
				}
			}
		}

		public override void Exit ( GachaTopController owner )
		{
		}

		/// <summary>
		/// Callback from FullScreenMovie.Play; destroying the object is the signal that Execute
		/// waits for.
		/// </summary>
		private void gta() {
				MonoBehaviour.Destroy ( movieObj );
		}
	}
	
	
	private class StateResult : State<GachaTopController>                           //“6”ガチャ結果画面
	{
		public override void Enter ( GachaTopController owner ){
			// Resumes the BGM that StateMovie stopped.
			owner.audioPlayer.Play();
			InitializeGachaResult ( owner );
		}
		public override void Execute ( GachaTopController owner ) {}
		public override void Exit ( GachaTopController owner ) {}

		private void InitializeGachaResult ( GachaTopController owner )
		{
			// resultObject is kept on the controller so RemoveGachaResultFromHistoryManager can
			// reach it from the capacity window.
			owner.resultObject = GachaUITools.SpawnPrefab ( owner.prefabResult, owner.middleUITransform );
			GachaResultController gachaResultCtrl = owner.resultObject.GetComponent<GachaResultController>();
			gachaResultCtrl.Initialize ( owner.currentPortalBannerEntry, owner.sakashoProductLabelForPurchase, 
			                            owner.effectParent, owner.backFlareEffectParent, owner.middleUITransform );

			// 結果画面を破棄する処理
			Action destroyGachaResult =  () => {
				// Undoes the white background set during the movie.
				owner.uiCamera.backgroundColor = Color.black;
				gachaResultCtrl.ClearAllObjects ();
				// 破棄予定なので、HistoryManger から取り除いておく
				HistoryManager.RemoveBackableElem ( gachaResultCtrl );
				MonoBehaviour.Destroy ( owner.resultObject );
			};

			// Used wherever leaving the result screen should also return to Wait, including as the
			// OK action of the invalid-period warning.
			Action destroyGachaResultAndToWait =  () => {
				destroyGachaResult ();
				owner.ChangeState ( State.Wait );
			};

			// ガチャ一覧に遷移する際の挙動を決定
			gachaResultCtrl.OnGachaTopButtonClickFunc +=  () => {
				bool ret = owner.ShowWarningPopupOnInvalidPeriod ( destroyGachaResultAndToWait );
				if ( ret == true ) {
					return false;
				}
				return true;
			};
				
			// ポータル画面に遷移した際の挙動を決定
			gachaResultCtrl.OnStateBackAction += () => {
				destroyGachaResultAndToWait ();

				//ルート画面だけリセット
				owner.SetAllObjectsActive(true);
				owner.LaunchAllObjects(owner.currentPortalBannerEntry);
			};

			// もう一度引く挙動を決定
			gachaResultCtrl.OnDoGachaAgainButtonClickAction += () => {
				bool ret = owner.ShowWarningPopupOnInvalidPeriod ( destroyGachaResultAndToWait );
				if ( ret == true ) {
					return;
				}

				// キャラ入れ替え帰りの場合は、確認ポップアップを出さずに、キャラ入れ替えへ
				if ( InventoryModel.IsCharacterCountAboveCapacity () ) {
					owner.HandleCapacityOverFixing ();
					return;
				}
				
				Action onDoGachaCancelCallBack = () => { // もう一回引くを選択後に確認ポップアップをキャンセルし、結果画面に戻る
					gachaResultCtrl.EnableAllButton(true);
				};

				// もう一度引く場合の購入確認ポップアップ
				ProductLabel? productLabel;
				// Ticket and time-limited ticket banners take the label from the purchased
				// product; other currencies rebuild it from the banner class and the gacha type.
				if (owner.currentPortalBannerEntry.CurrencyType == CurrencyType.Ticket || 
					owner.currentPortalBannerEntry.CurrencyType == CurrencyType.TimeLimitedTicket) {
					productLabel = owner.gachaModel.GetProductLabel( owner.sakashoProductLabelForPurchase );
				}
				else {
					GachaType gachaType = owner.gachaModel.GetGachaTypeBySakashoProductLabel(owner.sakashoProductLabelForPurchase);
					productLabel = owner.gachaModel.GetProductLabel( owner.currentPortalBannerEntry.Class, gachaType );
				}
				// A repeat draw is a single purchase. Yes runs the popup's own handler first,
				// which stores the label and enters WaitForCommunication, and then
				// destroyGachaResult. No, or returning from the shop, re-enables the result
				// buttons.
				owner.OpenConfirmPopup(owner.currentPortalBannerEntry.Class, (ProductLabel)productLabel, 1, 
				                       destroyGachaResult, onDoGachaCancelCallBack );
			};
		}
	}
	

	private class StateBackToPortal : State<GachaTopController>                     //“7”ガチャ画面→ガチャポータル画面戻る
	{
		/// <summary>
		/// Guard in Enter and Unguard in Exit share this key.
		/// </summary>
		readonly string touchGuardKey = "GachaTopController.StateBackToPortal";

		public override void Enter ( GachaTopController owner )
		{
			owner.Close();
			TouchGuardManager.Guard ( touchGuardKey );
		}
		public override void Execute ( GachaTopController owner )
		{
			// Waits until every object's close animation has finished.
			for(int i=0; i<owner.allObjectDic.Count; i++){
				GachaObjectBase gachaObjectBase = owner.allObjectDic[(GachaTopObject)i].GetComponent<GachaObjectBase> ();
				if(gachaObjectBase.IsClosed == false){
					return;
				}
			}
			// Wait is entered before the portal is told to come in.
			owner.ChangeState ( State.Wait );
			owner.gachaPortalCtrl.ToStateIn();
		}
		public override void Exit ( GachaTopController owner )
		{
			// Runs on leaving this state: the controller is dropped from back-key history and
			// touches are released.
			HistoryManager.RemoveBackableElem ( owner );
			TouchGuardManager.Unguard ( touchGuardKey );
		}
	}

	
	
	/////////  GachaTop オブジェクト 定義 ////////
	private enum GachaTopObject
	{
		Background,
		Header,
		FeatureCharacter,		// キャラ
		Possession,				// 所持ジェム
		ButtonSet,
		ToggleMode,				// モード切り替えボタン
		OtherObject,			// ルート
	}
	
	
	
	/////////  メンバー変数 ////////
	[SerializeField] SceneRoot.GachaRoot		gachaRoot;
	[SerializeField] GachaPortalController		gachaPortalCtrl;			//ポータルオブジェクト
	[SerializeField] Transform					backUITransform;			//BackUi親
	[SerializeField] Transform					middleUITransform;			//MiddleUi親
	[SerializeField] Transform					frontPanelTransfrom;		//状態遷移出来ないが、ガチャポータルの状態に合わせ状態遷移するオブジェクト親
	[SerializeField] Transform					frontUITranform;			//FrontUi親
	[SerializeField] Camera						uiCamera;					//GachaのUIカメラ
	[SerializeField] AnimationObject			backgroundFilter;
	[SerializeField] float						backgroundFilterFadeSpeed;	//フィルターのフェード速度
	[SerializeField] Transform					effectParent;
	[SerializeField] Transform					backFlareEffectParent;
	[SerializeField] DeALAudioPlayer			audioPlayer;
	/// <summary>
	/// Order matters: each prefab's index becomes its GachaTopObject key, with index 0 on the back
	/// layer, index 2 on the middle layer and the rest on the front panel.
	/// </summary>
	[SerializeField] GameObject[]				prefabObjects;	
	[SerializeField] GameObject					prefabConfirmPopup;			//確認ポップアップ
	[SerializeField] GameObject					prefabMovie;
	[SerializeField] GameObject					prefabResult;
	[SerializeField] GameObject					prefabCapacityOverFixingWindow;	//キャラ入れ替えへ向かうwindow
	[SerializeField] GameObject					debugButton;
	/// <summary>
	/// Keys always run from 0 to Count-1 in prefab order, which lets the loops cast an index to
	/// GachaTopObject.
	/// </summary>
	private Dictionary<GachaTopObject, GameObject>  allObjectDic = new Dictionary<GachaTopObject, GameObject> ();  //すべてのルートオブジェクトを格納
	private GameObject							resultObject;
	/// <summary>
	/// Set by the confirm popup's Yes handler and read by the purchase, movie and result states.
	/// </summary>
	private int									sakashoProductLabelForPurchase;
	/// <summary>
	/// Label of the pending item set fetch, read in StateItemSetCommunication.Enter.
	/// </summary>
	private int									sakashoProductLabelForGetItemSet;
	/// <summary>
	/// Holds a single pending callback, so a new request replaces one that has not yet run.
	/// </summary>
	private Action								afterGetItemSetCallBack;
	private Action								afterBoxCommCallBack;
	/// <summary>
	/// Draw count set by OpenConfirmPopup; it multiplies the price and the item count and is sent
	/// with the purchase.
	/// </summary>
	private uint								purchaseTimes;
	private GachaTopConfirmPopup				confirmPopup;			//ガチャ引くボタン押したとき、確認出すオブジェクト
	private GachaPortalBannerMasterEntry        currentPortalBannerEntry;//現在選択してるガチャのポータルバナーマスターエントリ情報
	private GachaModel                          gachaModel;
	/// <summary>
	/// Raised in StateWaitForCommunication and lifted in StatePrepareToMovie, so both must use this
	/// key.
	/// </summary>
	readonly private string						communicationGuardKey = "GachaTopController.WaitForCommunication";
	
	/////////  処理 ////////
	public Transform MiddleUITransform
	{
		get { return middleUITransform; }
	}

	public bool IsGachaTutorial
	{
		get { return gachaPortalCtrl.IsGachaTutorial; }
	}
		
	public override void Initialize ()
	{
		if(gachaModel == null){
			gachaModel = ModelFacade.Get<GachaModel>();
		}
		// SpawnObject adds entries with Dictionary.Add, so a second call needs DestroyAllObjects
		// first or it throws on a duplicate key.
		SpawnObject ();
		
		// States are added in the order the State values are declared; keep the two in step when
		// adding a state.
		if ( stateList.Count == 0 )
		{
			stateList.Add ( new StateWait() );
			stateList.Add ( new StateItemSetCommunication() );
			stateList.Add ( new StateBoxCommunication() );
			stateList.Add ( new StateSwitch() );
			stateList.Add ( new StateWaitForCommunication() );
			stateList.Add ( new StatePrepareToMovie() );
			stateList.Add ( new StateMovie() );
			stateList.Add ( new StateResult() );
			stateList.Add ( new StateBackToPortal() );
		}
		
		if ( stateMachine == null ) {
			stateMachine = new StateMachine <GachaTopController> (this);
		}
		
		ChangeState ( State.Wait );
	}
	
	public void Back()
	{
		GachaTopFeatureCharacter featureCharacter = GetFeatureCharacter ();
		// The back key is ignored while the feature character is missing or being dragged; outside
		// Wait it does nothing.
		if ( featureCharacter == null || (featureCharacter != null && featureCharacter.IsDragging) ) {
			return;
		}

		// Wait 状態 は GachaTopController が制御している、Update
		if ( this.IsCurrentState ( State.Wait ) )
		{
			// トグルモードをクリックしたのと同じ挙動
			GachaTopToggleMode toggleModeCtrl = allObjectDic[GachaTopObject.ToggleMode].GetComponent<GachaTopToggleMode>();
			if ( toggleModeCtrl != null ) {
				toggleModeCtrl.OnBackButtonClick();
			}
			return;
		} 
	}

	/// <summary>
	/// 確認ポップアップを開く
	/// </summary>
	public void OpenConfirmPopup(uint gachaClass, ProductLabel productLabel, uint purchaseTimes = 1, Action onYesButtonClickCallBack = null, Action onNoButtonClickCallBack = null)
	{
		// When the banner period has expired, the warning popup opens instead and nothing else is
		// set up.
		bool ret = this.ShowWarningPopupOnInvalidPeriod ();
		if ( ret == true ) {
			return;
		}

		// productLabel から sakashoProductLabel を求める
		int sakashoProductLabel = gachaModel.GetSakashoProductLabel( gachaClass, productLabel );

		// 引く回数
		this.purchaseTimes = purchaseTimes;
		
		// 消費GEM
		GachaProductDao tmpGacha = (GachaProductDao)(HeapManager.Get(typeof(GachaProductDao).ToString()));
		// purchaseTimes is already stored when this lookup fails and the method returns early.
		GachaProductDaoEntry tmpEntry = tmpGacha.GetFirstMatchedEntry<GachaProductDaoEntry>(obj => obj.SakashoProductLabel == sakashoProductLabel);

		if ( tmpEntry == null ) {
			return;
		}
		// For example, a price of 50 with purchaseTimes 1 gives 50.
		uint totalPrice 		= tmpEntry.Price * this.purchaseTimes;

		// 確認ポップアップを生成
		confirmPopup = GameDialogFactory.OpenDialog<GachaTopConfirmPopup>(HudManager.Filter.gameObject, prefabConfirmPopup);
		UIMisc.ToForefront(confirmPopup.gameObject);

		//引く回数からアイテム数取得
		uint getItemNum = this.purchaseTimes * (uint)gachaModel.GetConsecutiveBySakashoProductLabel(sakashoProductLabel);

		// フィーチャーキャラ取得
		GachaTopFeatureCharacter featureCharacter = GetFeatureCharacter();

		// 確認ポップアップを初期化
		confirmPopup.SetAnchor ( this.middleUITransform );
		// getItemNum is the draw count times the product's consecutive count, so 1 draw of a
		// 10-item product gives 10.
		confirmPopup.Init( currentPortalBannerEntry, totalPrice, getItemNum, productLabel );

		// ガチャ購入ボタンをクリックした時にやりたいこと
		confirmPopup.OnYesButtonClickAction += () => {
			// The purchase label is stored only on Yes, so cancelling leaves the previous value in
			// place.
			this.sakashoProductLabelForPurchase = sakashoProductLabel;
			this.ChangeState ( State.WaitForCommunication );
		};
		// Extra handlers are appended, so they run after the built-in one.
		if (onYesButtonClickCallBack != null) {
			confirmPopup.OnYesButtonClickAction+= onYesButtonClickCallBack;
		}
		
		// キャンセルを選んだ時にやりたいこと
		confirmPopup.OnNoButtonClickAction += () => {
			HudManager.Filter.Hide();
			// Resumes the feature character that was stopped when the popup opened.
			if(featureCharacter!= null && featureCharacter.IsClosed == false){	//表示されている場合
				featureCharacter.Wait();
			}
		};
		if (onNoButtonClickCallBack != null) {
			confirmPopup.OnNoButtonClickAction += onNoButtonClickCallBack;
		}
		
		// ジェム購入シーンに遷移する時にやりたいこと
		confirmPopup.OnToShopButtonClickAction += () => {
			HudManager.Filter.Hide();
			HudManager.Header.OpenGemShop(null, true, () => {
				if(featureCharacter!= null && featureCharacter.IsClosed == false){	//表示されている場合
					featureCharacter.Wait();
				}
				// Only in Result does returning from the shop run the No callback, which
				// re-enables the result screen's buttons.
				if ( this.IsCurrentState ( State.Result ) && onNoButtonClickCallBack != null) { // ムービーがかかったあとに、ジェム購入シーンに遷移した場合
					onNoButtonClickCallBack.Invoke ();
				}
			});
		};

		//フィーチャーキャラのアニメーション休憩させる
		if ( featureCharacter != null  && featureCharacter.IsClosed == false){	//表示されている場合
			// Animation is paused while the popup is open and resumed by No or on return from the
			// shop.
			featureCharacter.Stop ();
		}
		
		HudManager.Filter.Show();
	}

	/// <summary>
	/// ガチャ商品取得通信をおこなう
	/// </summary>
	/// <param name="sakashoProductLabel">通信するガチャ商品のラベル</param>
	/// <param name="afterGetItemSetCallBack">取得後の処理</param>
	public void GetItemSetCommunication ( int sakashoProductLabel, Action afterGetItemSetCallBack = null ) {
		// The label and callback are stored before the state changes because
		// StateItemSetCommunication.Enter reads them.
		this.sakashoProductLabelForGetItemSet = sakashoProductLabel;
		this.afterGetItemSetCallBack = afterGetItemSetCallBack;
		this.ChangeState ( State.ItemSetCommunication );
	}

	/// <summary>
	/// ガチャボックス取得通信をおこなう
	/// </summary>
	/// <param name="afterBoxCommCallBack">取得後の処理</param>
	public void GetBoxCommunication ( Action afterBoxCommCallBack )
	{
		// The product comes from currentPortalBannerEntry, which must be set before this call.
		this.afterBoxCommCallBack = afterBoxCommCallBack;
		this.ChangeState ( State.BoxCommunication );
	}

	
	/// <summary>
	/// フィーチャーキャラを取得
	/// </summary>
	public GachaTopFeatureCharacter GetFeatureCharacter ()
	{
		// Returns null before the objects are spawned or when no prefab sits at the
		// FeatureCharacter index.
		if ( allObjectDic != null &&
		    allObjectDic.ContainsKey (  GachaTopObject.FeatureCharacter ) ) {
			return allObjectDic[GachaTopObject.FeatureCharacter].GetComponent<GachaTopFeatureCharacter> ();
		}
		return null;
	}
	
	
	private void SpawnObject ()
	{
		// Prefab index i becomes the key (GachaTopObject)i.
		for (int i=0; i<prefabObjects.Length; i++ ) {
		
			Transform parent = null;
			
			// 親を決定
			if (i == 0) { // Background
				parent =  backUITransform;
			} else if ( i == 2) { // FeatureCharacter
				parent =  middleUITransform ;
			} else {
				parent = frontPanelTransfrom;
			}

			// クローン生成・初期化
			GameObject spawnObject = GachaUITools.SpawnPrefab ( prefabObjects[i], parent );
			
			// 各処理
			IGachaTopObject ctrl = spawnObject.GetComponent ( typeof(IGachaTopObject) ) as IGachaTopObject;
			// Each object gets its parent and a back reference to this controller.
			ctrl.Initialize ( parent );
			ctrl.GachaTopCtrl = this;

			// ディクショナリに保存
			allObjectDic.Add ( (GachaTopObject)i , spawnObject );
		}
		
		// GachaTopToggleMode オブジェクトスクリプト
		GachaTopToggleMode toggleModeCtrl = allObjectDic[GachaTopObject.ToggleMode].GetComponent<GachaTopToggleMode>();

		// モード切り替えボタンを押したとき
		toggleModeCtrl.OnToggleModeButtonClickAction += delegate (GachaPortalBannerMasterEntry nextPortalBannerEntry) 
		{
			// The switch is refused with a forced warning when either the current or the next
			// banner is out of period, or when no products exist.
			bool isValidOld = currentPortalBannerEntry.IsValidPeriod;
			bool isValidNew = nextPortalBannerEntry.IsValidPeriod;
			if ( !isValidOld || !isValidNew || !gachaModel.IsProductsExist) {
				ShowWarningPopupOnInvalidPeriod(null, true);
				return ;
			}

			// The entry is replaced before the fetch because StateBoxCommunication reads the
			// product from currentPortalBannerEntry.
			currentPortalBannerEntry = nextPortalBannerEntry;

			System.Action switchProcess = () => {
				// Runs only from the fetch callback; it gives each object the new banner, marks it
				// as switching, and lets StateSwitch wait for all of them.
				for(int i=0; i<allObjectDic.Count; i++){
					var  ctrl = allObjectDic[(GachaTopObject)i].GetComponent(typeof(IGachaTopObject)) as IGachaTopObject;
					ctrl.SwitchSceneType(nextPortalBannerEntry);
					ctrl.IsSwitching = true;
				}
				this.ChangeState (State.Switch);
			};

			// Normal fetches item sets and Box fetches box tables; other product types change the
			// entry but start no switch.
			if(nextPortalBannerEntry.ProductType == ProductType.Normal)
			{
				// ガチャ商品情報のみの通信処理
				int label = gachaModel.GetSakashoProductLabel(nextPortalBannerEntry);
				GetItemSetCommunication ( label, delegate (){ // 取得完了時処理
					switchProcess ();
				} );
			} 
			else if ( nextPortalBannerEntry.ProductType == ProductType.Box )
			{
				// BOX情報の通信処理 (BOXガチャ専用処理：BOXガチャに切り替えた時のみBOXリストの取得通信を行う)
				GetBoxCommunication ( delegate (){ // 取得完了時処理
						switchProcess ();
				} );
			}
		};

		// 戻るボタンを押したとき
		toggleModeCtrl.OnBackButtonClickAction += () => {
			// The toggle's back button plays the close animation and returns to the portal.
			ChangeState(State.BackToPortal);
		};
	}
	
	///<summary>全オブジェクト破棄</summary>
	public void DestroyAllObjects ()
	{
		// Destroys objects in key order and clears the map, so SpawnObject can add the keys again.
		for (int i=0; i<allObjectDic.Count; i++ ) {
			Destroy ( allObjectDic[(GachaTopObject)i] );
		}
		allObjectDic.Clear ();
	}

	///<summary>全オブジェクトの表示・非表示を切り替える</summary>
	private void SetAllObjectsActive (bool isActive)
	{
		// Hides every object during the movie and shows them again when leaving the result.
		for (int i = 0; i < allObjectDic.Count; i++)
		{
			allObjectDic[(GachaTopObject)i].SetActive (isActive);
		}
	}
	
	/// <summary>オブジェクトが非表示になるアニメーション</summary>
	public override void Close ()
	{
		for ( int i=0; i<allObjectDic.Count; i++ ) {
			GachaObjectBase obj		= allObjectDic[(GachaTopObject)i].GetComponent<GachaObjectBase> ();
			obj.Close ();
		}
	}

	///<summary>オブジェクトのすべてのボタンを無効にする、ストップロジック</summary>
	private void DisableAllButton ()
	{
		for ( int i=0; i<allObjectDic.Count; i++ ) {
			// Used during the purchase request and while the capacity window is open.
			GachaObjectBase obj = allObjectDic[(GachaTopObject)i].GetComponent<GachaObjectBase>();
			obj.EnableAllButton ( false );
		}
	}

	///<summary>全オブジェクトを起動する</summary>
	public void LaunchAllObjects (GachaPortalBannerMasterEntry gachaPortalBannerMasterEntry)
	{
		//ガチャ起動時に最新のガチャ情報チェックロジックに使うエントリ情報を保持しておく
		this.currentPortalBannerEntry = gachaPortalBannerMasterEntry;

		// 全オブジェクト（GachaTop直下の親）
		for (int i=0; i<allObjectDic.Count; i++ ) {
			GachaObjectBase obj		= allObjectDic[(GachaTopObject)i].GetComponent<GachaObjectBase>();
			// IsClosed is reset so that later close checks wait for a fresh animation.
			obj.IsClosed			= false;

			var ctrl = allObjectDic[(GachaTopObject)i].GetComponent(typeof(IGachaTopObject)) as IGachaTopObject;
			// Every object receives the same banner entry before it is launched.
			ctrl.PortalBannerEntry = this.currentPortalBannerEntry;
			ctrl.Launch ();
		}

		// チュートリアルオブジェクトチェック
		TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.DrawGachaStep2);

		// ガチャルートの画面起動時に蛍エフェクトを出す
		gachaRoot.SpawnGlowflyEffect (  );
	}
	
	/// <summary>
	/// The launch is the stored callback, so it happens only after the item set fetch succeeds and
	/// no expired character is found.
	/// </summary>
	public void LaunchAllObjectsWithItemSetComm ( GachaPortalBannerMasterEntry gachaPortalBannerMasterEntry )
	{
		// 商品情報の取得
		int label = gachaModel.GetSakashoProductLabel( gachaPortalBannerMasterEntry );
		GetItemSetCommunication ( label, delegate() { // 取得完了時処理
			LaunchAllObjects ( gachaPortalBannerMasterEntry );
		});
	}
	
	/// <summary>
	/// チュートリアル用のアイテム取得通信後に起動処理を行う
	/// </summary>
	/// <param name="gachaPortalBannerMasterEntry">Gacha portal banner master entry.</param>
	public void LaunchAllObjectsForTutorial ( GachaPortalBannerMasterEntry gachaPortalBannerMasterEntry )
	{
		// チュートリアル商品情報の取得通信
		int label = gachaModel.GetSakashoProductLabelForGoldGachaTutorial();
		// Same flow as LaunchAllObjectsWithItemSetComm, but with the gold tutorial product label.
		GetItemSetCommunication ( label, delegate() { // 取得完了時処理
			LaunchAllObjects ( gachaPortalBannerMasterEntry );
		});
	}
	
	/// <summary>
	/// BOXガチャ用のアイテム取得通信後に起動処理を行う
	/// </summary>
	/// <param name="gachaPortalBannerMasterEntry">Gacha portal banner master entry.</param>
	public void LaunchAllObjectsForBoxGacha ( GachaPortalBannerMasterEntry gachaPortalBannerMasterEntry )
	{
		//ガチャ起動時に最新のガチャ情報チェックロジックに使うエントリ情報を保持しておく
		this.currentPortalBannerEntry = gachaPortalBannerMasterEntry;

		// BOX情報の通信処理 (BOXガチャ専用処理：BOXガチャに切り替えた時のみBOXリストの取得通信を行う)
		this.GetBoxCommunication ( 
			delegate() { // 取得完了時処理
				// On success StateBoxCommunication makes no state change itself, so this callback
				// sets Wait before launching.
				ChangeState (State.Wait);					//別シーンから戻ってきた時に、ルートのstate状態が動かなくなるのを回避する
				this.LaunchAllObjects ( gachaPortalBannerMasterEntry );
		});
	}
	
	/// <summary>
	/// フィルター表示
	/// </summary>
	public void ShowFilter (){
		backgroundFilter.TweenAlpha ( null, true, backgroundFilterFadeSpeed );
	}
	
	/// <summary>
	/// フィルター非表示
	/// </summary>
	public void HideFilter (){
		backgroundFilter.TweenAlpha ( null, false, backgroundFilterFadeSpeed );
	}

	/// <summary>
	/// キャラ入れ替えへ向かう
	/// </summary>
	public void HandleCapacityOverFixing ()
	{
		// Runs the pre-fixing step and then checks capacity again: if it is still over, the fixing
		// window is shown; otherwise the gacha scene is reloaded.
		AutoBanishment.ProcessBeforeCapacityOverFixing.Execute (
			gameObject,
			HudManager.Filter.gameObject,
			BackgroundColorFilter.BgFilterType.CITY,
			() => {
				if ( InventoryModel.IsCharacterCountAboveCapacity () ) {
					ShowCapacityOverFixingWindow ();
				} else {
					SceneSwitcher.SwitchScene ( Scenes.Gacha );
				}
			});
	}
	
	
	/// <summary>
	/// キャラ入れ替えへ向かう
	/// </summary>
	private void ShowCapacityOverFixingWindow ()
	{
		//キャラ入れ替えウィンドウ表示
		CapacityOverFixingWindow capacityOverFixingWindow = GameDialogFactory.OpenDialog<CapacityOverFixingWindow> ( HudManager.Filter.gameObject, prefabCapacityOverFixingWindow );
		capacityOverFixingWindow.WindowType = CapacityOverFixingWindow.Type.CapacityOver;
		capacityOverFixingWindow.BgColorFilterActive = true;
		capacityOverFixingWindow.BgColorFilterType = ShopDialog.BgFilterType.CITY;
		
		// On close, the result is dropped from back history, and the scene switches to Gacha if
		// capacity was fixed, otherwise to City.
		capacityOverFixingWindow.OnDialogCloseAction += delegate() {
			this.RemoveGachaResultFromHistoryManager ();
			if ( capacityOverFixingWindow.IsFixed ) {
				SceneSwitcher.SwitchScene ( Scenes.Gacha );
			} else {
				SceneSwitcher.SwitchScene ( Scenes.City );
			}
		};
		capacityOverFixingWindow.OnButtonClickAction += delegate() {
			this.RemoveGachaResultFromHistoryManager ();
		};
		capacityOverFixingWindow.Open ();
		
		//ポータル操作を止める
		GachaTopFeatureCharacter featureCharacter = GetFeatureCharacter ();
		// Portal input stops while the window is open.
		if (featureCharacter != null && featureCharacter.IsClosed == false) {	//表示されている場合
			featureCharacter.Stop ();
		}
		this.DisableAllButton ();
	}
	
	/// <summary>
	/// 結果画面のガチャ結果を削除
	/// </summary>
	private void RemoveGachaResultFromHistoryManager ()
	{
		// Does nothing when no result screen has been spawned or when it has no
		// GachaResultController.
		if(resultObject != null){
			GachaResultController resultCtrl = resultObject.GetComponent<GachaResultController>();
			if(resultCtrl != null){
				HistoryManager.RemoveBackableElem(resultCtrl);
			}
		}
	}

	private bool ShowWarningPopupOnInvalidPeriod ( Action onClickOK = null, bool isForce = false )
	{
		// Returns false without any popup when not forced and the period is still valid; otherwise
		// it shows the warning and returns true at once, before the player presses OK.
		if ( !isForce && currentPortalBannerEntry.IsValidPeriod ) {
			return false;
		}
		GachaUITools.ShowWarningPopupOnDataUpdated( Text.Get("gacha.invalid_period_warning_message"), () => {
			if ( onClickOK != null ) {
				// OK runs the caller's cleanup first, then removes this controller from back
				// history and heads to the portal.
				onClickOK ();
			}
			HistoryManager.RemoveBackableElem ( this );
			ChangeState ( State.BackToPortal );
		});
		return true;
	}

	/// <summary>
	/// ガチャ結果内に有期測キャラが存在するか確認
	/// </summary>
	/// <returns>true : 有期測キャラ存在する</returns>
	private bool IsExpirationCharacterExist(string[] itemSetName)
	{
		// Null or empty names count as no expired character, and no dialog opens.
		if (itemSetName == null || itemSetName.Length <= 0) {
			return false;
		}

		bool isExpirationCharacterExist = gachaModel.IsExpirationCharacterExist(itemSetName);
		if (isExpirationCharacterExist == true)
		{// 有期限キャラが存在している場合は、エラーダイアログを表示する処理(ガチャ引けない)
			// The dialog is a side effect of the check, so callers only need the return value to
			// stop.
			gachaModel.OpenErrorDialogOnExpirationCharacterExist();
		}
		return isExpirationCharacterExist;
	}

	private bool IsExpirationCharacterExist(int productID)
	{
		bool isExpirationCharacterExist = gachaModel.IsExpirationCharacterExist(productID);
		if (isExpirationCharacterExist == true)
		{// 有期限キャラが存在している場合は、エラーダイアログを表示する処理(ガチャ引けない)
			gachaModel.OpenErrorDialogOnExpirationCharacterExist();
		}
		return isExpirationCharacterExist;
	}

}
}
