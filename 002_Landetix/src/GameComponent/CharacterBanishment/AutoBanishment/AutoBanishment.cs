/*
 * Runs the auto-banishment session as a state machine: one path edits and saves the banishment
 * settings, and the other repeatedly picks and banishes owned characters. Initialize builds the
 * transition table and creates Config, so it must run before any Trigger. BeginBanishment
 * refreshes the eligible card list and builds the selection strategy before entering PickupState.
 * PickupState then fills banishmentModel with the recommended targets and waits for an outside
 * ExecuteBanishment event. BanishmentState banishes the targets, sends item logs, refreshes the
 * list, and either loops back to picking or ends in FinalState. FinalState writes dirty data only
 * when a banish succeeded.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.GameComponent.Common.StateMachine.WithTransitionTable;
using Landetix.HadoopLogs;
using Landetix.Model.Character;
using Landetix.Model.Character.Banishment;

namespace Landetix.GameComponent.CharacterBanishment.AutoBanishment
{
	public class AutoBanishment : GameBehaviour
	{
		public enum EventType
		{
			BeginEditConfig,
			BeginBanishment,

			FinishConfig,
			CancelConfig,

			ConfigUpdated,

			ExecuteBanishment,

			CancelBanishment,
			ContinueBanishment,
		}

		/// <summary>
		/// Null until Initialize runs, so calling Trigger before Initialize throws a
		/// NullReferenceException.
		/// </summary>
		private Fsm<AutoBanishment, EventType> fsm;

		/// <summary>
		/// Created lazily by UpdateTargetUserCharacters. PickupTargets and ExecuteBanishment use it
		/// without a null check, so a target refresh must come first.
		/// </summary>
		private BanishmentModel banishmentModel = null;
		private BanishmentConfiguredAutoTargetSelectionStrategy selectionStrategy = null;
		/// <summary>
		/// Reset on each entry to InitialState and set only after Banish returns a result;
		/// FinalizeFsm reads it to decide whether to flush data.
		/// </summary>
		private bool banishmentExecuted = false;

		public IList<UserCharacterModel> TargetUserCharacters { get; private set; }
		public IList<UserCharacterModel> CurrentBanishmentUserCharacters { get; private set; }
		/// <summary>
		/// Copied from the selection strategy after each pickup and cleared to null once a batch
		/// has been executed.
		/// </summary>
		public Dictionary<int, Dictionary<int, List<UserCharacterModel>>> CurrentBanishmentUserCharactersMap { get; private set; }

		public bool EditConfigurationEnabled { get; set; }
		public AutoBanishmentConfig Config { get; private set; }

		public int CurrentExpectedEarnMoney
		{
			get
			{
				return this.banishmentModel == null ? 0 : this.banishmentModel.ExpectedEarnMoney;
			}
		}

		public int LastEarnMoney { get; private set; }


		public FsmState<AutoBanishment, EventType> CurrentState
		{
			get { return fsm == null ? null : fsm.CurrentState; }
		}


		private void Update()
		{
			if (fsm != null) fsm.Update();
		}


		/// <summary>
		/// Calling this again returns early, so the existing state, transitions and Config are
		/// kept.
		/// </summary>
		public void Initialize()
		{
			if (fsm != null) return;

			fsm = new Fsm<AutoBanishment, EventType>(this);

			var initialState = new InitialState();
			var editConfigState = new EditConfigState();
			var updateConfigState = new UpdateConfigState();
			var pickupState = new PickupState();
			var banishmentState = new BanishmentState();
			var finalState = new FinalState();


			fsm.AddState(initialState);
			fsm.AddState(editConfigState);
			fsm.AddState(updateConfigState);
			fsm.AddState(pickupState);
			fsm.AddState(banishmentState);
			fsm.AddState(finalState);

			// InitialState
			initialState.AddTransition(EventType.BeginEditConfig, editConfigState);
			initialState.AddTransition(EventType.BeginBanishment, pickupState);

			// EditConfigState
			editConfigState.AddTransition(EventType.FinishConfig, updateConfigState);

			// UpdateConfigState
			updateConfigState.AddTransition(EventType.ConfigUpdated, initialState);

			// PickupState
			pickupState.AddTransition(EventType.ExecuteBanishment, banishmentState);
			pickupState.AddTransition(EventType.CancelBanishment, finalState);

			// BanishmentState
			banishmentState.AddTransition(EventType.ContinueBanishment, pickupState);
			banishmentState.AddTransition(EventType.CancelBanishment, finalState);

			this.Config = new AutoBanishmentConfig();

			fsm.Start(initialState);
		}


		public void Trigger(EventType eventType)
		{
			fsm.Trigger(eventType);
		}


		public void BeginConfiguration()
		{
			this.Trigger(EventType.BeginEditConfig);
		}

		/// <summary>
		/// The order matters here. PickupState's Enter immediately reads both TargetUserCharacters
		/// and selectionStrategy, so both must be set before the trigger.
		/// </summary>
		public void BeginBanishment(List<uint> rarityBoundaries, int targetCountPerGroup, int targetGroupMax)
		{
			this.UpdateTargetUserCharacters();
			this.selectionStrategy = new BanishmentConfiguredAutoTargetSelectionStrategy(this.Config, rarityBoundaries, targetCountPerGroup, targetGroupMax);
			this.Trigger(EventType.BeginBanishment);
		}


		/// <summary>
		/// Clears the model's targets before adding the new pick, so the model holds only this
		/// round's recommendation and never leftovers from the previous batch.
		/// </summary>
		private void PickupTargets()
		{
			this.banishmentModel.ClearTargetCharacter();
			this.CurrentBanishmentUserCharacters = selectionStrategy.GetRecommendedTarget(this.TargetUserCharacters);
			this.CurrentBanishmentUserCharactersMap = selectionStrategy.UserCharactersMap;
			foreach (var t in this.CurrentBanishmentUserCharacters)
			{
				this.banishmentModel.AddTargetCharacter(t);
			}
		}


		/// <summary>
		/// Rebuilds the list from every owned card each time and skips protected and deck-set
		/// cards. After the first call, TargetUserCharacters is never null, only possibly empty.
		/// </summary>
		private void UpdateTargetUserCharacters()
		{
			if (this.banishmentModel == null)
			{
				this.banishmentModel = new BanishmentModel();
			}

			// すべての所持カード
			IList<UserCharacterModel> ownCards = new UserCharacterBuilder().BuildAll(null);
			// 自動消滅対象にする所持カード
			IList<UserCharacterModel> targetCards = new List<UserCharacterModel>();
			foreach (var own in ownCards)
			{
				// ロック中は対象外にする
				if(own.IsProtected) continue;
				// デッキセットされているカードは対象外にする
				if(this.banishmentModel.IsDeckSetCharacter(own)) continue;
				
				targetCards.Add(own);
			}

			this.TargetUserCharacters = targetCards;
		}

		private void ExecuteBanishment()
		{
			// With no pick, nothing is banished and LastEarnMoney keeps its previous value.
			if (this.CurrentBanishmentUserCharacters == null) return;
			if (this.CurrentBanishmentUserCharacters.Count == 0) return;

			// The expected amount is captured before Banish is called, so LastEarnMoney records
			// the figure for this batch whatever Banish does to the model afterwards.
			this.LastEarnMoney = this.CurrentExpectedEarnMoney;
			var result = this.banishmentModel.Banish();
			if (result != null)
			{
				this.banishmentExecuted = true;
				foreach (var uiLog in result.useItemLogs)
				{
					new UseItemLog(uiLog).Send();
				}

				new GetItemLog(result.getItemLog).Send();
			}

			// The pick is cleared even when Banish returned null, so the next PickupState always
			// starts from a fresh selection.
			this.CurrentBanishmentUserCharacters = null;
			this.CurrentBanishmentUserCharactersMap = null;
		}


		private void SaveConfig()
		{
			if (HeapManager.IsDirtyDaoExists)
			{
				HeapManager.UpdateDirtyDao(false, null, true);
			}
		}

		/// <summary>
		/// Flushes dirty data only if at least one banish in this run returned a result.
		/// </summary>
		private void FinalizeFsm()
		{
			if (this.banishmentExecuted && HeapManager.IsDirtyDaoExists)
			{
				HeapManager.UpdateDirtyDao(false, null, true);
			}
		}

		private class InitialState : FsmState<AutoBanishment, EventType>
		{
			/// <summary>
			/// Also runs on the return from UpdateConfigState, so editing is switched off again
			/// after each saved configuration.
			/// </summary>
			public override void Enter(AutoBanishment owner)
			{
				owner.EditConfigurationEnabled = false;
				owner.banishmentExecuted = false;
			}
		}

		private class EditConfigState : FsmState<AutoBanishment, EventType>
		{
			public override void Enter(AutoBanishment owner)
			{
				owner.EditConfigurationEnabled = true;
			}
		}

		/// <summary>
		/// The steps run in order: save, refresh the targets, then go back to InitialState. The
		/// refresh leaves TargetUserCharacters non-null, and
		/// AutoBanishmentConfigDialog.FinishRoutine waits for exactly that.
		/// </summary>
		private class UpdateConfigState : FsmState<AutoBanishment, EventType>
		{
			public override void Enter(AutoBanishment owner)
			{
				owner.EditConfigurationEnabled = false;

				owner.SaveConfig();
				owner.UpdateTargetUserCharacters();

				owner.Trigger(EventType.ConfigUpdated);
			}
		}

		private class PickupState : FsmState<AutoBanishment, EventType>
		{
			public override void Enter(AutoBanishment owner)
			{
				owner.PickupTargets();
				
				// If nothing was picked, the session ends in FinalState. Otherwise it stays here
				// until ExecuteBanishment is triggered from outside.
				if(owner.CurrentBanishmentUserCharacters == null || owner.CurrentBanishmentUserCharacters.Count == 0)
				{
					owner.Trigger(EventType.CancelBanishment);
				}
			}
		}

		private class BanishmentState : FsmState<AutoBanishment, EventType>
		{
			/// <summary>
			/// Forms the batch loop. For example, if banishing leaves no eligible cards,
			/// CancelBanishment ends the session; otherwise ContinueBanishment picks the next
			/// batch.
			/// </summary>
			public override void Enter(AutoBanishment owner)
			{
				owner.ExecuteBanishment();
				owner.UpdateTargetUserCharacters();
				if (owner.TargetUserCharacters == null || owner.TargetUserCharacters.Count == 0)
				{
					owner.Trigger(EventType.CancelBanishment);
				}
				else
				{
					owner.Trigger(EventType.ContinueBanishment);
				}
			}
		}

		/// <summary>
		/// Has no outgoing transitions, so reaching it ends the session for this instance.
		/// </summary>
		private class FinalState : FsmState<AutoBanishment, EventType>
		{
			public override void Enter(AutoBanishment owner)
			{
				owner.FinalizeFsm();
			}
		}
	}
}
