/*
 * Drives the challenge war field result screen as a chain of animations. A caller may pass a
 * screenshot through SetFormerSceneScreenShot. GetInitializer waits up to 60 frames for it, then
 * reads the current session, the field's master entry and the chain result, derives the status and
 * initializes the point, loot and alert controllers. ShowResult starts the background intro, whose
 * end starts the point result; from there, status, result and loot count lead to the loot opening,
 * the alert or FinishResult. FinishResult plays the all-out transition, finalizes the chain, stops
 * the BGM, runs the completion action and destroys this object.
 */
using System;
using System.Collections;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.HadoopLogs;
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Result
{
	using Dao = TeldaRel.Transaction.Dao;
	// チャレンジクエストリザルト画面コントローラ
	public class ChallengeWarFieldResultController : GameBehaviour, IFakeSceneHandler
	{
		#region -Enum
		/// <summary>
		/// Open starts at 1, so Close is 2 and TimeOver is 3.
		/// </summary>
		public enum ChallengeWarFieldStatus {
			Open = 1, // レイド開催中
			Close,    // レイド終了
			TimeOver, // 時間切れ
		}
		#endregion
		
		#region -Field
		[SerializeField]
		private ChallengeWarFieldPointResultController pointResultController;
		[SerializeField]
		private ChallengeWarFieldLootsOpenController lootsOpenController;
		[SerializeField]
		private ChallengeWarFieldResultBackgroundController backgroundController;
		[SerializeField]
		private ChallengeWarFieldResultAlertController alertController;
		[SerializeField]
		private UITexture backgroundTexture;
		
		[SerializeField]
		private ChallengeWarFieldResultTransition transition;
		
		/// <summary>
		/// Stored by Initialize and run at the end of FinishResultRoutine without a null check, so
		/// a null value throws there.
		/// </summary>
		private Action onCompleteFinalizeWarField;

		/// <summary>
		/// Set by SetFormerSceneScreenShot; GetInitializer polls it to decide whether to use the
		/// captured background.
		/// </summary>
		private bool isWarFieldScreenShotTextureSet = false;
		private Texture2D warFieldScreenShotTexture;

		private ChallengeWarFieldStatus status;

		/// <summary>
		/// Handle of the playing result BGM; null means none has started, which StartBgm checks and
		/// EndBgm restores.
		/// </summary>
		private AudioEvent resultBgm = null;

		private UserWarFieldChainDataEntry.ResultType resultType;

		#endregion

		#region -Method
			
		#region Unity Event Methods
		#endregion
			
		#region Callback
		#endregion
			
		#region public method
		//初期化
		public void Initialize(Action onCompleteFinalizeWarField, Action callback = null)
		{
			this.onCompleteFinalizeWarField = onCompleteFinalizeWarField;
			
			this.StartCoroutine(this.GetInitializer(callback));
		}
		
		/*** イニシャライザ ***/
		private IEnumerator GetInitializer(Action callback = null)
		{
			int count = 0;
			// Waits at most 60 frames for the screenshot; if it never arrives, the background
			// texture is left as it was.
			while(this.isWarFieldScreenShotTextureSet == false && count < 60)
			{
				count++;
				yield return null;
			}

			if(this.isWarFieldScreenShotTextureSet == true)
			{
				// 背景をキャプチャしたものに変更
				this.backgroundTexture.gameObject.SetActive(true);
				var uiRoot = this.GetComponentInParent<UIRoot>();
				this.backgroundTexture.SetAnchor(uiRoot.gameObject);
				this.backgroundTexture.mainTexture = this.warFieldScreenShotTexture;
				this.backgroundTexture.color = Color.white;
				// Both ratios are height over width. When the base is taller than the screen, the
				// UV rect shows a centred horizontal slice: base 2.0 and screen 1.5 give width
				// 0.75 and x offset 0.125.
				float baseAspectRatio = CameraController.ScreenSetting.BaseHeight / CameraController.ScreenSetting.BaseWidth;
				float screenAspectRatio = (float)Screen.height / (float)Screen.width;
				if (baseAspectRatio > screenAspectRatio)
				{
					this.backgroundTexture.uvRect = new Rect((1 - screenAspectRatio / baseAspectRatio) / 2, 0, screenAspectRatio / baseAspectRatio, 1);
				}
			}
			
			//リザルトに表示する情報を取得
			var userChallengeWarFieldSessionData = Dao.GetInstance<UserChallengeWarFieldSessionData>().GetFirstMatchedEntry<UserChallengeWarFieldSessionDataEntry>(entry => entry.Current);
			var warFieldID = userChallengeWarFieldSessionData.ChallengeWarFieldID;
			var challengeWarFieldMasterDao = HeapManager.Get(typeof(ChallengeWarFieldMaster).ToString()) as ChallengeWarFieldMaster;
			var challengeWarFieldMaster = challengeWarFieldMasterDao.GetEntry<ChallengeWarFieldMasterEntry>(warFieldID);
			var userWarFieldChainData = Dao.GetInstance<UserWarFieldChainData>().GetFirstEntry<UserWarFieldChainDataEntry>();
			this.resultType = userWarFieldChainData.Result;
			// A TIMEOVER result decides the status without looking at the clock; any other result
			// uses only the close time.
			if(this.resultType == UserWarFieldChainDataEntry.ResultType.TIMEOVER)
			{
				this.status = ChallengeWarFieldStatus.TimeOver;
			}
			else
			{
			// 終了日時から現在の判定を行う
				// 現在日時取得
				var currentTimeInSec = DateUtil.UnixTime() / 1000;

				// レイド終了前
				if(currentTimeInSec <= challengeWarFieldMaster.ClosedAt)
				{
					this.status = ChallengeWarFieldStatus.Open;
				}
				// レイド終了後
				else
				{
					this.status = ChallengeWarFieldStatus.Close;
				}
			}
			//リザルトコントローラを初期化
			this.pointResultController.Initialize(challengeWarFieldMaster);
			this.lootsOpenController.Initialize();
			this.alertController.Initialize(this.status == ChallengeWarFieldStatus.TimeOver);
			
			// The callback runs only after all three controllers are initialized, so it may start
			// ShowResult right away.
			if(callback != null)
			{
				callback();
			}

			yield break;
		}
		
		//リザルト開始
		public void ShowResult()
		{
			this.ShowBackground();
		}

		//リザルト背景演出
		public void ShowBackground()
		{
			this.backgroundController.gameObject.SetActive(true);
			// Handlers are added with +=, so each call adds another subscription to the background
			// callbacks.
			this.backgroundController.EndAnimation += ShowPointResult;
			this.backgroundController.StartBgm += this.StartBgm;
			StartCoroutine(backgroundController.StartAnimationRouint());
		}
		
		/// <summary>
		/// 遷移元の背景をスクリーンショットしたテクスチャを設定
		/// </summary>
		/// <param name="screenShot"></param>
		public void SetFormerSceneScreenShot(Texture2D screenShot)
		{
			this.isWarFieldScreenShotTextureSet = true;
			this.warFieldScreenShotTexture = screenShot;
		}
		
		#endregion
		
		#region private method
		//ポイント演出開始
		private void ShowPointResult()
		{
			// Each chain loot entry is wrapped into a UserLootDataEntry; only the list's count is
			// used here.
			this.pointResultController.gameObject.SetActive(true);
			//獲得報酬一覧を取得
			var warFieldChainLootData = Dao.GetInstance<UserWarFieldChainLootData>();
			var droppedUserLootDataList = new System.Collections.Generic.List<UserLootDataEntry>();
			warFieldChainLootData.Entries<UserWarFieldChainLootDataEntry>().ForEach(chainLootData => {
				droppedUserLootDataList.Add(new UserLootDataEntry(chainLootData));
			});
			// 時間切れ
			if(this.status == ChallengeWarFieldStatus.TimeOver)
			{
				// FinishResult waits for the alert's confirm tap rather than the end of the point
				// animation.
				this.pointResultController.EndAnimation += this.alertController.StartAnimation;
				this.alertController.ConfirmButtonTap += this.FinishResult;
			}
			else if(this.status == ChallengeWarFieldStatus.Close)
			{
				// レイド終了後
				if(droppedUserLootDataList.Count == 0 || resultType == UserWarFieldChainDataEntry.ResultType.LOSE)
				{
					this.pointResultController.EndAnimation += this.alertController.StartAnimation;
					this.alertController.ConfirmButtonTap += this.FinishResult;
				}
				else
				{
					this.pointResultController.EndAnimation += this.ShowOpenLoot;
				}
				
			}
			// 戦場中
			else
			{
				// 獲得報酬なし
				if(droppedUserLootDataList.Count == 0 || resultType == UserWarFieldChainDataEntry.ResultType.LOSE)
				{
					this.pointResultController.EndAnimation += this.FinishResult;
				}
				else
				{
					this.pointResultController.EndAnimation += this.ShowOpenLoot;
				}
				
			}
			this.pointResultController.StartAnimation();
		}

		//獲得報酬演出開始
		private void ShowOpenLoot()
		{
			this.lootsOpenController.gameObject.SetActive(true);
			// Only Close adds the alert after the loot opening; Open finishes right away. TimeOver
			// never subscribes ShowOpenLoot, so it does not reach here.
			if(this.status == ChallengeWarFieldStatus.Close)
			{
				this.lootsOpenController.EndAnimation += this.alertController.StartAnimation;
				this.alertController.ConfirmButtonTap += this.FinishResult;
			}
			else
			{
				this.lootsOpenController.EndAnimation += this.FinishResult;
			}
			this.lootsOpenController.StartAnimation();
		}
		
		/// <summary>
		/// リザルト画面終了 
		/// </summary>
		private void FinishResult()
		{
			this.StartCoroutine(FinishResultRoutine());
		}
		
		/// <summary>
		/// リザルト画面終了 
		/// </summary>
		private IEnumerator FinishResultRoutine()
		{
			// アニメーション終了まで待つ
			int waitCount = 1;
			
			// The counter starts at 1 because exactly one transition is awaited and its callback
			// lowers it to 0.
			this.transition.AllOut(() =>
			{
				waitCount--;
			});
			
			while(waitCount > 0)
			{
				yield return null;
			}
			
			// Finalization runs only after the all-out transition ends, followed by a one-second
			// pause before the panels are hidden.
			this.FinalizeWarField();
			
			yield return new WaitForSeconds(1.0f);
			// リザルト画面終了のタイミングでクエスト終了処理を呼び出す	
			
			this.pointResultController.gameObject.SetActive(false);
			this.lootsOpenController.gameObject.SetActive(false);
			this.backgroundController.gameObject.SetActive(false);
			
			this.EndBgm();
			
			this.onCompleteFinalizeWarField();
			
			// The whole result object is destroyed, so the controller cannot be reused afterwards.
			Destroy(this.gameObject);
			yield break;
		}
		
		private void FinalizeWarField()
		{
			var isOpened = this.status == ChallengeWarFieldStatus.Open;
			// Any result other than LOSE counts as a win, unless the status is TimeOver.
			var isWin    = this.resultType != UserWarFieldChainDataEntry.ResultType.LOSE && this.status != ChallengeWarFieldStatus.TimeOver;
			// The finalizer exists only for this call: it is added, executed, its result log is
			// sent, and it is destroyed.
			var finalizer = this.gameObject.AddComponent<WarFieldChainFinalizer>();
			finalizer.Execute(isOpened, isWin);
			var log = finalizer.ResultLog;
			log.Send();
			GameObject.Destroy(finalizer);
			
			if(HeapManager.IsDirtyDaoExists)
				HeapManager.UpdateDirtyDao(false, null, true);
		}
		
		private void StartBgm()
		{
			// Starts at most one track until EndBgm clears the handle. WIN plays the win BGM and
			// any other result plays the lose BGM.
			if(this.resultBgm == null)
			{
				if(this.resultType == UserWarFieldChainDataEntry.ResultType.WIN)
				{
					this.resultBgm = DeALAudio.Instance.Play("WarFieldResultWinBGM", "BGM");
				}
				else
				{
					this.resultBgm = DeALAudio.Instance.Play("WarFieldResultLoseBGM", "BGM");
				}
			}
		}
		
		private void EndBgm()
		{
			// Stopping and clearing the handle lets a later StartBgm play a track again.
			if( null != this.resultBgm )
			{
				this.resultBgm.Stop();
				this.resultBgm = null;
			}
		}
		#endregion

		#endregion
	}
}
