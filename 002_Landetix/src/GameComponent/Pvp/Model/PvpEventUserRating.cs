/*
 * Sends a finished battle's outcome to the server and stores the returned rating, grade and
 * opponent figures in the user's event models. The Last* values are snapshotted first, so the
 * properties expose both the pre-battle and the post-battle rating.
 */
using System;
using System.Collections;
using Landetix.Events.Common.UserEventData;
using Landetix.Events.Common.UserEventResultData;
using Landetix.Library.Boumaru.Transaction;
using TeldaRel.Transaction;
using TeldaRel;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpEventUserRating : GameBehaviour, IPvpUserRating
	{
		private PvpUserEventSchemeDataModel userEventSchemeDataModel;
		private PvpUserEventResultSchemeDataModel userEventResultSchemeDataModel;
		private TransactionCommunication transactionCommunication;
		
		#region IPvpUserRating implementation
		
		public void Initialize(PvpUserEventSchemeDataModel userEventSchemeDataModel, PvpUserEventResultSchemeDataModel  userEventResultSchemeDataModel, TransactionCommunication txComm)
		{
			this.userEventSchemeDataModel = userEventSchemeDataModel;
			this.userEventResultSchemeDataModel = userEventResultSchemeDataModel;
			this.transactionCommunication = txComm;
		}
		
		public void FinishBattle(bool didUserWin, IPvpOpponent opponent, int battleCount, int consumedBattlePower, Action<bool> callback)
		{
			Debug.Log("PvpEventUserRating.FinishBattle");
			StartCoroutine(FinishBattleRoutine(didUserWin, opponent, battleCount, consumedBattlePower, callback));
		}
		
		/// <summary>
		/// callback may be null. Nothing here saves the models; the changes stay dirty until a
		/// later UpdateDirtyDao.
		/// </summary>
		public IEnumerator FinishBattleRoutine(bool didUserWin, IPvpOpponent opponent, int battleCount, int consumedBattlePower, Action<bool> callback)
		{
			// Captured before the post, so after the battle the Last* properties hold the
			// pre-battle values.
			this.userEventResultSchemeDataModel.LastInternalRating = this.userEventResultSchemeDataModel.InternalRating;
			this.userEventResultSchemeDataModel.LastRating = this.userEventResultSchemeDataModel.Rating;
			this.userEventResultSchemeDataModel.LastRatingGrade = this.userEventResultSchemeDataModel.RatingGrade;
			
			var eventID = this.userEventResultSchemeDataModel.EventID;
			
			bool useSakasho = TransactionSetting.UseSakasho;
			if (useSakasho)
			{
				BoumaruPostEventBattleRatingTransaction postEventBattleRatingTransaction = null;
				TransactionJob postEventBattleRatingTransactionJob = null;
				
				// Resends the post after a TransactionJobNetworkError. A success or any other
				// error leaves the loop, and the returned PvpRating then decides the result.
				while (true)
				{
					bool runJob = false;
					
					if (postEventBattleRatingTransactionJob != null)
					{
						if (postEventBattleRatingTransactionJob.IsSuccess)
						{
							break;
						}
						else if (postEventBattleRatingTransactionJob.IsDone)
						{
							var error = postEventBattleRatingTransactionJob.ErrorObj as TransactionJobError;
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
						// The rating the opponent had when listed is sent along with their current
						// internal rating.
						postEventBattleRatingTransaction = new BoumaruPostEventBattleRatingTransaction(eventID, opponent.OwnerInternalRatingAtListing, opponent.InternalRating, opponent.UserID, didUserWin, consumedBattlePower, battleCount, null);
						postEventBattleRatingTransactionJob = new TransactionJob(postEventBattleRatingTransaction, "BoumaruPostEventBattleRatingTransaction", transactionCommunication, null);
						JobManager.Run(postEventBattleRatingTransactionJob);
					}
					
					yield return null;
				}
				
				var pvpRating = postEventBattleRatingTransaction.PvpRating;
				// On a null rating the callback gets false and FirstBattleAt is left unset, even
				// for the first battle.
				if (pvpRating == null)
				{
					if (callback != null)
					{
						callback(false);
					}
					yield break;
				}
				
				Debug.Log("pvpRating: " + pvpRating);
				this.userEventResultSchemeDataModel.InternalRating = pvpRating.InternalRating;
				this.userEventResultSchemeDataModel.Rating = pvpRating.Rating;
				this.userEventResultSchemeDataModel.RatingGrade = pvpRating.RatingGrade;
				this.userEventSchemeDataModel.LastOpponentInternalRatingAfterBattle = pvpRating.OpponentInternalRating;
				this.userEventSchemeDataModel.LastOpponentRatingDiff = pvpRating.OpponentDeltaRating;
				// A missing display maximum is stored as 3000.
				this.userEventSchemeDataModel.LastDispMaximumRatingAfterBattle = pvpRating.DispMaximumRating ?? 3000;
			}
			
			// battleCount is supplied by the caller; only a value of exactly 1 stamps the
			// first-battle time. This happens even when the server post is skipped.
			if (battleCount == 1)
			{
				this.userEventSchemeDataModel.FirstBattleAt = DateUtil.UnixTime() / 1000; // UnixTime()はミリ秒なので秒に変換
			}
			
			if (callback != null)
			{
				callback(true);
			}
		}
		
		#endregion
		
		
		#region IPvpUserRating implementation
		
		/// <summary>
		/// These read straight from the result model, so they reflect whatever FinishBattle or the
		/// initializer last stored.
		/// </summary>
		public int InternalValue
		{
			get
			{
				return this.userEventResultSchemeDataModel.InternalRating;
			}
		}
		
		public int Value
		{
			get
			{
				return this.userEventResultSchemeDataModel.Rating;
			}
		}
		
		public string ValueGrade
		{
			get
			{
				return this.userEventResultSchemeDataModel.RatingGrade;
			}
		}

		public int LastInternalValue
		{
			get
			{
				return this.userEventResultSchemeDataModel.LastInternalRating;
			}
		}

		public int LastValue
		{
			get
			{
				return this.userEventResultSchemeDataModel.LastRating;
			}
		}
		
		public string LastValueGrade
		{
			get
			{
				return this.userEventResultSchemeDataModel.LastRatingGrade;
			}
		}
		#endregion
	}
}
