/*
 * Keeps the list of PvP event opponents for one event, restoring them from the event's saved
 * dictionaries on Initialize and replacing them through a coroutine on Reset. Initialize must run
 * first, because it stores the event and result data models and adds the opponent finder that
 * Reset uses. Reset clears the current opponent objects and waits for the finder. It then waits
 * for a builder component to create the new opponent objects. Last, it writes the result back into
 * the event data model with a new update time and layout pattern.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;
using Landetix.Events.Common.UserEventData;
using Landetix.Events.Common.UserEventResultData;
using Landetix.Model.Pvp;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpEventOpponentCollection : GameBehaviour, IPvpOpponentCollection
	{
		/// <summary>
		/// Returns a new list each time, so callers that add or remove entries leave the stored
		/// opponents unchanged.
		/// </summary>
		public List<IPvpOpponent> Opponents {
			get {
				return new List<IPvpOpponent>(this.opponents);
			}
		}

		public int OpponentLayoutPattern {
			get {
				return this.userEventSchemeDataModel.OpponentLayoutPattern;
			}
		}

		/// <summary>
		/// True once the current time reaches ExpiresAt, not only after it: if ExpiresAt is 5000, a
		/// current time of 5000 already counts as expired.
		/// </summary>
		public bool IsExpired {
			get {
				return this.ExpiresAt <= DateUtil.UnixTime();
			}
		}

		/// <summary>
		/// Based on the time stored by the last Reset that found opponents, so a Reset that finds
		/// none leaves that time alone and does not extend it.
		/// </summary>
		public long ExpiresAt {
			get {
				return this.userEventSchemeDataModel.OpponentsUpdatedAt + this.expiration;
			}
		}

		public List<UserBlackListDataEntry> UserBlackListEntryList { get; private set; }

		/// <summary>
		/// The black list is read before the finder is set up because the finder is initialized
		/// with it. Opponents come only from saved dictionaries; with none saved, the list ends up
		/// empty rather than null.
		/// </summary>
		public void Initialize(PvpUserEventSchemeDataModel userEventSchemeDataModel, PvpUserEventResultSchemeDataModel userEventResultSchemeDataModel, TeldaRel.Transaction.TransactionCommunication txComm)
		{
			this.userEventSchemeDataModel = userEventSchemeDataModel;
			this.userEventResultSchemeDataModel = userEventResultSchemeDataModel;

			UserBlackListEntryList = this.BlackListUserDataInitialize();

			this.opponentFinder = gameObject.AddComponent<PvpOpponentFinder>();
			this.opponentFinder.Initialize(userEventSchemeDataModel.EventID, txComm, UserBlackListEntryList);

			List<IPvpOpponent> opponents = new List<IPvpOpponent>();
			List<Dictionary<string, object>> opponentDicts = this.userEventSchemeDataModel.Opponents;
			if (opponentDicts != null && (0 < opponentDicts.Count))
			{
				PvpEventOpponentsBuilder opponentBuilder = gameObject.AddComponent<PvpEventOpponentsBuilder>();
				opponentBuilder.Initialize(this.userEventSchemeDataModel.EventID);
				// The builder is a temporary component on this object and is destroyed once its
				// objects are built; a null result counts as no opponents.
				List<GameObject> opponentGOs = opponentBuilder.BuildOpponents(this.gameObject, this.userEventSchemeDataModel, this.userEventResultSchemeDataModel);

				if (opponentGOs == null)
				{
					opponentGOs = new List<GameObject>();
				}

				opponentGOs.ForEach((opponentGO) => {
					// Objects without an IPvpOpponent component are skipped, so the list can be
					// shorter than the saved data.
					object opponentComponent = opponentGO.GetComponent(typeof(IPvpOpponent));
					IPvpOpponent opponent = opponentComponent as IPvpOpponent;
					if (opponent != null)
					{
						opponents.Add(opponent);
					}

					return;
				});

				UnityEngine.Object.Destroy(opponentBuilder);
			}

			this.opponents = opponents;
			return;
		}

		/// <summary>
		/// Returns at once; callback runs when the coroutine ends, including when no opponents were
		/// found.
		/// </summary>
		public void Reset(IPvpUserStatus userStatus, Action callback)
		{
			base.StartCoroutine(this.ResetRoutine(userStatus, callback));
			return;
		}

		/// <summary>
		/// Valid only when exactly PvpOpponentFinder.ValidOpponentCount opponents exist and each
		/// has at least one character in its unit; a null list counts as zero opponents.
		/// </summary>
		public bool HasValidOpponents()
		{
			if ((opponents == null) || (opponents.Count != PvpOpponentFinder.ValidOpponentCount))
			{
				Debug.Log("Opponents not valid. Opponents count: " + (opponents == null ? 0 : opponents.Count));
				return false;
			}

			IPvpOpponent opponent = opponents.Find((IPvpOpponent o) => {
				return (o.Unit.Characters.Count == 0);
			});

			if (opponent != null)
			{
				Debug.Log("Opponents not valid. Opponent has no character exists. UserID: " + opponent.UserID);
				return false;
			}
			return true;
		}

		private System.Collections.IEnumerator ResetRoutine(IPvpUserStatus userStatus, Action callback)
		{
			// Destroys every object in this hierarchy that carries an IPvpOpponent, so the old
			// opponents do not stay under this object next to the new ones.
			Component[] opponentComponents = this.gameObject.GetComponentsInChildren(typeof(IPvpOpponent));
			foreach (Component opponentComponent in opponentComponents)
			{
				UnityEngine.Object.Destroy(opponentComponent.gameObject);
			}

			bool findingOpponent = true;
			this.opponentFinder.FindOpponents(userStatus.ConsecutiveWinCount, userStatus.BattleCount, () => {
				findingOpponent = false;
				return;
			});
			// Polls once per frame until the finder's callback clears the flag.
			while (findingOpponent)
			{
				yield return null;
			}
			List<PvpOpponentModel> opponentModels = this.opponentFinder.OpponentModels;
			// Empty results clear the rival list and end here after calling callback.
			if ((opponentModels == null) || (opponentModels.Count == 0))
			{
				this.opponents = new List<IPvpOpponent>();
				if (callback != null)
				{
					callback();
				}
				yield break;
			}

			// The current weights are kept as the last ones before the new ones overwrite them.
			this.userEventSchemeDataModel.LastOpponentSkillGaugeWeights = this.userEventSchemeDataModel.OpponentSkillGaugeWeights;;
			this.userEventSchemeDataModel.LastPlayerSkillGaugeWeights = this.userEventSchemeDataModel.PlayerSkillGaugeWeights;;

			List<object> opponentSkillGaugeWeightObjs = new List<object>();
			// Weights come from the first found model only and are stored as dictionaries so they
			// fit the event data model.
			opponentModels[0].SkillGaugeWeights.ForEach((PvpListingDaoEntry.BattleGaugeWeightData skillGaugeWeight) => {
				opponentSkillGaugeWeightObjs.Add(skillGaugeWeight.ToDict());
			});
			this.userEventSchemeDataModel.OpponentSkillGaugeWeights = opponentSkillGaugeWeightObjs;

			List<object> playerSkillGaugeWeightObjs = new List<object>();
			opponentModels[0].OwnerSkillGaugeWeights.ForEach((PvpListingDaoEntry.BattleGaugeWeightData skillGaugeWeight) => {
				playerSkillGaugeWeightObjs.Add(skillGaugeWeight.ToDict());
			});
			this.userEventSchemeDataModel.PlayerSkillGaugeWeights = playerSkillGaugeWeightObjs;

			PvpEventOpponentsBuilder opponentBuilder = gameObject.AddComponent<PvpEventOpponentsBuilder>();
			opponentBuilder.Initialize(this.userEventSchemeDataModel.EventID);

			bool buildingOpponents = true;
			List<GameObject> opponentGOs = null;
			// This overload builds from the found models and reports its objects through the
			// callback, which is awaited by polling the same way as the finder.
			opponentBuilder.BuildOpponents(this.gameObject, opponentModels, this.userEventSchemeDataModel, this.userEventResultSchemeDataModel, userStatus, (List<GameObject> resultOpponentGOs) => {
				opponentGOs = resultOpponentGOs;
				buildingOpponents = false;
				return;
			});
			
			while (buildingOpponents)
			{
				yield return null;
			}
			UnityEngine.Object.Destroy(opponentBuilder);
			if (opponentGOs == null)
			{
				opponentGOs = new List<GameObject>();
			}

			List<IPvpOpponent> opponents = new List<IPvpOpponent>();
			opponentGOs.ForEach((opponentGO) => {
				object opponentComponent = opponentGO.GetComponent(typeof(IPvpOpponent));
				IPvpOpponent opponent = opponentComponent as IPvpOpponent;
				if (opponent != null)
				{
					opponents.Add(opponent);
				}

				return;
			});

			this.opponents = opponents;

			// update save data
			this.userEventSchemeDataModel.Opponents = this.ToSaveData();
			// The update time is set only on this path, which restarts the window that ExpiresAt
			// measures.
			this.userEventSchemeDataModel.OpponentsUpdatedAt = DateUtil.UnixTime();

			// Random.Range with int bounds excludes the upper bound, so with maxPattern 3 the
			// pattern is 1, 2 or 3.
			int opponentLayoutPattern = UnityEngine.Random.Range(1, this.maxPattern + 1);
			this.userEventSchemeDataModel.OpponentLayoutPattern = opponentLayoutPattern;

			if (callback != null)
			{
				callback();
			}

			yield break;
		}

		private List<UserBlackListDataEntry> BlackListUserDataInitialize()
		{
			UserBlackListData data = TeldaRel.Transaction.Dao.GetInstance<UserBlackListData>();
			List<UserBlackListDataEntry> entryList = data.Entries<UserBlackListDataEntry>();
			return entryList;
		}

		/// <summary>
		/// Each entry gets four keys: the opponent itself, the user name and rating components on
		/// the same object, and the unit found among its children.
		/// </summary>
		private List<Dictionary<string, object>> ToSaveData()
		{
			List<Dictionary<string, object>> opponentDicts = new List<Dictionary<string, object>>();

			this.opponents.ForEach((opponent) => {
				Dictionary<string, object> dict = new Dictionary<string, object>();

				PvpEventOpponent eventOpponent = opponent as PvpEventOpponent;
				dict["Opponent"] = eventOpponent.ToSaveData();

				PvpUserName userName = eventOpponent.GetComponent<PvpUserName>();
				dict["UserName"] = userName.ToSaveData();

				PvpEventOpponentUserRating opponentUserRating = eventOpponent.GetComponent<PvpEventOpponentUserRating>();
				dict["OpponentUserRating"] = opponentUserRating.ToSaveData();

				PvpUnit unit = eventOpponent.GetComponentInChildren<PvpUnit>();
				dict["Unit"] = unit.ToSaveData();

				opponentDicts.Add(dict);
			});

			return opponentDicts;
		}

		private PvpUserEventSchemeDataModel userEventSchemeDataModel;
		private PvpUserEventResultSchemeDataModel userEventResultSchemeDataModel;

		private PvpOpponentFinder opponentFinder;

		/// <summary>
		/// Replaced as a whole by Initialize and ResetRoutine rather than edited in place.
		/// </summary>
		private List<IPvpOpponent> opponents;

		private readonly int maxPattern = 3;
		private readonly long expiration = 1800000L; // 30 * 60 * 1000
	}
}
