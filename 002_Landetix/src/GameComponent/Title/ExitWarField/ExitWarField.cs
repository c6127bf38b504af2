/*
 * Decides, before returning to the title, whether the player is still in a war field, and leaves
 * it on request. Process resets state, starts waiting for OnGetMasterDone so it can raise
 * GetMasterDone, and caches the first session and chain entries. It then reports through
 * CurrentWarFieldDetected whether either exists. Exit starts ExitRoutine, which wipes the local
 * war field data and then either finalizes the session through a Purchase component or flushes
 * dirty data, reporting the outcome through AfterExit.
 */
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.Dao;
using Landetix.Library;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.Title.ExitWarField {
/// <summary>
/// タイトルに戻る前に、戦場にいたらその戦場をクリアにするか考えます。
/// </summary>
public class ExitWarField : GameBehaviour {
	/// <summary>
	/// Event thrown when getting master is done.
	/// </summary>
	public event System.Action GetMasterDone = () => {};
	/// <summary>
	/// Event thrown when current war field is detected
	/// </summary>
	public event System.Action<bool> CurrentWarFieldDetected = i => {};
	/// <summary>
	/// Event thrown after the exit process
	/// </summary>
	public event System.Action<bool, UserWarFieldSessionDataEntry> AfterExit = (_1, _2) => {};

	/// <summary>
	/// Cached by Process and cleared at the end of ExitRoutine; Exit works only while at least one
	/// of these is set.
	/// </summary>
	UserWarFieldSessionDataEntry userWarFieldSessionData;
	UserWarFieldChainDataEntry userWarFieldChainData;

	bool isExiting = false;
	/// <summary>
	/// Set by OnGetMasterDone; WaitGetMasterDoneRoutine polls it each frame and raises
	/// GetMasterDone once it is true.
	/// </summary>
	bool isGetMasterDone = false;

	/// <summary>
	/// Process for exiting.
	/// </summary>
	public void Process() {
		this.isExiting = false;
		this.isGetMasterDone = false;

		StartCoroutine( WaitGetMasterDoneRoutine() );
		
		this.userWarFieldSessionData = GetUserWarFieldSessesionData();
		this.userWarFieldChainData = GetUserWarFieldChainData();
		var isCurrentWarField = ( this.userWarFieldSessionData != null || this.userWarFieldChainData != null );

		CurrentWarFieldDetected.Invoke( isCurrentWarField );
	}

	/// <summary>
	/// Raises the get master done event.
	/// </summary>
	public void OnGetMasterDone() {
		this.isGetMasterDone = true;
	}

	/// <summary>
	/// Exit the current war field.
	/// </summary>
	public bool Exit() {
		// Returns false when nothing is cached or an exit is already running; it returns true only
		// when ExitRoutine has been started.
		if ( this.userWarFieldSessionData == null && this.userWarFieldChainData == null ) return false;
		if ( this.isExiting ) return false;

		StartCoroutine( ExitRoutine() );

		return true;
	}
	
	IEnumerator ExitRoutine() {
		this.isExiting = true;

		#region Remove local datas
		
		// Local state is removed first, whatever finalization later does. This covers the current
		// ID, all session, loot and pre-lot entries, and all chain, chain setting, score and loot
		// entries.
		HeapManager.Remove( "WarField.CurrentWarFieldID" );
		
		var userWarFieldSessionDataDao = ( UserWarFieldSessionData ) HeapManager.Get( typeof( UserWarFieldSessionData ).ToString() );
		if ( userWarFieldSessionDataDao != null ) {
			userWarFieldSessionDataDao.RemoveMatchedEntries<UserWarFieldSessionDataEntry>( delegate ( UserWarFieldSessionDataEntry entry ) {
				return true;
			} );
		}

		var userLootDataDao = ( UserLootData ) HeapManager.Get( typeof( UserLootData ).ToString() );
		if ( userLootDataDao != null ) {
			userLootDataDao.RemoveMatchedEntries<UserLootDataEntry>( delegate ( UserLootDataEntry entry ) {
				return true;
			} );
		}

		var userWarFieldEventPreLotDataDao = ( UserWarFieldEventPreLotData ) HeapManager.Get( typeof( UserWarFieldEventPreLotData ).ToString() );
		if ( userWarFieldEventPreLotDataDao != null ) {
			userWarFieldEventPreLotDataDao.RemoveMatchedEntries<UserWarFieldEventPreLotDataEntry>( delegate ( UserWarFieldEventPreLotDataEntry entry ) {
				return true;
			} );
		}
		
		var userWarFieldChainData = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>();
		if ( userWarFieldChainData != null ) {
			userWarFieldChainData.RemoveAllEntries<UserWarFieldChainDataEntry>();
		}
		
		var userWarFieldChainSettingData = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainSettingData>();
		if ( userWarFieldChainSettingData != null ) {
			userWarFieldChainSettingData.RemoveAllEntries<UserWarFieldChainSettingDataEntry>();
		}
		
		var userWarFieldChainScoreData = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainScoreData>();
		if ( userWarFieldChainScoreData != null ) {
			userWarFieldChainScoreData.RemoveAllEntries<UserWarFieldChainScoreDataEntry>();
		}

		var userWarFieldChainLootData = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainLootData>();
		if ( userWarFieldChainLootData != null ) {
			userWarFieldChainLootData.RemoveAllEntries<UserWarFieldChainLootDataEntry>();
		}

		#endregion

		if ( this.userWarFieldSessionData != null ) {
			var originalResultType = this.userWarFieldSessionData.Result;

			// The result is switched to ExitFromWarFiled before the logs are sent, so both logs
			// carry the exit result even if finalization then fails.
			this.userWarFieldSessionData.Result = UserWarFieldSessionDataEntry.ResultType.ExitFromWarFiled;

			HadoopLogs.QuestUseItemLog.Send( this.userWarFieldSessionData );
			HadoopLogs.QuestEndLog.Send( this.userWarFieldSessionData );

			var purchase = gameObject.AddComponent<Purchase>();

			var isFinalizingPurchase = true;
			var isFinalizingPurchaseSuccess = false;
			purchase.Initialize();
			purchase.FinalizePurchase( this.userWarFieldSessionData, () => {
				isFinalizingPurchase = false;
				isFinalizingPurchaseSuccess = true;
			}, () => {
				isFinalizingPurchase = false;
				isFinalizingPurchaseSuccess = false;
			} );

			while ( isFinalizingPurchase ) {
				yield return null;
			}

			// On failure the entry gets its original result back before AfterExit receives it with
			// false.
			if ( !isFinalizingPurchaseSuccess ) {
				this.userWarFieldSessionData.Result = originalResultType;
			}

			AfterExit.Invoke( isFinalizingPurchaseSuccess, this.userWarFieldSessionData );
		}
		else {
			// With only chain data, no purchase is finalized. Pending dirty data is written with
			// cleanup, and the exit is reported as successful with no session.
			if ( HeapManager.IsDirtyDaoExists ) {
				HeapManager.UpdateDirtyDao( withCleanup: true );
			}

			AfterExit.Invoke( true, null );
		}

		// Cleared on success and failure alike, so a later Exit returns false until Process runs
		// again.
		this.userWarFieldSessionData = null;
		this.userWarFieldChainData   = null;
		this.isExiting               = false;
	}

	UserWarFieldSessionDataEntry GetUserWarFieldSessesionData() {
		var userWarFieldSessionDataDao = ( UserWarFieldSessionData ) HeapManager.Get( typeof( UserWarFieldSessionData ).ToString() );
		var userWarFieldSessionDataEntries = userWarFieldSessionDataDao != null ? userWarFieldSessionDataDao.Entries<UserWarFieldSessionDataEntry>() : null;
		if ( userWarFieldSessionDataEntries == null || userWarFieldSessionDataEntries.Count == 0 ) return null;

		var userWarFieldSessionData = userWarFieldSessionDataEntries[0];
		
		// For war field 100101, the session counts as current only when that war field is cleared
		// and the ReturnToWorldMapFromWarField tutorial step is done; otherwise null is returned
		// as if no session existed. Any other ID returns the first entry unchanged.
		if ( userWarFieldSessionData.WarFieldID == 100101u ) {
			var userWarFieldBuilder = new Model.WarField.UserWarFieldBuilder();
			var userWarFieldModel = userWarFieldBuilder.BuildByWarFieldID( userWarFieldSessionData.WarFieldID );
			
			if ( !userWarFieldModel.IsCleared ) {
				userWarFieldSessionData = null;
			}

			if ( userWarFieldSessionData != null && !Tutorial.TutorialDirector.Instance.IsCleared( Tutorial.TutorialID.ReturnToWorldMapFromWarField ) ) {
				userWarFieldSessionData = null;
			}
		}

		return userWarFieldSessionData;
	}

	UserWarFieldChainDataEntry GetUserWarFieldChainData() {
		var userWarFieldChainDataDao = ( UserWarFieldChainData ) HeapManager.Get( typeof( UserWarFieldChainData ).ToString() );
		var userWarFieldChainDataEntries = userWarFieldChainDataDao != null ? userWarFieldChainDataDao.Entries<UserWarFieldChainDataEntry>() : null;
		if ( userWarFieldChainDataEntries == null || userWarFieldChainDataEntries.Count == 0 ) return null;

		var userWarFieldChainData = userWarFieldChainDataEntries[0];

		return userWarFieldChainData;
	}

	/// <summary>
	/// Started by Process, which also resets the flag, so an OnGetMasterDone call made before
	/// Process is lost and GetMasterDone waits for the next call.
	/// </summary>
	IEnumerator WaitGetMasterDoneRoutine() {
		while ( !this.isGetMasterDone ) yield return null;

		GetMasterDone.Invoke();
	}
}
}
