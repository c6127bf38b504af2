/*
 * Coordinates the war-field exit on the title screen. Initialize wires the button controller with
 * the title transition's dialog show and hide effects. It then reacts to ExitWarField events:
 * detection shows the button or destroys it, and the button's OnExit opens a loading indicator
 * that OnAfterExit closes. After a successful exit, a gem summary dialog comes first when the
 * session consumed any gems, and the completed dialog follows. The completed dialog's OK hides the
 * dialog effect and switches to the Title scene. Subscriptions made in Initialize are undone
 * through the destroy event.
 */
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using System;

namespace Landetix.GameComponent.Title.ExitWarField
{
	public class ExitWarFieldController : GameBehaviour
	{
		[UnityEngine.SerializeField]
		private ExitWarFieldButtonController exitWarFieldButtonController;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject exitWarFieldButtonGameObject;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject gemDialogPrefab;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject completedDialogPrefab;
		
		/// <summary>
		/// Set only by OnExit and reset to null in Initialize, so OnAfterExit closes an indicator
		/// only when the exit started from this screen's button.
		/// </summary>
		private Landetix.GameComponent.Common.UI.LoadingIndicator loadingIndicator;
		
		private UIRoot uiRoot;
		
		private ExitWarField exitWarField;
		
		private TitleTransitionController titleTransitionController;
		
		private TeldaRel.DeAL.AudioBank preloadAudioResourcesAudioBank;
		
		protected void OnDestroy()
		{
			this.destroy();
		}
		
		/// <summary>
		/// Starts as an empty lambda so OnDestroy can invoke it with no subscribers; each
		/// subscription in Initialize adds its matching removal.
		/// </summary>
		private event System.Action destroy = () => {
		};
		
		private void Awake()
		{
			// Keeps the button hidden until CurrentWarFieldDetected reports a war field.
			this.exitWarFieldButtonGameObject.SetActive(false);
		}
		
		public void Initialize(UIRoot uiRoot, ExitWarField exitWarField, TitleTransitionController titleTransitionController, TeldaRel.DeAL.AudioBank preloadAudioResourcesAudioBank)
		{
			this.uiRoot = uiRoot;
			this.exitWarField = exitWarField;
			this.titleTransitionController = titleTransitionController;
			this.preloadAudioResourcesAudioBank = preloadAudioResourcesAudioBank;
			this.loadingIndicator = null;
			this.exitWarFieldButtonController.Initialize(this.uiRoot, this.exitWarField, new System.Action<System.Action>(this.PlayShowDialogEffect), new System.Action<System.Action>(this.PlayHideDialogEffect), preloadAudioResourcesAudioBank);
			this.exitWarFieldButtonController.OnExit = new System.Action(this.OnExit);
			this.exitWarFieldButtonGameObject.SetActive(false);
			if (this.exitWarField != null)
			{
				this.exitWarField.CurrentWarFieldDetected += new System.Action<bool>(this.OnCurrentWarFieldDetected);
				this.destroy += delegate
				{
					this.exitWarField.CurrentWarFieldDetected -= new System.Action<bool>(this.OnCurrentWarFieldDetected);
				};
				this.exitWarField.AfterExit += new System.Action<bool, UserWarFieldSessionDataEntry>(this.OnAfterExit);
				this.destroy += delegate
				{
					this.exitWarField.AfterExit -= new System.Action<bool, UserWarFieldSessionDataEntry>(this.OnAfterExit);
				};
			}
		}
		
		private void OnExit()
		{
			this.loadingIndicator = Landetix.GameComponent.Common.UI.LoadingIndicator.OpenBottomLeftCommunicatingDialog(this.uiRoot.transform, false, null);
		}
		
		private void OnCurrentWarFieldDetected(bool isDetected)
		{
			if (isDetected)
			{
				this.exitWarFieldButtonGameObject.SetActive(true);
			}
			else
			{
				// With no current war field, the button object is removed outright rather than
				// only hidden.
				UnityEngine.Object.Destroy(this.exitWarFieldButtonGameObject);
			}
		}
		
		private void OnAfterExit(bool isSuccess, UserWarFieldSessionDataEntry userWarFieldSessionData)
		{
			if (this.loadingIndicator != null)
			{
				this.loadingIndicator.Close();
			}
			if (!isSuccess)
			{
				// A failed exit throws after the indicator is closed, so neither summary dialog
				// opens.
				throw new Exception("Failed to exit WarField.");
			}
			UserWarFieldSessionDataEntry.StatisticData statisticData = null;
			if (userWarFieldSessionData != null)
			{
				statisticData = userWarFieldSessionData.Statistic;
			}
			// Example: a session with no Statistic, or with ConsumedGemAmount 0, goes straight to
			// the completed dialog, while 5 consumed gems shows the gem dialog first.
			if (statisticData != null && statisticData.ConsumedGemAmount > 0u)
			{
				this.OpenGemDialog(userWarFieldSessionData);
			}
			else
			{
				this.OpenCompletedDialog();
			}
		}
		
		private void OpenGemDialog(UserWarFieldSessionDataEntry userWarFieldSessionData)
		{
			ExitWarFieldGemDialogController gemDialogController = Landetix.GameComponent.Common.UI.GameDialogFactory.CreateDialog<ExitWarFieldGemDialogController>(this.uiRoot.gameObject, this.gemDialogPrefab);
			System.Action onClickOk = delegate
			{
				if (this.preloadAudioResourcesAudioBank != null)
				{
					this.preloadAudioResourcesAudioBank.PlayEvent("Select_Normal", null, null, null);
				}
				// No close effect here, so the dialog effect shown at the confirmation step stays
				// up while the completed dialog replaces this one.
				gemDialogController.OnDialogClose = null;
				gemDialogController.OnDialogClosed = delegate
				{
					this.OpenCompletedDialog();
				};
				gemDialogController.Close();
			};
			gemDialogController.Initialize(this.uiRoot, userWarFieldSessionData);
			gemDialogController.OnClickOk = onClickOk;
			// The open effect is already showing from the confirmation step, so it is not played
			// again.
			gemDialogController.OnDialogOpen = null;
			gemDialogController.Open();
		}
		
		private void OpenCompletedDialog()
		{
			ExitWarFieldCompletedDialogController completedDialogController = Landetix.GameComponent.Common.UI.GameDialogFactory.CreateDialog<ExitWarFieldCompletedDialogController>(this.uiRoot.gameObject, this.completedDialogPrefab);
			System.Action onClickOk = delegate
			{
				if (this.preloadAudioResourcesAudioBank != null)
				{
					this.preloadAudioResourcesAudioBank.PlayEvent("Select_Normal", null, null, null);
				}
				// The dialog effect is hidden here, and the scene switch waits until the close has
				// finished.
				completedDialogController.OnDialogClose = new System.Action<System.Action>(this.PlayHideDialogEffect);
				completedDialogController.OnDialogClosed = delegate
				{
					Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(Landetix.GameComponent.Common.Scenes.Title, null, "LandetixSceneTransition");
				};
				completedDialogController.Close();
			};
			completedDialogController.Initialize(this.uiRoot);
			completedDialogController.OnClickOk = onClickOk;
			completedDialogController.OnDialogOpen = null;
			completedDialogController.Open();
		}
		
		/// <summary>
		/// Runs the effect coroutine on the UI root and hands the callback to the title transition;
		/// the dialog base waits on that callback before finishing its open or close.
		/// </summary>
		private void PlayShowDialogEffect(System.Action callback)
		{
			this.uiRoot.StartCoroutine(this.titleTransitionController.ShowDialogEffect(callback));
		}
		
		private void PlayHideDialogEffect(System.Action callback)
		{
			this.uiRoot.StartCoroutine(this.titleTransitionController.HideDialogEffect(callback));
		}
	}
}
