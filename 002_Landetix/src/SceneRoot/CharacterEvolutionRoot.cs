/*
 * Runs a character evolution screen built from three inner scenes: character selection, evolution
 * or limit-break setup, and a result effect. Initialization builds the user character, deck and
 * can-evolve models and sets up the background. It then drives each inner scene's initializer to
 * completion, wires their events to this root, and waits for audio banks before entering the inner
 * scene named by the scene parameter. Inner-scene transitions go through SwitchScene, which blocks
 * touches, pauses the shared timeline and resource loading, and runs the old scene's closer
 * alongside the new scene's opener. Evolution and limit-break results update the selection list
 * and stored data before the effect scene is shown, and a shared dialog panel fades in and out for
 * alerts and character details.
 */
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Tutorial;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Character.Evolution;
using Landetix.Model.Character.LimitBreak;
using Landetix.Model.Deck;
using Landetix.Model.SceneParameter;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.CharacterEvolution.InnerScene;

namespace Landetix.SceneRoot
{
	public class CharacterEvolutionRoot : SceneRoot
	{
		[SerializeField]
		UITexture						background						= null;
		[SerializeField]
		CharacterEvolutionBaseSelectScene	characterSelectScene			= null;
		[SerializeField]
		CharacterEvolutionScene				characterEvolutionScene			= null;
		[SerializeField]
		CharacterEvolutionEffectScene		characterEvolutionEffectScene	= null;
		/// <summary>
		/// Set up in GetInitializer from a model built for the first user character, and only when
		/// at least one character exists.
		/// </summary>
		[SerializeField]
		ListUserCharacterController		switchTimingSpriteCharacterController = null;
		[SerializeField]
		ListDetailedUserCharacterController	switchTimingLabelCharacterController = null;
		/// <summary>
		/// Its GetTimingInfo method is handed to the evolution scene's initializer.
		/// </summary>
		[SerializeField]
		UISwitchingLabel				switchTimingLabel = null;
		[SerializeField]
		UISwitchingSprite				switchTimingSprite = null;
		[SerializeField]
		UISwitchingLabel				switchOptionTimingLabel = null;
		/// <summary>
		/// Shared overlay for alert dialogs and the character detail view. It is kept hidden by Z
		/// offset rather than deactivated.
		/// </summary>
		[SerializeField]
		UIPanel							dialogPanel						= null;
		[SerializeField]
		GameObject						characterDetailPrefab = null;
		[SerializeField]
		DeALAudioBankLoader audioBankLoader = null;

		/// <summary>
		/// Null until the first EnterSceneProcess finishes. It is then replaced only when an opener
		/// has run to its end.
		/// </summary>
		IInnerScene						currentScene					= null;
		IResourceCache					resourceCache					= null;
		DecksModel						decks							= null;
		IList< UserCharacterModel >		userCharacters					= null;
		UserCharacterBuilder			userCharacterBuilder			= null;
		EvolutionFacade					evolutionFacade					= null;
		/// <summary>
		/// Maps a character's InstanceID to whether it can evolve. It is filled once during
		/// initialization and handed to the selection scene.
		/// </summary>
		IDictionary< uint, bool >		evolutionMap					= null;
		LimitBreakFacade				limitBreakFacade				= null;
		/// <summary>
		/// One timeline shared by every inner scene and both list controllers, so suspending it
		/// during scene switches pauses all of them together.
		/// </summary>
		TimeLine						timeLine						= new TimeLine();
		/// <summary>
		/// Set by the AllAudioBankLoaded event. GetInitializer polls it before starting BGM and
		/// entering the first inner scene.
		/// </summary>
		bool							allBankLoaded					= false;

		void Awake()
		{
			// The panel starts pushed to Z -10000. ShowDialogPanel brings it back with ShowByZ,
			// and HideDialogPanel pushes it back to the same offset.
			GameObjectExtension.HideByZ( this.dialogPanel.gameObject, -10000f );
			// Subscribing in Awake lets the flag be set whenever the loader finishes, independent
			// of when the initializer coroutine reaches its wait loop.
			this.audioBankLoader.AllAudioBankLoaded += this.AllBankLoaded;
		}

		void OnDestroy()
		{
			// Only an entered scene gets the exit notification. On destroy it gets ExittedScene
			// directly, without running its closer.
			if ( this.currentScene != null )
			{
				this.currentScene.ExittedScene();
			}
		}

		protected override void	OnSceneUnloadStarted()
		{
			// Queued loads and all cached resources are released when the scene begins unloading.
			Singleton< CachedResourceManager >.Instance.DisposeAllQueue();
			Singleton< CachedResourceManager >.Instance.DisposeAllResource();
		}

		protected override void Initialize()
		{
			base.Initialize();
			// Initialization runs as a coroutine so it can wait across frames, first after setting
			// the background and then for the audio banks.
			this.StartCoroutine( this.GetInitializer() );
		}

		// コレをたたく前にResourceCacheは有効になっていなければならない
		IEnumerator GetInitializer()
		{
			resourceCache = Singleton< CachedResourceManager >.Instance.ResourceCache;
			userCharacterBuilder = new UserCharacterBuilder();
			userCharacters = userCharacterBuilder.BuildAll();
			evolutionFacade = new EvolutionFacade();
			// Order matters here. ResetEvolutionMap iterates userCharacters and uses
			// evolutionFacade, so both must already exist.
			this.ResetDecks();
			this.ResetEvolutionMap();

			HudManager.ResetAnchors();
			HudManager.ShowFooter( HudMode.CharacterEvolution );

			string	backgroundMainTexturePath	= "Textures/CharacterReinforce/ReinforceBackground.png";
			string	backgroundMaskTexturePath	= "Textures/CharacterReinforce/ReinforceBackground_mask.png";

			Texture	backgroundMainTexture		= resourceCache.GetResource< Texture >( backgroundMainTexturePath );
			Texture	backgroundMaskTexture		= resourceCache.GetResource< Texture >( backgroundMaskTexturePath );
			background.mainTexture				= backgroundMainTexture;
			// A copy of the widget's material is made so that setting the main and mask textures
			// does not change the material it was created from.
			Material	characterReinforcePrefabMaterial = new Material( background.material );
			characterReinforcePrefabMaterial.SetTexture( "_MainTex", backgroundMainTexture );
			characterReinforcePrefabMaterial.SetTexture( "_MaskTex", backgroundMaskTexture );
			background.material = characterReinforcePrefabMaterial;

			// Gives one frame after the background is applied before the heavier inner-scene
			// setup.
			yield return null;

			IEnumerator	characterSelectInitializer		= characterSelectScene
				.GetInitializer( resourceCache, userCharacters, decks, evolutionMap, timeLine );
			// Each inner-scene initializer is drained in a tight loop within this frame, so any
			// yields inside it do not wait for later frames.
			while ( characterSelectInitializer.MoveNext() ) { }
			characterSelectScene.BackButtonTapped			+= this.BackButtonTappedOnSelectCharacterScene;
			characterSelectScene.EvolutionButtonTapped		+= this.EvolutionButtonTappedOnSelectCharacterScene;
			characterSelectScene.ShowingCharacterDetail		+= this.ShowCharacterDetail;

			IEnumerator	characterEvolutionInitializer	= characterEvolutionScene
				.GetInitializer( resourceCache, userCharacters, decks, timeLine, this.switchTimingLabel.GetTimingInfo );
			while ( characterEvolutionInitializer.MoveNext() ) { }
			characterEvolutionScene.BackButtonTapped		+= this.BackButtonTappedOnCharacterEvolutionScene;
			characterEvolutionScene.CharacterEvolved		+= this.CharacterEvolvedOnCharacterEvolutionScene;
			characterEvolutionScene.CharacterLimitBroken	+= this.CharacterLimitBrokenOnCharacterEvolutionScene;
			characterEvolutionScene.ShowingDialog			+= this.ShowDialogPanel;
			characterEvolutionScene.HidingDialog			+= this.HideDialogPanel;

			IEnumerator	characterEvolutionEffectInitializer = characterEvolutionEffectScene
				.GetInitializer( resourceCache );
			while ( characterEvolutionEffectInitializer.MoveNext() ) { }
			characterEvolutionEffectScene.Finished			+= this.TappedOnCharacterEvolutionEffectScene;

			// Cross-wires the two scenes so each can ask the other whether a transition into it is
			// currently allowed.
			this.characterSelectScene.isAbleToTransitToCharacterBaseSelectScene		= this.characterEvolutionScene.IsAbleToTransitToCharacterBaseSelectScene;
			this.characterEvolutionScene.isAbleToTransitToCharacterEvolutionScene	= this.characterSelectScene.IsAbleToTransitToCharacterEvolutionScene;

			// まずはプロキシをアクティブにしなければ
			if ( 1 <= userCharacters.Count )
			{
				// A fresh model is built from the first character's CharacterID instead of reusing
				// the list entry, so marking it protected and in deck does not touch the models
				// shown in the list.
				UserCharacterDataEntry	entry = new UserCharacterDataEntry( userCharacters[ 0 ].CharacterID );
				UserCharacterModel userCharacterModel = new UserCharacterBuilder().BuildByUserCharacterData( entry );
				userCharacterModel.IsProtected = true;
				this.switchTimingSpriteCharacterController.IsOrganizedInDeck = true;
				IEnumerator switchTimingSpriteCharacterControllerInitializer = switchTimingSpriteCharacterController.GetInitializer( resourceCache, userCharacterModel, timeLine );
				while ( switchTimingSpriteCharacterControllerInitializer.MoveNext() ) { }
                IEnumerator switchTimingLabelCharacterControllerInitializer = switchTimingLabelCharacterController.GetInitializer( timeLine );
				while ( switchTimingLabelCharacterControllerInitializer.MoveNext() ) { }
			}

			// Polls once per frame. Without the AllAudioBankLoaded event this loop never ends and
			// no inner scene is entered.
			while ( !allBankLoaded )
			{
				yield return null;
			}

			TeldaRel.Singleton<DeALAudio>.Instance.Play( "CommonNormalBGM", "BGM" );
			TeldaRel.Singleton< TutorialDirector >.Instance.PrepareFirstTime( TutorialID.FirstEvolutionOpen );

			// Defaults to the Select inner scene when no parameter was passed.
			CharacterEvolutionSceneParameter	sceneParameter = this.GetSceneParameter();

			switch ( sceneParameter.InnerScene )
			{
				case CharacterEvolutionSceneParameter.InnerSceneType.Select:
					this.EnterCharacterSelectScene();
					break;
				case CharacterEvolutionSceneParameter.InnerSceneType.Evolve:
					// The parameter's CharacterID is matched against InstanceID in
					// EnterCharacterEvolutionScene, which throws ArgumentException when no user
					// character has that ID.
					this.characterSelectScene.SelectCharacter( sceneParameter.CharacterID );
					this.EnterCharacterEvolutionScene( sceneParameter.CharacterID );
					break;
				default:
					// Only Select and Evolve are handled. Any other value aborts initialization.
					throw new Exception( "Impossible!" );
			}
		}

		/// <summary>
		/// Paired with ExittedHighLoadMode around each scene switch, so the timeline and background
		/// loading stay paused while scenes open and close.
		/// </summary>
		void EnteredHighLoadMode()
		{
			timeLine.Suspend();
			Singleton< CachedResourceManager >.Instance.SuspendLoading();
		}

		void ExittedHighLoadMode()
		{
			timeLine.Resume();
			Singleton< CachedResourceManager >.Instance.ResumeLoading();
		}

		void SwitchScene( IInnerScene scene, Action	callback = null )
		{
			// The guard key must match the Unguard call in the completion callback. Touches stay
			// blocked until the whole switch finishes and the caller's callback has run.
			TouchGuardManager.Guard( "CharacterEvolutionRoot.SwitchScene" );
			Action	fadeInOldSceneCallback	= delegate()
			{
				if ( callback != null )
				{
					callback();
				}
				TouchGuardManager.Unguard( "CharacterEvolutionRoot.SwitchScene" );
			};
			Singleton< CoroutineManager >.Instance.StartCoroutine(
				this.SwitchSceneProcess( scene ),
				fadeInOldSceneCallback
			);
		}

		/// <summary>
		/// On the first switch currentScene is null, so only the enter process runs. Otherwise exit
		/// and enter advance together each frame via GetParallelized, and this loop yields null
		/// regardless of what they yield.
		/// </summary>
		IEnumerator SwitchSceneProcess( IInnerScene scene )
		{
			this.EnteredHighLoadMode();
			IList< IEnumerator >	coroutines = new List< IEnumerator >();
			if ( this.currentScene != null )
			{
				coroutines.Add( this.ExitSceneProcess( this.currentScene, scene ) );
			}
			// The outgoing scene is passed so the opener can adapt its animation to the previous
			// scene, which is null on first entry.
			coroutines.Add( this.EnterSceneProcess( this.currentScene, scene ) );

			IEnumerator	processes = Enumerator.GetParallelized( coroutines );
			while ( processes.MoveNext() )
			{
				yield return null;
			}
			this.ExittedHighLoadMode();
			yield break;
		}

		IEnumerator ExitSceneProcess( IInnerScene currentScene, IInnerScene nextScene )
		{
			// Exit notifications run in order: ExittingScene, then the closer to its end, then
			// ExittedScene.
			currentScene.ExittingScene();

			IEnumerator	finalizer = currentScene.GetCloser( nextScene );
			while ( finalizer.MoveNext() )
			{
				yield return finalizer.Current;
			}

			currentScene.ExittedScene();
		}

		IEnumerator EnterSceneProcess( IInnerScene currentScene, IInnerScene nextScene )
		{
			nextScene.EnteringScene();

			IEnumerator	initializer = nextScene.GetOpener( currentScene );
			while ( initializer.MoveNext() )
			{
				yield return initializer.Current;
			}

			nextScene.EnteredScene();
			// currentScene is only updated after the opener completes.
			this.currentScene	= nextScene;
		}

		void EnterCharacterSelectScene()
		{
			this.SwitchScene( characterSelectScene );
		}

		void EnterCharacterEvolutionScene( uint characterID )
		{
			UserCharacterModel	userCharacter	= null;
			// Linear search by InstanceID over the root's character list.
			foreach ( UserCharacterModel userCharacterIterator in this.userCharacters )
			{// キャラ選択から来ない限り進化シーンはおかしいので、例外にする
				if ( userCharacterIterator.InstanceID == characterID )
				{
					userCharacter	= userCharacterIterator;
					break;
                }
			}
			if ( userCharacter == null )
			{
				throw new ArgumentException( string.Format( "Could not find user character of id: {0}", characterID ) );
			}
			this.characterEvolutionScene.SetSceneParamsForEvolution( userCharacter );
			this.SwitchScene( characterEvolutionScene );
		}

		void EnterCharacterEvolutionSceneForEvolution( IUserCharacter userCharacter )
		{
			// Takes the model directly from the selection scene, so unlike
			// EnterCharacterEvolutionScene there is no lookup or ID check.
			this.characterEvolutionScene.SetSceneParamsForEvolution( userCharacter );
			this.SwitchScene( characterEvolutionScene );
		}

		void EnterCharacterEvolutionSceneForLimitBreak( IUserCharacter userCharacter )
		{
			characterEvolutionScene.SetSceneParamsForLimitBreak( userCharacter );
			this.SwitchScene( characterEvolutionScene );
		}

		void EnterCharacterEvolutionEffectSceneForEvolution( EvolutionResult evolutionResult )
		{
			this.characterEvolutionEffectScene.SetSceneParamsForEvolution( evolutionResult );
			this.SwitchScene( characterEvolutionEffectScene );
		}

		void EnterCharacterEvolutionEffectSceneForLimitBreak( LimitBreakResult limitBreakResult )
		{
			this.characterEvolutionEffectScene.SetSceneParamsForLimitBreak( limitBreakResult );
			this.SwitchScene( characterEvolutionEffectScene );
		}

		void BackButtonTappedOnSelectCharacterScene()
		{
			// Leaves this screen entirely for the City scene.
			SceneSwitcher.SwitchScene( Scenes.City );
		}

		void EvolutionButtonTappedOnSelectCharacterScene()
		{
			// Chooses one of three paths. With an evolution set available it goes to evolution.
			// Otherwise a limit-breakable character goes to limit break. Failing both, it shows an
			// OK alert whose confirm and close callbacks both hide the panel.
			evolutionFacade.SetBaseCharacter( characterSelectScene.UserCharacter.InstanceID );

			if ( evolutionFacade.HasEvolutionSet )
			{
				this.EnterCharacterEvolutionSceneForEvolution( characterSelectScene.UserCharacter );
			}
			else if ( characterSelectScene.UserCharacter.IsLimitBreakable )
			{
				this.EnterCharacterEvolutionSceneForLimitBreak( characterSelectScene.UserCharacter );
			}
			else
			{
				this.ShowDialogPanel();
				AlertDialog.OpenOk(
					dialogPanel.gameObject.transform,
					string.Empty,
					Text.Get( "character_reinforce.ui.no_evolution_set" ),
					this.HideDialogPanel,
					true,
					this.HideDialogPanel );
			}
		}

		void BackButtonTappedOnCharacterEvolutionScene()
		{
			EnterCharacterSelectScene();
		}

		void CharacterEvolvedOnCharacterEvolutionScene( EvolutionResult evolutionResult )
		{
			IList< uint >	baseCharacters	= new List< uint >();
			// RemoveUserCharactersFromList takes a list, so the single pre-evolution ID is wrapped
			// in one.
			baseCharacters.Add( evolutionResult.BeforeCharacterInstanceID );

			// 既存の母体キャラクターを削除する
			// - 進んだ先のキャラクターに母体キャラクターとして設定されていた場合は、母体キャラクターのインスタンス情報も削除されるので
			//   除去する前にチェックしておく
			UserCharacterModel evolvedCharacter = this.userCharacterBuilder.BuildByID( evolutionResult.AfterCharacterInstanceID );
			this.characterSelectScene.RemoveUserCharactersFromList( baseCharacters );
			// Prunes disposed models from the root list, such as the consumed base character, so
			// later InstanceID lookups cannot find them.
			this.RemoveDisposedUserCharacters();

			// The evolved character joins the list and is selected only if it can evolve further.
			// Otherwise selection falls back to the first character.
			if ( EvolutionFacade.HasAnyEvolutionSet( evolvedCharacter.CharacterID ) )
			{
				this.userCharacters.Add( evolvedCharacter );
				this.characterSelectScene.AddUserCharacterToList( evolvedCharacter );
				characterSelectScene.SelectCharacter( evolvedCharacter );
			}
			else
			{
				characterSelectScene.SelectFirstCharacter();
			}
			characterSelectScene.UpdateCharacterListAvailability();

			this.EnterCharacterEvolutionEffectSceneForEvolution( evolutionResult );
			// Decks are rebuilt after the effect scene switch has been started. The switch runs as
			// a coroutine, so this rebuild happens right away, before that scene opens.
			this.ResetDecks();

			// Writes the data changed by the evolution back to storage.
			HeapManager.UpdateDirtyDao();
		}

		void CharacterLimitBrokenOnCharacterEvolutionScene( LimitBreakResult limitBraekResult )
		{
			// The model is rebuilt by ID so IsLimitBreakable reflects the state after this limit
			// break.
			UserCharacterModel	limitBraekenCharacter	= userCharacterBuilder.BuildByID( limitBraekResult.CharacterInstanceID );
			// A character that can no longer be limit-broken is dropped from the selection list
			// and selection moves to the first entry. Otherwise the refreshed model is selected
			// again.
			if ( !limitBraekenCharacter.IsLimitBreakable )
			{
				IList< uint >	baseCharacters	= new List< uint >();
				baseCharacters.Add( limitBraekResult.CharacterInstanceID );

				this.characterSelectScene.RemoveUserCharactersFromList( baseCharacters );
				characterSelectScene.SelectFirstCharacter();
			}
			else
			{
				characterSelectScene.SelectCharacter( limitBraekenCharacter );
			}
			characterSelectScene.UpdateCharacterListAvailability();

			this.EnterCharacterEvolutionEffectSceneForLimitBreak( limitBraekResult );
			HeapManager.UpdateDirtyDao();
		}

		void TappedOnCharacterEnhancementEffectScene()
		{
			this.EnterCharacterSelectScene();
		}

		/// <summary>
		/// Subscribed to the effect scene's Finished event and returns to character selection.
		/// </summary>
		void TappedOnCharacterEvolutionEffectScene()
		{
			this.EnterCharacterSelectScene();
		}

		void RemoveDisposedUserCharacters()
		{
			IList< UserCharacterModel >	nonProtectedUserCharacters = new List< UserCharacterModel >();
			// Matches are collected first and removed afterwards, because removing from
			// userCharacters inside this foreach would invalidate the enumerator and throw.
			foreach ( UserCharacterModel userCharacter in this.userCharacters )
			{
				if ( userCharacter.IsDisposed )
				{
					nonProtectedUserCharacters.Add( userCharacter );
				}
			}

			foreach ( UserCharacterModel nonProtectedUserCharacter in nonProtectedUserCharacters )
			{
				this.userCharacters.Remove( nonProtectedUserCharacter );
			}
		}

		void ResetDecks()
		{
			// Rebuilds the decks model from every stored user deck, keyed by deck number as a
			// byte.
			UserDeckModelBuilder							userDeckModelBuilder = new UserDeckModelBuilder();
			Dictionary< byte, UserDeckModel >				userDeckModelMap = userDeckModelBuilder.BuildAll();
			decks											= new DecksBuilder().BuildByDeckMap( userDeckModelMap );
		}

		void ResetEvolutionMap()
		{
			evolutionMap = new Dictionary< uint, bool >();
			foreach ( UserCharacterModel userCharacter in userCharacters )
			{
				// The shared facade is re-pointed at each character in turn, so after this loop
				// its base is the last character. EvolutionButtonTappedOnSelectCharacterScene sets
				// the base again before reading it.
				evolutionFacade.SetBaseCharacter( userCharacter.InstanceID );
				evolutionMap[ userCharacter.InstanceID ] = evolutionFacade.IsAbleToEvolve;
				if ( evolutionMap[ userCharacter.InstanceID ] )
				{
					Debug.LogWarning( "eble to evolve!" );
				}
			}
		}

		void ShowDialogPanel()
		{
			// Touches are blocked only until the 0.1 second fade from alpha 0 to 1 finishes.
			TouchGuardManager.Guard( "CharacterEvolutionRoot.ShowDialogPanel" );

			this.dialogPanel.gameObject.ShowByZ();
			this.dialogPanel.alpha	= 0.0f;
			// The tween component is destroyed in its finish callback, so each show or hide begins
			// a new tween.
			TweenAlpha	alphaTween	= TweenAlpha.Begin( this.dialogPanel.gameObject, 0.1f, 1.0f );
			EventDelegate.Set( alphaTween.onFinished,
				delegate()
				{
					GameObject.Destroy( alphaTween );
					TouchGuardManager.Unguard( "CharacterEvolutionRoot.ShowDialogPanel" );
				}
			);
		}

		void HideDialogPanel()
		{
			// Fades to alpha 0 over 0.1 seconds and only then pushes the panel away by Z. No touch
			// guard is taken here.
			TweenAlpha	alphaTween	= TweenAlpha.Begin( this.dialogPanel.gameObject, 0.1f, 0.0f );
			EventDelegate.Set( alphaTween.onFinished,
				delegate()
				{
					this.dialogPanel.gameObject.HideByZ( -10000f );
					GameObject.Destroy( alphaTween );
				}
			);
		}

		void AllBankLoaded()
		{
			this.allBankLoaded	= true;
		}

		void ShowCharacterDetail( IUserCharacter userCharacter )
		{
			// A null character is ignored, with no sound and no dialog.
			if ( userCharacter == null )
				return;

			TeldaRel.Singleton<DeALAudio>.Instance.Play( "CommonUISE", "Okay" );

			// インスタンス生成
			this.ShowDialogPanel();
			// The detail view is created as a child of the dialog panel, and its depth is set one
			// above the panel so it draws over the overlay.
			var	characterDetailGameObject	= NGUITools.AddChild( this.dialogPanel.gameObject, this.characterDetailPrefab );
			var	characterDetailController	= characterDetailGameObject.GetComponent< CharacterDetailController >();
			uint	characterDetailInitOption	= 16u;

			characterDetailController.IsUnloadTexture	= true;
			characterDetailController.Initialize( userCharacter, characterDetailInitOption );
			characterDetailController.SetPanelDepth( this.dialogPanel.depth + 1 );
			// Closing routes to CloseCharacterDetail, which refreshes the list view before fading
			// the panel out.
			characterDetailController.Closing 			+= this.CloseCharacterDetail;
		}

		void CloseCharacterDetail()
		{
			characterSelectScene.UpdateListCharacterView();

			this.HideDialogPanel();
		}

		CharacterEvolutionSceneParameter GetSceneParameter()
		{
			// The parameter is consumed here, so a second call returns null and falls back to
			// Select with no character.
			CharacterEvolutionSceneParameter	param = SceneSwitcher.GetAndDestroyParam< CharacterEvolutionSceneParameter >();
			if ( param == null )
			{
				param = new CharacterEvolutionSceneParameter( CharacterEvolutionSceneParameter.InnerSceneType.Select, null );
			}
			return param;
		}
	}
}
