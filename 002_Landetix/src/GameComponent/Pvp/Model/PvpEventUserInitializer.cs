/*
 * Runs the per-visit setup for a user in a PvP event. For a new user it steps through fetching the
 * rating, building the opponent list and waiting for the caller's confirmation. It records each
 * step in InitState and saves it, so an interrupted run resumes at the step it stopped on. For a
 * user already initialized and not mid-battle, it refreshes the rating and rebuilds opponents only
 * when they expired, the grade changed or none are valid. Initialize must be called before
 * Process.
 */
using System;
using Landetix.Dao.PlayerData;
using System.Collections;
using System.Collections.Generic;
using Landetix.Events.Common.UserEventData;
using Landetix.Events.Common.UserEventResultData;
using TeldaRel.Transaction;
using TeldaRel;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpEventUserInitializer : GameBehaviour
	{
		private int eventID;
		/// <summary>
		/// These models are shared with the caller and mutated in place; saves go through
		/// HeapManager.UpdateDirtyDao rather than through this class.
		/// </summary>
		private PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel;
		private PvpUserEventResultSchemeDataModel  pvpUserEventResultSchemeDataModel;
		private IPvpOpponentCollection pvpOpponentCollection;
		private IPvpUserStatus pvpUserStatus;
		private TransactionCommunication transactionCommunication;

		public void Initialize (int eventID,
		                        PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel,
		                        PvpUserEventResultSchemeDataModel  pvpUserEventResultSchemeDataModel,
		                        IPvpOpponentCollection pvpOpponentCollection,
		                        IPvpUserStatus pvpUserStatus,
		                        TransactionCommunication txComm)
		{
			this.eventID = eventID;
			this.pvpUserEventSchemeDataModel = pvpUserEventSchemeDataModel;
			this.pvpUserEventResultSchemeDataModel = pvpUserEventResultSchemeDataModel;
			this.pvpOpponentCollection = pvpOpponentCollection;
			this.pvpUserStatus = pvpUserStatus;
			this.transactionCommunication = txComm;
			// Takes the collection's list reference at Initialize time; later replacements of that
			// property on the collection are not seen here.
			this.userBlackListEntryList = pvpOpponentCollection.UserBlackListEntryList;
			
			this.IsOpponentsUpdated = false;
			this.IsOpponentsExpired = false;
			this.IsRatingGradeChanged = false;
		}
		
		/// <summary>
		/// onInitialized is handed a continuation, and the routine stalls until the caller invokes
		/// it. onFinished receives the overall success flag.
		/// </summary>
		public void Process(Action<Action> onInitialized, Action<bool> onFinished)
		{
			StartCoroutine(ProcessRoutine(onInitialized, onFinished));
		}
		
		public IEnumerator ProcessRoutine(Action<Action> onInitialized, Action<bool> onFinished)
		{
			// Flags are cleared at the start of each run, so they describe only the latest Process
			// call.
			this.IsOpponentsUpdated = false;
			this.IsOpponentsExpired = false;
			this.IsRatingGradeChanged = false;
			
			// An already-initialized user takes this branch and never reaches the step sequence
			// below.
			if (this.pvpUserEventSchemeDataModel.UserState != PvpUserEventSchemeDataModel.UserStateType.Null)
			{
				Debug.Log("UserState not Null");
				// A battle in progress ends the run at once with success, without counting a visit
				// or touching the rating.
				if (this.pvpUserEventSchemeDataModel.BattleState != PvpUserEventSchemeDataModel.BattleStateType.Null)
				{
					onFinished(true);
					yield break;
				}
				
				this.pvpUserEventSchemeDataModel.VisitCount++;
				this.pvpUserEventSchemeDataModel.LastVisitAt = DateUtil.UnixTime();
				bool succeeded = false;
				{
					// The callback clears waiting, and the loop yields one frame at a time until
					// it does.
					bool waiting = true;
					this.ProcessRating((result) => {
						waiting = false;
						succeeded = result;
					});
					while(waiting) yield return null;
				}
				// Here a rating failure is only logged; the branch continues with the stored
				// values.
				if (!succeeded)
				{
					Debug.LogWarning("ProcessRating failed.");
				}
				
				this.IsRatingGradeChanged = false;
				// ProcessRatingRoutine copies the pre-fetch grade into LastRatingGrade, so this
				// compares the grade before and after the fetch; a null on either side counts as
				// unchanged.
				if (this.pvpUserEventResultSchemeDataModel.LastRatingGrade != null
				    && this.pvpUserEventResultSchemeDataModel.RatingGrade != null
				    && this.pvpUserEventResultSchemeDataModel.LastRatingGrade != this.pvpUserEventResultSchemeDataModel.RatingGrade)
				{
					IsRatingGradeChanged = true;
				}
				
				this.IsOpponentsExpired = this.pvpOpponentCollection.IsExpired;
				// Opponents are rebuilt only after a successful rating fetch; a failed fetch
				// leaves the current list alone and reports false.
				if (succeeded)
				{
					if (this.IsOpponentsExpired
					    || this.IsRatingGradeChanged
					    || !this.pvpOpponentCollection.HasValidOpponents())
					{
						bool waiting = true;
						this.ProcessOpponents((result) =>
						{
							waiting = false;
							succeeded = result;
						});
						while(waiting) yield return null;
						if (!succeeded)
						{
							Debug.LogWarning("ProcessOpponents failed.");
						}
					}
				}
				
				// The step routines advance InitState to Rating or Opponents; it is put back to
				// Null so an initialized user carries no step marker.
				this.pvpUserEventSchemeDataModel.InitState = PvpUserEventSchemeDataModel.InitStateType.Null;
				onFinished(succeeded);
				yield break;
			}
			
			// New-user path: the visit is counted before any step runs, including on a resumed
			// attempt.
			this.pvpUserEventSchemeDataModel.VisitCount++;
			this.pvpUserEventSchemeDataModel.LastVisitAt = DateUtil.UnixTime();
			
			// Each step runs only when InitState holds the previous step's marker. A fresh run
			// goes Null, then Rating, then Opponents, then Null. After a crash with Rating saved,
			// the run skips straight to opponents.
			if (this.pvpUserEventSchemeDataModel.InitState == PvpUserEventSchemeDataModel.InitStateType.Null)
			{
				bool waiting = true;
				bool succeeded = false;
				this.ProcessRating((result) =>
				{
					waiting = false;
					succeeded = result;
				});
				while(waiting) yield return null;
				// Unlike the initialized branch, a failure here aborts the run and leaves
				// InitState at its last saved step.
				if (!succeeded)
				{
					Debug.LogWarning("ProcessRating failed.");
					onFinished(false);
					yield break;
				}
				// Records the internal rating as it stood when the user entered the event.
				this.pvpUserEventSchemeDataModel.InitialRating = this.pvpUserEventResultSchemeDataModel.InternalRating;
			}
			
			if (pvpUserEventSchemeDataModel.InitState == PvpUserEventSchemeDataModel.InitStateType.Rating)
			{
				bool waiting = true;
				bool succeeded = false;
				this.ProcessOpponents((result) =>
				{
					waiting = false;
					succeeded = result;
				});
				while(waiting) yield return null;
				if (!succeeded)
				{
					Debug.LogWarning("ProcessOpponents failed.");
					onFinished(false);
					yield break;
				}
			}
			
			if (pvpUserEventSchemeDataModel.InitState == PvpUserEventSchemeDataModel.InitStateType.Opponents)
			{
				bool waiting = true;
				onInitialized(() => {
					waiting = false;
				});
				while(waiting) yield return null;
			}
			
			// The user is marked Initialized only after all steps; onFinished reports whether this
			// final save succeeded.
			this.pvpUserEventSchemeDataModel.InitState = PvpUserEventSchemeDataModel.InitStateType.Null;
			this.pvpUserEventSchemeDataModel.UserState = PvpUserEventSchemeDataModel.UserStateType.Initialized;
			
			IWaitObject waitObject = HeapManager.UpdateDirtyDao();
			while(!waitObject.IsDone) yield return null;
			
			onFinished(waitObject.IsSuccess);
		}
		
		private void ProcessRating(Action<bool> callback)
		{
			StartCoroutine(this.ProcessRatingRoutine(callback));
		}
		
		private IEnumerator ProcessRatingRoutine(Action<bool> callback)
		{
			// The current values become the Last* values before any fetch, so callers can compare
			// old and new.
			this.pvpUserEventResultSchemeDataModel.LastInternalRating = this.pvpUserEventResultSchemeDataModel.InternalRating;
			this.pvpUserEventResultSchemeDataModel.LastRating = this.pvpUserEventResultSchemeDataModel.Rating;
			this.pvpUserEventResultSchemeDataModel.LastRatingGrade = this.pvpUserEventResultSchemeDataModel.RatingGrade;
			
			// When this setting is false nothing is fetched, and the Last* values end up equal to
			// the current ones.
			if (TransactionSetting.UseSakasho)
			{
				Landetix.Library.Boumaru.Transaction.BoumaruGetEventBattleRatingTransaction getEventBattleRatingTransaction = null;
				TransactionJob getEventBattleRatingTransactionJob = null;
				
				// Retries only on TransactionJobNetworkError. A success or any other failure ends
				// the loop, and each pass yields one frame while the job is running.
				while (true)
				{
					bool runJob = false;
					
					if (getEventBattleRatingTransactionJob != null)
					{
						if (getEventBattleRatingTransactionJob.IsSuccess)
						{
							break;
						}
						else if (getEventBattleRatingTransactionJob.IsDone)
						{
							var error = getEventBattleRatingTransactionJob.ErrorObj as TransactionJobError;
							if (error != null && error.TransactionJobErrorType == TransactionJobErrorType.TransactionJobNetworkError)
							{
								runJob = true;
							}
							else
							{
								break;
							}
						}
					}
					else
					{
						runJob = true;
					}
					
					if (runJob)
					{
						// A fresh transaction is built on each attempt, so the PvpRating read
						// after the loop comes from the last attempt.
						getEventBattleRatingTransaction = new Landetix.Library.Boumaru.Transaction.BoumaruGetEventBattleRatingTransaction(this.eventID, null);
						getEventBattleRatingTransactionJob = new TransactionJob(getEventBattleRatingTransaction, "BoumaruGetEventBattleRatingTransaction", transactionCommunication, null);
						JobManager.Run(getEventBattleRatingTransactionJob);
					}
					
					yield return null;
				}
				
				// The loop also exits on a non-network error, so a null rating here covers both
				// failure and an empty response.
				var pvpRating = getEventBattleRatingTransaction.PvpRating;
				if (pvpRating == null)
				{
					callback(false);
					yield break;
				}
				
				Debug.Log("pvpRating: " + pvpRating);
				this.pvpUserEventResultSchemeDataModel.InternalRating = pvpRating.InternalRating;
				this.pvpUserEventResultSchemeDataModel.Rating = pvpRating.Rating;
				this.pvpUserEventResultSchemeDataModel.RatingGrade = pvpRating.RatingGrade;
			}
			
			// Marks the rating step done in both settings, then persists it so a resumed run skips
			// this step.
			this.pvpUserEventSchemeDataModel.InitState = PvpUserEventSchemeDataModel.InitStateType.Rating;
			
			IWaitObject waitObject = HeapManager.UpdateDirtyDao();
			while(!waitObject.IsDone) yield return null;
			
			callback(waitObject.IsSuccess);
		}
		
		private void ProcessOpponents(Action<bool> callback)
		{
			StartCoroutine(this.ProcessOpponentsRoutine(callback));
		}
		
		private IEnumerator ProcessOpponentsRoutine(Action<bool> callback)
		{
			bool waiting = true;
			// Reset reports completion through the callback; the count check below is what decides
			// success.
			this.pvpOpponentCollection.Reset(this.pvpUserStatus,
			                                () => {
				waiting = false;
			});
			while(waiting) yield return null;
			
			// An empty opponent list fails the step without advancing InitState, so the next run
			// retries it.
			if (this.pvpOpponentCollection.Opponents.Count == 0)
			{
				callback(false);
				yield break;
			}
			
			this.pvpUserEventSchemeDataModel.InitState = PvpUserEventSchemeDataModel.InitStateType.Opponents;
			
			IWaitObject waitObject = HeapManager.UpdateDirtyDao();
			while(!waitObject.IsDone) yield return null;
			// Set once the save finishes, even when that save failed.
			this.IsOpponentsUpdated = true;
			
			callback(waitObject.IsSuccess);
		}
		
		public bool IsOpponentsUpdated
		{
			get;
			private set;
		}
		
		public bool IsOpponentsExpired
		{
			get;
			private set;
		}
		
		public bool IsRatingGradeChanged
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Holds the list reference taken in Initialize; it is not refreshed by Process.
		/// </summary>
		public List<UserBlackListDataEntry> userBlackListEntryList {
			get;
			private set;
		}
	}
}
