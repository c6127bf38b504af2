/*
 * Runs a PvP event screen as a chain of coroutine phases: launch, opponent selection, battle
 * preparation, battle and result, with deck selection reached from preparation and a battle-log
 * view opened on demand. Each phase starts an Enter routine and then sets a Processing flag. A
 * user call or the end of the phase starts a Leave routine, and its Finished method picks the next
 * phase. Every step looks up an optional handler component on the same GameObject and waits for
 * its coroutine, so the presentation lives in those handlers and this class holds the flags.
 * Progress is saved through the BattleState in the event scheme model and
 * HeapManager.UpdateDirtyDao, and battle parameters and results pass between scenes under
 * HeapManager keys.
 */
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Events.Common;
using Landetix.Events.Common.UserEventData;
using Landetix.Events.Common.UserEventResultData;
using Landetix.Events.Ranking;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model.HadoopLog;
using Landetix.HadoopLogs;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using Landetix.Model.SceneParameter;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Model
{
	using BattleResult = Landetix.Model.Battle.BattleResult;
	/// <summary>
	/// Component coordinator: Initialize must run before Run, because every routine reads the
	/// models, schedule and opponent collection stored there. The public methods are the UI entry
	/// points, and most return false when the current phase flags reject the request.
	/// </summary>
	public class PvpEventBehaviour : GameBehaviour, IPvpBehaviour
	{
		/// <summary>
		/// The player. Its status, rating, setting and name are fetched by casting it to Component,
		/// so it must be a Component on a GameObject.
		/// </summary>
		private IPvpUser user;

		private IPvpOpponentCollection opponentCollection;

		/// <summary>
		/// Opponent of the most recent battle. It is re-read from a child IPvpLastOpponent
		/// component after each battle and is the target when a battle is replayed.
		/// </summary>
		private IPvpOpponent lastOpponent;

		private PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel;

		private PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel;

		private PvpEventSchedule pvpEventSchedule;

		private TransactionCommunication transactionCommunication;

		/// <summary>
		/// Current pick during opponent selection. It is cleared on deselect, on cancel and after a
		/// battle finishes, and LeaveBattlePreparationFinished treats null here as a cue to go back
		/// to opponent selection.
		/// </summary>
		private IPvpOpponent selectedOpponent;

		/// <summary>
		/// Battle parameters built when battle power is spent. EnterBattleFinishedRoutine rebuilds
		/// them when this is null, as it is after Initialize on a relaunch into an unfinished
		/// battle.
		/// </summary>
		private BattleInitParam currentBattleInitParam;

		/// <summary>
		/// True from the moment an opponent is confirmed, or restored from the scene parameter,
		/// until the battle finishes or the pick is cancelled. While true, SelectOpponent and
		/// DeselectOpponent are refused.
		/// </summary>
		private bool isOpponentSelectionDecided;

		private bool isTransittingToDeckOrganize = true;

		/// <summary>
		/// Set by StartDeckSelection so that leaving battle preparation branches into deck
		/// selection instead of the battle. It is cleared as deck selection is entered.
		/// </summary>
		private bool isStartingDeckSelection;

		/// <summary>
		/// Each phase has an Entering, Processing and Leaving flag. Entering is set while the enter
		/// handler runs, Processing while the phase waits for input, and Leaving while the leave
		/// handler runs. Several public methods check Processing to refuse calls made outside their
		/// phase.
		/// </summary>
		private bool isEnteringLaunch;

		private bool isProcessingLaunch;

		private bool isLeavingLaunch;

		private bool isEnteringOpponentSelection;

		private bool isProcessingOpponentSelection;

		private bool isLeavingOpponentSelection;

		private bool isEnteringBattlePreparation;

		private bool isProcessingBattlePreparation;

		private bool isLeavingBattlePreparation;

		private bool isEnteringBattle;

		private bool isProcessingBattle;

		private bool isEnteringResult;

		private bool isProcessingResult;

		private bool isLeavingResult;

		private bool isEnteringDeckSelection;

		private bool isProcessingDeckSelection;

		private bool isLeavingDeckSelection;

		private bool isEnteringBattleLog;

		private bool isProcessingBattleLog;

		private bool isLeavingBattleLog;

		/// <summary>
		/// Stores the dependencies and clears the selection, the battle parameters and the phase
		/// flags, so a reused component starts every phase from false.
		/// </summary>
		public void Initialize(IPvpUser user, IPvpOpponentCollection opponentCollection, IPvpOpponent lastOpponent, PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel, PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel, PvpEventSchedule pvpEventSchedule, TransactionCommunication txComm)
		{
			this.user = user;
			this.opponentCollection = opponentCollection;
			this.lastOpponent = lastOpponent;
			this.pvpUserEventSchemeDataModel = pvpUserEventSchemeDataModel;
			this.pvpUserEventResultSchemeDataModel = pvpUserEventResultSchemeDataModel;
			this.pvpEventSchedule = pvpEventSchedule;
			transactionCommunication = txComm;
			selectedOpponent = null;
			currentBattleInitParam = null;
			isOpponentSelectionDecided = false;
			isStartingDeckSelection = false;
			isEnteringLaunch = false;
			isProcessingLaunch = false;
			isLeavingLaunch = false;
			isEnteringOpponentSelection = false;
			isProcessingOpponentSelection = false;
			isLeavingOpponentSelection = false;
			isEnteringBattlePreparation = false;
			isProcessingBattlePreparation = false;
			isLeavingBattlePreparation = false;
			isEnteringBattle = false;
			isProcessingBattle = false;
			isEnteringResult = false;
			isProcessingResult = false;
			isLeavingResult = false;
			isEnteringDeckSelection = false;
			isProcessingDeckSelection = false;
			isLeavingDeckSelection = false;
			isEnteringBattleLog = false;
			isProcessingBattleLog = false;
			isLeavingBattleLog = false;
		}

		/// <summary>
		/// The callback fires when the launch step ends: after initialization succeeds, or right
		/// after the invalid-deck error is started.
		/// </summary>
		public void Run(Action onAfterEnterLaunchFinished)
		{
			EnterLaunch(onAfterEnterLaunchFinished);
		}

		private void EnterLaunch(Action onAfterEnterLaunchFinished)
		{
			Debug.Log("EnterLaunch");
			// The launch routine calls this delegate only on its success path, so an invalid deck
			// stops the phase chain at launch.
			StartCoroutine(EnterLaunchRoutine(onAfterEnterLaunchFinished, delegate
			{
				EnterLaunchFinished();
			}));
		}

		private IEnumerator EnterLaunchRoutine(Action onAfterEnterLaunchFinished, Action callback)
		{
			isEnteringLaunch = true;
			// The current deck is verified under this event's rules before anything is sent. A
			// deck that fails sends the player to deck organization, which switches back to the
			// Pvp scene when done.
			byte currentDeckID = ModelFacade.Get<UserModel>().CurrentDeckID;
			SpecialFeatureUserDeckModel organizedCorrectie = new SpecialFeatureUserDeckModelBuilder().BuildByEventIDAndDeckID(pvpEventSchedule.EventID, currentDeckID, null);
			PvpDeckVerifier deckVerifier = GetComponent<PvpDeckVerifier>();
			if (!deckVerifier.IsOrganizedCorrectly(organizedCorrectie))
			{
				Action alertCallback = delegate
				{
					DeckOrganizeSceneParameter sceneParam = new DeckOrganizeSceneParameter(DeckOrganizeSceneParameter.InnerSceneType.Select, null, null, null, null, new List<int>
					{
						pvpEventSchedule.EventID
					}, false, delegate
					{
						SceneSwitcher.SwitchScene(Scenes.Pvp, null, string.Empty);
					}, null);
					SceneSwitcher.SwitchScene(Scenes.DeckOrganize, sceneParam, string.Empty);
				};
				// The error handler receives the scene switch as its callback, so the switch
				// happens only when that handler invokes it. Without a handler component, nothing
				// is shown and no switch happens.
				NoCharacterDeckUnitError(alertCallback);
				if (onAfterEnterLaunchFinished != null)
				{
					onAfterEnterLaunchFinished();
				}
				yield break;
			}
			IPvpUserStatus userStatus = ((user as Component).GetComponent(typeof(IPvpUserStatus)) as IPvpUserStatus);
			IPvpUserRating userRating = ((user as Component).GetComponent(typeof(IPvpUserRating)) as IPvpUserRating);
			// Temporary component, destroyed once it reports its final result.
			PvpEventUserInitializer userInitializer = base.gameObject.AddComponent<PvpEventUserInitializer>();
			userInitializer.Initialize(pvpUserEventSchemeDataModel.EventID, pvpUserEventSchemeDataModel, pvpUserEventResultSchemeDataModel, opponentCollection, userStatus, transactionCommunication);
			Action initializedAction = null;
			bool initialized = false;
			bool finished = false;
			bool succeeded = false;
			// Process reports through two delegates. The first hands over a continuation, which
			// this routine calls only after the enter-launch handler has run. The second reports
			// the final success flag.
			userInitializer.Process(delegate(Action initCallback)
			{
				Debug.Log("PvpEventUserInitializer Initial visit");
				initialized = true;
				initializedAction = initCallback;
			}, delegate(bool result)
			{
				Debug.Log("PvpEventUserInitializer Initialize finished");
				finished = true;
				succeeded = result;
			});
			// Waits for whichever report comes first. initialized stays false if the initializer
			// finishes without calling the first delegate.
			while (!finished && !initialized)
			{
				yield return null;
			}
			// The handler runs if the initializer has not finished yet, or if it finished
			// successfully. A finished failure skips to the throw below. For example,
			// finished=false with initialized=true runs the handler, and finished=true with
			// succeeded=false does not.
			if (!finished || succeeded)
			{
				IPvpEnterLaunchHandler handler = GetComponent(typeof(IPvpEnterLaunchHandler)) as IPvpEnterLaunchHandler;
				if (handler != null)
				{
					// The last argument tells the handler whether a battle from an earlier session
					// is still pending, that is, whether BattleState is not Null.
					yield return StartCoroutine(handler.Execute(userRating, initialized, userInitializer.IsOpponentsUpdated, userInitializer.IsRatingGradeChanged, userInitializer.IsOpponentsExpired, pvpUserEventSchemeDataModel.BattleState != PvpUserEventSchemeDataModel.BattleStateType.Null));
				}
			}
			// The continuation is invoked only after the handler's coroutine has completed, and
			// the routine then waits for the final report.
			if (initializedAction != null)
			{
				initializedAction();
			}
			while (!finished)
			{
				yield return null;
			}
			// Destroyed before the success check, so a failed initialization does not leave the
			// temporary component attached.
			UnityEngine.Object.Destroy(userInitializer);
			if (!succeeded)
			{
				throw new Exception("Initialize user failed.");
			}
			// Only when no battle is pending: the top-screen log is sent, the current rating and
			// grade are copied into the Last fields, and the models are saved.
			if (pvpUserEventSchemeDataModel.BattleState == PvpUserEventSchemeDataModel.BattleStateType.Null)
			{
				PvpTopLogBuilder builder = new PvpTopLogBuilder();
				PvpTopLog log = builder.BuildLog(pvpUserEventSchemeDataModel, user, userStatus, userRating, opponentCollection);
				log.Send();
				Debug.Log("PvpTopLog: " + log.ToString());
				pvpUserEventResultSchemeDataModel.LastRating = pvpUserEventResultSchemeDataModel.Rating;
				pvpUserEventResultSchemeDataModel.LastRatingGrade = pvpUserEventResultSchemeDataModel.RatingGrade;
				HeapManager.UpdateDirtyDao();
			}
			// callback advances the state machine, and the caller's notification runs after it.
			if (callback != null)
			{
				callback();
			}
			if (onAfterEnterLaunchFinished != null)
			{
				onAfterEnterLaunchFinished();
			}
			yield break;
		}

		/// <summary>
		/// Launch takes no user input, so it goes straight from processing to leaving.
		/// </summary>
		private void EnterLaunchFinished()
		{
			Debug.Log("EnterLaunchFinished");
			isEnteringLaunch = false;
			isProcessingLaunch = true;
			LeaveLaunch();
		}

		private void LeaveLaunch()
		{
			Debug.Log("LeaveLaunch");
			StartCoroutine(LeaveLaunchRoutine(delegate
			{
				LeaveLaunchFinished();
			}));
		}

		private IEnumerator LeaveLaunchRoutine(Action callback)
		{
			isProcessingLaunch = false;
			isLeavingLaunch = true;
			IPvpLeaveLaunchHandler handler = GetComponent(typeof(IPvpLeaveLaunchHandler)) as IPvpLeaveLaunchHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute());
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// Routes by the saved BattleState, so a relaunch resumes where the last session stopped.
		/// Null starts from the scene parameter. Battle either finalizes a stored result or enters
		/// the battle again. Any other state is finalized without a result object.
		/// </summary>
		private void LeaveLaunchFinished()
		{
			Debug.Log("LeaveLaunchFinished");
			isLeavingLaunch = false;
			if (pvpUserEventSchemeDataModel.BattleState == PvpUserEventSchemeDataModel.BattleStateType.Null)
			{
				// Falls back to OpponentSelection with no opponent index when the scene received
				// no parameter.
				PvpSceneParameter param = GetSceneParameter();
				if (param.InnerState == PvpSceneParameter.InnerStateType.OpponentSelection)
				{
					if (CanEnterOpponentSelection())
					{
						EnterOpponentSelection();
					}
					else
					{
						StartCoroutine(InvalidOpponentsRoutine());
					}
				}
				else
				{
					if (param.InnerState != PvpSceneParameter.InnerStateType.BattlePreparation)
					{
						throw new Exception("Impossible!");
					}
					if (param.OpponentIndex.HasValue && opponentCollection.Opponents.Count <= param.OpponentIndex.Value)
					{
						throw new ArgumentOutOfRangeException(string.Format("The opponent doesnt exist! Specified Index: {0}, Exists: {1}", param.OpponentIndex.Value, opponentCollection.Opponents.Count));
					}
					// An opponent index in the scene parameter picks the opponent directly and
					// marks selection as decided, skipping opponent selection.
					IPvpOpponent opponent = opponentCollection.Opponents[param.OpponentIndex.Value];
					selectedOpponent = opponent;
					isOpponentSelectionDecided = true;
					EnterBattlePreparation();
				}
			}
			else if (pvpUserEventSchemeDataModel.BattleState == PvpUserEventSchemeDataModel.BattleStateType.Battle)
			{
				// A BattleResult stored under this key is finalized directly. Without one, the
				// battle is entered again, and ProcessBattle rebuilds its parameters from the
				// saved opponent and seed.
				BattleResult battleResult = null;
				object battleResultObj = HeapManager.Get("Pvp.BattleResult");
				if (battleResultObj != null)
				{
					battleResult = (battleResultObj as BattleResult);
				}
				if (battleResult == null)
				{
					EnterBattle(false);
				}
				else
				{
					FinishBattle(battleResult);
				}
			}
			else
			{
				// FinishBattleRoutine skips the state update for any state other than Battle and
				// only runs finalization on the outcome already stored in the model.
				FinishBattle(null);
			}
		}

		/// <summary>
		/// When this returns false, callers run InvalidOpponentsRoutine, which reloads the Pvp
		/// scene instead of entering selection.
		/// </summary>
		private bool CanEnterOpponentSelection()
		{
			if (!opponentCollection.HasValidOpponents())
			{
				return false;
			}
			return true;
		}

		private void EnterOpponentSelection()
		{
			Debug.Log("EnterOpponentSelection");
			StartCoroutine(EnterOpponentSelectionRoutine(delegate
			{
				EnterOpponentSelectionFinished();
			}));
		}

		private IEnumerator EnterOpponentSelectionRoutine(Action callback)
		{
			isEnteringOpponentSelection = true;
			IPvpUserStatus userStatus = (user as Component).GetComponent(typeof(IPvpUserStatus)) as IPvpUserStatus;
			IPvpUserRating userRating = (user as Component).GetComponent(typeof(IPvpUserRating)) as IPvpUserRating;
			IPvpUserSetting userSetting = (user as Component).gameObject.GetComponent(typeof(IPvpUserSetting)) as IPvpUserSetting;
			IPvpEnterOpponentSelectionHandler handler = GetComponent(typeof(IPvpEnterOpponentSelectionHandler)) as IPvpEnterOpponentSelectionHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(opponentCollection.Opponents, userStatus, userRating, userSetting));
			}
			// Once old logs have been purged, the message queue is checked for new entries on
			// every entry into selection. The temporary receiver is destroyed inside its own
			// callback.
			if (userStatus.HasPurgedOldBattleLog)
			{
				PvpMessageQueueReceiver messageQueueReceiver = base.gameObject.AddComponent<PvpMessageQueueReceiver>();
				messageQueueReceiver.HasNewMessage(delegate(bool has)
				{
					if (has)
					{
						GotNewBattleLog();
					}
					UnityEngine.Object.Destroy(messageQueueReceiver);
				});
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// Passes true to the new-log handler, and StartBattleLog passes false to the same handler.
		/// </summary>
		private void GotNewBattleLog()
		{
			IPvpNewBattleLogHandler handler = base.gameObject.GetComponent(typeof(IPvpNewBattleLogHandler)) as IPvpNewBattleLogHandler;
			if (handler != null)
			{
				StartCoroutine(handler.Execute(true));
			}
		}

		/// <summary>
		/// From here isProcessingOpponentSelection is true, which LeaveOpponentSelection requires.
		/// </summary>
		private void EnterOpponentSelectionFinished()
		{
			isEnteringOpponentSelection = false;
			isProcessingOpponentSelection = true;
			Debug.Log("StartOpponentSelectionFinished");
		}

		/// <summary>
		/// Returns false once selection is decided, or when the same opponent is picked again.
		/// Otherwise the pick takes effect at once and the select handler runs in the background.
		/// Picking B while A is selected overwrites A without a deselect.
		/// </summary>
		public bool SelectOpponent(IPvpOpponent opponent)
		{
			if (isOpponentSelectionDecided)
			{
				return false;
			}
			if (selectedOpponent != null && selectedOpponent == opponent)
			{
				return false;
			}
			StartCoroutine(SelectOpponentRoutine(opponent));
			return true;
		}

		private IEnumerator SelectOpponentRoutine(IPvpOpponent opponent)
		{
			selectedOpponent = opponent;
			IPvpSelectOpponentHandler handler = GetComponent(typeof(IPvpSelectOpponentHandler)) as IPvpSelectOpponentHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(opponent));
			}
			yield break;
		}

		/// <summary>
		/// Refused when nothing is selected or the selection is already decided. The field is
		/// cleared only after the deselect handler finishes, so the handler still receives the old
		/// opponent.
		/// </summary>
		public bool DeselectOpponent()
		{
			if (selectedOpponent == null)
			{
				return false;
			}
			if (isOpponentSelectionDecided)
			{
				return false;
			}
			StartCoroutine(DeselectOpponentRoutine());
			return true;
		}

		private IEnumerator DeselectOpponentRoutine()
		{
			IPvpDeselectOpponentHandler handler = GetComponent(typeof(IPvpDeselectOpponentHandler)) as IPvpDeselectOpponentHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(selectedOpponent));
			}
			selectedOpponent = null;
			yield break;
		}

		/// <summary>
		/// A closed event or an expired opponent list returns false and starts the matching
		/// routine, which ends in a scene switch.
		/// </summary>
		public bool DecideOpponentSelection()
		{
			if (selectedOpponent == null)
			{
				return false;
			}
			if (!pvpEventSchedule.IsOpen)
			{
				StartCoroutine(ClosedRoutine());
				return false;
			}
			if (opponentCollection.IsExpired)
			{
				StartCoroutine(OpponentsExpiredRoutine());
				return false;
			}
			StartCoroutine(DecideOpponentSelectionRoutine(selectedOpponent, delegate
			{
				LeaveOpponentSelection();
			}));
			return true;
		}

		/// <summary>
		/// The decided flag is set before the handler yields, so select and deselect calls made
		/// while the handler runs are refused.
		/// </summary>
		private IEnumerator DecideOpponentSelectionRoutine(IPvpOpponent opponent, Action callback)
		{
			isOpponentSelectionDecided = true;
			IPvpDecideOpponentSelectionHandler handler = GetComponent(typeof(IPvpDecideOpponentSelectionHandler)) as IPvpDecideOpponentSelectionHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(opponent));
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// Has no effect unless the phase is processing and not already leaving. A repeated
		/// confirmation does nothing, and so does one made before the enter routine has finished.
		/// </summary>
		private void LeaveOpponentSelection()
		{
			if (!isProcessingOpponentSelection)
			{
				return;
			}
			if (isLeavingOpponentSelection)
			{
				return;
			}
			StartCoroutine(LeaveOpponentSelectionRoutine(delegate
			{
				LeaveOpponentSelectionFinished();
			}));
		}

		private IEnumerator LeaveOpponentSelectionRoutine(Action callback)
		{
			isProcessingOpponentSelection = false;
			isLeavingOpponentSelection = true;
			IPvpLeaveOpponentSelectionHandler handler = GetComponent(typeof(IPvpLeaveOpponentSelectionHandler)) as IPvpLeaveOpponentSelectionHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute());
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		private void LeaveOpponentSelectionFinished()
		{
			isLeavingOpponentSelection = false;
			isProcessingOpponentSelection = false;
			EnterBattlePreparation();
		}

		/// <summary>
		/// Reached from three places: leaving opponent selection, a launch whose scene parameter
		/// names an opponent, and leaving deck selection.
		/// </summary>
		private void EnterBattlePreparation()
		{
			StartCoroutine(EnterBattlePreparationRoutine(delegate
			{
				EnterBattlePreparationFinished();
			}));
		}

		private IEnumerator EnterBattlePreparationRoutine(Action callback)
		{
			isLeavingOpponentSelection = false;
			isEnteringBattlePreparation = true;
			IPvpUserStatus userStatus = (user as Component).GetComponent(typeof(IPvpUserStatus)) as IPvpUserStatus;
			IPvpEnterBattlePreparationHandler handler = GetComponent(typeof(IPvpEnterBattlePreparationHandler)) as IPvpEnterBattlePreparationHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(userStatus, selectedOpponent));
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// isProcessingBattlePreparation gates CancelOpponent, DecideBattlePower and the Leave path
		/// they start.
		/// </summary>
		private void EnterBattlePreparationFinished()
		{
			isEnteringBattlePreparation = false;
			isProcessingBattlePreparation = true;
		}

		/// <summary>
		/// Allowed only after an opponent is decided and while preparation waits for input. The
		/// same open and expiry checks as confirmation apply.
		/// </summary>
		public bool CancelOpponent()
		{
			if (!isOpponentSelectionDecided)
			{
				return false;
			}
			if (!isProcessingBattlePreparation)
			{
				return false;
			}
			if (!pvpEventSchedule.IsOpen)
			{
				StartCoroutine(ClosedRoutine());
				return false;
			}
			if (opponentCollection.IsExpired)
			{
				StartCoroutine(OpponentsExpiredRoutine());
				return false;
			}
			StartCoroutine(CancelOpponentRoutine(delegate
			{
				LeaveBattlePreparation();
			}));
			return true;
		}

		/// <summary>
		/// Clearing selectedOpponent first is what makes LeaveBattlePreparationFinished route back
		/// to opponent selection.
		/// </summary>
		private IEnumerator CancelOpponentRoutine(Action callback)
		{
			selectedOpponent = null;
			isOpponentSelectionDecided = false;
			isProcessingBattlePreparation = false;
			IPvpCancelOpponentHandler handler = GetComponent(typeof(IPvpCancelOpponentHandler)) as IPvpCancelOpponentHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute());
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		private void LeaveBattlePreparation()
		{
			StartCoroutine(LeaveBattlePreparationRoutine(delegate
			{
				LeaveBattlePreparationFinished();
			}));
		}

		/// <summary>
		/// The leave handler receives selectedOpponent, which is null on the cancel path and set on
		/// the battle and deck-selection paths.
		/// </summary>
		private IEnumerator LeaveBattlePreparationRoutine(Action callback)
		{
			isLeavingBattlePreparation = true;
			IPvpLeaveBattlePreparationHandler handler = GetComponent(typeof(IPvpLeaveBattlePreparationHandler)) as IPvpLeaveBattlePreparationHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(selectedOpponent));
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// Branch order: a cleared selection goes back to opponent selection even if deck selection
		/// was requested, and the battle is the default when neither applies.
		/// </summary>
		private void LeaveBattlePreparationFinished()
		{
			isLeavingBattlePreparation = false;
			if (selectedOpponent == null)
			{
				EnterOpponentSelection();
			}
			else if (isStartingDeckSelection)
			{
				EnterDeckSelection();
			}
			else
			{
				EnterBattle(false);
			}
		}

		/// <summary>
		/// Checks run in order: selection, phase, event open, opponents fresh, deck cost, then
		/// battle power. The first failure returns false, and the open, expiry and cost checks also
		/// start a handler routine. With 2 battle power and a request of 3, it warns and returns
		/// false. With 5 and 3, Reduce(3) is applied before the routine starts.
		/// </summary>
		public bool DecideBattlePower(int battlePower)
		{
			if (selectedOpponent == null)
			{
				Debug.LogWarning("Opponent not selected.");
				return false;
			}
			if (!isProcessingBattlePreparation)
			{
				Debug.LogWarning("Not during battle preparation.");
				return false;
			}
			if (!pvpEventSchedule.IsOpen)
			{
				StartCoroutine(ClosedRoutine());
				return false;
			}
			if (opponentCollection.IsExpired)
			{
				StartCoroutine(OpponentsExpiredRoutine());
				return false;
			}
			if (IsDeckCostOver())
			{
				StartCoroutine(DeckCostOverRoutine());
				return false;
			}
			int exists = user.BattlePower.Value;
			if (exists < battlePower)
			{
				Debug.LogWarning(string.Format("Lack of battle power current:{0} required:{1}", exists, battlePower));
				return false;
			}
			user.BattlePower.Reduce(battlePower);
			StartCoroutine(DecideBattlePowerRoutine(battlePower, delegate
			{
				LeaveBattlePreparation();
			}));
			return true;
		}

		/// <summary>
		/// Writes everything needed to resume the battle into the event model and sets BattleState
		/// to Battle before saving, so a relaunch lands in the Battle branch of
		/// LeaveLaunchFinished.
		/// </summary>
		private IEnumerator DecideBattlePowerRoutine(int battlePower, Action callback)
		{
			isProcessingBattlePreparation = false;
			pvpUserEventSchemeDataModel.LastConsumedBattlePower = battlePower;
			pvpUserEventSchemeDataModel.LastBattlePowerAfterConsumed = user.BattlePower.Value;
			pvpUserEventSchemeDataModel.CurrentOpponentUserID = selectedOpponent.UserID;
			// Cleared here, and read again in LeaveResultFinishedRoutine when the battle log is
			// sent.
			pvpUserEventSchemeDataModel.LastOpponentRatingDiff = null;
			// Unix time modulo 1073741823 keeps the seed below that bound so it fits in an int.
			// For example, a time of 1073741830 gives 7.
			pvpUserEventSchemeDataModel.BattleRandomSeed = (int)(DateUtil.UnixTime() % 1073741823);
			pvpUserEventSchemeDataModel.BattleState = PvpUserEventSchemeDataModel.BattleStateType.Battle;
			// ProcessBattle also runs the summarized battle and writes its outcome into the model,
			// so the save below already holds the result.
			currentBattleInitParam = ProcessBattle(false);
			HeapManager.UpdateDirtyDao();
			IPvpDecideBattlePowerHandler handler = GetComponent(typeof(IPvpDecideBattlePowerHandler)) as IPvpDecideBattlePowerHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute());
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// Builds the battle parameters and stores them under Pvp.BattleInitParam. For a live
		/// battle, it also simulates the whole fight with SummarizedAutoBattle and records the
		/// outcome in the model and under Pvp.BattleResult. For a replay, only parameters are
		/// built, against lastOpponent, and no model field changes.
		/// </summary>
		private BattleInitParam ProcessBattle(bool isReplay)
		{
			// After a relaunch selectedOpponent is null, so the opponent is looked up by the saved
			// CurrentOpponentUserID.
			if (selectedOpponent == null)
			{
				selectedOpponent = opponentCollection.Opponents.Find((IPvpOpponent eachOpponent) => eachOpponent.UserID == pvpUserEventSchemeDataModel.CurrentOpponentUserID);
			}
			// When not passed in, lastOpponent comes from a child IPvpLastOpponent component, and
			// a replay logs an error if it is absent.
			if (lastOpponent == null)
			{
				IPvpLastOpponent lastOpponentComponent = GetComponentInChildren(typeof(IPvpLastOpponent)) as IPvpLastOpponent;
				if (lastOpponentComponent != null)
				{
					lastOpponent = ((lastOpponentComponent as Component).GetComponent(typeof(IPvpOpponent)) as IPvpOpponent);
				}
				else if (isReplay)
				{
					Debug.LogError("Last opponent must exists here.");
				}
			}
			IPvpUnit playerPvpBattleUnit = user.Unit;
			IPvpUserName playerPvpBattleUserName = (user as Component).GetComponent(typeof(IPvpUserName)) as IPvpUserName;
			IPvpOpponent targetOpponent = (!isReplay) ? selectedOpponent : lastOpponent;
			IPvpUnit opponentPvpBattleUnit = targetOpponent.Unit;
			IPvpUserName opponentPvpBattleUserName = (targetOpponent as Component).GetComponent(typeof(IPvpUserName)) as IPvpUserName;
			IPvpSkillGaugeWeights opponentSkillGaugeWeights = (targetOpponent as Component).GetComponent(typeof(IPvpSkillGaugeWeights)) as IPvpSkillGaugeWeights;
			int eventID = pvpEventSchedule.EventID;
			IPvpUserStatus userStatus = (user as Component).GetComponent(typeof(IPvpUserStatus)) as IPvpUserStatus;
			int currentRank = userStatus.GetCurrentPointRange();
			// Battle power and both seeds come from the saved model rather than locals, so a
			// rebuild after relaunch, or for a replay, uses the same values. Both seeds are the
			// same stored number.
			int battlePower = pvpUserEventSchemeDataModel.LastConsumedBattlePower;
			int seed = pvpUserEventSchemeDataModel.BattleRandomSeed;
			int sortAttackRandSeed = pvpUserEventSchemeDataModel.BattleRandomSeed;
			BattleParamBuilder paramBuilder = new BattleParamBuilder();
			List<byte> opponentSkillGaugeMaxSlots = targetOpponent.SkillGaugeMaxSlots;
			BattleInitParam battleInitParam = paramBuilder.BuildParam(playerPvpBattleUnit, playerPvpBattleUserName, opponentSkillGaugeWeights.PlayerSkillGaugeWeights, opponentPvpBattleUnit, opponentPvpBattleUserName, opponentSkillGaugeWeights.OpponentSkillGaugeWeights, opponentSkillGaugeMaxSlots, battlePower, seed, sortAttackRandSeed, isReplay, eventID, currentRank);
			// Any old result is removed before the new parameters are added, so this battle does
			// not start with a stale Pvp.BattleResult on the heap.
			string battleResultKey = "Pvp.BattleResult";
			battleInitParam.ResultKey = battleResultKey;
			HeapManager.Remove(battleResultKey);
			string battleInitParamKey = "Pvp.BattleInitParam";
			HeapManager.Remove(battleInitParamKey);
			HeapManager.Add(battleInitParamKey, battleInitParam);
			Debug.Log(string.Format("Battle parameters ... Opponent Index: {0}, Opponent User ID: {1}", targetOpponent.Index, targetOpponent.UserID));
			BattleResult battleResult = null;
			if (!isReplay)
			{
				// A second BuildParam call feeds the simulation, and battleInitParam is kept as
				// the value returned for the battle scene.
				BattleInitParam battleParam = paramBuilder.BuildParam(playerPvpBattleUnit, playerPvpBattleUserName, opponentSkillGaugeWeights.PlayerSkillGaugeWeights, opponentPvpBattleUnit, opponentPvpBattleUserName, opponentSkillGaugeWeights.OpponentSkillGaugeWeights, opponentSkillGaugeMaxSlots, battlePower, seed, sortAttackRandSeed, false, eventID, currentRank);
				SummarizedAutoBattle battle = new SummarizedAutoBattle(battleParam);
				battle.Execute();
				battleResult = battle.Result;
				HeapManager.Add(battleResultKey, battleResult);
				// Side A is the player, so DidPlayerWin is true when the simulated winner index
				// equals side A's index.
				pvpUserEventSchemeDataModel.DidPlayerWin = (battleResult.GetWonSide() == Side.A.GetIndex());
				pvpUserEventSchemeDataModel.LastBattleAt = DateUtil.UnixTime();
				// Remaining life is summed per side. For example, player characters at 120, 0 and
				// 35 life give 155.
				uint userLife = 0u;
				battleResult.AttackingUnitCharacters.ForEach(delegate(CharacterData c)
				{
					userLife += c.CurrentLife;
				});
				uint opponentLife = 0u;
				battleResult.DefendingUnitCharacters.ForEach(delegate(CharacterData c)
				{
					opponentLife += c.CurrentLife;
				});
				pvpUserEventSchemeDataModel.LastRemainingLifeOfPlayer = userLife;
				pvpUserEventSchemeDataModel.LastRemainingLifeOfOpponent = opponentLife;
				pvpUserEventSchemeDataModel.LastComboSkill = battleResult.resultForEnemyBattleLog.comboSkill;
				if (battleResult.pvpCharacterLogs != null)
				{
					List<object> playerSkillGauges = new List<object>();
					List<object> opponentSkillGauges = new List<object>();
					List<object> playerAttackOrderScores = new List<object>();
					List<object> opponentAttackOrderScores = new List<object>();
					int playerSide = Side.A.GetIndex();
					List<PvpBattleCharacterLog> pvpCharacterLogs = battleResult.pvpCharacterLogs;
					// Sorting by slotID before splitting by side keeps each gauge and attack-order
					// list in slot order. Logs for slots 3, 1, 2 end up as 1, 2, 3, because the
					// comparator is negative when a has the lower slot.
					pvpCharacterLogs.Sort((PvpBattleCharacterLog a, PvpBattleCharacterLog b) => a.slotID - b.slotID);
					pvpCharacterLogs.ForEach(delegate(PvpBattleCharacterLog battleCharacterLog)
					{
						if (battleCharacterLog.side == playerSide)
						{
							playerSkillGauges.Add(battleCharacterLog.initialSkillGauge);
							playerAttackOrderScores.Add(battleCharacterLog.attackOrderParam);
						}
						else
						{
							opponentSkillGauges.Add(battleCharacterLog.initialSkillGauge);
							opponentAttackOrderScores.Add(battleCharacterLog.attackOrderParam);
						}
					});
					pvpUserEventSchemeDataModel.LastPlayerSkillGauges = playerSkillGauges;
					pvpUserEventSchemeDataModel.LastOpponentSkillGauges = opponentSkillGauges;
					pvpUserEventSchemeDataModel.LastPlayerAttackOrderScores = playerAttackOrderScores;
					pvpUserEventSchemeDataModel.LastOpponentAttackOrderScores = opponentAttackOrderScores;
				}
			}
			return battleInitParam;
		}

		private void EnterBattle(bool isReplay)
		{
			StartCoroutine(EnterBattleRoutine(isReplay, delegate
			{
				EnterBattleFinished(isReplay);
			}));
		}

		/// <summary>
		/// Also clears the preparation flag, because launch and the result screen enter the battle
		/// directly without going through preparation.
		/// </summary>
		private IEnumerator EnterBattleRoutine(bool isReplay, Action callback)
		{
			isProcessingBattlePreparation = false;
			isEnteringBattle = true;
			IPvpEnterBattleHandler handler = GetComponent(typeof(IPvpEnterBattleHandler)) as IPvpEnterBattleHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute());
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		private void EnterBattleFinished(bool isReplay)
		{
			StartCoroutine(EnterBattleFinishedRoutine(isReplay));
		}

		/// <summary>
		/// With battle skipping on and not replaying, the outcome already computed by ProcessBattle
		/// is finalized after one frame without loading the battle scene. A replay always loads the
		/// battle scene.
		/// </summary>
		private IEnumerator EnterBattleFinishedRoutine(bool isReplay)
		{
			Debug.Log("EnterBattleFinished");
			isEnteringBattle = false;
			isProcessingBattle = true;
			if (currentBattleInitParam == null)
			{
				currentBattleInitParam = ProcessBattle(isReplay);
			}
			IPvpUserSetting userSetting = (user as Component).GetComponent(typeof(IPvpUserSetting)) as IPvpUserSetting;
			Scenes scene = Scenes.Battle;
			if (!isReplay && userSetting.IsSkipBattleEnabled)
			{
				scene = Scenes.Pvp;
				currentBattleInitParam = null;
				yield return null;
				FinishBattle(null);
			}
			else
			{
				// The parameters carry ResultKey Pvp.BattleResult, the key LeaveLaunchFinished
				// looks up when the Pvp scene starts again.
				StartCoroutine(SwitchSceneRoutine(scene, currentBattleInitParam, "BattleProloguePvpSceneTransition"));
			}
			yield break;
		}

		/// <summary>
		/// Public so a battle result can be handed in from outside. A null result keeps the outcome
		/// already stored in the model.
		/// </summary>
		public void FinishBattle(BattleResult battleResult)
		{
			Debug.Log("FinishBattle");
			StartCoroutine(FinishBattleRoutine(battleResult, delegate
			{
				FinishBattleFinished();
			}));
		}

		private IEnumerator FinishBattleRoutine(BattleResult battleResult, Action callback)
		{
			isProcessingBattle = false;
			// Only a Battle state is moved to BattleFinished, so a later call in BattleFinished
			// leaves the win flag alone. A result passed in overrides the simulated win flag and
			// combo skill.
			if (pvpUserEventSchemeDataModel.BattleState == PvpUserEventSchemeDataModel.BattleStateType.Battle)
			{
				pvpUserEventSchemeDataModel.BattleState = PvpUserEventSchemeDataModel.BattleStateType.BattleFinished;
				if (battleResult != null)
				{
					pvpUserEventSchemeDataModel.DidPlayerWin = (battleResult.GetWonSide() == Side.A.GetIndex());
					pvpUserEventSchemeDataModel.LastComboSkill = battleResult.resultForEnemyBattleLog.comboSkill;
				}
				// Waits until the save reports success before the heap entries are removed and
				// finalization starts.
				IWaitObject updateDirtyDaoRequest = HeapManager.UpdateDirtyDao();
				while (!updateDirtyDaoRequest.IsSuccess)
				{
					yield return null;
				}
			}
			HeapManager.Remove("Pvp.BattleInitParam");
			HeapManager.Remove("Pvp.BattleResult");
			IPvpUserStatus userStatus = (user as Component).GetComponent(typeof(IPvpUserStatus)) as IPvpUserStatus;
			IPvpUserRating userRating = (user as Component).GetComponent(typeof(IPvpUserRating)) as IPvpUserRating;
			// Temporary component like the launch initializer. It is destroyed before a failure
			// throws.
			PvpBattleResultFinalizer battleResultFinalizer = base.gameObject.AddComponent<PvpBattleResultFinalizer>();
			battleResultFinalizer.Initialize(pvpUserEventSchemeDataModel, pvpUserEventResultSchemeDataModel, user, userStatus, userRating, opponentCollection);
			bool finished = false;
			bool succeeded = false;
			battleResultFinalizer.Process(delegate(bool result)
			{
				finished = true;
				succeeded = result;
			});
			while (!finished)
			{
				yield return null;
			}
			UnityEngine.Object.Destroy(battleResultFinalizer);
			if (!succeeded)
			{
				throw new Exception("Finalize battle failed.");
			}
			IPvpLastOpponent lastOpponent = GetComponentInChildren(typeof(IPvpLastOpponent)) as IPvpLastOpponent;
			if (lastOpponent != null)
			{
				this.lastOpponent = ((lastOpponent as Component).GetComponent(typeof(IPvpOpponent)) as IPvpOpponent);
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// Clears the selection so later phases start with no pick, saves, and shows the result.
		/// </summary>
		private void FinishBattleFinished()
		{
			Debug.Log("FinishBattleFinished");
			selectedOpponent = null;
			isOpponentSelectionDecided = false;
			HeapManager.UpdateDirtyDao();
			EnterResult();
		}

		private void EnterResult()
		{
			Debug.Log("EnterResult");
			StartCoroutine(EnterResultRoutine(delegate
			{
				EnterResultFinished();
			}));
		}

		/// <summary>
		/// Each reward component is reused if already attached, otherwise added and initialized
		/// with the current and last points. The result handler gets them with the win flag and
		/// last opponent.
		/// </summary>
		private IEnumerator EnterResultRoutine(Action callback)
		{
			isEnteringResult = true;
			IPvpLastOpponent lastOpponentComponent = GetComponentInChildren(typeof(IPvpLastOpponent)) as IPvpLastOpponent;
			if (lastOpponentComponent != null)
			{
				lastOpponent = ((lastOpponentComponent as Component).GetComponent(typeof(IPvpOpponent)) as IPvpOpponent);
			}
			else
			{
				Debug.LogError("Last opponent must exists here.");
			}
			IPvpUserStatus userStatus = (user as Component).GetComponent(typeof(IPvpUserStatus)) as IPvpUserStatus;
			Component pointRewardComonent = GetComponent(typeof(IPvpPointReward));
			PvpEventPointReward pointReward = null;
			if (pointRewardComonent == null)
			{
				pointReward = base.gameObject.AddComponent<PvpEventPointReward>();
				pointReward.Initialize(pvpUserEventResultSchemeDataModel.EventID, userStatus.Point, userStatus.LastPoint);
			}
			else
			{
				pointReward = (pointRewardComonent as PvpEventPointReward);
			}
			Component pointRangeRewardComonent = GetComponent(typeof(IPvpPointRangeReward));
			PvpEventPointRangeReward pointRangeReward = null;
			if (pointRangeRewardComonent == null)
			{
				pointRangeReward = base.gameObject.AddComponent<PvpEventPointRangeReward>();
				pointRangeReward.Initialize(pvpUserEventResultSchemeDataModel.EventID, userStatus.Point, userStatus.LastPoint);
			}
			else
			{
				pointRangeReward = (pointRangeRewardComonent as PvpEventPointRangeReward);
			}
			Component nextPointRangeRewardComonent = GetComponent(typeof(IPvpNextPointRangeReward));
			PvpEventNextPointRangeReward nextPointRangeReward = null;
			if (nextPointRangeRewardComonent == null)
			{
				nextPointRangeReward = base.gameObject.AddComponent<PvpEventNextPointRangeReward>();
				nextPointRangeReward.Initialize(pvpUserEventResultSchemeDataModel.EventID, userStatus.Point);
			}
			else
			{
				nextPointRangeReward = (nextPointRangeRewardComonent as PvpEventNextPointRangeReward);
			}
			IPvpEnterResultHandler handler = GetComponent(typeof(IPvpEnterResultHandler)) as IPvpEnterResultHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(pvpUserEventSchemeDataModel.DidPlayerWin, lastOpponent, pointReward, pointRangeReward, nextPointRangeReward));
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		private void EnterResultFinished()
		{
			Debug.Log("EnterResultFinished");
			isEnteringResult = false;
			isProcessingResult = true;
		}

		/// <summary>
		/// Only valid while the result waits for input. It continues to a new opponent selection
		/// rather than a replay.
		/// </summary>
		public bool FinishResult()
		{
			if (!isProcessingResult)
			{
				return false;
			}
			LeaveResult(false);
			return true;
		}

		private void LeaveResult(bool replayBattle)
		{
			StartCoroutine(LeaveResultRoutine(replayBattle, delegate
			{
				LeaveResultFinished(replayBattle);
			}));
		}

		private IEnumerator LeaveResultRoutine(bool replayBattle, Action callback)
		{
			isProcessingResult = false;
			isLeavingResult = true;
			IPvpUserRating userRating = (user as Component).GetComponent(typeof(IPvpUserRating)) as IPvpUserRating;
			IPvpUserStatus userStatus = (user as Component).GetComponent(typeof(IPvpUserStatus)) as IPvpUserStatus;
			// lastOpponent is re-read before the handler runs, so the handler receives the
			// opponent of the battle just shown.
			IPvpLastOpponent lastOpponentComponent = GetComponentInChildren(typeof(IPvpLastOpponent)) as IPvpLastOpponent;
			if (lastOpponentComponent != null)
			{
				lastOpponent = ((lastOpponentComponent as Component).GetComponent(typeof(IPvpOpponent)) as IPvpOpponent);
			}
			else
			{
				Debug.LogError("Last opponent must exists here.");
			}
			IPvpLeaveResultHandler handler = GetComponent(typeof(IPvpLeaveResultHandler)) as IPvpLeaveResultHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(pvpUserEventSchemeDataModel.DidPlayerWin, user, userRating, userStatus, lastOpponent, replayBattle));
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// A replay re-enters the battle against lastOpponent with the stored seed. Otherwise the
		/// flow returns to opponent selection, or reloads the scene when no valid opponents remain.
		/// </summary>
		private void LeaveResultFinished(bool replayBattle)
		{
			Action callback = null;
			if (replayBattle)
			{
				callback = delegate
				{
					EnterBattle(replayBattle);
				};
			}
			else
			{
				callback = delegate
				{
					if (CanEnterOpponentSelection())
					{
						EnterOpponentSelection();
					}
					else
					{
						StartCoroutine(InvalidOpponentsRoutine());
					}
				};
			}
			StartCoroutine(LeaveResultFinishedRoutine(replayBattle, callback));
		}

		private IEnumerator LeaveResultFinishedRoutine(bool replayBattle, Action callback)
		{
			isLeavingResult = false;
			// BattleState is reset to Null only when not replaying, so a replay keeps the finished
			// battle's state.
			if (!replayBattle)
			{
				pvpUserEventSchemeDataModel.BattleState = PvpUserEventSchemeDataModel.BattleStateType.Null;
			}
			// Point and point-range reward components are destroyed on both paths, so
			// EnterResultRoutine adds new ones next time.
			Component pointRewardComonent = GetComponent(typeof(IPvpPointReward));
			if (pointRewardComonent != null)
			{
				UnityEngine.Object.Destroy(pointRewardComonent);
			}
			Component pointRangeRewardComonent = GetComponent(typeof(IPvpPointRangeReward));
			if (pointRangeRewardComonent != null)
			{
				UnityEngine.Object.Destroy(pointRangeRewardComonent);
			}
			if (!replayBattle)
			{
				int? ratingDiff = pvpUserEventSchemeDataModel.LastOpponentRatingDiff;
				// True when the displayed maximum rating is at or below the opponent's internal
				// rating after the battle. For example, 1500 <= 1520 gives true.
				bool exceededDispMaximumRating = pvpUserEventSchemeDataModel.LastDispMaximumRatingAfterBattle <= pvpUserEventSchemeDataModel.LastOpponentInternalRatingAfterBattle;
				pvpUserEventResultSchemeDataModel.LastRating = pvpUserEventResultSchemeDataModel.Rating;
				pvpUserEventResultSchemeDataModel.LastRatingGrade = pvpUserEventResultSchemeDataModel.RatingGrade;
				if (TransactionSetting.UseSakasho)
				{
					PvpMessageQueueSender sender = base.gameObject.AddComponent<PvpMessageQueueSender>();
					// The result type is Lost unless DidPlayerWin is set, and the opponent's user
					// ID is cast to int. A failed request throws once it reports done.
					ITransactionRequest request = sender.UpdateDirtyDaoAndSendPvpBattleLog((int)lastOpponent.UserID, ratingDiff, (!pvpUserEventSchemeDataModel.DidPlayerWin) ? PvpBattleResultType.Lost : PvpBattleResultType.Won, exceededDispMaximumRating, null);
					while (!((IWaitObject)request).IsDone)
					{
						yield return null;
					}
					if (!((IWaitObject)request).IsSuccess)
					{
						throw new Exception("saving message queue failed");
					}
				}
				else
				{
					throw new Exception("Impossible!");
				}
				IPvpUserStatus userStatus = (user as Component).GetComponent(typeof(IPvpUserStatus)) as IPvpUserStatus;
				// Old battle logs are purged only when that has not happened yet and the player
				// has a first-battle time.
				if (!userStatus.HasPurgedOldBattleLog && userStatus.FirstBattleAt.HasValue)
				{
					yield return StartCoroutine(PurgeOldBattleLogRoutine(userStatus));
				}
				else
				{
					Debug.Log(string.Format("already purged or have not battled yet! HasPurgedOldBattleLog: {0}, FirstBattleAt: {1}", userStatus.HasPurgedOldBattleLog, userStatus.FirstBattleAt));
				}
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// Fetches the logs since the first battle, ignoring their contents, then marks the purge
		/// done and saves. That flag enables the new-log check in EnterOpponentSelectionRoutine.
		/// </summary>
		private IEnumerator PurgeOldBattleLogRoutine(IPvpUserStatus userStatus)
		{
			bool received = false;
			Action<IList<IPvpBattleLog>> callback = delegate(IList<IPvpBattleLog> battleLog)
			{
				received = true;
			};
			PvpMessageQueueReceiver receiver = base.gameObject.AddComponent<PvpMessageQueueReceiver>();
			receiver.GetLatestBattleLogAndTransfer(callback, userStatus.FirstBattleAt.Value);
			while (!received)
			{
				yield return null;
			}
			UnityEngine.Object.Destroy(receiver);
			userStatus.PurgedOldBattleLog();
			HeapManager.UpdateDirtyDao();
			Debug.Log("Purged old battle log");
		}

		/// <summary>
		/// No phase check is made here. It leaves battle preparation with the deck-selection flag
		/// set, and LeaveBattlePreparationFinished reaches deck selection only while
		/// selectedOpponent is non-null.
		/// </summary>
		public void StartDeckSelection()
		{
			isStartingDeckSelection = true;
			LeaveBattlePreparation();
		}

		private void EnterDeckSelection()
		{
			// Touch input is guarded while the enter handler runs and released in
			// EnterDeckSelectionFinished with the same key.
			TouchGuardManager.Guard(TouchGuardKeys.EventPvpEnteringDeckSelection.ToString());
			StartCoroutine(EnterDeckSelectionRoutine(delegate
			{
				EnterDeckSelectionFinished();
			}));
		}

		private IEnumerator EnterDeckSelectionRoutine(Action callback)
		{
			isStartingDeckSelection = false;
			isEnteringDeckSelection = true;
			byte deckID = ModelFacade.Get<UserModel>().CurrentDeckID;
			IPvpEnterDeckSelectionHandler handler = GetComponent(typeof(IPvpEnterDeckSelectionHandler)) as IPvpEnterDeckSelectionHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(deckID));
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		private void EnterDeckSelectionFinished()
		{
			isEnteringDeckSelection = false;
			isProcessingDeckSelection = true;
			TouchGuardManager.Unguard(TouchGuardKeys.EventPvpEnteringDeckSelection.ToString());
		}

		public void CancelDeckSelection()
		{
			Debug.Log("Deck selection cancelled");
			LeaveDeckSelection();
		}

		/// <summary>
		/// A deck that fails event verification shows the error and keeps deck selection open. A
		/// valid deck becomes the current deck, the user's unit is refreshed, the change is saved,
		/// and the flow returns to battle preparation.
		/// </summary>
		public void DeckSelected(byte deckID)
		{
			Debug.Log(string.Format("selected deck id: {0}", deckID));
			SpecialFeatureUserDeckModel organizedCorrectie = new SpecialFeatureUserDeckModelBuilder().BuildByEventIDAndDeckID(pvpEventSchedule.EventID, deckID, null);
			PvpDeckVerifier deckVerifier = GetComponent<PvpDeckVerifier>();
			if (!deckVerifier.IsOrganizedCorrectly(organizedCorrectie))
			{
				NoCharacterDeckUnitError(null);
			}
			else
			{
				ModelFacade.Get<UserModel>().CurrentDeckID = deckID;
				user.RefreshUnit();
				HeapManager.UpdateDirtyDao();
				LeaveDeckSelection();
			}
		}

		/// <summary>
		/// Without a handler, no error is shown and the callback never runs.
		/// </summary>
		private void NoCharacterDeckUnitError(Action callback)
		{
			IPvpNoCharacterDeckUnitErrorHandler handler = GetComponent(typeof(IPvpNoCharacterDeckUnitErrorHandler)) as IPvpNoCharacterDeckUnitErrorHandler;
			if (handler != null)
			{
				StartCoroutine(handler.Execute(callback));
			}
		}

		private void LeaveDeckSelection()
		{
			TouchGuardManager.Guard(TouchGuardKeys.EventPvpLeavingDeckSelection.ToString());
			StartCoroutine(LeaveDeckSelectionRoutine(delegate
			{
				LeaveDeckSelectionFinished();
			}));
		}

		private IEnumerator LeaveDeckSelectionRoutine(Action callback)
		{
			isLeavingDeckSelection = true;
			IPvpLeaveDeckSelectionHandler handler = GetComponent(typeof(IPvpLeaveDeckSelectionHandler)) as IPvpLeaveDeckSelectionHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute());
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// Returns to battle preparation whether a deck was chosen or the selection was cancelled.
		/// </summary>
		private void LeaveDeckSelectionFinished()
		{
			isProcessingDeckSelection = false;
			isLeavingDeckSelection = false;
			TouchGuardManager.Unguard(TouchGuardKeys.EventPvpLeavingDeckSelection.ToString());
			EnterBattlePreparation();
		}

		/// <summary>
		/// Requires a selected opponent, whose index is passed with the deck and event ID to the
		/// transition handler.
		/// </summary>
		public void TransitToDeckOrganize(byte deckID)
		{
			StartCoroutine(TransittingToDeckOrganizeRoutine(deckID));
		}

		private IEnumerator TransittingToDeckOrganizeRoutine(byte deckID)
		{
			isTransittingToDeckOrganize = true;
			IPvpTransitToDeckOrganizeHandler handler = GetComponent(typeof(IPvpTransitToDeckOrganizeHandler)) as IPvpTransitToDeckOrganizeHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(selectedOpponent.Index, deckID, pvpEventSchedule.EventID));
			}
			yield break;
		}

		/// <summary>
		/// Ignored while the log view is still being entered. The new-log handler runs with false
		/// before the logs are loaded.
		/// </summary>
		public void StartBattleLog()
		{
			if (isEnteringBattleLog)
			{
				return;
			}
			IPvpNewBattleLogHandler handler = base.gameObject.GetComponent(typeof(IPvpNewBattleLogHandler)) as IPvpNewBattleLogHandler;
			if (handler != null)
			{
				StartCoroutine(handler.Execute(false));
			}
			EnterBattleLog();
		}

		private void EnterBattleLog()
		{
			TouchGuardManager.Guard(TouchGuardKeys.EvnetPvpEnteringBattleLog.ToString());
			StartCoroutine(EnterBattleLogRoutine(delegate
			{
				EnterBattleLogFinished();
			}));
		}

		/// <summary>
		/// Two asynchronous steps run one after the other: raw logs are fetched, then turned into
		/// list entries for this event. Each temporary component is destroyed inside its own
		/// callback, before its wait loop is released.
		/// </summary>
		private IEnumerator EnterBattleLogRoutine(Action callback)
		{
			isEnteringBattleLog = true;
			bool receivedBattleLogs = false;
			IPvpUserStatus userStatus = (user as Component).GetComponent(typeof(IPvpUserStatus)) as IPvpUserStatus;
			IList<IPvpBattleLog> battleLogs = null;
			PvpMessageQueueReceiver receiver = base.gameObject.AddComponent<PvpMessageQueueReceiver>();
			Action<IList<IPvpBattleLog>> receivedCallback = delegate(IList<IPvpBattleLog> myBattleLogs)
			{
				battleLogs = myBattleLogs;
				UnityEngine.Object.Destroy(receiver);
				receivedBattleLogs = true;
			};
			PvpMessageQueueReceiver pvpMessageQueueReceiver = receiver;
			Action<IList<IPvpBattleLog>> action = receivedCallback;
			long? firstBattleAt = userStatus.FirstBattleAt;
			// A player with no first-battle time uses the current time in seconds as the start
			// point.
			pvpMessageQueueReceiver.GetLatestBattleLogAndTransfer(action, (!firstBattleAt.HasValue) ? DateUtil.UnixTimeAsSecs() : firstBattleAt.Value);
			while (!receivedBattleLogs)
			{
				yield return null;
			}
			bool receivedListBattleLogs = false;
			IList<IPvpListBattleLog> listBattleLogs = null;
			PvpListBattleLogBuilder builder = base.gameObject.AddComponent<PvpListBattleLogBuilder>();
			Action<IList<IPvpListBattleLog>> receivedListBattleLogCallback = delegate(IList<IPvpListBattleLog> myListBattleLogs)
			{
				listBattleLogs = myListBattleLogs;
				UnityEngine.Object.Destroy(builder);
				receivedListBattleLogs = true;
			};
			builder.BuildByBattleLogs(receivedListBattleLogCallback, battleLogs, pvpUserEventSchemeDataModel.EventID);
			while (!receivedListBattleLogs)
			{
				yield return null;
			}
			IPvpEnterBattleLogHandler handler = GetComponent(typeof(IPvpEnterBattleLogHandler)) as IPvpEnterBattleLogHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(listBattleLogs));
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		private void EnterBattleLogFinished()
		{
			isEnteringBattleLog = false;
			isProcessingBattleLog = true;
			TouchGuardManager.Unguard(TouchGuardKeys.EvnetPvpEnteringBattleLog.ToString());
		}

		/// <summary>
		/// Ignored while already leaving. The log view does not touch the other phase flags, so
		/// leaving it returns to whatever phase is underneath.
		/// </summary>
		public void LeaveBattleLog()
		{
			if (isLeavingBattleLog)
			{
				return;
			}
			TouchGuardManager.Guard(TouchGuardKeys.EvnetPvpLeavingBattleLog.ToString());
			StartCoroutine(LeaveBattleLogRoutine(delegate
			{
				LeaveBattleLogFinished();
			}));
		}

		private IEnumerator LeaveBattleLogRoutine(Action callback)
		{
			isLeavingBattleLog = true;
			IPvpLeaveBattleLogHandler handler = GetComponent(typeof(IPvpLeaveBattleLogHandler)) as IPvpLeaveBattleLogHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute());
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		private void LeaveBattleLogFinished()
		{
			isProcessingBattleLog = false;
			isLeavingBattleLog = false;
			TouchGuardManager.Unguard(TouchGuardKeys.EvnetPvpLeavingBattleLog.ToString());
		}

		/// <summary>
		/// Unlike FinishResult, no phase check is made. It leaves the result and re-enters the
		/// battle as a replay.
		/// </summary>
		public bool ReplayBattle()
		{
			LeaveResult(true);
			return true;
		}

		public void ShowCharacterDetail(ISpecialFeatureUserCharacter userCharacter)
		{
			StartCoroutine(ShowCharacterDetailRoutine(userCharacter));
		}

		private IEnumerator ShowCharacterDetailRoutine(ISpecialFeatureUserCharacter userCharacter)
		{
			IPvpCharacterDetailHandler handler = GetComponent(typeof(IPvpCharacterDetailHandler)) as IPvpCharacterDetailHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(userCharacter));
			}
		}

		/// <summary>
		/// Defaults to opponent selection with no opponent index when no parameter was passed to
		/// the scene.
		/// </summary>
		private PvpSceneParameter GetSceneParameter()
		{
			PvpSceneParameter param = SceneSwitcher.GetAndDestroyParam<PvpSceneParameter>();
			if (param == null)
			{
				param = new PvpSceneParameter(PvpSceneParameter.InnerStateType.OpponentSelection, null);
			}
			return param;
		}

		/// <summary>
		/// After the handler, the Pvp scene is reloaded, so launch runs again from the start.
		/// </summary>
		private IEnumerator InvalidOpponentsRoutine()
		{
			IPvpInvalidOpponentsHandler handler = GetComponent(typeof(IPvpInvalidOpponentsHandler)) as IPvpInvalidOpponentsHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute());
			}
			yield return StartCoroutine(SwitchSceneRoutine(Scenes.Pvp, null, string.Empty));
			yield break;
		}

		private IEnumerator OpponentsExpiredRoutine()
		{
			IPvpOpponentsExpiredHandler handler = GetComponent(typeof(IPvpOpponentsExpiredHandler)) as IPvpOpponentsExpiredHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute());
			}
			yield return StartCoroutine(SwitchSceneRoutine(Scenes.Pvp, null, string.Empty));
			yield break;
		}

		/// <summary>
		/// Validates the current deck, built under this event's rules, against the user's maximum
		/// deck cost. Only the CostOver error counts here.
		/// </summary>
		private bool IsDeckCostOver()
		{
			UserModel userModel = ModelFacade.Get<UserModel>();
			SpecialFeatureUserDeckModel deck = new SpecialFeatureUserDeckModelBuilder().BuildByEventIDAndDeckID(pvpEventSchedule.EventID, userModel.CurrentDeckID, null);
			IList<ValidationError> validationError = deck.Validate((uint)userModel.DeckCostMax);
			return validationError.Contains(ValidationError.CostOver);
		}

		/// <summary>
		/// Reads selectedOpponent, which DecideBattlePower has already checked to be non-null.
		/// </summary>
		private IEnumerator DeckCostOverRoutine()
		{
			IPvpDeckCostOverHandler handler = GetComponent(typeof(IPvpDeckCostOverHandler)) as IPvpDeckCostOverHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(pvpEventSchedule.EventID, selectedOpponent.Index));
			}
			yield break;
		}

		/// <summary>
		/// The reward claim and the closed handler run side by side, and the handler receives the
		/// claim object. The switch to City waits until the claim callback has fired and any dirty
		/// models were sent.
		/// </summary>
		private IEnumerator ClosedRoutine()
		{
			bool isHandlingReward = true;
			EventRankingRewardClaimHandler eventRankingRewardClaimHandler = base.gameObject.AddComponent<EventRankingRewardClaimHandler>();
			eventRankingRewardClaimHandler.Process(pvpEventSchedule.EventID, delegate
			{
				isHandlingReward = false;
				if (HeapManager.IsDirtyDaoExists)
				{
					HeapManager.UpdateDirtyDao();
				}
			});
			IPvpClosedHandler handler = GetComponent(typeof(IPvpClosedHandler)) as IPvpClosedHandler;
			if (handler != null)
			{
				yield return StartCoroutine(handler.Execute(eventRankingRewardClaimHandler));
			}
			while (isHandlingReward)
			{
				yield return null;
			}
			UnityEngine.Object.Destroy(eventRankingRewardClaimHandler);
			yield return StartCoroutine(SwitchSceneRoutine(Scenes.City, null, string.Empty));
			yield break;
		}

		/// <summary>
		/// Retries a refused scene switch every 0.2 seconds, and the 50th failure throws. At most
		/// 49 waits, about 9.8 seconds, pass before it gives up.
		/// </summary>
		private IEnumerator SwitchSceneRoutine(Scenes scene, object sceneSwitchParam = null, string transitionPrefab = "")
		{
			int tryCount = 0;
			while (!SceneSwitcher.SwitchScene(scene, sceneSwitchParam, transitionPrefab))
			{
				tryCount++;
				if (tryCount >= 50)
				{
					throw new Exception("SceneSwitcher.SwitchScene failed.");
				}
				yield return new WaitForSeconds(0.2f);
			}
		}
	}
}
