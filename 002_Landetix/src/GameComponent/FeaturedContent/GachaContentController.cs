/*
 * Plays one or more featured gacha presentations in sequence, one per master entry, driven by a
 * state machine whose states are nested classes sharing the controller's fields. It first loads
 * the sound banks needed by every entry. Then, for each entry, it shows an optional title, an
 * appeal message, and the base character with background and info panel, and waits for the panel's
 * fade-out. Next it shows the evolved character with effects and waits for a second fade-out,
 * records view history and moves on to the next entry. Spawned objects are destroyed between
 * entries and at the end, where the banks are unloaded and the controller destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.FeaturedContent
{
	/// <summary>
	/// Owner of the state machine. The entries, model, UI parents and FeaturedContentCtrl are all
	/// set through properties and are read by the states, so they need values before the state
	/// machine reaches the states that use them.
	/// </summary>
	public class GachaContentController : FeaturedContentStatefulObject<GachaContentController, GachaContentController.State> , IBackKeyAcceptable , IFeaturedGachaContentObject
	{
		[SerializeField]
		UIWidget anchorWidget = null;
		[SerializeField]
		GameObject prefabTitle = null;
		[SerializeField]
		GameObject prefabAppealMessage = null;
		[SerializeField]
		GameObject prefabCharacterBackground = null;
		[SerializeField]
		GameObject prefabCharacter = null;
		[SerializeField]
		GameObject prefabCharacterInfo = null;
		[SerializeField]
		GameObject prefabEvolutionCharacterBackground = null;
		[SerializeField]
		GameObject prefabEvolutionCharacter = null;
		[SerializeField]
		GameObject prefabEvolutionCharacterInfo = null;
		[SerializeField]
		GameObject[] prefabFxAppealMessage = null;
		[SerializeField]
		GameObject[] prefabFxAwakeFront1 = null;
		[SerializeField]
		GameObject[] prefabFxAwakeFront2 = null;
		[SerializeField]
		GameObject[] prefabFxAwakeBack = null;
		/// <summary>
		/// Seconds a debut entry waits, accumulated from Time.deltaTime, before the camera shake
		/// and drum sound fire.
		/// </summary>
		[SerializeField]
		float shakeCameraWaitTime = 0;

		/// <summary>
		/// Initialize registers one state class per value, added to stateList in this same order.
		/// </summary>
		public enum State : int
		{
			LoadBank,
			Start,
			Title,
			AppealMessage,
			Character,
			Step1Wait,
			EvolutionCharacter,
			Step2Wait,
			Next,
			End,
		}

		/// <summary>
		/// Indexed by casting FxParentPos, so it needs an element for every position SpawnEffect is
		/// called with (Front and Back).
		/// </summary>
		Transform[] fxParent;
		/// <summary>
		/// Index of the entry currently shown. It is reset to 0 by Initialize(anchor, fxParent) and
		/// advanced only in StateNext.
		/// </summary>
		int viewCounter = 0;
		/// <summary>
		/// StateStart reads element viewCounter without a bounds check, so the list needs at least
		/// one entry when Start is first entered.
		/// </summary>
		List<FeaturedGachaContentMasterEntry> gachaContentMasterEntries = new List<FeaturedGachaContentMasterEntry>();
		FeaturedGachaContentMasterEntry currentGachaContentMasterEntry;
		GameObject titleObj = null;
		GameObject appealMessageObj = null;
		GameObject characterBackgroundObj = null;
		GameObject characterObj = null;
		GameObject characterInfoObj = null;
		/// <summary>
		/// Cached component of characterInfoObj. It is polled by StateCharacter and StateStep1Wait,
		/// and OnColliderClick starts its fade-out.
		/// </summary>
		GachaContentCharacterInfo characterInfo = null;
		GameObject evolutionCharacterBackgroundObj = null;
		GameObject evolutionCharacterObj = null;
		GameObject evolutionCharacterInfoObj = null;
		GachaContentEvolutionCharacterInfo evolutionCharacterInfo = null;
		/// <summary>
		/// Entries are never removed. Destroyed objects then compare equal to null through Unity's
		/// overloaded equality, so DestroyAllEffects skips them.
		/// </summary>
		List<GameObject> fxObjects = new List<GameObject>();
		Transform frontUIParent;
		Transform middleUIParent;

		/// <summary>
		/// Assigned only when the current entry has both a BGM bank name and an event name,
		/// otherwise it keeps whatever value it last held.
		/// </summary>
		AudioEvent bgmAudioEvent = null;

		public List<FeaturedGachaContentMasterEntry> GachaContentMasterEntries
		{
			set { gachaContentMasterEntries = value; }
		}

		public Transform FrontUIParent
		{
			set { frontUIParent = value; }
		}
	
		public Transform MiddleUIParent
		{
			set { middleUIParent = value; }
		}

		public FeaturedContentController FeaturedContentCtrl
		{
			private get;
			set;
		}

		/// <summary>
		/// Registers with HistoryManager so the back key can reach Back(), builds the state list
		/// and enters LoadBank. This overload does not reset viewCounter; the two-argument overload
		/// does that before calling it.
		/// </summary>
		public override void Initialize()
		{
			HistoryManager.PushBackableElem( this );

			stateList.Add( new StateLoadBank() );
			stateList.Add( new StateStart() );
			stateList.Add( new StateTitle() );
			stateList.Add( new StateAppealMessage() );
			stateList.Add( new StateCharacter() );
			stateList.Add( new StateStep1Wait() );
			stateList.Add( new StateEvolutionCharacter() );
			stateList.Add( new StateStep2Wait() );
			stateList.Add( new StateNext() );
			stateList.Add( new StateEnd() );
			stateMachine = new StateMachine<GachaContentController>( this );
			this.ChangeState( State.LoadBank );
		}

		/// <summary>
		/// Anchors the widget, stores the effect parents that every spawned part receives, and
		/// restarts the sequence at the first entry.
		/// </summary>
		public void Initialize( Transform anchorTransform , Transform[] fxParent )
		{
			anchorWidget.SetAnchor( anchorTransform );
			this.fxParent = fxParent;
			viewCounter = 0;
			Initialize();
		}

		public Landetix.Model.FeaturedContent.FeaturedContentModel FeaturedContentModel {
			get;
			set;
		}

		public void Back()
		{
			OnColliderClick();
		}

		/// <summary>
		/// Acts only in the two wait states; in any other state a call does nothing. The
		/// IsFadeOutAnimationPlaying check keeps repeated taps or back presses from restarting a
		/// fade-out already under way.
		/// </summary>
		public void OnColliderClick()
		{
			if ( this.IsCurrentState( State.Step1Wait ) )
			{
				// Step1の演出を終了
				if ( !characterInfo.IsFadeOutAnimationPlaying )
				{
					characterInfo.PlayFadeOutAnimation();
				}
			}
			else if ( this.IsCurrentState( State.Step2Wait ) )
			{
				// Step2の演出を終了
				if ( !evolutionCharacterInfo.IsFadeOutAnimationPlaying )
				{
					evolutionCharacterInfo.PlayFadeOutAnimation();
					if ( bgmAudioEvent != null )
					{
						// Only the second wait stops the entry's BGM, with a 0.1 second fade,
						// since that step ends the entry.
						bgmAudioEvent.Stop( 0.1f );
					}
				}
			}
		}

		void SpawnEvolutionEffect()
		{
			SpawnEffect( prefabFxAwakeFront1 , FxParentPos.Front );
			SpawnEffect( prefabFxAwakeFront2 , FxParentPos.Front );
			SpawnEffect( prefabFxAwakeBack , FxParentPos.Back );
		}

		/// <summary>
		/// EffectType selects one prefab from a per-type array. For example, an EffectType of 2
		/// with a two-element array, or a null slot at that index, spawns nothing. Otherwise the
		/// prefab goes under the front or back parent and is tracked for later destruction.
		/// </summary>
		void SpawnEffect( GameObject[] effectArray , FxParentPos fxParentPos )
		{
			if ( ( int )currentGachaContentMasterEntry.EffectType >= effectArray.Length )
			{
				return;
			}
			if ( effectArray[ ( int )currentGachaContentMasterEntry.EffectType ] == null )
			{
				return;
			}
			GameObject fxObj = FeaturedContentUtil.SpawnPrefab( effectArray[ ( int )currentGachaContentMasterEntry.EffectType ] , fxParent[ ( int )fxParentPos ] );
			fxObjects.Add( fxObj );
		}

		/// <summary>
		/// Destroys every tracked part and effect of the current entry. It runs before the next
		/// entry starts and again at the end.
		/// </summary>
		void DestroyAllObjects()
		{
			if ( titleObj != null )
			{
				Destroy( titleObj );
			}
			if ( appealMessageObj != null )
			{
				Destroy( appealMessageObj );
			}
			if ( characterBackgroundObj != null )
			{
				Destroy( characterBackgroundObj );
			}
			if ( characterObj != null )
			{
				Destroy( characterObj );
			}
			if ( characterInfoObj != null )
			{
				Destroy( characterInfoObj );
			}
			if ( evolutionCharacterBackgroundObj != null )
			{
				Destroy( evolutionCharacterBackgroundObj );
			}
			if ( evolutionCharacterObj != null )
			{
				Destroy( evolutionCharacterObj );
			}
			if ( evolutionCharacterInfoObj != null )
			{
				Destroy( evolutionCharacterInfoObj );
			}
			DestroyAllEffects();
		}

		void DestroyAllEffects()
		{
			foreach ( GameObject fxObj in fxObjects )
			{
				if ( fxObj != null )
				{
					Destroy( fxObj );
				}
			}
		}

		/// <summary>
		/// Gathers a list of bank names without duplicates. Each entry that has a BGM bank adds
		/// that bank plus the voice banks of its base and evolved character; entries without a BGM
		/// bank add no voice banks either. For example, two entries sharing BGM bank X and
		/// character 5 add X and the voice bank for 5 only once.
		/// </summary>
		class StateLoadBank : State<GachaContentController>
		{
			public override void Enter( GachaContentController owner )
			{
				List<string> bankNameList = new List<string>();
				foreach ( FeaturedGachaContentMasterEntry entry in owner.gachaContentMasterEntries )
				{
					if ( string.IsNullOrEmpty( entry.BgmBankName ) )
					{
						// BGM設定がない演出等は音もないので鳴らさない
						continue;
					}

					if ( !bankNameList.Contains( entry.BgmBankName ) )
					{
						bankNameList.Add( entry.BgmBankName );
					}

					// 進化前のボイスバンクをLoad
					string voiceBankName = FeaturedContentUtil.Sound.GetVoiceBankName( entry.CharacterID );
					if ( !bankNameList.Contains( voiceBankName ) )
					{
						bankNameList.Add( voiceBankName );
					}

					// 進化後のボイスバンクをLoad
					voiceBankName = FeaturedContentUtil.Sound.GetVoiceBankName( owner.FeaturedContentModel.GetEvolutionCharacterID( entry.CharacterID ) );
					if ( !bankNameList.Contains( voiceBankName ) )
					{
						bankNameList.Add( voiceBankName );
					}
				}
				// 演出共通で使用するSEのbankをLoad
				bankNameList.Add( "Common3DSE" );
				bankNameList.Add( "CommonEffortSE" );
				bankNameList.Add( "CharacterReinforceSE" );

				FeaturedContentUtil.Sound.LoadBank( bankNameList );
			}

			public override void Execute( GachaContentController owner )
			{
				// Polled every frame; the sequence does not start until the voice banks report as
				// loaded.
				if ( FeaturedContentUtil.Sound.IsVoiceBankLoaded() )
				{
					owner.ChangeState( State.Start );
				}
			}

			public override void Exit( GachaContentController owner )
			{
			}
		}

		class StateStart : State<GachaContentController>
		{
			public override void Enter( GachaContentController owner )
			{
				// Selects the entry for this pass. An entry without a title skips straight to the
				// appeal message.
				owner.currentGachaContentMasterEntry = owner.gachaContentMasterEntries[ owner.viewCounter ];
				if ( owner.currentGachaContentMasterEntry.HasTitle )
				{
					owner.ChangeState( State.Title );
				}
				else
				{
					owner.ChangeState( State.AppealMessage );
				}
			}

			public override void Execute( GachaContentController owner )
			{
			}

			public override void Exit( GachaContentController owner )
			{
			}
		}

		class StateTitle : State<GachaContentController>
		{
			public override void Enter( GachaContentController owner )
			{
				owner.titleObj = FeaturedContentUtil.SpawnPrefab( owner.prefabTitle , owner.transform );
				GachaContentTitle gachaContentTitle = owner.titleObj.GetComponent<GachaContentTitle>();
				gachaContentTitle.FeaturedContentModel = owner.FeaturedContentModel;
				gachaContentTitle.GachaContentMasterEntry = owner.currentGachaContentMasterEntry;
				gachaContentTitle.Initialize( owner.transform , owner.fxParent );
				// Played as the title appears; StateCharacter plays the same sound again when the
				// character is shown.
				FeaturedContentUtil.Sound.Play( "CharacterReinforceSE" , "ReinforceSuccess_Normal" );
			}

			public override void Execute( GachaContentController owner )
			{
				// GachaContentTitle destroys its own GameObject when its animation stops, and
				// Unity's null comparison on the destroyed object is what ends this state.
				if ( owner.titleObj == null )
				{
					owner.ChangeState( State.AppealMessage );
				}
			}

			public override void Exit( GachaContentController owner )
			{
			}
		}

		class StateAppealMessage : State<GachaContentController>
		{
			public override void Enter( GachaContentController owner )
			{
				owner.appealMessageObj = FeaturedContentUtil.SpawnPrefab( owner.prefabAppealMessage , owner.transform );
				GachaContentAppealMessage gachaContentAppealMessage = owner.appealMessageObj.GetComponent<GachaContentAppealMessage>();
				gachaContentAppealMessage.FeaturedContentModel = owner.FeaturedContentModel;
				gachaContentAppealMessage.GachaContentMasterEntry = owner.currentGachaContentMasterEntry;
				gachaContentAppealMessage.Initialize( owner.transform , owner.fxParent );
				owner.SpawnEffect( owner.prefabFxAppealMessage , FxParentPos.Front );
				FeaturedContentUtil.Sound.PlayAppearVoice( owner.currentGachaContentMasterEntry.CharacterID );
			}

			public override void Execute( GachaContentController owner )
			{
				// Waits until the appeal message object has been destroyed, then clears its
				// effects so they do not carry over into the character step.
				if ( owner.appealMessageObj == null )
				{
					owner.DestroyAllEffects();
					owner.ChangeState( State.Character );
				}
			}

			public override void Exit( GachaContentController owner )
			{
			}
		}

		class StateCharacter : State<GachaContentController>
		{
			/// <summary>
			/// The state object is created once per Initialize and reused for every entry, so the
			/// coroutine resets this field before counting.
			/// </summary>
			float timer;
			public override void Enter( GachaContentController owner )
			{
				owner.characterBackgroundObj = FeaturedContentUtil.SpawnPrefab( owner.prefabCharacterBackground , owner.transform );
				GachaContentCharacterBackground gachaContentCharacterBackground = owner.characterBackgroundObj.GetComponent<GachaContentCharacterBackground>();
				gachaContentCharacterBackground.GachaContentMasterEntry = owner.currentGachaContentMasterEntry;
				gachaContentCharacterBackground.Initialize( owner.transform , owner.fxParent );

				owner.characterObj = FeaturedContentUtil.SpawnPrefab( owner.prefabCharacter , owner.transform );
				GachaContentCharacter gachaContentCharacter = owner.characterObj.GetComponent<GachaContentCharacter>();
				gachaContentCharacter.FeaturedContentModel = owner.FeaturedContentModel;
				gachaContentCharacter.GachaContentMasterEntry = owner.currentGachaContentMasterEntry;
				gachaContentCharacter.Initialize( owner.transform , owner.fxParent );

				owner.characterInfoObj = FeaturedContentUtil.SpawnPrefab( owner.prefabCharacterInfo , owner.transform );
				owner.characterInfo = owner.characterInfoObj.GetComponent<GachaContentCharacterInfo>();
				owner.characterInfo.FeaturedContentModel = owner.FeaturedContentModel;
				owner.characterInfo.GachaContentMasterEntry = owner.currentGachaContentMasterEntry;
				owner.characterInfo.Initialize( owner.transform , owner.fxParent );

				// The coroutine runs on the owner, not the state, so the shake still fires if the
				// state changes before shakeCameraWaitTime elapses.
				if ( owner.currentGachaContentMasterEntry.IsDebut )
				{
					// デビュー演出はカメラ揺れ
					owner.StartCoroutine( ShakeCameraProcess( owner ) );
				}

				// 背景演出毎の専用SE
				if ( !string.IsNullOrEmpty( owner.currentGachaContentMasterEntry.BgmBankName ) && !string.IsNullOrEmpty( owner.currentGachaContentMasterEntry.BgmEventName ) )
				{
					// The handle is kept so that OnColliderClick can stop this BGM when the second
					// step is dismissed.
					owner.bgmAudioEvent = FeaturedContentUtil.Sound.Play( owner.currentGachaContentMasterEntry.BgmBankName , owner.currentGachaContentMasterEntry.BgmEventName );
				}

				FeaturedContentUtil.Sound.Play( "CharacterReinforceSE" , "ReinforceSuccess_Normal" );
			}
			public override void Execute( GachaContentController owner )
			{
				// Moves to the first wait once the info panel's in-animation has finished. From
				// there, only a tap or back press starts its fade-out.
				if ( owner.characterInfo.IsInAnimationStop )
				{
					owner.ChangeState( State.Step1Wait );
				}
			}
			public override void Exit( GachaContentController owner )
			{
			}

			/// <summary>
			/// Counts frame time until the configured wait is reached. For example, a wait of 0.5
			/// at 60 fps takes about 30 frames before the shake and drum play.
			/// </summary>
			IEnumerator ShakeCameraProcess( GachaContentController owner )
			{
				timer = 0;
				while ( timer < owner.shakeCameraWaitTime )
				{
					timer += Time.deltaTime;
					yield return null;
				}

				owner.FeaturedContentCtrl.ShakeCamera();
				FeaturedContentUtil.Sound.Play( "Common3DSE" , "Drum2" );
			}
		}

		class StateStep1Wait : State<GachaContentController>
		{
			public override void Enter( GachaContentController owner )
			{
			}

			public override void Execute( GachaContentController owner )
			{
				// The fade-out is started by OnColliderClick; once it has finished, the evolved
				// character is shown.
				if ( owner.characterInfo.IsFadeOutAnimationStop )
				{
					owner.ChangeState( State.EvolutionCharacter );
				}
			}

			public override void Exit( GachaContentController owner )
			{
			}
		}

		class StateEvolutionCharacter : State<GachaContentController>
		{
			public override void Enter( GachaContentController owner )
			{
				// The three parts use different parents: the background goes under the controller,
				// the character under middleUIParent and the info panel under frontUIParent. The
				// info panel is also anchored to frontUIParent rather than to the controller.
				owner.evolutionCharacterBackgroundObj = FeaturedContentUtil.SpawnPrefab( owner.prefabEvolutionCharacterBackground , owner.transform );
				GachaContentEvolutionCharacterBackground gachaContentEvolutionCharacterBackground = owner.evolutionCharacterBackgroundObj.GetComponent<GachaContentEvolutionCharacterBackground>();
				gachaContentEvolutionCharacterBackground.GachaContentMasterEntry = owner.currentGachaContentMasterEntry;
				gachaContentEvolutionCharacterBackground.Initialize( owner.transform , owner.fxParent );

				owner.evolutionCharacterObj = FeaturedContentUtil.SpawnPrefab( owner.prefabEvolutionCharacter , owner.middleUIParent );
				GachaContentEvolutionCharacter gachaContentEvolutionCharacter = owner.evolutionCharacterObj.GetComponent<GachaContentEvolutionCharacter>();
				gachaContentEvolutionCharacter.FeaturedContentModel = owner.FeaturedContentModel;
				gachaContentEvolutionCharacter.GachaContentMasterEntry = owner.currentGachaContentMasterEntry;
				gachaContentEvolutionCharacter.Initialize( owner.transform , owner.fxParent );

				owner.evolutionCharacterInfoObj = FeaturedContentUtil.SpawnPrefab( owner.prefabEvolutionCharacterInfo , owner.frontUIParent );
				owner.evolutionCharacterInfo = owner.evolutionCharacterInfoObj.GetComponent<GachaContentEvolutionCharacterInfo>();
				owner.evolutionCharacterInfo.FeaturedContentModel = owner.FeaturedContentModel;
				owner.evolutionCharacterInfo.GachaContentMasterEntry = owner.currentGachaContentMasterEntry;
				owner.evolutionCharacterInfo.Initialize( owner.frontUIParent , owner.fxParent );

				owner.SpawnEvolutionEffect();

				FeaturedContentUtil.Sound.Play( "CommonEffortSE" , "Levelup" );

				// The voice is chosen by the evolved ID that the model derives from the entry's
				// base character ID.
				uint evolutionCharacterID = owner.FeaturedContentModel.GetEvolutionCharacterID( owner.currentGachaContentMasterEntry.CharacterID );
				FeaturedContentUtil.Sound.PlayEvolutionVoice( evolutionCharacterID );
			}

			public override void Execute( GachaContentController owner )
			{
				if ( owner.evolutionCharacterInfo.IsInAnimationStop )
				{
					owner.ChangeState( State.Step2Wait );
				}
			}

			public override void Exit( GachaContentController owner )
			{
			}
		}

		class StateStep2Wait : State<GachaContentController>
		{
			public override void Enter( GachaContentController owner )
			{
			}

			public override void Execute( GachaContentController owner )
			{
				if ( owner.evolutionCharacterInfo.IsFadeOutAnimationStop )
				{
					// History is recorded only after the evolved panel's fade-out completes, so an
					// entry that never reaches this point is not recorded.
					owner.FeaturedContentModel.UpdateGachaContentViewHistory( owner.currentGachaContentMasterEntry );
					owner.ChangeState( State.Next );
				}
			}

			public override void Exit( GachaContentController owner )
			{
			}
		}

		class StateNext : State<GachaContentController>
		{
			public override void Enter( GachaContentController owner )
			{
				// For example, with three entries, finishing the third raises the counter to 3,
				// which is not below Count, so End is entered. Otherwise the current entry's
				// objects are destroyed before Start spawns the next one.
				owner.viewCounter++;
				if ( owner.viewCounter >= owner.gachaContentMasterEntries.Count )
				{
					owner.ChangeState( State.End );
				}
				else
				{
					owner.DestroyAllObjects();
					owner.ChangeState( State.Start );
				}
			}

			public override void Execute( GachaContentController owner )
			{
			}

			public override void Exit( GachaContentController owner )
			{
			}
		}

		class StateEnd : State<GachaContentController>
		{
			public override void Enter( GachaContentController owner )
			{
				// Objects are destroyed and banks unloaded before the controller destroys itself,
				// since End is the last state entered.
				owner.DestroyAllObjects();
				FeaturedContentUtil.Sound.UnloadBank();
				// 親オブジェクトとして子を管理しているので、Destroyで子も破棄しておく
				Destroy( owner.gameObject );
			}

			public override void Execute( GachaContentController owner )
			{
			}

			public override void Exit( GachaContentController owner )
			{
			}
		}
	}

	/// <summary>
	/// Shows the evolved form: the ID comes from the model's evolution lookup, and the textures
	/// come from the entry's TextureID through the cached resource manager.
	/// </summary>
	public class GachaContentEvolutionCharacter : GachaContentCharacterBase
	{
		[SerializeField]
		Landetix.GameComponent.Common.UI.CharacterFullBodyStill charaTextureShadow2;

		protected override uint CharacterID
		{
			get { return FeaturedContentModel.GetEvolutionCharacterID( GachaContentMasterEntry.CharacterID ); }
		}

		protected override void SetContentAdditional( Landetix.Model.Character.CharacterModel characterModel )
		{
			UnityEngine.Texture charaTexture = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>( Path.FeaturedContent.EvolutionCharacterTexturePath( GachaContentMasterEntry.TextureID ) );
			UnityEngine.Texture charaMaskTexture = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>( Path.FeaturedContent.EvolutionCharacterMaskTexturePath( GachaContentMasterEntry.TextureID ) );
			// The X offset is negated and Y is used as given. For example, EvolutionOffsetPosX 30
			// and EvolutionOffsetPosY 10 give (-30, 10).
			UnityEngine.Vector2 offset = new Vector2( -GachaContentMasterEntry.EvolutionOffsetPosX , GachaContentMasterEntry.EvolutionOffsetPosY );
			SetCharaTexture( charaTexture , charaMaskTexture , offset );
			// The second shadow still receives the same textures and offset as the main image, so
			// they stay aligned.
			charaTextureShadow2.SetTexture( charaTexture , charaMaskTexture , offset );
		}
	}

	/// <summary>
	/// Background for the evolution step, tinted by EffectType. Unlike SpawnEffect, there is no
	/// bounds check here, so backgroundColor needs an element for every EffectType value in use.
	/// </summary>
	public class GachaContentEvolutionCharacterBackground : FeaturedContentObject , IFeaturedGachaContentObject , IFeaturedGachaContentParts
	{
		[SerializeField]
		UIWidget anchorWidget = null;
		[SerializeField]
		UISprite background = null;
		[SerializeField]
		Color[] backgroundColor = null;

		public void Initialize( Transform anchorTransform , Transform[] fxParent )
		{
			anchorWidget.SetAnchor( anchorTransform );
			background.color = backgroundColor[ ( int )GachaContentMasterEntry.EffectType ];
		}

		public Landetix.Model.FeaturedContent.FeaturedContentModel FeaturedContentModel {
			get;
			set;
		}

		public FeaturedGachaContentMasterEntry GachaContentMasterEntry {
			get;
			set;
		}
	}

	/// <summary>
	/// Info panel for the evolved form. CharacterID resolves to the evolved ID, so the
	/// characterModel passed in is the evolved character's model.
	/// </summary>
	public class GachaContentEvolutionCharacterInfo : GachaContentCharacterInfoBase
	{
		[SerializeField]
		UILabel appealMessage = null;
		[SerializeField]
		Transform evolutionRarityStar = null;
		[SerializeField]
		Animation lightningAnimation = null;

		protected override uint CharacterID
		{
			get { return FeaturedContentModel.GetEvolutionCharacterID( GachaContentMasterEntry.CharacterID ); }
		}

		protected override void SetContentAdditional( Landetix.Model.Character.CharacterModel characterModel )
		{
			// The star offset scales with rarity minus one. For example, rarity 4 with a
			// rarityStarDistance of 40 puts evolutionRarityStar at x = 120.
			SpawnRarityStar( characterModel.Rarity - 1 );
			Vector3 pos = evolutionRarityStar.localPosition;
			pos.x = ( characterModel.Rarity - 1 ) * rarityStarDistance;
			evolutionRarityStar.localPosition = pos;

			appealMessage.text = GachaContentMasterEntry.AppealMessageB;

			// The lightning animation only plays for the Thunder effect type.
			if ( GachaContentMasterEntry.EffectType == FeaturedGachaContentFxType.Thunder )
			{
				lightningAnimation.Play();
			}
		}

		/// <summary>
		/// Left empty, so this panel adds nothing to the base class's in-animation observation.
		/// </summary>
		protected override void ObserveInAnimationAdditional()
		{
		}
	}

	/// <summary>
	/// Title banner for an entry. It anchors itself, builds a masked material from the entry's
	/// title and mask textures, plays its animation and destroys its own GameObject when the
	/// animation ends, which is the signal StateTitle waits for.
	/// </summary>
	public class GachaContentTitle : FeaturedContentObject , IFeaturedGachaContentObject , IFeaturedGachaContentParts
	{
		[SerializeField]
		UIWidget anchorWidget = null;
		[SerializeField]
		Animation titleAnimation = null;
		[SerializeField]
		UITexture titleTexture = null;

		public void Initialize( Transform anchorTransform , Transform[] fxParent )
		{
			anchorWidget.SetAnchor( anchorTransform );

			UnityEngine.Texture titleTexutre = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>( Path.FeaturedContent.GachaContentTitleTexturePath( GachaContentMasterEntry.TextureID ) );
			UnityEngine.Texture maskTexture = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>( Path.FeaturedContent.GachaContentTitleMaskTexturePath( GachaContentMasterEntry.TextureID ) );

			// A new Material is created on each Initialize so that the mask texture set below
			// applies only to this title.
			titleTexture.material = new Material( Shader.Find( "Custom/Unlit/Transparent Colored With Mask" ) );
			titleTexture.mainTexture = titleTexutre;
			titleTexture.material.SetTexture( "_MaskTex" , maskTexture );

			titleAnimation.Play();
			StartCoroutine( ObserveAnimation() );
		}

		public Landetix.Model.FeaturedContent.FeaturedContentModel FeaturedContentModel {
			get;
			set;
		}

		public FeaturedGachaContentMasterEntry GachaContentMasterEntry {
			get;
			set;
		}

		IEnumerator ObserveAnimation()
		{
			// Checked once per frame; the destroy that follows is what lets the controller advance
			// to the appeal message.
			while( titleAnimation.isPlaying )
			{
				yield return null;
			}

			Destroy( gameObject );
		}
	}
}
