/*
 * Runs a four-step trait inheritance screen: pick a base character, pick the slot to inherit into,
 * pick a trait book, then play the inheritance effect and return to character selection. The
 * initializer coroutine builds the models and the trait inheritance facade, sets up the
 * background, runs each inner scene's initializer to completion, wires their events and hands each
 * scene its neighbours' transition predicates. It then waits for the audio banks before entering
 * character selection. Every step change goes through SwitchScene, which blocks touches and pauses
 * animation and image loading while the old scene closes and the new one opens. All dialogs share
 * one panel that fades in and out around them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Transaction;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.CharacterTraitInheritance.Controller;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Tutorial;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Character.TraitInheritance;
using Landetix.Model.Deck;
using Landetix.Model.SceneParameter;
using Landetix.Dao.PlayerData;
using Landetix.Library.Resource;
using UnityEngine;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.CharacterTraitInheritance.InnerScene;

namespace Landetix.SceneRoot
{
	/// <summary>
	/// Scene root that owns the four inner scenes, their shared TimeLine and the dialog panel, and
	/// turns each inner scene's events into the next transition.
	/// </summary>
	public class CharacterTraitInheritanceRoot : SceneRoot
	{
		/// <summary>
		/// Shared with the character select scene and both character window controllers; suspended
		/// for the length of every scene switch and resumed afterwards.
		/// </summary>
		private TimeLine timeLine = new TimeLine();
		
		#region UIオブジェクト
		
		/// <summary>
		/// Its material is replaced during initialization with a copy that carries both the
		/// background texture and its mask.
		/// </summary>
		[SerializeField] private UITexture background;

		// シーン
		[SerializeField] private CharacterTraitInheritanceBaseSelectScene characterSelectScene;				// 0.ベースキャラ選択
		[SerializeField] private CharacterTraitInheritanceInheritedSlotSelectScene inheritedTraitSlotSelectScene;// 1.継承先選択
		[SerializeField] private CharacterTraitInheritanceTraitBookSelectScene bookSelectScene;				// 2.継承承継書選択
		[SerializeField] private CharacterTraitInheritanceEffectScene effectScene;								// 3.性質継承エフェクト演出

		// キャラクターコントローラ
		[SerializeField] private ListUserCharacterController switchTimingSpriteCharacterController;			// キャラクタウィンドウA
		/// <summary>
		/// Both character window controllers are initialized only when the user has at least one
		/// character.
		/// </summary>
		[SerializeField] private ListDetailedUserCharacterController switchTimingLabelCharacterController;	// キャラクタウィンドウB

		// スイッチングラベル
		[SerializeField] private UISwitchingLabel switchTimingLabel;											
		[SerializeField] private UISwitchingSprite switchTimingSprite;
		[SerializeField] private UISwitchingLabel switchOptionTimingLabel;

		// ダイアログ
		[SerializeField] private UIPanel dialogPanel;
		[SerializeField] private GameObject characterDetailPrefab;				// ダイアログ：詳細
		[SerializeField] private GameObject inheritanceConfirmationDialogPrefab;// ダイアログ：継承確認
		[SerializeField] private GameObject inheritanceOverrideConfirmationDialogPrefab;// ダイアログ：継承するとオーバーライドする場合の確認
		[SerializeField] private GameObject filterDialogPrefab;					// ダイアログ：フィルターボタン

		/// <summary>
		/// Raises AllAudioBankLoaded, which sets allBankLoaded; the initializer polls that flag
		/// before starting the BGM and entering the first scene.
		/// </summary>
		[SerializeField] private DeALAudioBankLoader audioBankLoader;

		#endregion

		// 画面表示内容
		private IInnerScene currentScene;

		// リソースキャッシュ
		private IResourceCache resourceCache;

		// キャラクターデータ
		private UserModel userModel;

		// キャラクター編成総合
		private DecksModel decks;

		// ユーザーキャラクター一覧
		private IList<UserCharacterModel> userCharacters;

		// ユーザーキャラクター作成
		private UserCharacterBuilder userCharacterBuilder;

		// 性質継承
		private TraitInheritanceFacade traitInheritanceFacade;

		// 全Bankが読み込み終了したフラグ
		bool allBankLoaded = false;
		
		
		// ※ここから初期化始まり

		#region 初期化
		
		private void Awake()
		{
			// Moves the dialog panel far back on Z so it is out of view until ShowDialogPanel
			// brings it to 0.
			this.dialogPanel.gameObject.HideByZ(-10000.0f);

			// Subscribed here so the flag can be set whenever the loader finishes, independently
			// of where the initializer coroutine has got to.
			audioBankLoader.AllAudioBankLoaded += AllBankLoaded;
		}

		// 削除時
		private void OnDestroy()
		{
			// currentScene stays null until the first switch finishes entering, so nothing is
			// called if the object is destroyed before then.
			if (this.currentScene != null)
			{
				// Only ExittedScene is called here; ExittingScene and the scene's closer are not
				// run on destroy.
				this.currentScene.ExittedScene();	
			}
		}

		// シーン破棄開始時
		protected override void OnSceneUnloadStarted()
		{
			// キャラ画像のキューを破壊
			CachedResourceManager.Instance.DisposeAllQueue();
			// キャラ画像のキャッシュを破壊
			CachedResourceManager.Instance.DisposeAllResource();
		}
		
		// 初期化（SceneRootのInitialize）
		protected override void Initialize()
		{
			base.Initialize();

			// Initialization runs as a coroutine so it can yield a frame after the background and
			// wait frame by frame for the audio banks.
			base.StartCoroutine(GetInitializer());
		}

		/// <summary>
		/// The order matters: characters, facade and decks are built before the inner scene
		/// initializers receive them, and events are wired before any scene is entered.
		/// </summary>
		IEnumerator GetInitializer()
		{
			this.resourceCache = CachedResourceManager.Instance.ResourceCache;
			this.userModel = ModelFacade.Get<UserModel>();
			this.userCharacterBuilder = new UserCharacterBuilder();
			// This list is handed to the character select scene initializer below.
			this.userCharacters = this.userCharacterBuilder.BuildAll(null);

			// This single facade is passed to the three selection scenes and is read back in
			// EnterEffectScene through BaseCharacter.
			this.traitInheritanceFacade = new TraitInheritanceFacadeBuilder().BuildDefault();

			// decks must exist before the character select scene initializer is given it.
			this.ResetDecks();

			// ヘッダーフッター
			HudManager.ResetAnchors();
			HudManager.ShowFooter(HudMode.CharacterTraitInheritance, false);

			// 背景
			Texture bgTexture  = resourceCache.GetResource<Texture>("Textures/CharacterReinforce/ReinforceBackground.png");
			Texture bgMaskTexture = resourceCache.GetResource<Texture>("Textures/CharacterReinforce/ReinforceBackground_mask.png");
			this.background.mainTexture = bgTexture;

			// Copies the material so setting the main and mask textures does not change the
			// material the widget started with.
			var backgroundMaterial = new Material(this.background.material);
			backgroundMaterial.SetTexture("_MainTex", bgTexture);
			backgroundMaterial.SetTexture("_MaskTex", bgMaskTexture);
			this.background.material = backgroundMaterial;
			// Yields one frame after the background is set up, before the inner scenes are
			// initialized.
			yield return null;

			// キャラセレクトシーン
			IEnumerator characterSelectSceneInitializer = characterSelectScene.GetInitializer(resourceCache, this.traitInheritanceFacade, this.userCharacters, decks, this.timeLine);
			// The empty loop drains the initializer within this frame; any values it yields are
			// ignored, so it never waits across frames.
			while (characterSelectSceneInitializer.MoveNext()) {}
			characterSelectScene.BackButtonTapped += this.BackButtonTappedOnSelectCharacterScene;
			characterSelectScene.SelectButtonTapped += this.SelectButtonTappedOnSelectCharacterScene;
			characterSelectScene.ShowingCharacterDetail += ShowCharacterDetail;

			// 継承先スロット選択シーン
			IEnumerator inheritedTraitSlotSelectSceneInitializer = inheritedTraitSlotSelectScene.GetInitializer(this.traitInheritanceFacade);
			while (inheritedTraitSlotSelectSceneInitializer.MoveNext()) {}
			inheritedTraitSlotSelectScene.BackButtonTapped += this.BackButtonTappedOnInheritedTraitSlotSelectScene;
			inheritedTraitSlotSelectScene.SelectButtonTapped += this.SelectButtonTappedOnInheritedTraitSlotSelectScene;
			
			// 継承する承継書選択シーン
			IEnumerator bookSelectSceneInitializer = bookSelectScene.GetInitializer(this.traitInheritanceFacade);
			while (bookSelectSceneInitializer.MoveNext()) {}
			bookSelectScene.BackButtonTapped += this.BackButtonTappedOnBookSelectScene;
			bookSelectScene.TraitInherited += this.TraitInheritedOnTraitInTraitBookSelectScene;
			bookSelectScene.InheritanceConfirmationDialogRequested += ShowInheritanceConfirmationDialogBridge;
			bookSelectScene.FilterDialogRequested += ShowFilterDialog;
			
			// 性質継承エフェクトシーン
			IEnumerator effectSceneInitializer = effectScene.GetInitializer();
			while (effectSceneInitializer.MoveNext()) {}
			effectScene.Finished += FinishedOnEffectScene;
			
			// 各シーンの遷移規制
			characterSelectScene.isAbleToTransitFromInheritedTraitSlotSelectScene = inheritedTraitSlotSelectScene.IsAbleToTransitToBaseSelectScene;
			characterSelectScene.isAbleToTransitFromEffectScene = effectScene.IsAbleToTransitToBaseSelectScene;
			
			inheritedTraitSlotSelectScene.isAbleToTransitFromBaseSelectScene = characterSelectScene.IsAbleToTransitToInheritedTraitSelectScene;
			inheritedTraitSlotSelectScene.isAbleToTransitFromTraitBookSelectScene = bookSelectScene.IsAbleToTransitToInheritedTraitSlotSelectScene;
			
			bookSelectScene.isAbleToTransitFromInheritedTraitSlotSelectScene = inheritedTraitSlotSelectScene.IsAbleToTransitToTraitBookSelectScene;
			
			// The effect scene is only ever entered from the book select scene, so it needs just
			// this one predicate.
			effectScene.isAbleToTransitFromTraitBookSelectScene = bookSelectScene.IsAbleToTransitToEffectScene;
			


			// With no characters the two window controllers are left uninitialized; otherwise a
			// fresh, protected character is built from the first character's ID and shown in them.
			if (userCharacters.Count >= 1)
			{
				// キャラクタ生成や状態遷移するアニメーション表示例
				var userCharacterDataEntry = new UserCharacterDataEntry(userCharacters[0].CharacterID);
				var userCharacter = new UserCharacterBuilder().BuildByUserCharacterData(userCharacterDataEntry);
				// Applies to this freshly built copy, not to the entry in userCharacters.
				userCharacter.IsProtected = true;
				
				this.switchTimingSpriteCharacterController.IsOrganizedInDeck = true;
				IEnumerator spriteControllerInitializer = this.switchTimingSpriteCharacterController.GetInitializer(this.resourceCache, userCharacter, this.timeLine, null);
				while (spriteControllerInitializer.MoveNext())
				{
				}
	
				// Like the scene initializers, both controller initializers are run to completion
				// in the current frame.
				IEnumerator labelControllerInitializer = this.switchTimingLabelCharacterController.GetInitializer(this.timeLine, null);
				while (labelControllerInitializer.MoveNext()){}
			}
			
			// 初回チュートリアル
			TutorialDirector.Instance.PrepareFirstTime(TutorialID.FirstTraitInheritance);

			// Bank読み込み待ち
			while (!allBankLoaded)
			{
				// Polls once per frame; the BGM and the first scene wait until AllBankLoaded has
				// set the flag.
				yield return null;
			}

			// BGM再生
			DeALAudio.Instance.Play("CommonNormalBGM", "BGM", null);

			// GetSceneParameter falls back to Select when no parameter was passed, so a plain
			// entry into this scene takes the Select case.
			var sceneParameter = this.GetSceneParameter();
			switch (sceneParameter.InnerScene)
			{
				case CharacterEvolutionSceneParameter.InnerSceneType.Select:
					this.EnterCharacterSelectScene();
					yield break;
				default:
					// Any inner scene type other than Select stops initialization with an
					// exception.
					throw new Exception("Impossible!");
			}
		}

		#endregion 初期化

		#region 状態遷移
		
		// 高負荷モードに入ります
		private void EnteredHighLoadMode()
		{
			// animationのみ一時停止
			this.timeLine.Suspend();
			// キャラ画像のみ一時停止
			CachedResourceManager.Instance.SuspendLoading();
		}

		// 高負荷モードを抜けます
		private void ExittedHighLoadMode()
		{
			// animation再開
			this.timeLine.Resume();
			// 読み込み再開
			CachedResourceManager.Instance.ResumeLoading();
		}

		// シーンを変更します。
		private void SwitchScene(IInnerScene scene, Action callback)
		{
			// タッチガード かぶらないようにキー情報を付けています
			TouchGuardManager.Guard("CharacterEvolutionRoot.SwitchScene");

			// The completion delegate runs after SwitchSceneProcess ends: the caller's callback
			// first, then the touch guard is released, so taps stay blocked until the new scene
			// has fully opened.
			CoroutineManager.Instance.StartCoroutine(
				this.SwitchSceneProcess(scene),
				delegate()
					{
						// Every caller in this class passes null, so this branch only matters for
						// a non-null callback.
						if (callback != null)
						{
							callback();
						}
						TouchGuardManager.Unguard("CharacterEvolutionRoot.SwitchScene");
					});
		}

		// シーンを変更する過程を表すイテレータです。
		private IEnumerator SwitchSceneProcess(IInnerScene scene)
		{
			// Paired with ExittedHighLoadMode at the end, so the timeline and image loading stay
			// paused for the whole exit and entry.
			this.EnteredHighLoadMode();

			// 並行して行う処理のリスト
			IList<IEnumerator> coroutines = new List<IEnumerator>();

			// 削除するシーンがあれば削除する
			if (this.currentScene != null)
			{
				// On the first switch currentScene is null, so only the entry process runs.
				coroutines.Add(this.ExitSceneProcess(this.currentScene, scene));
			}

			// The previous scene, which may be null, is passed to the new scene's opener.
			coroutines.Add(this.EnterSceneProcess(this.currentScene, scene));

			// processesが終わるまで処理を行う
			var processes = Enumerator.GetParallelized(coroutines);
			// The combined enumerator is stepped once per frame until it finishes; values yielded
			// by the inner processes are not passed on from here.
			while (processes.MoveNext())
			{
				yield return null;
			}

			this.ExittedHighLoadMode();
			yield break;
		}

		// シーンの削除処理を表すイテレータです。
		private IEnumerator ExitSceneProcess(IInnerScene currentScene, IInnerScene nextScene)
		{
			// Call order on the outgoing scene is ExittingScene, then its closer to completion,
			// then ExittedScene.
			currentScene.ExittingScene();

			// scene終了処理
			IEnumerator finalizer = currentScene.GetCloser(nextScene);
			while (finalizer.MoveNext())
			{
				yield return finalizer.Current;
			}

			currentScene.ExittedScene();
		}

		// シーンの登録処理を表すイテレータです。
		private IEnumerator EnterSceneProcess(IInnerScene currentScene, IInnerScene nextScene)
		{
			// Call order on the incoming scene is EnteringScene, then its opener to completion,
			// then EnteredScene.
			nextScene.EnteringScene();

			// シーンを準備
			IEnumerator initializer = nextScene.GetOpener(currentScene);
			while (initializer.MoveNext())
			{
				yield return initializer.Current;
			}

			nextScene.EnteredScene();
			// currentScene changes only after the opener finishes, so during a switch it still
			// refers to the outgoing scene.
			this.currentScene = nextScene;
		}
		#endregion

		#region InnerScene遷移関連

		private void EnterCharacterSelectScene()
		{
			this.SwitchScene(this.characterSelectScene, null);
		}
		
		private void EnterInheritedTraitSlotSelectScene(IUserCharacter userCharacter)
		{
			// Parameters are set before the switch so the scene's opener already sees the chosen
			// character.
			this.inheritedTraitSlotSelectScene.SetSceneParams(userCharacter);
			this.SwitchScene(this.inheritedTraitSlotSelectScene, null);
		}
		
		private void EnterBookSelectScene(IUserCharacter userCharacter)
		{
			this.bookSelectScene.SetSceneParams(userCharacter);
			this.SwitchScene(this.bookSelectScene, null);
		}
		
		private void EnterEffectScene(TraitInheritanceResult traitInheritanceResult, Func<bool> isQualifiedToGoEffectScene)
		{
			// The effect scene gets the facade's base character, the inheritance result and the
			// predicate that says when the data update has succeeded.
			this.effectScene.SetSceneParams(this.traitInheritanceFacade.BaseCharacter, traitInheritanceResult, isQualifiedToGoEffectScene);
			this.SwitchScene(this.effectScene, null);
		}
		#endregion
		
		// ※ここからユーザーアクション
		
		#region 入力イベントハンドラ

		// 戻るボタン決定
		private void BackButtonTappedOnSelectCharacterScene()
		{
			// Leaving character selection leaves this scene entirely and goes to the City scene.
			SceneSwitcher.SwitchScene(Scenes.City, null, string.Empty);
		}
		
		// 選択ボタン決定
		private void SelectButtonTappedOnSelectCharacterScene()
		{
			EnterInheritedTraitSlotSelectScene(this.characterSelectScene.UserCharacter);
		}
		
		// 承継書スロット選択シーンから戻る
		private void BackButtonTappedOnInheritedTraitSlotSelectScene()
		{
			EnterCharacterSelectScene();
		}
		
		// 承継書スロット決定
		private void SelectButtonTappedOnInheritedTraitSlotSelectScene()
		{
			// Slot selection and book selection both read the character from the character select
			// scene, which keeps the current choice across all steps.
			EnterBookSelectScene(this.characterSelectScene.UserCharacter);
		}
		
		// 承継書選択シーンから戻る
		private void BackButtonTappedOnBookSelectScene()
		{
			EnterInheritedTraitSlotSelectScene(this.characterSelectScene.UserCharacter);
		}

		// 承継書決定時(継承結果をもとにエフェクトシーンへ遷移)
		private void TraitInheritedOnTraitInTraitBookSelectScene(TraitInheritanceResult traitInheritanceResult)
		{
			// 選択中キャラクターの性質情報を更新する
			characterSelectScene.UserCharacter.UpdateTraitModel();

			// 当シーンで使用している右のキャラクターの情報を強化後のデータで更新します
			this.characterSelectScene.SelectCharacter(characterSelectScene.UserCharacter, 0f);

			// UserCharacterのリストの、右側にあるキャラの情報を更新
			this.characterSelectScene.UpdateListCharacterView();

			// 消費された承継書を削除する
			// 承継書に新規所持数が存在しなかったら、リストから消去する。
			bookSelectScene.RemoveEmptyTraitBooks();
			
			// 更新されたデータを反映する
			var request = HeapManager.UpdateDirtyDao(false, null, true);
			// Captures the update request; the predicate stays false until the request is done,
			// and also stays false if it finished without success.
			Func<bool> isQualifiedToGoEffectScene = () => request.IsDone && request.IsSuccess;

			// The character view, the list and the trait books are refreshed before this, so they
			// already show the post-inheritance state.
			EnterEffectScene(traitInheritanceResult, isQualifiedToGoEffectScene);
		}

		/// <summary>
		/// When the effect finishes the flow loops back to character selection.
		/// </summary>
		private void FinishedOnEffectScene()
		{
			Debug.LogWarning("FinishedOnEffectScene");
			EnterCharacterSelectScene();
		}

		/// <summary>
		/// Works in two passes, collecting disposed characters first and removing them afterwards,
		/// because removing from userCharacters while enumerating it with foreach would break the
		/// enumeration.
		/// </summary>
		private void RemoveDisposedUserCharacters()
		{
			IList<UserCharacterModel> disposedUserCharacters = new List<UserCharacterModel>();
			foreach (var userCharacter in this.userCharacters)
			{
				if (userCharacter.IsDisposed)
				{
					disposedUserCharacters.Add(userCharacter);
				}
			}

			foreach (var disposedUserCharacter in disposedUserCharacters)
			{
				this.userCharacters.Remove(disposedUserCharacter);
			}
		}

		/// <summary>
		/// Rebuilds the deck data from all user decks and replaces decks with the result.
		/// </summary>
		private void ResetDecks()
		{
			Dictionary<byte, UserDeckModel> userDecks = new UserDeckModelBuilder().BuildAll();
			this.decks = new DecksBuilder().BuildByDeckMap(userDecks);
		}



		#endregion

		#region ダイアログ制御

		// ダイアログパネルを表示する
		private void ShowDialogPanel()
		{
			// Touches are blocked only while the panel fades in; the guard is released when the
			// tween finishes.
			TouchGuardManager.Guard("CharacterEvolutionRoot.ShowDialogPanel");

			this.dialogPanel.gameObject.ShowByZ(0.0f);
			// Starts fully transparent so the tween fades the panel from 0 to 1 over 0.1 seconds.
			this.dialogPanel.alpha = 0;
			var tweenAlpha = TweenAlpha.Begin(this.dialogPanel.gameObject, 0.1f, 1);
			EventDelegate.Set(tweenAlpha.onFinished, delegate()
				{
					// Removes the tween component once it has finished.
					UnityEngine.Object.Destroy(tweenAlpha);
					TouchGuardManager.Unguard("CharacterEvolutionRoot.ShowDialogPanel");
				});
		}

		// ダイアログパネルを非表示にする
		private void HideDialogPanel()
		{
			// Fades out over 0.1 seconds with no touch guard, then pushes the panel back to the
			// hidden Z position.
			var tweenAlpha = TweenAlpha.Begin(this.dialogPanel.gameObject, 0.1f, 0);
			EventDelegate.Set(tweenAlpha.onFinished, delegate()
				{
					this.dialogPanel.gameObject.HideByZ(-10000);
					UnityEngine.Object.Destroy(tweenAlpha);
				});
		}

		#endregion

		// Bank Load完了
		private void AllBankLoaded()
		{
			this.allBankLoaded = true;
		}
		
		#region キャラクター詳細

		// キャラ詳細表示
		private void ShowCharacterDetail(IUserCharacter userCharacter)
		{
			// A null character opens nothing and plays no sound.
			if (userCharacter == null) return;

			// キャラ画像押すSE
			DeALAudio.Instance.Play("CommonUISE","Okay", null);

			this.ShowDialogPanel();
			// The dialog is created as a child of the shared dialog panel, which ShowDialogPanel
			// has just made visible.
			var dialogObject = NGUITools.AddChild(this.dialogPanel.gameObject, characterDetailPrefab);
			var dialog = dialogObject.GetComponent<CharacterDetailController>();
			// The detail dialog is opened with its protection button.
			uint detailShowType = (uint)CharacterDetailController.ShowType.PROTECTION_BUTTON;
			dialog.IsUnloadTexture = true;
			dialog.Initialize(userCharacter, detailShowType);
			// One level above the panel so the dialog draws over it.
			dialog.SetPanelDepth(dialogPanel.depth + 1);
			dialog.Closing += CloseCharacterDetail;
		}

		// キャラ詳細閉じる
		private void CloseCharacterDetail()
		{
			// Refreshes the character list view before fading the panel out.
			this.characterSelectScene.UpdateListCharacterView();
			this.HideDialogPanel();
		}
		#endregion キャラクター詳細

		#region ダイアログ
		
		// 性質確認ダイアログ
		private void ShowInheritanceConfirmationDialogBridge(string traitBookName, string beforeTraitName, string afterTraitName, Action yesAction, Action noAction)
		{
			// Only null selects the empty-slot dialog; any other value gets the overwrite dialog,
			// which shows the before and after trait names.
			if (beforeTraitName == null)
			{
				// 空枠の場合
				ShowInheritanceConfirmationDialog(traitBookName, yesAction, noAction);
			}
			else
			{
				// 上書き継承だった場合
				ShowInheritanceOverrideConfirmationDialog(traitBookName, beforeTraitName, afterTraitName, yesAction, noAction);
			}
		}
		
		// 性質確認ダイアログ
		private void ShowInheritanceConfirmationDialog(string traitBookName, Action yesAction, Action noAction)
		{
			this.ShowDialogPanel();
			var dialogObject = NGUITools.AddChild(this.dialogPanel.gameObject, inheritanceConfirmationDialogPrefab);
			var dialog = dialogObject.GetComponent<InheritanceConfirmationDialogController>();
			// In each handler the panel is hidden before the caller's action runs; Cancelled is
			// handled the same way as No.
			dialog.YesSelected += () =>
			{
				this.HideDialogPanel();
				if (yesAction != null) yesAction();
			};
			dialog.NoSelected += () =>
			{
				this.HideDialogPanel();
				if (noAction != null) noAction();
			};
			dialog.Cancelled += () =>
			{
				this.HideDialogPanel();
				if (noAction != null) noAction();
			};
			dialog.Open(traitBookName);
		}
		
		// 性質確認ダイアログ(上書き用)
		private void ShowInheritanceOverrideConfirmationDialog(string traitBookName, string beforeTraitName, string afterTraitName, Action yesAction, Action noAction)
		{
			this.ShowDialogPanel();
			var dialogObject = NGUITools.AddChild(this.dialogPanel.gameObject, inheritanceOverrideConfirmationDialogPrefab);
			var dialog = dialogObject.GetComponent<InheritanceOverrideConfirmationDialogController>();
			// Same handling as the empty-slot dialog, but the prefab also shows the trait being
			// replaced and its replacement.
			dialog.YesSelected += () =>
			{
				this.HideDialogPanel();
				if (yesAction != null) yesAction();
			};
			dialog.NoSelected += () =>
			{
				this.HideDialogPanel();
				if (noAction != null) noAction();
			};
			dialog.Cancelled += () =>
			{
				this.HideDialogPanel();
				if (noAction != null) noAction();
			};
			dialog.Open(traitBookName, beforeTraitName, afterTraitName);
		}

		// フィルターダイアログ
		private void ShowFilterDialog(TraitBookCandidatesViewModel.FilterType filterType, Action<TraitBookCandidatesViewModel.FilterType> yesAction, Action noAction)
		{
			this.ShowDialogPanel();
			var dialogObject = NGUITools.AddChild(this.dialogPanel.gameObject, filterDialogPrefab);
			var dialog = dialogObject.GetComponent<FilterDialogController>();
			// Yes hands the chosen filter type back to the caller; No and Cancelled pass nothing.
			dialog.YesSelected += selectedFilterType =>
			{
				this.HideDialogPanel();
				if (yesAction != null) yesAction(selectedFilterType);
			};
			dialog.NoSelected += () =>
			{
				this.HideDialogPanel();
				if (noAction != null) noAction();
			};
			dialog.Cancelled += () =>
			{
				this.HideDialogPanel();
				if (noAction != null) noAction();
			};
			dialog.Open(filterType);
		}

		// シーンのパラメータを取得します。
		private CharacterEvolutionSceneParameter GetSceneParameter()
		{
			// Takes the parameter from SceneSwitcher; when there is none, a Select parameter with
			// a null second argument is used.
			CharacterEvolutionSceneParameter parameter = SceneSwitcher.GetAndDestroyParam<CharacterEvolutionSceneParameter>();
			if (parameter == null)
			{
				parameter = new CharacterEvolutionSceneParameter(CharacterEvolutionSceneParameter.InnerSceneType.Select, null);
			}
			return parameter;
		}
		#endregion ダイアログ
	}
}
