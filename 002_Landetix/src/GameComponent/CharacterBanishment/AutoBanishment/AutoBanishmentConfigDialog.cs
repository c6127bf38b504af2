/*
 * Shows the auto-banishment settings dialog and drives it through a state machine: open, edit,
 * optionally save, close, then hand off. Initialize puts the linked AutoBanishment into its edit
 * state and starts opening. OpenRoutine copies Config into the slider and toggles. OK runs
 * FinishRoutine, which writes the UI values back to Config and waits for AutoBanishment to save
 * and refresh its targets. Cancel goes straight to closing, so the edited values are never written
 * back. After the close animation, FinalizeFsm either opens AutoBanishmentDialog with the same
 * AutoBanishment or calls onClosed and destroys it, and it always destroys this dialog.
 */
using System;
using System.Collections;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.StateMachine.WithTransitionTable;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.CharacterBanishment.AutoBanishment
{
	public class AutoBanishmentConfigDialog : GameBehaviour, IBackKeyAcceptable
	{
		public enum EventType
		{
			BanishmentInitialized,

			Opened,

			Finish,
			Cancel,

			Finished,

			Closed,
		}

		[SerializeField]
		private UISlider autoBanishmentMaxRaritySlider;

		/// <summary>
		/// These two fields are the rarity values at the slider's two ends, 0 and 1.
		/// CalcMaxRaritySliderValue and CalcMaxRarityValue map between the two scales.
		/// </summary>
		[SerializeField]
		private int autoBanishmentMinRarity = 1;

		[SerializeField]
		private int autoBanishmentMaxRarity = 3;

		[SerializeField]
		private UIToggleSwitch enableAutoBanishmentSettingToggle;

		[SerializeField]
		private UIToggleSwitch includeEnhancedCharactersSettingToggle;

		[SerializeField]
		private UIToggleSwitch includeEvolvedCharactersSettingToggle;

		[SerializeField]
		private UIToggleSwitch includeHavingTraitsCharactersSettingToggle;

		[SerializeField]
		private UIToggleSwitch includeEnhancementCharactersSettingToggle;

		[SerializeField]
		private GameObject autoBanishmentDialogPrefab;

		[SerializeField]
		private AutoBanishmentConfigDialogTransition dialogTransition;

		[SerializeField]
		private BackgroundColorFilter backgroundColorFilter;

		public BackgroundColorFilter BackgroundColorFilter { get { return this.backgroundColorFilter; } }

		/// <summary>
		/// This property can only be set. It turns editing on or off for the slider and all five
		/// toggles at once.
		/// </summary>
		private bool IsEditEnabled
		{
			set
			{
				this.autoBanishmentMaxRaritySlider.enabled = value;
				this.enableAutoBanishmentSettingToggle.ToggleEnabled = value;
				this.includeEnhancedCharactersSettingToggle.ToggleEnabled = value;
				this.includeEvolvedCharactersSettingToggle.ToggleEnabled = value;
				this.includeHavingTraitsCharactersSettingToggle.ToggleEnabled = value;
				this.includeEnhancementCharactersSettingToggle.ToggleEnabled = value;
			}
		}

		private AutoBanishment autoBanishment;
		/// <summary>
		/// Either passed on to AutoBanishmentDialog or called directly in FinalizeFsm, depending on
		/// whether banishment continues.
		/// </summary>
		private Action onClosed;

		private Fsm<AutoBanishmentConfigDialog, EventType> fsm;

		public FsmState<AutoBanishmentConfigDialog, EventType> CurrentState
		{
			get { return this.fsm == null ? null : this.fsm.CurrentState; }
		}


		private void Update()
		{
			if (this.fsm != null) this.fsm.Update();
		}


		/// <summary>
		/// The order matters here. autoBanishment must be stored before the FSM starts, because the
		/// states' Enter methods use it. The toggles start off and disabled, and OpenRoutine later
		/// sets them from Config.
		/// </summary>
		public void Initialize(AutoBanishment autoBanishment, Action onClosed)
		{
			this.autoBanishment = autoBanishment;
			this.onClosed = onClosed;

			fsm = new Fsm<AutoBanishmentConfigDialog, EventType>(this);

			var initialState = new InitialState();
			var openingState = new OpeningState();
			var editState = new EditState();
			var finishState = new FinishState();
			var closingState = new ClosingState();
			var finalState = new FinalState();

			fsm.AddState(initialState);
			fsm.AddState(openingState);
			fsm.AddState(editState);
			fsm.AddState(finishState);
			fsm.AddState(closingState);
			fsm.AddState(finalState);

			initialState.AddTransition(EventType.BanishmentInitialized, openingState);
			openingState.AddTransition(EventType.Opened, editState);
			editState.AddTransition(EventType.Finish, finishState);
			editState.AddTransition(EventType.Cancel, closingState);
			finishState.AddTransition(EventType.Finished, closingState);
			closingState.AddTransition(EventType.Closed, finalState);

			this.IsEditEnabled = false;

			this.enableAutoBanishmentSettingToggle.Initialize(false);
			this.includeEnhancedCharactersSettingToggle.Initialize(false);
			this.includeEvolvedCharactersSettingToggle.Initialize(false);
			this.includeHavingTraitsCharactersSettingToggle.Initialize(false);
			this.includeEnhancementCharactersSettingToggle.Initialize(false);

			this.enableAutoBanishmentSettingToggle.Clicked += this.OnChangeEnableAutoBanishmentSettingValue;
			this.includeEnhancedCharactersSettingToggle.Clicked += this.OnChangeIncludeEnhancedCharactersSettingValue;
			this.includeEvolvedCharactersSettingToggle.Clicked += this.OnChangeIncludeEvolvedCharactersSettingValue;
			this.includeHavingTraitsCharactersSettingToggle.Clicked += this.OnChangeIncludeHavingTraitsCharactersSettingValue;
			this.includeEnhancementCharactersSettingToggle.Clicked += this.OnChangeIncludeEnhancementCharactersSettingValue;

			// Initialize returns early if it has already run. BeginConfiguration then moves
			// AutoBanishment into its edit-config state, which is the only state with a
			// FinishConfig transition.
			this.autoBanishment.Initialize();
			this.autoBanishment.BeginConfiguration();

			this.dialogTransition.Initialize();

			fsm.Start(initialState);

			// BanishmentInitialized moves the dialog from InitialState to OpeningState, which
			// starts the open animation.
			fsm.Trigger(EventType.BanishmentInitialized);
		}


		private void Trigger(EventType eventType)
		{
			this.fsm.Trigger(eventType);
		}


		private void Open()
		{
			this.StartCoroutine(this.OpenRoutine());
		}

		private IEnumerator OpenRoutine()
		{
			var touchGuardKey = "AutoBanishmentConfigDialog.Open";
			// Touch input stays guarded for the whole open animation and is released only after
			// the dialog is registered for the back key.
			TouchGuardManager.Guard(touchGuardKey);

			this.IsEditEnabled = true;

			AutoBanishmentConfig config = this.autoBanishment.Config;

			// Controls are filled from Config each time the dialog opens, replacing the off state
			// set by Initialize.
			this.autoBanishmentMaxRaritySlider.value = this.CalcMaxRaritySliderValue();
			this.enableAutoBanishmentSettingToggle.On = config.EnableAutoBanishment;
			this.includeEnhancedCharactersSettingToggle.On = config.IncludeEnhancedCharacters;
			this.includeEvolvedCharactersSettingToggle.On = config.IncludeEvolvedCharacters;
			this.includeHavingTraitsCharactersSettingToggle.On = config.IncludeHavingTraitsCharacters;
			this.includeEnhancementCharactersSettingToggle.On = config.IncludeEnhancementCharacters;


			// The counter goes up before Open is called, so the loop below waits until the
			// completion callback brings it back to zero. If the callback runs synchronously, the
			// loop is skipped.
			var waitCount = 0;
			waitCount++;
			this.dialogTransition.Open(() =>
			{
				waitCount--;
			});

			while (waitCount > 0) yield return null;

			// The dialog is registered for the back key only once it is fully open, so Back cannot
			// start a cancel during the open animation.
			HistoryManager.PushBackableElem(this);
			
			TouchGuardManager.Unguard(touchGuardKey);

			this.Trigger(EventType.Opened);
		}


		private void Finish()
		{
			this.StartCoroutine(this.FinishRoutine());
		}

		private IEnumerator FinishRoutine()
		{
			// The current UI values are written back to the shared Config before FinishConfig
			// makes AutoBanishment save and refresh its targets.
			AutoBanishmentConfig config = this.autoBanishment.Config;
			config.MaxRarity = this.CalcMaxRarityValue();
			config.EnableAutoBanishment = this.enableAutoBanishmentSettingToggle.On;
			config.IncludeEnhancedCharacters = this.includeEnhancedCharactersSettingToggle.On;
			config.IncludeEvolvedCharacters = this.includeEvolvedCharactersSettingToggle.On;
			config.IncludeHavingTraitsCharacters = this.includeHavingTraitsCharactersSettingToggle.On;
			config.IncludeEnhancementCharacters = this.includeEnhancementCharactersSettingToggle.On;

			this.IsEditEnabled = false;

			// FinishConfig leads to UpdateConfigState, which refreshes TargetUserCharacters. The
			// loop below waits until that list is non-null and then moves on to closing.
			this.autoBanishment.Trigger(AutoBanishment.EventType.FinishConfig);
			while (this.autoBanishment.TargetUserCharacters == null) yield return null;

			this.Trigger(EventType.Finished);
		}


		private void Close()
		{
			this.StartCoroutine(this.CloseRoutine());
		}

		/// <summary>
		/// Mirrors OpenRoutine. Input is guarded until the close animation ends and the back-key
		/// registration is removed, and only then does Closed move the FSM to FinalState.
		/// </summary>
		private IEnumerator CloseRoutine()
		{
			var touchGuardKey = "AutoBanishmentConfigDialog.Close";
			TouchGuardManager.Guard(touchGuardKey);

			var waitCount = 0;
			waitCount++;
			this.dialogTransition.Close(() =>
			{
				waitCount--;
			});

			while (waitCount > 0) yield return null;

			HistoryManager.RemoveBackableElem(this);
			
			TouchGuardManager.Unguard(touchGuardKey);

			this.Trigger(EventType.Closed);
		}


		private void FinalizeFsm()
		{
			// Banishment continues only when it is enabled in Config and the refreshed list has at
			// least one eligible card. In that case AutoBanishment is kept alive and passed on
			// together with onClosed.
			if(this.autoBanishment.Config.EnableAutoBanishment && this.autoBanishment.TargetUserCharacters != null && this.autoBanishment.TargetUserCharacters.Count > 0)
			{
				// The new dialog is added under the same parent. It copies this dialog's
				// background filter and panel depth and sorting order, so it appears in the same
				// layer.
				var shadowObj = NGUITools.AddChild(this.transform.parent.gameObject, this.autoBanishmentDialogPrefab);
				AutoBanishmentDialog dialog = shadowObj.GetComponent<AutoBanishmentDialog>();
				dialog.BackgroundColorFilter.BgColorFilterActive = BackgroundColorFilter.BgColorFilterActive;
				dialog.BackgroundColorFilter.BgColorFilterType = BackgroundColorFilter.BgColorFilterType;
				UIPanel dialogPanel = dialog.GetComponent<UIPanel>();
				UIPanel selfPanel = this.GetComponent<UIPanel>();
				dialogPanel.depth = selfPanel.depth;
				dialogPanel.sortingOrder = selfPanel.sortingOrder;
				dialog.Initialize(this.autoBanishment, this.onClosed);
			}
			else
			{
				if (this.onClosed != null) this.onClosed();

				//hack:ここで消さないとMenuのBackを押しても再度キャラ消滅画面とのHistoryが挟まる。
				UnityEngine.Object.Destroy(this.autoBanishment);
			}

			// Runs on both branches, so this dialog is always destroyed once it reaches
			// FinalState.
			UnityEngine.Object.Destroy(this.gameObject);
		}


		/// <summary>
		/// Called through the back-key history registered in OpenRoutine. It behaves exactly like
		/// the cancel button.
		/// </summary>
		public void Back()
		{
			this.OnClickCancelButton();
		}

		public void OnChangeAutoBanishmentMaxRaritySettingValue()
		{
			Debug.Log ("OnChangeAutoBanishmentMaxRaritySettingValue: " + this.autoBanishmentMaxRaritySlider.value);
			Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal", null);
		}

		public void OnChangeEnableAutoBanishmentSettingValue()
		{
			Debug.Log ("OnChangeEnableAutoBanishmentSettingValue: " + this.enableAutoBanishmentSettingToggle.On);
		}

		public void OnChangeIncludeEnhancedCharactersSettingValue()
		{
			Debug.Log ("OnChangeIncludeEnhancedCharactersSettingValue: " + this.includeEnhancedCharactersSettingToggle.On);
		}

		public void OnChangeIncludeEvolvedCharactersSettingValue()
		{
			Debug.Log ("OnChangeIncludeEvolvedCharactersSettingValue: " + this.includeEvolvedCharactersSettingToggle.On);
		}

		public void OnChangeIncludeHavingTraitsCharactersSettingValue()
		{
			Debug.Log ("OnChangeIncludeHavingTraitsCharactersSettingValue: " + this.includeHavingTraitsCharactersSettingToggle.On);
		}

		public void OnChangeIncludeEnhancementCharactersSettingValue()
		{
			Debug.Log ("OnChangeIncludeEnhancementCharactersSettingValue: " + this.includeEnhancementCharactersSettingToggle.On);
		}

		public void OnClickOkButton()
		{
			this.fsm.Trigger(EventType.Finish);
		}

		public void OnClickCancelButton()
		{
			this.autoBanishment.Trigger(AutoBanishment.EventType.CancelConfig);
			this.fsm.Trigger(EventType.Cancel);
		}


		/// <summary>
		/// The result is clamped to 0–1. For example, with the range 1–3, a MaxRarity of 2 gives
		/// 0.5, and a MaxRarity of 5 gives 1.
		/// </summary>
		public float CalcMaxRaritySliderValue()
		{
			return Mathf.InverseLerp(this.autoBanishmentMinRarity, this.autoBanishmentMaxRarity, this.autoBanishment.Config.MaxRarity);
		}

		/// <summary>
		/// The cast truncates the value. For example, with the range 1–3, a slider value of 0.5
		/// gives 2.0, which becomes 2, and 0.99 gives 2.98, which also becomes 2. Only a slider
		/// value of 1.0 gives 3.
		/// </summary>
		public uint CalcMaxRarityValue()
		{
			return (uint)Mathf.Lerp(this.autoBanishmentMinRarity, this.autoBanishmentMaxRarity, this.autoBanishmentMaxRaritySlider.value);
		}


		/// <summary>
		/// Has no Enter action. Initialize triggers BanishmentInitialized right after Start, so the
		/// dialog leaves this state at once.
		/// </summary>
		private class InitialState : FsmState<AutoBanishmentConfigDialog, EventType>
		{
		}

		private class OpeningState : FsmState<AutoBanishmentConfigDialog, EventType>
		{
			public override void Enter(AutoBanishmentConfigDialog dialog)
			{
				dialog.Open();
			}
		}

		/// <summary>
		/// Has no Enter action and waits here until the OK button triggers Finish or the cancel
		/// button or Back triggers Cancel.
		/// </summary>
		private class EditState : FsmState<AutoBanishmentConfigDialog, EventType>
		{
		}

		private class FinishState : FsmState<AutoBanishmentConfigDialog, EventType>
		{
			public override void Enter(AutoBanishmentConfigDialog dialog)
			{
				dialog.Finish();
			}
		}

		private class ClosingState : FsmState<AutoBanishmentConfigDialog, EventType>
		{
			public override void Enter(AutoBanishmentConfigDialog dialog)
			{
				dialog.Close();
			}
		}

		private class FinalState : FsmState<AutoBanishmentConfigDialog, EventType>
		{
			public override void Enter(AutoBanishmentConfigDialog dialog)
			{
				dialog.FinalizeFsm();
			}
		}
	}
}
