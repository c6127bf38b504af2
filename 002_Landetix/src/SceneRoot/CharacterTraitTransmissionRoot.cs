/*
 * Runs the trait-transmission screen, which has three inner scenes: base character select, trait
 * select and effect. Initialize starts a coroutine that builds the user characters, decks and the
 * transmission facade, and textures the background. It then runs each inner scene's initializer to
 * completion in place, wires their events back to this root, and waits for the audio banks before
 * entering the select scene. Every move between inner scenes goes through SwitchScene, which runs
 * the old scene's closer alongside the new scene's opener. Detail, effect and confirmation dialogs
 * are added as children of one shared dialogPanel, which fades in and out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Tutorial;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Character.TraitTransmission;
using Landetix.Model.Deck;
using Landetix.Model.SceneParameter;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using UnityEngine;
using CommonScenes = Landetix.GameComponent.Common.Scenes;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.CharacterTraitTransmission.Controller;
using Landetix.GameComponent.CharacterTraitTransmission.InnerScene;

namespace Landetix.SceneRoot
{
	public class CharacterTraitTransmissionRoot : SceneRoot
	{


		[SerializeField]
		UITexture background = null;

		[SerializeField]
		CharacterTraitTransmissionBaseSelectScene characterSelectScene = null;

		[SerializeField]
		CharacterTraitTransmissionTraitSelectScene traitSelectScene = null;

		[SerializeField]
		CharacterTraitTransmissionEffectScene effectScene = null;

		[SerializeField]
		ListUserCharacterController switchTimingSpriteCharacterController = null;

		[SerializeField]
		ListDetailedUserCharacterController switchTimingLabelCharacterController = null;

		[SerializeField]
		UISwitchingLabel switchTimingLabel = null;

		[SerializeField]
		UISwitchingSprite switchTimingSprite = null;

		[SerializeField]
		UISwitchingLabel switchOptionTimingLabel = null;

		[SerializeField]
		private UIPanel dialogPanel = null;

		[SerializeField]
		private GameObject characterDetailPrefab = null;

		[SerializeField]
		private GameObject transmissionEffectPrefab = null;

		[SerializeField]
		private GameObject transmissionConfirmationDialogPrefab = null;

		[SerializeField]
		private DeALAudioBankLoader audioBankLoader = null;

		/// <summary>
		/// Stays null until the first EnterSceneProcess finishes. While it is null,
		/// SwitchSceneProcess skips the exit step and OnDestroy skips ExittedScene.
		/// </summary>
		private IInnerScene currentScene = null;

		private IResourceCache resourceCache;

		private UserModel userModel;

		private DecksModel decks;

		private IList<UserCharacterModel> userCharacters;

		private UserCharacterBuilder userCharacterBuilder;

		private TraitTransmissionFacade traitTransmissionFacade;

		/// <summary>
		/// Set only by AllBankLoaded, the handler for the audio loader's event. GetInitializer
		/// polls this flag once per frame before it starts the BGM and the first inner scene.
		/// </summary>
		private bool allBankLoaded = false;

		/// <summary>
		/// One instance is shared with the select scene and both switch-timing controllers.
		/// SwitchSceneProcess suspends it for the whole of each inner-scene switch and resumes it
		/// afterwards.
		/// </summary>
		private TimeLine timeLine = new TimeLine();



		private void Awake()
		{
			// The dialog panel starts pushed back to z -10000. ShowDialogPanel brings it to z 0,
			// and HideDialogPanel sends it back once its fade-out finishes.
			dialogPanel.gameObject.HideByZ(-10000f);
			// The handler only sets allBankLoaded, and GetInitializer waits on that flag.
			audioBankLoader.AllAudioBankLoaded += this.AllBankLoaded;
		}

		private void OnDestroy()
		{
			// currentScene is still null if the root is destroyed before any inner scene has been
			// entered.
			if (currentScene != null)
			{
				currentScene.ExittedScene();
			}
		}

		protected override void OnSceneUnloadStarted()
		{
			CachedResourceManager.Instance.DisposeAllQueue();
			CachedResourceManager.Instance.DisposeAllResource();
		}



		protected override void Initialize()
		{
			base.Initialize();
			// The rest of setup runs as a coroutine so that it can yield frames, both after
			// setting the background and while waiting for audio banks.
			StartCoroutine(GetInitializer());
		}

		private IEnumerator GetInitializer()
		{
			resourceCache = CachedResourceManager.Instance.ResourceCache;
			userModel = ModelFacade.Get<UserModel>();
			userCharacterBuilder = new UserCharacterBuilder();
			userCharacters = userCharacterBuilder.BuildAll();
			// ResetDecks must run first, because it fills decks and BuildDefault on the next line
			// reads it.
			ResetDecks();
			traitTransmissionFacade =
				new TraitTransmissionFacadeBuilder().BuildDefault(decks);

			HudManager.ResetAnchors();
			HudManager.ShowFooter(HudMode.CharacterTraitTransmission, false);

			Texture bgTexture =
				resourceCache.GetResource<Texture>(
					"Textures/CharacterReinforce/ReinforceBackground.png");
			Texture bgMaskTexture =
				resourceCache.GetResource<Texture>(
					"Textures/CharacterReinforce/ReinforceBackground_mask.png");
			background.mainTexture = bgTexture;
			// Copying the material means the two SetTexture calls change only this widget's
			// material. Any other user of the original material is left as it was.
			Material backgroundMaterial = new Material(background.material);
			backgroundMaterial.SetTexture("_MainTex", bgTexture);
			backgroundMaterial.SetTexture("_MaskTex", bgMaskTexture);
			background.material = backgroundMaterial;

			// Waits one frame after the background is set, before the inner scenes are
			// initialized.
			yield return null;

			{
				// The empty loop drives the initializer to its end within the current frame.
				// Anything it yields is discarded, so no wait inside it delays this coroutine.
				IEnumerator initializer =
					characterSelectScene.GetInitializer(
						resourceCache, userCharacters, traitTransmissionFacade, decks, timeLine);
				while (initializer.MoveNext())
				{
					//Do Nothing
				}
			}
			characterSelectScene.BackButtonTapped += this.BackButtonTappedOnSelectCharacterScene;
			characterSelectScene.TransmissionButtonTapped +=
				this.TransmissionButtonTappedOnSelectCharacterScene;
			characterSelectScene.ShowingCharacterDetail += ShowCharacterDetail;

			{
				IEnumerator initializer =
					traitSelectScene.GetInitializer(resourceCache, traitTransmissionFacade, userModel);
				while (initializer.MoveNext())
				{
					//Do Nothing
				}
			}
			traitSelectScene.BackButtonTapped += this.BackButtonTappedOnTraitSelectScene;
			traitSelectScene.TraitTransmitted += this.TraitTransmittedOnTraitSelectScene;
			traitSelectScene.TransmissionConfirmationRequested += this.ShowTransmissionConfirmationDialog;

			{
				IEnumerator initializer = effectScene.GetInitializer(resourceCache);
				while (initializer.MoveNext())
				{
					//Do Nothing
				}
			}
			effectScene.Finished += this.TappedOnEffectScene;

			// Each inner scene gets a method of another scene as its transition check. The select
			// scene uses the trait scene's method, the trait scene uses the select scene's, and
			// the effect scene uses the trait scene's.
			characterSelectScene.isAbleToTransitToBaseSelectScene = traitSelectScene.IsAbleToTransitToBaseSelectScene;
			traitSelectScene.isAbleToTransitToTraitSelectScene = characterSelectScene.IsAbleToTransitToTraitSelectScene;
			effectScene.isAbleToTransitToEffectScene = traitSelectScene.IsAbleToTransitToEffectScene;

			// This runs only when at least one character exists. With an empty list, both
			// switch-timing controllers are left uninitialized.
			if (1 <= userCharacters.Count)
			{
				// A separate model is built from the first character's ID and flagged protected.
				// It is used only to initialize the switch-timing sprite controller.
				UserCharacterDataEntry userCharacterDataEntry =
					new UserCharacterDataEntry(userCharacters[0].CharacterID);
				UserCharacterModel userCharacter = new UserCharacterBuilder().
					BuildByUserCharacterData(userCharacterDataEntry);
				userCharacter.IsProtected = true;
				switchTimingSpriteCharacterController.IsOrganizedInDeck = true;
				{
					IEnumerator initializer = switchTimingSpriteCharacterController.
						GetInitializer(resourceCache, userCharacter, timeLine);
					while (initializer.MoveNext())
					{
						//Do Nothing
					}
				}

				{
					IEnumerator initializer = switchTimingLabelCharacterController.GetInitializer(timeLine);
					while (initializer.MoveNext())
					{
						//Do Nothing
					}
				}
			}

			TutorialDirector.Instance.PrepareFirstTime(TutorialID.FirstTraitTransmission);
			// Yields one frame per check. If the loader's event never fires, the BGM never plays
			// and no inner scene is entered.
			while (!allBankLoaded) 
			{
				yield return null;
			}

			DeALAudio.Instance.Play("CommonNormalBGM", "BGM", null);

			// GetSceneParameter falls back to Select when no parameter was passed in.
			CharacterEvolutionSceneParameter sceneParameter = GetSceneParameter();
			// Only Select is a supported entry point; Evolve or any other value throws.
			switch (sceneParameter.InnerScene)
			{
			case CharacterEvolutionSceneParameter.InnerSceneType.Select:
				EnterCharacterSelectScene();
				break;

			case CharacterEvolutionSceneParameter.InnerSceneType.Evolve:
			default:
				throw new Exception("Impossible!");
			}
		}



		private void EnteredHighLoadMode()
		{
			timeLine.Suspend();
			TeldaRel.Singleton<CachedResourceManager>.Instance.SuspendLoading();
		}

		private void ExittedHighLoadMode()
		{
			timeLine.Resume();
			TeldaRel.Singleton<CachedResourceManager>.Instance.ResumeLoading();
		}
		
		private void SwitchScene(IInnerScene scene, Action callback)
		{
			// The key string has to match the Unguard call in Callback. Touch input stays blocked
			// until the switch coroutine completes and the caller's own callback has run.
			TouchGuardManager.Guard("CharacterTraitTransmissionRoot.SwitchScene");

			Action Callback = () =>
			{
				if (callback != null)
				{
					callback();
				}

				TouchGuardManager.Unguard("CharacterTraitTransmissionRoot.SwitchScene");
			};

			// Callback is passed as the completion action, so it runs after SwitchSceneProcess
			// rather than straight away.
			CoroutineManager.Instance.StartCoroutine(SwitchSceneProcess(scene), Callback);
		}
		
		private IEnumerator SwitchSceneProcess(IInnerScene scene)
		{
			EnteredHighLoadMode();

			IList<IEnumerator> coroutines = new List<IEnumerator>();
			// On the first switch, only the enter process runs, and the opener receives null as
			// the previous scene.
			if (currentScene != null)
			{
				coroutines.Add(ExitSceneProcess(currentScene, scene));
			}
			coroutines.Add(EnterSceneProcess(currentScene, scene));

			// The closer and opener are stepped together. This loop yields null each frame rather
			// than processes.Current, and high-load mode stays on until both have ended.
			IEnumerator processes = coroutines.GetParallelized();
			while (processes.MoveNext())
			{
				yield return null;
			}

			ExittedHighLoadMode();
		}

		/// <summary>
		/// Both parameters shadow the currentScene field, so this method never reads or writes the
		/// field itself.
		/// </summary>
		private IEnumerator ExitSceneProcess(IInnerScene currentScene, IInnerScene nextScene)
		{
			currentScene.ExittingScene();
			IEnumerator finalizer = currentScene.GetCloser(nextScene);
			while (finalizer.MoveNext())
			{
				yield return finalizer.Current;
			}
			currentScene.ExittedScene();
		}

		private IEnumerator EnterSceneProcess(IInnerScene currentScene, IInnerScene nextScene)
		{
			nextScene.EnteringScene();
			IEnumerator initializer = nextScene.GetOpener(currentScene);
			while (initializer.MoveNext())
			{
				yield return initializer.Current;
			}
			nextScene.EnteredScene();
			// The field changes only after the opener ends, so during a transition currentScene
			// still holds the outgoing scene.
			this.currentScene = nextScene;
		}

		private void EnterCharacterSelectScene()
		{
			SwitchScene(characterSelectScene, null);
		}

		private void EnterTraitSelectScene(IUserCharacter userCharacter)
		{
			// The parameters are set before the switch so that the trait scene's opener already
			// has the chosen character.
			traitSelectScene.SetSceneParams(userCharacter);
			SwitchScene(traitSelectScene, null);
		}

		private void EnterEffectScene(TraitTransmissionResult traitTransmissionResult, Func<bool> isQualifiedToGoEffectScene)
		{
			effectScene.SetSceneParams(traitTransmissionResult, isQualifiedToGoEffectScene);
			SwitchScene(effectScene, null);
		}



		private void BackButtonTappedOnSelectCharacterScene()
		{
			SceneSwitcher.SwitchScene(CommonScenes.City, null, string.Empty);
		}

		private void TransmissionButtonTappedOnSelectCharacterScene()
		{
			// Passes on the character currently selected in the select scene.
			EnterTraitSelectScene(characterSelectScene.UserCharacter);
		}

		private void BackButtonTappedOnTraitSelectScene()
		{
			EnterCharacterSelectScene();
		}

		private void TraitTransmittedOnTraitSelectScene(TraitTransmissionResult traitTransmissionResult)
		{
			// Only the base character's instance ID goes into the removal list.
			IList<uint> removeTargetUserCharacterInstanceIDs = new List<uint>();
			removeTargetUserCharacterInstanceIDs.Add(traitTransmissionResult.BaseCharacterInstanceID);
			characterSelectScene.RemoveUserCharactersFromList(removeTargetUserCharacterInstanceIDs);
			RemoveDisposedUserCharacters();

			// After the removal, the select scene picks its first remaining character and
			// refreshes which list entries are available.
			characterSelectScene.SelectFirstCharacter();
			characterSelectScene.UpdateCharacterListAvailability();

			//セーブを実行し、その処理が終わった後にEffectSceneを開始する。
			ITransactionRequest request = HeapManager.UpdateDirtyDao(false, null, true);
			// The predicate reads the request every time it is called. It returns false while the
			// save is pending and also after a failed save, so it is true only once IsDone and
			// IsSuccess are both true.
			Func<bool> isQualifiedToGoEffectScene = () =>
			{
				return request.IsDone && request.IsSuccess;
			};

			EnterEffectScene(traitTransmissionResult, isQualifiedToGoEffectScene);
		}



		private void TappedOnEffectScene()
		{
			EnterCharacterSelectScene();
		}

		private void RemoveDisposedUserCharacters()
		{
			// Matches are collected first and removed in a second loop, so userCharacters is not
			// changed while it is being enumerated.
			IList<UserCharacterModel> removeTargetUserCharacters =
				new List<UserCharacterModel>();
			foreach (UserCharacterModel userCharacter in userCharacters)
			{
				if (userCharacter.IsDisposed)
				{
					removeTargetUserCharacters.Add(userCharacter);
				}
			}

			foreach (UserCharacterModel userCharacter in removeTargetUserCharacters)
			{
				userCharacters.Remove(userCharacter);
			}
		}

		private void ResetDecks()
		{
			// Builds every user deck as a map with byte keys and turns it into the DecksModel that
			// the facade and select scene use.
			Dictionary<byte, UserDeckModel> decksMap =
				new UserDeckModelBuilder().BuildAll();
			decks = new DecksBuilder().BuildByDeckMap(decksMap);
		}

		private void ShowDialogPanel()
		{

			// This guard is released by the fade-in's onFinished callback, so touch is blocked for
			// the 0.1 s fade.
			TouchGuardManager.Guard("CharacterEvolutionRoot.ShowDialogPanel");
			dialogPanel.gameObject.ShowByZ(0f);
			// The alpha is forced to 0 first, so the tween always fades from fully transparent to
			// 1.
			dialogPanel.alpha = 0f;

			TweenAlpha tweenAlpha = TweenAlpha.Begin(dialogPanel.gameObject, 0.1f, 1f);
			EventDelegate.Set(tweenAlpha.onFinished, () =>
			{
				// The tween component is destroyed once it finishes. The next show or hide then
				// begins a fresh TweenAlpha.
				UnityEngine.Object.Destroy(tweenAlpha);
				TouchGuardManager.Unguard("CharacterEvolutionRoot.ShowDialogPanel");
			}
			);
		}

		private void HideDialogPanel()
		{
			// Unlike showing, hiding sets no touch guard. The panel is moved back to z -10000 only
			// after the fade reaches 0.
			TweenAlpha tweenAlpha = TweenAlpha.Begin(dialogPanel.gameObject, 0.1f, 0f);
			EventDelegate.Set(tweenAlpha.onFinished, () =>
			{
				dialogPanel.gameObject.HideByZ(-10000f);
				UnityEngine.Object.Destroy(tweenAlpha);
			}
			);
		}

		private void AllBankLoaded()
		{
			allBankLoaded = true;
		}

		private void ShowCharacterDetail(IUserCharacter userCharacter)
		{
			// A null character is ignored, so no sound plays and no panel opens.
			if (userCharacter == null)
			{
				return;
			}

			DeALAudio.Instance.Play("CommonUISE", "Okay");
			ShowDialogPanel();

			GameObject characterDetailGameObject = NGUITools.AddChild(dialogPanel.gameObject, characterDetailPrefab);
			CharacterDetailController characterDetailController = characterDetailGameObject.GetComponent<CharacterDetailController>();
			uint sceneID = 16u;
			characterDetailController.IsUnloadTexture = true;
			characterDetailController.Initialize(userCharacter, sceneID);
			// The detail view is placed one depth above the dialog panel so that it draws over the
			// panel.
			characterDetailController.SetPanelDepth(dialogPanel.depth + 1);
			// The closure captures this character, so closing refreshes that same character in the
			// select scene and then hides the panel.
			characterDetailController.Closing += () => CloseCharacterDetail(userCharacter);
		}

		private void CloseCharacterDetail(IUserCharacter userCharacter)
		{
			characterSelectScene.CharacterStatusUpdated(userCharacter);
			traitSelectScene.CharacterStatusUpdated();
			HideDialogPanel();
		}

		private void ShowTransmissionEffect(uint traitBookID, string traitBookName, Action closed)
		{
			ShowDialogPanel();
			GameObject transmissionEffectGameObject = NGUITools.AddChild(dialogPanel.gameObject, transmissionEffectPrefab);
			TransmissionEffectController transmissionEffectController = transmissionEffectGameObject.GetComponent<TransmissionEffectController>();
			// Initialized in place, in the same way as the inner scenes.
			IEnumerator initializer = transmissionEffectController.GetInitializer();
			while (initializer.MoveNext())
			{
				//do nothing
			}

			// The controller is registered with HistoryManager while the effect is showing. The
			// confirm handler unregisters it before destroying the object.
			HistoryManager.PushBackableElem(transmissionEffectController);

			IEnumerator effector = transmissionEffectController.GetAnimator(traitBookID, traitBookName);
			transmissionEffectController.ConfirmButtonTapped += () =>
			{
				HistoryManager.RemoveBackableElem(transmissionEffectController);
				UnityEngine.Object.Destroy(transmissionEffectGameObject);
				HideDialogPanel();
				closed();
			}
			;

			// The animation coroutine runs on this root, so it stops if the root is disabled or
			// destroyed.
			StartCoroutine(effector);
		}
		
		private void ShowTransmissionConfirmationDialog(UserCharacterModel userCharacter, Action yesAction, Action noAction)
		{
			ShowDialogPanel();

			GameObject transmissionConfirmationDialogGameObject =
				NGUITools.AddChild(dialogPanel.gameObject, transmissionConfirmationDialogPrefab);
			TransmissionConfirmationDialogController controller =
				transmissionConfirmationDialogGameObject.GetComponent<TransmissionConfirmationDialogController>();
			// No and Cancelled act the same: each hides the panel and then calls noAction if it
			// was given. Only Yes calls yesAction.
			controller.NoSelected += () =>
			{
				HideDialogPanel();
				if (noAction != null)
				{
					noAction();
				}
			};

			controller.YesSelected += () =>
			{
				HideDialogPanel();
				if (yesAction != null)
				{
					yesAction();
				}
			};

			controller.Cancelled += () =>
			{
				HideDialogPanel();
				if (noAction != null)
				{
					noAction();
				}
			};

			controller.Open(resourceCache, userCharacter);
		}
		
		private CharacterEvolutionSceneParameter GetSceneParameter()
		{
			// The parameter is removed from SceneSwitcher as it is read. A missing parameter
			// becomes a Select parameter, so a direct entry opens the character select scene.
			CharacterEvolutionSceneParameter sceneParameter =
				SceneSwitcher.GetAndDestroyParam<CharacterEvolutionSceneParameter>();
			if (sceneParameter == null)
			{
				sceneParameter = new CharacterEvolutionSceneParameter(
					CharacterEvolutionSceneParameter.InnerSceneType.Select);
			}

			return sceneParameter;
		}
	}
}
