/*
 * Runs the unit organizing screen. Initialize resets the HUD and starts GetInitializer, which
 * loads the user, the deck map, the usable characters and any restrictions from the scene
 * parameter. It then builds the select, swap, auto organize and swap confirm inner scenes, hooks
 * their events to handlers here, waits for the audio banks, and opens either the select or the
 * swap scene. Every move between inner scenes goes through SwitchScene, which blocks touch and
 * runs the old scene's exit and the new scene's entry side by side. The swap and auto organize
 * scenes edit temporary deck copies that are copied into deckMap only on done or complete; cancel
 * compares them and asks first. Dialogs share dialogPanel, which ShowDialogPanel and
 * HideDialogPanel fade in and out.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Scene;
using TeldaRel.Transaction;

using Landetix.Events;
using Landetix.Model;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Character.Enhancement;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Deck;
using Landetix.Model.DeckOrganize;
using Landetix.Model.DeckOrganize.InnerState;
using Landetix.Model.DeckUnit;
using Landetix.Model.Inventory;
using Landetix.Model.RankMatch;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.DeckOrganize.Controller;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.WorldMap.Dialog;

using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Library.UserAction;

using static Landetix.Dao.MasterData.TutorialProcess;

using Landetix.Model.SceneParameter;
using Landetix.Model.DeckOrganize.InnerScene;
using Landetix.GameComponent.NPCWarField.Helper;

namespace Landetix.SceneRoot {
  /// <summary>
  /// ユニット編成画面
  /// </summary>
  public partial class DeckOrganizeRoot : SceneRoot {

    #region Serialized Fields

    /// <summary>
    /// ユニット選択画面・ユニットキャラクター入れ替え画面の両方が存在する上位の親オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject uiRoot;

    /// <summary>
    /// ユニット選択画面の親オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject deckSelect;

    /// <summary>
    /// ユニットキャラクター入れ替え画面の親オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject deckCharacterSwap;

    /// <summary>
    /// ユニット自動編成画面の親オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject deckAutoOrganize;

    /// <summary>
    /// ユニットキャラクター入れ替え確認画面の親オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject swapConfirm;

    /// <summary>
    /// 背景のテクスチャ
    /// </summary>
    [SerializeField]
    private UITexture background;

    /// <summary>
    /// ダイアログのパネル
    /// </summary>
    [SerializeField]
    private UIPanel dialogPanel;

    /// <summary>
    /// 詳細画面を生成するためのPrefab
    /// </summary>
    [SerializeField]
    private GameObject characterDetailPrefab;

    /// <summary>
    /// ユニットのコストが超えている場合に表示するダイアログ
    /// </summary>
    [SerializeField]
    private GameObject deckCostOverDialogPrefab;

    /// <summary>
    /// ユニットの名前変更ダイアログのPrefab
    /// </summary>
    [SerializeField]
    private GameObject deckNameDialogPrefab;

    /// <summary>
    /// 変身タイプ選択ダイアログのPrefab
    /// </summary>
    [SerializeField]
    private GameObject characterTypeDialogPrefab;

    /// <summary>
    /// 変身タイプ変更確認ダイアログのPrefab
    /// </summary>
    [SerializeField]
    private GameObject characterTypeChangeConfirmDialogPrefab;

    /// <summary>
    /// BANKローダ
    /// </summary>
    [SerializeField]
    private DeALAudioBankLoader audioBankLoader;

    /// <summary>
    /// 加算フィルタのシェーダ
    /// </summary>
    [SerializeField]
    private Shader additiveShader;

    /// <summary>
    /// デッキUIのオリジナルのアトラス
    /// </summary>
    [SerializeField]
    private UIAtlas originalDeckUIAtlas;

    /// <summary>
    /// 所持キャラ数のラベル
    /// </summary>
    [SerializeField]
    private UILabel characterNumLabel;

    #endregion

    /// <summary>
    /// 加算フィルタのシェーダで作成したデッキUIのアトラス
    /// </summary>
    private UIAtlas additiveDeckUIAtlas;

    /// <summary>
    ///  デッキのMap
    /// </summary>
    private IDictionary<byte, SpecialFeatureUserDeckModel> deckMap;

    /// <summary>
    /// ユーザに関する情報が格納されているモデル
    /// </summary>
    private UserModel userModel;

    /// <summary>
    /// SpecialFeatureデッキの編成時に使用できるキャラクター情報のリスト
    /// </summary>
    private IList<ISpecialFeatureUserCharacter> userCharacters;

    /// <summary>
    /// ユニットを選択する画面のシーンオブジェクト
    /// </summary>
    private SelectScene selectScene;

    /// <summary>
    /// キャラクターを入れ替える画面のシーンオブジェクト
    /// </summary>
    private SwapScene swapScene;

    /// <summary>
    /// ユニットを自動編成する画面のシーンオブジェクト
    /// </summary>
    private AutoOrganizeScene autoOrganizeScene;

    /// <summary>
    /// キャラクターを入れ替える確認画面のシーンオブジェクト
    /// </summary>
    private SwapConfirmScene swapConfirmScene;

    /// <summary>
    /// ユニット編成シーンのシーンオブジェクト
    /// </summary>
    private InnerSceneBase currentScene;

    /// <summary>
    /// リソースのキャッシュ機能
    /// </summary>
    private IResourceCache resourceCache;

    /// <summary>
    /// 現在の状態
    /// </summary>
    private InnerStateBase currentState;

    /// <summary>
    /// デフォルト状態
    /// </summary>
    private DefaultState defaultState = new DefaultState();

    /// <summary>
    /// スワイプ中状態
    /// </summary>
    private SwipingState swipingState = new SwipingState();

    /// <summary>
    /// 保留キー
    /// </summary>
    private readonly string EnteringSwapSceneGuard = "DeckOrganizeRoot.EnteringSwapScene";

    /// <summary>
    /// ユーザ入力を受け付けて、シーンにイベントを送る
    /// </summary>
    private UserActionManager userActionManager = new UserActionManager();

    /// <summary>
    /// 時間を管理
    /// </summary>
    private TimeLine timeLine = new TimeLine();

    /// <summary>
    /// 全てのバンクが読み込まれているか
    /// </summary>
    private bool allBankLoaded;

    /// <summary>
    /// デッキコストの最大値
    /// </summary>
    private uint deckCostMax;

    /// <summary>
    /// デッキのレアリティの最大値
    /// </summary>
    private uint? rarityTotalMax;

    /// <summary>
    /// デッキで出撃可能な限定戦場フラグ
    /// </summary>
    private bool? allowedLimitedWarField;

    /// <summary>
    /// キャラ毎に特殊な特性が必要な場合の情報
    /// </summary>
    private IExtraFeatureParam extraFeatureParam;

    /// <summary>
    /// 引数で指定されるキャラクター情報が編成画面で編成できるかどうかを判定するPredicate
    /// </summary>
    private Predicate<IUserCharacter> isCharacterOrganizable;

    /// <summary>
    /// ユニット編成の制限情報
    /// </summary>
    private IUnitRestrictions unitRestrictions;

    /// <summary>
    /// シーンパラメータ
    /// </summary>
    private DeckOrganizeSceneParameter deckOrganizeSceneParameter;

    /// <summary>
    /// 変身タイプ情報
    /// </summary>
    private EnhancementFacade enhancementFacade;

    #region Public Methods

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DeckOrganizeRoot() {
    }
    #endregion

    #region Protected Methods & UnityMethod

    /// <summary>
    /// 起動とともに1度だけ実行されるメソッド
    /// </summary>
    private void Awake() {
      // Starting in defaultState means Update never hands a null state to the action manager. The
      // bank event is hooked here, before Initialize starts the coroutine, so GetInitializer's
      // wait on allBankLoaded can end.
      SetState(this.defaultState);
      this.audioBankLoader.AllAudioBankLoaded += this.AllBankLoaded;
    }

    /// <summary>
    /// リソース完了時に毎フレーム行われる処理
    /// </summary>
    private void Update() {
      // Actions queued through AddUserAction, such as entering auto organize or swapping
      // characters on the select scene, are handed over here together with the current state. They
      // are therefore dealt with during Update rather than inside the UI event that queued them.
      // SwipeStarted, SnapStarted and Snapped change which state is passed.
      this.userActionManager.InvokeUserAction(this.currentState);
    }

    /// <summary>
    /// シーン終了時に呼ばれる処理
    /// </summary>
    protected override void OnSceneUnloadStarted() {
      // Both the load queue and the loaded resources are disposed through the shared manager;
      // resourceCache, taken in GetInitializer, belongs to that same manager.
      CachedResourceManager.Instance.DisposeAllQueue();
      CachedResourceManager.Instance.DisposeAllResource();
    }

    /// <summary>
    /// シーン遷移完了時に呼ばれる処理
    /// </summary>
    protected override void OnSceneTransitionFinished() {
    }

    /// <summary>
    /// シーン切替完了時に呼ばれる処理
    /// </summary>
    protected override void OnSceneSwitchCompleted() {
    }

    /// <summary>
    /// シーン処理開始
    /// </summary>
    protected override void Initialize() {
      // The heavy setup runs as a coroutine, so Initialize returns at once and the work is spread
      // over later frames.
      base.Initialize();

      // ヘッダー・フッターの表示を初期状態に戻す
      HudManager.ResetAnchors();
      // フッターを表示する
      HudManager.ShowFooter(HudMode.DeckOrganize, false);

      // 初期化処理
      this.StartCoroutine(this.GetInitializer());
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// 状態を切り替える
    /// </summary>
    /// <param name="state">状態</param>
    private void SetState(InnerStateBase state) {
      // This plain assignment is the only way the state changes. Nothing runs on leaving or
      // entering a state; the new state is first seen by the next Update.
      this.currentState = state;
    }

    /// <summary>
    /// 高負荷処理状態になった際に行う処理
    /// </summary>
    private void EnteredHighLoadMode() {
      // Called at the start of every SwitchSceneProcess and when the swap list starts scrolling.
      // Each call must be matched by ExittedHighLoadMode, or the timeline and resource loading
      // stay paused.
      this.timeLine.Suspend();
      CachedResourceManager.Instance.SuspendLoading();
    }

    /// <summary>
    /// 高負荷処理状態が解除される際に行う処理
    /// </summary>
    private void ExittedHighLoadMode() {
      // Counterpart of EnteredHighLoadMode: it is called at the end of SwitchSceneProcess and when
      // the swap list stops scrolling.
      this.timeLine.Resume();
      CachedResourceManager.Instance.ResumeLoading();
    }

    /// <summary>
    /// キャラクター詳細画面を表示する
    /// </summary>
    /// <param name="userCharacter">キャラクター情報</param>
    private void ShowCharacterDetail(ISpecialFeatureUserCharacter userCharacter) {
      // 決定音
      DeALAudio.Instance.Play("CommonUISE", "Okay", null);

      // 詳細画面を追加
      GameObject detailObject = NGUITools.AddChild(this.dialogPanel.transform.parent.gameObject, this.characterDetailPrefab);
      // 詳細画面を制御するコンポーネントを取得
      CharacterDetailController detailController = detailObject.GetComponent<CharacterDetailController>();
      // 呼び出し元
      const uint callerType = 16;
      // キャラクター詳細のテクスチャをアンロードするかを設定
      detailController.IsUnloadTexture = true;
      // 詳細画面を初期化する
      detailController.Initialize(userCharacter, callerType);
      // 親のパネルから深度を取得し渡す
      detailController.SetPanelDepth(this.dialogPanel.depth + 1);
      // 閉じた際に入れ替えシーンの方も更新を行う
      detailController.Closing += this.CloseCharacterDetail;
    }

    /// <summary>
    /// ユニットのキャラクター詳細画面を閉じたときに呼ばれる処理
    /// </summary>
    private void CloseCharacterDetail() {
      // Hooked to every detail screen opened by ShowCharacterDetail, whether the request came from
      // the select, swap or swap confirm scene. It always refreshes the swap scene's character
      // list, which relies on swapScene having been built in GetInitializer before any of these
      // events can fire.
      this.swapScene.DeckCharacterSwapController.UpdateListCharacterView();
    }

    /// <summary>
    /// ユニットのコストが超えている場合に表示するダイアログを表示する
    /// </summary>
    private void ShowDeckCostOverDialog() {
      // ダイアログ画面を表示する
      this.ShowDialogPanel();

      // ダイアログを追加
      GameObject dialog = NGUITools.AddChild(this.dialogPanel.gameObject, this.deckCostOverDialogPrefab);

      // ダイアログのコンポーネントを取得
      DeckCostOverDialogController controller = dialog.GetComponentInChildren<DeckCostOverDialogController>();

      // ダイアログのキャンセル処理
      Action cancel = () => {
        // ダイアログの表示を非表示にする
        controller.Close();
      };

      // ダイアログの処理
      Action compose = () => {
        // シティ画面へ遷移する
        SceneSwitcher.SwitchScene(Scenes.City, null, string.Empty);
      };

      // ダイアログの初期化処理
      controller.Initialize(cancel, compose, false);
      // ダイアログを開く
      controller.Open();

      // ダイアログを閉じた際
      controller.OnDialogClosed += this.HideDialogPanel;
    }

    /// <summary>
    /// ユニットの名前変更のダイアログを表示する
    /// </summary>
    /// <param name="name">ユニット名</param>
    /// <param name="result">結果</param>
    private void ShowDeckNameDialog(string name, Action<string> result) {
      // ダイアログ画面を表示する
      this.ShowDialogPanel();

      // ダイアログを追加
      GameObject dialog = NGUITools.AddChild(this.dialogPanel.gameObject, this.deckNameDialogPrefab);

      // ダイアログのコンポーネントを取得
      DeckNameDialogController nameController = dialog.GetComponentInChildren<DeckNameDialogController>();

      // 他デッキのユニット名を取得
      IList<string> deckNameList = new List<string>();
      // The names of every other deck in deckMap, skipping the deck now shown, are handed to the
      // dialog with the current name. Cancel reports null and change reports the dialog's
      // DeckName; both hide the panel before calling result. In special organize mode deckMap
      // holds one deck, so this list is empty.
      foreach (SpecialFeatureUserDeckModel model in this.deckMap.Values) {
        if (model.DeckID != this.selectScene.DeckSelectController.CurrentDeckID) {
          deckNameList.Add(model.Name);
        }
      }

      // キャンセルの処理
      nameController.CancelSelected += () => {
        // ダイアログの表示を非表示にする
        this.HideDialogPanel();

        // 結果を返す
        result.Invoke(null);
      };

      // 変更するの処理
      nameController.ChangeSelected += () => {
        // ダイアログの表示を非表示にする
        this.HideDialogPanel();

        // 結果を返す
        result.Invoke(nameController.DeckName);
      };

      // ダイアログを開く
      nameController.Open(name, deckNameList);
    }

    /// <summary>
    /// ユニットの変身タイプ変更ダイアログを表示(変更前)する
    /// </summary>
    /// <param name="userCharacter">キャラクター情報</param>
    private void ShowCharacterTypeChangeDialog(IUserCharacter userCharacter) {
      // 変更候補の変身タイプ情報の生成
      this.enhancementFacade.SetBaseCharacter(userCharacter.InstanceID);
      // SetBaseCharacter must come first. Both candidate lists are read from the facade after it,
      // and YesButtonTappedOnCharacterTypeChangeConfirmDialog later reads BaseCharacter back, so
      // this call also fixes which character the confirm step changes.
      IList<CharacterTypeModel> mainSubCharacterTypes = this.enhancementFacade.PossiblePotentialCharacterTypes;
      IList<CharacterTypeModel> subCharacterTypes = this.enhancementFacade.PossibleCharacterTypes;
      IList<ICharacterTypeViewModel> characterTypeViewModels = new List<ICharacterTypeViewModel>();
      ICharacterTypeViewModel currentCharacterTypeViewModel = null;
      ICharacterTypeViewModel defaultCharacterTypeViewModel = null;
      // Status checks go in order, so Matured wins over Maturing. A candidate is enabled when it
      // appears in subCharacterTypes or is the current type. For example, with candidates 1, 2 and
      // 3, subCharacterTypes holding 2, current type 3 and matured IDs {1}: type 1 is Matured and
      // disabled, type 2 is NotMatured and enabled, and type 3 is Maturing, focused and enabled.
      foreach (CharacterTypeModel candidateCharacterType in mainSubCharacterTypes) {
        // Viewモデルの生成
        CharacterTypeViewModel candidateViewModel = new CharacterTypeViewModel(candidateCharacterType);

        // 成長完了か / 成長中か
        if (userCharacter.MaturedCharacterTypeIDs.Contains(candidateCharacterType.ID)) {
          candidateViewModel.MatureStatus = CharacterTypeMatureStatus.Matured;
        } else if (userCharacter.CurrentCharacterTypeID == candidateCharacterType.ID) {
          candidateViewModel.MatureStatus = CharacterTypeMatureStatus.Maturing;
        } else {
          candidateViewModel.MatureStatus = CharacterTypeMatureStatus.NotMatured;
        }
        // 初期状態は選択不可
        candidateViewModel.IsEnabled = false;
        // 成長中のものはフォーカスする
        candidateViewModel.IsFocused = candidateViewModel.MatureStatus == CharacterTypeMatureStatus.Maturing;

        // 選択できるか
        foreach (CharacterTypeModel characterType in subCharacterTypes) {
          // SubCharacterTypesに含まれているか
          if (characterType.ID == candidateCharacterType.ID) {
            // The inner loop keeps scanning after a match; any matching ID turns the candidate on,
            // and no later step in this loop turns it off again.
            candidateViewModel.IsEnabled = true;
          }
        }

        // 現在の変身タイプ
        if (candidateViewModel.ID == userCharacter.CurrentCharacterTypeModel.ID) {
          // When no candidate matches the current or the base type, currentCharacterTypeViewModel
          // or defaultCharacterTypeViewModel stays null and is passed to Open as null.
          currentCharacterTypeViewModel = candidateViewModel;

          // 現在の変身タイプは選択可能にする
          candidateViewModel.IsEnabled = true;
        }

        // デフォルト
        if (candidateViewModel.ID == userCharacter.CharacterTypeID) {
          // The default view model is the one whose ID equals the character's own CharacterTypeID,
          // as opposed to the type it currently has.
          defaultCharacterTypeViewModel = candidateViewModel;
        }

        // 変身タイプリストに登録
        characterTypeViewModels.Add(candidateViewModel);
      }

      // ダイアログ画面を表示する
      this.ShowDialogPanel();

      // ダイアログを追加
      GameObject dialog = NGUITools.AddChild(this.dialogPanel.gameObject, this.characterTypeDialogPrefab);

      // ダイアログのコンポーネントを取得
      CharacterTypeChangeDialogController characterTypeChangeDialogController = dialog.GetComponent<CharacterTypeChangeDialogController>();

      // 変更ボタンの押下処理
      ICharacterTypeViewModel selectedViewModel = null;
      // Pressing change only records the choice. The decision is made in OnDialogClosed: a dialog
      // closed without a press leaves selectedViewModel null and only hides the panel.
      characterTypeChangeDialogController.ChangeButtonTapped += (tmpViewModel) => {
        selectedViewModel = tmpViewModel;
      };
      
      // 確認ダイアログの表示
      characterTypeChangeDialogController.OnDialogClosed += () => {
        // The panel stays shown while the confirm dialog opens on it; only the path without a
        // choice hides it here.
        if(selectedViewModel != null) {
          // 変更前の情報取得
          CharacterTypeViewModel beforeViewModel =
            new CharacterTypeViewModel(userCharacter.CurrentCharacterTypeModel);
          // The before state has three outcomes. It is Matured when the character's type is
          // matured, Maturing when the current type equals LastMaturingCharacterTypeID, and
          // NotMatured otherwise.
          beforeViewModel.MatureStatus =
            userCharacter.IsCharacterTypeMatured ? CharacterTypeMatureStatus.Matured :
            (userCharacter.CurrentCharacterTypeID == userCharacter.LastMaturingCharacterTypeID ? CharacterTypeMatureStatus.Maturing : CharacterTypeMatureStatus.NotMatured);
          // Before and after are passed on with the same character, so that answering No can
          // rebuild the selection dialog for it.
          this.ShowCharacterTypeChangeConfirmDialog(userCharacter, beforeViewModel, selectedViewModel);
        } else {
          // ダイアログの表示を非表示にする
          this.HideDialogPanel();
        }
      };

      // ダイアログを開く
      characterTypeChangeDialogController.Open(defaultCharacterTypeViewModel, characterTypeViewModels, currentCharacterTypeViewModel);
    }

    /// <summary>
    /// ユニットの変身タイプ変更ダイアログを表示(確認)する
    /// </summary>
    /// <param name="userCharacter">キャラクター情報</param>
    /// <param name="beforeViewModel">変更前の情報</param>
    /// <param name="afterViewModel">変更後の情報</param>
    private void ShowCharacterTypeChangeConfirmDialog(
      IUserCharacter userCharacter,
      ICharacterTypeViewModel beforeViewModel,
      ICharacterTypeViewModel afterViewModel) {

      // ダイアログを追加
      GameObject dialog = NGUITools.AddChild(this.dialogPanel.gameObject, this.characterTypeChangeConfirmDialogPrefab);

      // ダイアログのコンポーネントを取得
      CharacterTypeChangeConfirmDialogController characterTypeChangeConfirmDialogController = dialog.GetComponent<CharacterTypeChangeConfirmDialogController>();

        // いいえの処理
      bool isNoSelected = false;
      // The flag is read only when the confirm dialog closes. On No, ShowCharacterTypeChangeDialog
      // rebuilds the list from the facade and fades the panel in again. Yes carries out the change
      // at the tap, and closing afterwards does not reopen anything.
      characterTypeChangeConfirmDialogController.NoSelected += () => {
        isNoSelected = true;
      };

      // はいの処理
      characterTypeChangeConfirmDialogController.YesSelected += () => {
        // The chosen after view model is passed on; the before state shown to the user is rebuilt
        // from the facade in the handler rather than reused.
        this.YesButtonTappedOnCharacterTypeChangeConfirmDialog(afterViewModel);
      };
      // 変身タイプ変更ダイアログを閉じた際
      characterTypeChangeConfirmDialogController.OnDialogClosed += () => {
        if (isNoSelected) {
          // 変身タイプ変更ダイアログを開く
          this.ShowCharacterTypeChangeDialog(userCharacter);
        }
      };

      // ダイアログを開く
      characterTypeChangeConfirmDialogController.Open(beforeViewModel, afterViewModel);
    }

    /// <summary>
    /// ユニットの変身タイプ変更確認ダイアログのはい押下
    /// </summary>
    /// <param name="selectedCharacterType">選択された変身タイプ情報</param>
    private void YesButtonTappedOnCharacterTypeChangeConfirmDialog(ICharacterTypeViewModel selectedCharacterType) {
      // The before snapshot must be taken from BaseCharacter before ChangeCharacterType runs.
      // Unlike the confirm dialog, these snapshots use only Matured or Maturing. After the change,
      // every copy of the character is refreshed by InstanceID in userCharacters and in all decks,
      // then both scenes redraw it, then the after snapshot is taken.
      UserCharacterModel userCharacter = null;
      // 親画面に表示する変身タイプ情報の生成
      CharacterTypeViewModel beforeCharacterTypeViewModel = null;
      CharacterTypeViewModel afterCharacterTypeViewModel = null;

      // 変更前の情報取得
      userCharacter = this.enhancementFacade.BaseCharacter;
      beforeCharacterTypeViewModel = new CharacterTypeViewModel(userCharacter.CurrentCharacterTypeModel);
      beforeCharacterTypeViewModel.MatureStatus = userCharacter.IsCharacterTypeMatured ?
        CharacterTypeMatureStatus.Matured : CharacterTypeMatureStatus.Maturing;

      // 変身タイプを変更する
      CharacterTypeChangeResult result = this.enhancementFacade.ChangeCharacterType(selectedCharacterType.ID);
      // The result is only logged; the refresh steps below run for every result value.
      Debug.Log("Character type changed: " + result);

      // フォーメーションのキャラを更新
      foreach (ISpecialFeatureUserCharacter userCharacterInFormation in this.userCharacters) {
        // The loop does not stop at the first match, so every entry with this InstanceID is
        // refreshed.
        if(userCharacterInFormation.InstanceID != userCharacter.InstanceID) {
          continue;
        }
        userCharacterInFormation.UpdateCurrentCharacterType();
      }

      // 編成のキャラを更新
      foreach (SpecialFeatureUserDeckModel deck in this.deckMap.Values) {
        // Every deck in deckMap is walked, not only the one shown, because the same character can
        // be organized in several decks.
        foreach (IOrganizedSpecialFeatureUserCharacter character in deck.AllCharacters) {
          if(character.InstanceID != userCharacter.InstanceID) {
            continue;
          }
          character.UpdateCurrentCharacterType();
        }
      }

      // ユニットキャラクター入れ替え画面を更新する
      this.swapScene.DeckCharacterSwapController.UpdateCharacterView(userCharacter.InstanceID);
      // ユニット選択画面を更新する
      this.selectScene.DeckSelectController.UpdateCharacterView(userCharacter.InstanceID);
      
      // 変更後の情報取得
      userCharacter = this.enhancementFacade.BaseCharacter;
      // BaseCharacter is read again after the change so the after view shows the new current type
      // and maturity.
      afterCharacterTypeViewModel = new CharacterTypeViewModel(userCharacter.CurrentCharacterTypeModel);
      afterCharacterTypeViewModel.MatureStatus = userCharacter.IsCharacterTypeMatured ?
        CharacterTypeMatureStatus.Matured : CharacterTypeMatureStatus.Maturing;

      // Opening the effect also calls DoneButtonClickedOnSwapScene at its end. A valid edited unit
      // is therefore saved and the screen returns to the select scene, while an invalid one shows
      // the validation dialogs instead.
      this.ShowCharacterTypeChangeEffect(userCharacter, beforeCharacterTypeViewModel, afterCharacterTypeViewModel);
    }

    /// <summary>
    /// ユニットの変身タイプ変更の演出
    /// </summary>
    /// <param name="userCharacter">キャラクター情報</param>
    /// <param name="beforeViewModel">変更前の情報</param>
    /// <param name="afterViewModel">変更後の情報</param>
    private void ShowCharacterTypeChangeEffect(
      UserCharacterModel userCharacter,
      ICharacterTypeViewModel beforeViewModel,
      ICharacterTypeViewModel afterViewModel) {
      // 詳細画面を追加
      GameObject detailObject = NGUITools.AddChild(this.dialogPanel.gameObject, this.characterDetailPrefab);
      // 詳細画面を制御するコンポーネントを取得
      CharacterDetailController controller = detailObject.GetComponent<CharacterDetailController>();
      // キャラクター詳細のテクスチャをアンロードするかを設定
      controller.IsUnloadTexture = true;
      // 演出用情報セット
      controller.InitializeCharacterTypeEffect(userCharacter, beforeViewModel, afterViewModel, 1f);
      // 親のパネルから深度を取得し渡す
      controller.SetPanelDepth(this.dialogPanel.depth + 1);
      // 閉じた際
      controller.Closing += HideDialogPanel;

      // ダイアログ画面の表示が終わったら演出を開始する
      this.ShowDialogPanel(()=> {
        // The effect starts only after the panel's 0.2 second fade-in finishes, while the touch
        // guard set by ShowDialogPanel is still held.
        controller.OnOpenCharacterTypeEffect();
      });

      // 検証後、入れ替えを保存してユニット選択画面に戻る
      this.DoneButtonClickedOnSwapScene();
    }

    /// <summary>
    /// シーン初期化処理
    /// </summary>
    /// <returns>コルーチン</returns>
    private IEnumerator GetInitializer() {
      // The tutorial is prepared before anything else. The time taken on the next line feeds the
      // closing log, which measures the whole setup including every frame yielded.
      TutorialDirector.Instance.PrepareDeckOrganize();

      // Real time since startup is used so the measured duration also covers frames spent waiting
      // for initializers and audio banks.
      float time = Time.realtimeSinceStartup;

      // デッキUIのアトラス初期化
      this.InitializeAdditiveDeckUIAtlas();

      /////////////////////////////////
      // ユニット編成に必要な情報を集める
      /////////////////////////////////

      // トランジションをクロスフェードに設定する
      SceneSwitchManagerSetting.CustomTransitionPrefabName = "CrossFadeSceneTransition";

      // リソース機能初期化
      this.resourceCache = CachedResourceManager.Instance.ResourceCache;

      // モデルの初期化
      this.enhancementFacade = new EnhancementFacadeBuilder().BuildScheduled();

      // シーン起動時に必要なパラメータを取得する
      this.deckOrganizeSceneParameter = this.GetSceneParameter();

      // ユーザを初期化
      this.userModel = ModelFacade.Get<UserModel>();
      // The user model is initialized before InitializeCharacterNumLabel, InitializeDeckCostMax
      // and EnterSelectScene read it.
      this.userModel.Initialize();

      // イベントID一覧を初期化
      IList<int> eventIds = this.deckOrganizeSceneParameter.EventIds;

      // デッキMapを初期化
      SpecialFeatureUserDeckModelBuilder deckModelBuilder = new SpecialFeatureUserDeckModelBuilder();
      // Special organize with a deck ID builds a map with that single deck, so every later deckMap
      // lookup only works for that ID. A special organize without a deck ID falls through to the
      // normal branch and loads all normal decks for the event IDs.
      if (this.deckOrganizeSceneParameter.IsSpecialOrganize && this.deckOrganizeSceneParameter.DeckID.HasValue) {
        byte deckID = this.deckOrganizeSceneParameter.DeckID.Value;
        this.deckMap = new Dictionary<byte, SpecialFeatureUserDeckModel>();
        this.deckMap[deckID] = deckModelBuilder.BuildByEventIdsAndDeckID(
          eventIds,
          deckID,
          null);
      } else {
        this.deckMap = deckModelBuilder.BuildNormalByEventIds(eventIds);
      }
      
      // 所持キャラ数表示を更新
      this.InitializeCharacterNumLabel((uint)this.userModel.CharacterNum, InventoryModel.GetInventory<CharacterInventory>().ItemCount);

      // デッキのコスト最大値を取得
      this.InitializeDeckCostMax();
      // デッキのレアリティ最大値を取得
      this.InitializeDeckRarityMax();
      // デッキが限定戦場に出撃できるか
      this.InitializeLimitedWarField();
      // キャラ毎に必要な情報を取得
      this.InitializeExtraFeatureParam();
      // キャラを編成できるかを判定する
      this.InitializeCharacterPredicate();
      // デッキの制限情報を初期化
      this.InitializeDeckRestrictions();

      // キャラクター編成画面で使用するキャラクター情報のリストを初期化
      this.userCharacters = new List<ISpecialFeatureUserCharacter>();
      // This single list instance is passed to the swap and auto organize scenes and is later
      // refreshed in place after a type change, so those scenes see the same character objects.
      SpecialFeatureUserCharacterBuilder builder = new SpecialFeatureUserCharacterBuilder();
      foreach (SpecialFeatureUserCharacterModel userCharacter in builder.BuildAllAllowedInDeckByEventIds(eventIds)) {
        this.userCharacters.Add(userCharacter);
      }

      // 背景を初期化
      Texture bgTexture = this.resourceCache.GetResource<Texture>("Textures/CharacterReinforce/ReinforceBackground.png");
      // Both textures come from the shared resource cache; the background's texture is set before
      // its material is replaced.
      Texture bgMaskTexture = this.resourceCache.GetResource<Texture>("Textures/CharacterReinforce/ReinforceBackground_mask.png");
      this.background.mainTexture = bgTexture;
      // A new Material is built from the current one so the two textures are set on this copy and
      // not on the material the widget started with.
      Material backgroundMaterial = new Material(this.background.material);
      backgroundMaterial.SetTexture("_MainTex", bgTexture);
      backgroundMaterial.SetTexture("_MaskTex", bgMaskTexture);
      this.background.material = backgroundMaterial;

      /////////////////////////////////
      // ユニット編成画面に必要な画面遷移クラスを作る
      /////////////////////////////////

      // ユニット選択画面を作る
      this.selectScene = new SelectScene(this.uiRoot, this.deckSelect, this.resourceCache);
      // The select scene's initializer is drained in this frame with an empty loop, so whatever it
      // yields is ignored. It must finish before its controller's events are hooked below and
      // before the swap scene asks for GetUnitWorldPosition.
      IEnumerator selectSceneInitializer = this.selectScene.GetInitializer(
        this.deckMap,
        this.userModel,
        this.deckCostMax,
        this.timeLine,
        this.deckOrganizeSceneParameter.IsSpecialOrganize,
        this.unitRestrictions,
        this.additiveDeckUIAtlas,
        this.rarityTotalMax,
        this.allowedLimitedWarField);
      // 初期化をこの場で完了させる
      while (selectSceneInitializer.MoveNext()) {
      }
      // FlickSnapStarted and SnapToStarted both move to swipingState through SnapStarted,
      // SwipeStarted does the same, and Snapped returns to defaultState.
      this.selectScene.BackRequested += this.BackRequestedOnSelectScene;
      // キャラクターがタップされたイベント
      this.selectScene.DeckSelectController.CharacterTapped += this.CharacterTapped;
      this.selectScene.DeckSelectController.SwipeStarted += this.SwipeStarted;
      // スナップイベント
      this.selectScene.DeckSelectController.Snapped += this.Snapped;
      // キャラクターが入れ替わったイベント
      this.selectScene.DeckSelectController.CharacterSwapped += this.CharacterSwapped;
      // フリックが終わってスナップする直前のイベント
      this.selectScene.DeckSelectController.FlickSnapStarted += this.SnapStarted;
      // 指定デッキへのスナップが開始した
      this.selectScene.DeckSelectController.SnapToStarted += this.SnapStarted;
      // 決定ボタンを押された場合
      this.selectScene.DeckSelectController.DecideButtonTapped += this.DecideButtonTappedOnSelectScene;
      // Both the select and swap scenes send detail requests to ShowCharacterDetail, whose close
      // always refreshes the swap scene's list.
      this.selectScene.DeckSelectController.AutoOrganizeButtonTapped += this.AutoOrganizeButtonTappedOnSelectScene;
      this.selectScene.DeckSelectController.CharacterDetailRequested += this.ShowCharacterDetail;
      this.selectScene.DeckSelectController.DeckNameChangeRequested += this.ShowDeckNameDialog;

      // ユニットキャラクター入れ替え画面を作る
      this.swapScene = new SwapScene(this.uiRoot, this.deckCharacterSwap, this.resourceCache, this.timeLine);
      // Like the select scene, the swap scene is initialized within this frame, ignoring its
      // yields.
      IEnumerator swapSceneInitializer = this.swapScene.GetInitializer(
        this.userCharacters,
        this.deckCostMax,
        this.isCharacterOrganizable,
        this.additiveDeckUIAtlas,
        this.rarityTotalMax,
        this.extraFeatureParam);
      // 初期化をこの場で完了させる
      while (swapSceneInitializer.MoveNext()) {
      }
      // The back key and the cancel button share CancelButtonClickedOnSwapScene; only the back
      // path restores the history entry when the user keeps editing.
      this.swapScene.BackRequested += this.BackRequestedOnSwapScene;
      this.swapScene.DeckCharacterSwapController.CancelButtonClicked += this.CancelButtonClickedOnSwapScene;
      this.swapScene.DeckCharacterSwapController.DoneButtonClicked += this.DoneButtonClickedOnSwapScene;
      this.swapScene.DeckCharacterSwapController.CharacterSetToSlot += this.CharacterSetToSlot;
      this.swapScene.DeckCharacterSwapController.CharacterDetailRequested += this.ShowCharacterDetail;
      // The list's scroll start and end bracket high-load mode, pausing the timeline and resource
      // loading during the scroll.
      this.swapScene.DeckCharacterSwapController.ScrollStarted += this.EnteredHighLoadMode;
      this.swapScene.DeckCharacterSwapController.ScrollEnded += this.ExittedHighLoadMode;
      this.swapScene.DeckCharacterSwapController.ShowingDialog += this.ShowDialogPanel;
      this.swapScene.DeckCharacterSwapController.DisposingDialog += this.HideDialogPanel;
      this.swapScene.DeckCharacterSwapController.SwapConfirmRequested += this.SwapRequestedOnSwapScene;
      this.swapScene.DeckCharacterSwapController.VoiceRequested += this.PlayVoice;
      // This lets the swap controller ask the select scene where a unit row sits, which is why the
      // select scene is built first.
      this.swapScene.DeckCharacterSwapController.UnitWorldPositionFunc = this.selectScene.GetUnitWorldPosition;
      this.swapScene.DeckCharacterSwapController.CharacterTypeChangeRequested += this.ShowCharacterTypeChangeDialog;

      // ユニット自動編成画面を作る
      this.autoOrganizeScene = new AutoOrganizeScene(this.uiRoot, this.deckAutoOrganize, this.resourceCache, this.userCharacters, this.deckCostMax, this.timeLine, this.additiveDeckUIAtlas);
      // Unlike the first two scenes, the auto organize initializer is stepped through, and each
      // value it yields is passed up, so it can take several frames.
      IEnumerator autoOrganizeSceneInitializer = this.autoOrganizeScene.GetInitializer();
      while (autoOrganizeSceneInitializer.MoveNext()) {
        yield return autoOrganizeSceneInitializer.Current;
      }
      this.autoOrganizeScene.BackRequested += this.BackRequestedOnAutoOrganizeScene;
      this.autoOrganizeScene.DeckAutoOrganizeController.CompleteButtonTapped += this.CompleteButtonTappedOnAutoOrganizeScene;
      this.autoOrganizeScene.DeckAutoOrganizeController.CancelButtonTapped += this.CancelButtonClickedOnAutoOrganizeScene;

      // ユニットキャラクター入れ替え確認画面を作る
      this.swapConfirmScene = new SwapConfirmScene(this.uiRoot, this.swapConfirm, this.resourceCache);
      // The confirm scene is also stepped across frames, with each yielded value passed up.
      IEnumerator swapConfirmSceneInitializer = this.swapConfirmScene.GetInitializer();
      while (swapConfirmSceneInitializer.MoveNext()) {
        yield return swapConfirmSceneInitializer.Current;
      }
      this.swapConfirmScene.DeckCharacterSwapConfirmController.CancelButtonClicked += this.CancenButtonTappedOnSwapConfirmScene;
      this.swapConfirmScene.DeckCharacterSwapConfirmController.CharacterDetailRequested += this.ShowCharacterDetail;
      this.swapConfirmScene.BackRequested += this.BackRequestedOnSwapConfirmScene;

      // AllBankLoaded, hooked in Awake, sets the flag. Until then this waits one frame at a time,
      // so the BGM and the first inner scene only start once every bank is loaded. If the event
      // never fires, setup never finishes.
      while (!this.allBankLoaded) {
        yield return null;
      }

      // 全体サウンドをセットする
      DeALAudio.Instance.Play("CommonNormalBGM", "BGM", null);

      /////////////////////////////////
      // 情報を元にユニット編成シーンを初期化
      /////////////////////////////////

      // ユニット選択画面から始まる場合
      if (this.deckOrganizeSceneParameter.InnerScene == DeckOrganizeSceneParameter.InnerSceneType.Select) {
        // 指定されたデッキでユニット選択画面を開く
        this.EnterSelectScene(this.deckOrganizeSceneParameter.DeckID);
      } else {
        // ユニットキャラクター入れ替え画面から始まる場合

        this.selectScene.DeckSelectController.SnapToDeckID(this.deckOrganizeSceneParameter.DeckID.Value, true, null);

        // Deckの元設定を取得してTMP用に変換
        IDeck<SpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> targetDeck = this.deckMap[this.deckOrganizeSceneParameter.DeckID.Value];
        // Starting in the swap scene needs DeckID, UnitID and SlotID to have values, and needs
        // deckMap to hold the deck; otherwise Value or the indexer throws. The select scene is
        // snapped to that deck first, and the swap scene then edits a temporary copy placed at
        // Vector3.zero.
        TmpSpecialFeatureUserDeckBuilder tmpDeckBuilder = new TmpSpecialFeatureUserDeckBuilder();
        TmpSpecialFeatureUserDeckModel tmpUserDeckModel = tmpDeckBuilder.BuildBySpecialFeatureDeckModel(targetDeck);

        this.EnterSwapScene(
          tmpUserDeckModel,                                       // ユニットの情報（アニメーション用のTMP版ダオ）
          tmpUserDeckModel.GetDeckUnit(this.deckOrganizeSceneParameter.UnitID.Value), // ユニットの詳細情報
          Vector3.zero,                                           // 行の位置
          this.deckOrganizeSceneParameter.SlotID.Value            // スロットの位置
        );
      }

      // The first number is the time at the end; the second is the setup duration measured from
      // the start of the coroutine.
      Debug.Log(
        "Finish initializing scene: " + Time.realtimeSinceStartup +
        ", " + (Time.realtimeSinceStartup - time) + "secs."
      );
    }

    /// <summary>
    /// シーンを切り替える
    /// </summary>
    /// <param name="scene">次のシーン</param>
    /// <param name="callback">シーン切替完了後に呼ばれるコールバック</param>
    private void SwitchScene(InnerSceneBase scene, Action callback) {
      // Touch stays blocked with this fixed key until the switch coroutine ends. The callback runs
      // before the guard is lifted, so any scene change it starts begins while input is still
      // blocked.
      TouchGuardManager.Guard("DeckOrganizeRoot.SwitchScene");
      CoroutineManager.Instance.StartCoroutine(
        this.SwitchSceneProcess(scene),
        () => {
          // コールバックを呼ぶ
          if (callback != null) {
            callback();
          }

          // Guard解除
          TouchGuardManager.Unguard("DeckOrganizeRoot.SwitchScene");
        }
      );
    }

    /// <summary>
    /// シーン切り替え処理
    /// </summary>
    /// <remarks>
    /// 現在のシーンを終了し、指定されたシーンを開始する
    /// </remarks>
    /// <param name="scene">次のシーン</param>
    private IEnumerator SwitchSceneProcess(InnerSceneBase scene) {
      // 高負荷処理開始
      this.EnteredHighLoadMode();

      // On the first switch currentScene is null, so only the entry runs. Otherwise exit and entry
      // run side by side, both given the old scene as the previous one.
      IList<IEnumerator> coroutines = new List<IEnumerator>();
      // 現在のシーンがあれば退場処理と入場処理を並行して行う
      if (this.currentScene != null) {
        coroutines.Add(this.ExitSceneProcess(this.currentScene, scene));
      }
      coroutines.Add(this.EnterSceneProcess(this.currentScene, scene));

      // This loop yields null for each step of the combined enumerator, so the values yielded by
      // the exit and entry coroutines are not passed up.
      IEnumerator enumrator = Enumerator.GetParallelized(coroutines);
      while (enumrator.MoveNext()) {
        yield return null;
      }

      // 高負荷処理終了
      this.ExittedHighLoadMode();
    }

    /// <summary>
    /// シーン退場処理を行う
    /// </summary>
    private IEnumerator ExitSceneProcess(
      InnerSceneBase currentScene,
      InnerSceneBase nextScene) {

      // 現在のシーンの終了処理を呼ぶ
      currentScene.ExittingScene();

      // 終了処理を行う
      IEnumerator finalizer = currentScene.GetCloser(nextScene);
      // The order on the way out is ExittingScene, then the closer, which is given the next scene,
      // and then ExittedScene.
      while (finalizer.MoveNext()) {
        yield return finalizer.Current;
      }

      // 現在のシーンの終了処理を呼ぶ
      currentScene.ExittedScene();
    }

    /// <summary>
    /// シーン入場処理を行う
    /// </summary>
    private IEnumerator EnterSceneProcess(
      InnerSceneBase currentScene,
      InnerSceneBase nextScene) {

      // 指定されたシーンの開始処理を呼ぶ
      nextScene.EnteringScene();

      // 次のシーンの初期化処理を行う
      IEnumerator initializer = nextScene.GetOpener(currentScene);
      // currentScene changes only after the opener and EnteredScene finish. During a switch it
      // still names the old scene, which the type check in the parameterless EnterSwapScene relies
      // on.
      while (initializer.MoveNext()) {
        yield return initializer.Current;
      }

      // 次のシーンの開始処理を呼ぶ
      nextScene.EnteredScene();

      // 現在のシーンを変更
      this.currentScene = nextScene;
    }

    /// <summary>
    /// ユニット選択画面に入る
    /// </summary>
    /// <param name="deckID">デッキID</param>
    /// <param name="isDirect">ダイレクトフラグ</param>
    /// <param name="callback">シーン切替完了後に呼ばれるコールバック</param>
    private void EnterSelectScene(byte? deckID, bool isDirect = true, Action callback = null) {
      // ユニットが元の位置に戻ったかを判定する処理
      Func<bool> isUnitReachedToOriginalPosition = null;
      // 入れ替え画面から戻る場合
      if (!isDirect) {
        // Only a return from the swap scene passes its unit-position check; direct entries pass
        // null. The swap scene's IsReadyToOpen is always passed.
        isUnitReachedToOriginalPosition = this.swapScene.IsUnitReachedToOriginalPosition;
      }

      // A null deckID falls back to the user's current deck. For example, the default scene
      // parameter has no deck ID, so the screen opens on CurrentDeckID.
      this.selectScene.SetSceneParams(
        deckID.HasValue ? deckID.Value : this.userModel.CurrentDeckID,        // 表示されるユニットの番号
        isUnitReachedToOriginalPosition,
        this.swapScene.IsReadyToOpen
      );

      // シーンを切り替える
      this.SwitchScene(this.selectScene, callback);
    }

    /// <summary>
    /// ユニットキャラクター入れ替え画面に入る
    /// </summary>
    /// <param name="deckModel">ユニット情報（アニメーション用のTMP版ダオ）</param>
    /// <param name="deckUnitModel">タッチしたユニットの詳細情報（アニメーション用のTMP版ダオ）</param>
    /// <param name="worldUnitStartPosition">描画開始するための行のワールド座標</param>
    /// <param name="slotID">選択されたスロット</param>
    /// <param name="callback">シーン切替完了後に呼ばれるコールバック</param>
    private void EnterSwapScene(
      IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckModel,
      TmpSpecialFeatureUserDeckUnitModel deckUnitModel,
      Vector3 worldUnitStartPosition,
      byte slotID,
      Action callback = null) {

      // ユニットキャラクター入れ替え画面のパラメータを設定
      this.swapScene.SetSceneParams(
        deckModel,
        deckUnitModel,
        worldUnitStartPosition,
        slotID
      );

      // シーンを切り替える
      this.SwitchScene(this.swapScene, callback);
    }

    /// <summary>
    /// ユニットキャラクター入れ替え画面に入る
    /// </summary>
    /// <remarks>
    /// ユニットキャラクター入れ替え確認画面から戻る場合に呼ばれる
    /// </remarks>
    private void EnterSwapScene() {
      // This overload reuses the parameters the swap scene already holds, so it only works once
      // currentScene has become the confirm scene. A call while the switch into it is still
      // running throws.
      if (!(this.currentScene is SwapConfirmScene)) {
        throw new Exception("This method is only available for SwapConfirmScene!");
      }

      // シーンを切り替える
      this.SwitchScene(this.swapScene, null);
    }

    /// <summary>
    /// ユニットキャラクター入れ替え確認画面に入る
    /// </summary>
    /// <param name="swapRequestModel">編成しようとしたキャラクターモデル</param>
    /// <param name="callback">結果を返すコールバック</param>
    private void EnterSwapConfirmScene(
      SwapRequestModel swapRequestModel,
      Action<ISpecialFeatureUserCharacter> callback) {

      // ユニットキャラクター入れ替え確認画面のパラメータを設定
      this.swapConfirmScene.SetSceneParams(
        swapRequestModel,
        callback);

      // シーンを切り替える
      this.SwitchScene(this.swapConfirmScene, null);
    }

    /// <summary>
    /// ユニット自動編成画面に入る
    /// </summary>
    /// <param name="deckModel">ユニット情報</param>
    /// <param name="callback">シーン切替完了後に呼ばれるコールバック</param>
    private void EnterAutoOrganizeScene(
      IDeck<SpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckModel,
      Action callback = null) {
      // 現在のデッキのコントローラを取得
      SpecialFeatureUserDeckBaseController baseController = this.selectScene.DeckSelectController.CurrentDeckBaseController;
      
      // The select scene is given no deck and no return check, only the auto organize scene's
      // readiness check. The auto organize scene starts from the deck controller's current world
      // position.
      this.selectScene.SetSceneParams(
        null,
        null,
        this.autoOrganizeScene.IsReadyToEnter
      );
      // ユニット自動編成画面のパラメータを設定
      this.autoOrganizeScene.SetSceneParams(
        deckModel.DeckID,
        deckModel,
        baseController.gameObject.transform.position
      );

      // チュートリアル進行
      TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.OpenedAutoOrganize, null);

      // シーンを切り替える
      this.SwitchScene(this.autoOrganizeScene, callback);
    }

    /// <summary>
    /// ユニット選択画面で自動編成ボタンが押された
    /// </summary>
    private void AutoOrganizeButtonTappedOnSelectScene() {
      // 操作を受け付けるマネージャに状態をセットする
      this.userActionManager.AddUserAction(2u, () => {
        // 自動編成画面を開始する
        this.EnterAutoOrganizeScene(this.deckMap[this.selectScene.DeckSelectController.CurrentDeckID]);
      });
    }

    /// <summary>
    /// ユニット選択画面でユニットがタップされた
    /// </summary>
    /// <param name="deckSelectController">ユニット選択コントローラ</param>
    /// <param name="baseController">ユニットコントローラ</param>
    /// <param name="unitController">行コントローラ</param>
    /// <param name="characterController">キャラクターコントローラ</param>
    private void CharacterTapped(
        DeckSelectController deckSelectController,
        SpecialFeatureUserDeckBaseController baseController,
        SpecialFeatureUserDeckUnitController unitController,
        SpecialFeatureUserDeckCharacterController characterController) {
      // The tapped deck is copied into a temporary model; the swap scene edits only that copy, and
      // deckMap stays unchanged until DoneSwapScene copies it back. The guard is set before the
      // snap and lifted in the callback, after EnterSwapScene has started the switch.
      TmpSpecialFeatureUserDeckBuilder deckBuilder = new TmpSpecialFeatureUserDeckBuilder();
      TmpSpecialFeatureUserDeckModel tmpUserDeckModel = deckBuilder.BuildBySpecialFeatureDeckModel(baseController.DeckModel);

      // ユニットが中心に動いた後に入れ替え画面を開く
      Action callback = () => {
        // 決定音
        DeALAudio.Instance.Play("CommonUISE", "Select_Normal", null);

        // ユニットキャラクター入れ替え画面に飛ぶ
        this.EnterSwapScene(
          tmpUserDeckModel,                                            // ユニットの情報（アニメーション用のTMP版ダオ）
          tmpUserDeckModel.GetDeckUnit(unitController.DeckUnitViewModel.DeckUnitModel.UnitID), // ユニットの詳細情報（アニメーション用のTMP版ダオ）
          this.selectScene.GetUnitWorldPosition(baseController.DeckModel.DeckID, unitController.DeckUnitViewModel.DeckUnitModel.UnitID), // 行の位置
          characterController.ViewModel.SlotID.Value                                 // スロットの位置
        );

        // 保留キーを解除
        TouchGuardManager.Unguard(this.EnteringSwapSceneGuard);
      };

      // ユニット編成画面への遷移を開始するにあたって、保留キー設定
      TouchGuardManager.Guard(this.EnteringSwapSceneGuard);

      // タップされたデッキへスナップし、完了後に入れ替え画面へ遷移する
      this.selectScene.DeckSelectController.SnapToDeckID(tmpUserDeckModel.DeckID, false, callback);
    }

    /// <summary>
    /// ユニット選択画面でキャラクターが入れ替えられた
    /// </summary>
    /// <param name="info">キャラクターが入れ替わった際の情報（ドラッグ対象キャラクター、ドラッグ対象のドロップ先のスロット情報）</param>
    private void CharacterSwapped(DeckCharacterSwapInfo info) {
      // 操作を受け付けるマネージャに状態をセットする
      this.userActionManager.AddUserAction(3u,
        () => this.SwapCharacter(info)
      );
    }

    /// <summary>
    /// キャラクター交換する
    /// </summary>
    /// <param name="info">DeckCharacterSwapInfo情報</param>
    private void SwapCharacter(DeckCharacterSwapInfo info) {
      // Temporary unit copies are edited and validated first, so deckMap is untouched when
      // validation fails. When drag and drop are in the same unit, one copy gets both SetCharacter
      // calls. For example, moving slot 1 to slot 3 of unit 1 validates a single unit with both
      // slots exchanged.
      TmpSpecialFeatureUserDeckUnitBuilder builder = new TmpSpecialFeatureUserDeckUnitBuilder();

      // 変更前のユニットを保持
      TmpSpecialFeatureUserDeckUnitModel dragUnitModel = builder.BuildBySpecialFeatureDeckUnitModel(
        this.deckMap[info.DeckID].GetDeckUnit(info.DragTargetUnitID));
      // Reusing dragUnitModel here is what makes a swap inside one unit validate as one combined
      // change.
      TmpSpecialFeatureUserDeckUnitModel dropUnitModel = info.DragTargetUnitID == info.DropTargetUnitID ? 
        dragUnitModel :
        builder.BuildBySpecialFeatureDeckUnitModel(this.deckMap[info.DeckID].GetDeckUnit(info.DropTargetUnitID));

      // 変更後のユニットを検証する
      dragUnitModel.SetCharacter(info.DragTargetSlotID, info.DropTargetCharacter);
      dropUnitModel.SetCharacter(info.DropTargetSlotID, info.DragTargetCharacter);
      // The drag unit is checked first. If it fails, its errors are shown and the drop unit is not
      // checked at all.
      IList<ValidationError> validationResultDragList = dragUnitModel.Validate(this.deckCostMax);
      if (1 <= validationResultDragList.Count) {
        this.ShowUnitValidationErrorDialog(validationResultDragList);
        return;
      }
      IList<ValidationError> validationResultDropList = dropUnitModel.Validate(this.deckCostMax);
      if (1 <= validationResultDropList.Count) {
        this.ShowUnitValidationErrorDialog(validationResultDropList);
        return;
      }

      // ユニットを編集したものに更新する
      this.deckMap[info.DeckID].GetDeckUnit(info.DragTargetUnitID).SetCharacter(info.DragTargetSlotID, info.DropTargetCharacter);
      // Only after both copies pass are the same two SetCharacter calls applied to the real units
      // in deckMap.
      this.deckMap[info.DeckID].GetDeckUnit(info.DropTargetUnitID).SetCharacter(info.DropTargetSlotID, info.DragTargetCharacter);

      // 編成変更したので、重複情報を更新する
      this.deckMap[info.DeckID].ValidateDuplicatedCharacter();
      // ユニットダオを更新する
      HeapManager.UpdateDirtyDao(false, null, true);

      // UIを更新する
      this.selectScene.DeckSelectController.UpdateUserCharacter(info.DeckID);
    }

    /// <summary>
    /// スワイプ開始時に呼ばれるイベントハンドラ
    /// </summary>
    private void SwipeStarted() {
      // Swipe start switches to the swiping state; Snapped later switches back.
      this.SetState(this.swipingState);
    }

    /// <summary>
    /// ユニット選択画面でスナップした際に呼ばれるイベントハンドラ
    /// </summary>
    /// <param name="pages">ページ数</param>
    /// <param name="snapped">表示ページの先頭インデックス</param>
    private void Snapped(int pages, int snapped) {
      // Both arguments are ignored; any snap returns to the default state.
      this.SetState(this.defaultState);
    }

    /// <summary>
    /// スナップ開始時に呼ばれるイベントハンドラ
    /// </summary>
    private void SnapStarted() {
      // Flick snaps and snaps to a given deck count as swiping until Snapped fires.
      this.SetState(this.swipingState);
    }

    /// <summary>
    /// ユニットキャラクター入れ替え画面で戻るボタンが押された
    /// </summary>
    private void BackRequestedOnSwapScene() {
      // When the user answers No in the confirm dialog, the swap scene is pushed back onto the
      // history stack unless it is already on top, so the next back press again reaches the swap
      // scene.
      byte deckID = this.swapScene.DeckCharacterSwapController.DeckModel.DeckID;

      // 変更があった場合はダイアログを表示する
      this.CancelButtonClickedOnSwapScene(deckID,
        () => {
          // 戻る操作がキャンセルされた場合、BackableElemを入れ直す
          if (HistoryManager.BackableElemStack.Count == 0 || HistoryManager.PeekBackableElem() != this.swapScene) {
            // The push happens only when the stack is empty or has another element on top, so the
            // swap scene is never pushed twice in a row.
            HistoryManager.PushBackableElem(this.swapScene);
          }
        },
        true
      );
    }

    /// <summary>
    /// ユニットキャラクター入れ替え画面でキャンセルボタンが押された
    /// </summary>
    private void CancelButtonClickedOnSwapScene() {
      // The deck ID is read from the deck the swap scene is editing, not from the select scene's
      // current deck.
      byte deckID = this.swapScene.DeckCharacterSwapController.DeckModel.DeckID;

      // 変更があった場合はダイアログを表示する
      this.CancelButtonClickedOnSwapScene(deckID, null, true);
    }

    /// <summary>
    /// ユニットキャラクター入れ替え画面で完了ボタンが押された
    /// </summary>
    private void DoneButtonClickedOnSwapScene() {
      // 検証する
      IList<ValidationError> validationResultList = this.swapScene.DeckCharacterSwapController.DeckUnitModel.Validate(this.deckCostMax);
      // Any error keeps the user in the swap scene with dialogs shown; nothing is saved.
      if (1 <= validationResultList.Count) {
        // エラーを表示する
        this.ShowUnitValidationErrorDialog(validationResultList);
        return;
      }

      // Only a unit that passed validation reaches the save.
      this.DoneSwapScene();
    }

    /// <summary>
    /// ユニットキャラクター入れ替え画面で入れ替えを保存して終了する場合の処理
    /// </summary>
    private void DoneSwapScene() {
      // 入れ替え画面で編集中のデッキを取得
      TmpSpecialFeatureUserDeckModel tmpDeck = (TmpSpecialFeatureUserDeckModel)this.swapScene.DeckCharacterSwapController.DeckModel;

      // TMPデッキダオ → ダオ変換
      byte deckID = this.swapScene.DeckCharacterSwapController.DeckModel.DeckID;
      // Duplicate info is refreshed on the temporary deck before it is copied, so deckMap gets the
      // updated state. The select scene's UI is updated before the switch, and the dirty daos are
      // written in the callback, after the switch ends.
      tmpDeck.ValidateDuplicatedCharacter();
      tmpDeck.CopyTo(this.deckMap[deckID]);
      
      // UIを更新する
      this.selectScene.UpdateUserCharacter(deckID);
      
      this.EnterSelectScene(deckID, false, () => {
        // ユニットダオを更新する
        HeapManager.UpdateDirtyDao(false, null, true);
      });
    }

    /// <summary>
    /// ユニット入れ替え画面でキャンセルが押された際の処理
    /// </summary>
    /// <param name="deckID">デッキID</param>
    /// <param name="cancelled">確認ダイアログでいいえが選ばれた際のコールバック</param>
    /// <param name="confirm">ユニットキャラクター入れ替え画面を終了する前に確認を行うかどうか</param>
    /// <remarks>confirmがtrueならキャンセルボタンが押された際に確認を行う</remarks>
    private void CancelButtonClickedOnSwapScene(
        byte deckID,
        Action cancelled = null,
        bool confirm = true) {
      // 確認する
      if (confirm) {
        // 今の情報を見る
        IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckUnitModel = this.swapScene.DeckCharacterSwapController.DeckModel;

        // 変更があるか確認する
        SpecialFeatureUserDeckModel targetDeck = this.deckMap[deckUnitModel.DeckID];
        // An unchanged deck goes straight back to the select scene. A changed one asks first: Yes
        // calls this method again with confirm off, which discards the edits; No sets the flag.
        // The cancelled callback runs only when the dialog is destroyed after No.
        if (!deckUnitModel.IsSame(targetDeck)) {
          bool isCancelled = false;
          // YESの場合
          Action yesCallback = () => {
            this.CancelButtonClickedOnSwapScene(deckID, null, false);
          };

          // NOの場合
          Action noCallback = () => {
            isCancelled = true;
          };

          // 確認ダイアログを開く
          AlertDialog alertDialog = AlertDialog.OpenYesNo(this.dialogPanel.transform.parent, string.Empty, Text.Get("deck.organize.ui.cancel_confirm"), yesCallback, noCallback, true, noCallback, null, null, false);
          // Running cancelled from DestroyEvent means it runs after the dialog is gone, not while
          // it is still open.
          alertDialog.DestroyEvent += (TeldaRel.GameBehaviour unityObject) => {
            if (isCancelled) {
              if (cancelled != null) {
                cancelled();
              }
            }
          };
          // Returning here keeps the scene from switching while the question is open.
          return;
        }
      }

      // isDirect false makes the select scene wait for the swap scene's unit to return to its
      // place.
      this.EnterSelectScene(deckID, false);
    }

    /// <summary>
    /// ユニットキャラクター入れ替え画面から入れ替え確認が要求された場合の処理
    /// </summary>
    /// <param name="swapRequestModel">編成しようとしたキャラクターモデル</param>
    /// <param name="callback">結果を返すコールバック</param>
    private void SwapRequestedOnSwapScene(
        SwapRequestModel swapRequestModel,
        Action<ISpecialFeatureUserCharacter> callback) {
      // A result from the confirm scene first goes to the swap controller's callback and then
      // returns to the swap scene. The cancel and back paths return without calling the callback.
      Action<ISpecialFeatureUserCharacter> innerCallback = (ISpecialFeatureUserCharacter userCharacter) => {
        // コールバックを呼び出す
        callback(userCharacter);

        // 入れ替え画面に戻る
        this.EnterSwapScene();
      };
      // ユニットキャラクター入れ替え確認画面に飛ぶ
      this.EnterSwapConfirmScene(
        swapRequestModel,
        innerCallback);
    }

    /// <summary>
    /// ユニット自動編成画面で戻るボタンが押された
    /// </summary>
    private void BackRequestedOnAutoOrganizeScene() {
      // Mirrors the swap scene's back handling: if the user keeps editing, the auto organize scene
      // goes back on the history stack unless it is already on top.
      this.CancelButtonClickedOnAutoOrganizeScene(
        () => {
          // 戻る操作がキャンセルされた場合、BackableElemを入れ直す
          if (HistoryManager.BackableElemStack.Count == 0 || HistoryManager.PeekBackableElem() != this.autoOrganizeScene) {
            HistoryManager.PushBackableElem(this.autoOrganizeScene);
          }
        },
        true
      );
    }

    /// <summary>
    /// ユニット自動編成画面でキャンセルボタンが押された
    /// </summary>
    private void CancelButtonClickedOnAutoOrganizeScene() {
      // 変更があった場合はダイアログを表示する
      this.CancelButtonClickedOnAutoOrganizeScene(null, true);
    }

    /// <summary>
    /// ユニット自動編成画面でキャンセルが押された際の処理
    /// </summary>
    /// <param name="cancelled">確認ダイアログでいいえが選ばれた際のコールバック</param>
    /// <param name="confirm">ユニット編成をキャンセルする前に確認を行うかどうか</param>
    /// <remarks>confirmがtrueならキャンセルボタンが押された際に確認を行う</remarks>
    private void CancelButtonClickedOnAutoOrganizeScene(
        Action cancelled,
        bool confirm) {
      // 確認する
      if (confirm) {
      // 今の情報を見る
      SpecialFeatureUserDeckModel deckModel = this.deckMap[this.autoOrganizeScene.DeckID];

        // 変更があるか確認する
        if (!this.autoOrganizeScene.DeckModel.IsSame(deckModel)) {
          // The flow matches the swap scene's cancel. Yes re-enters with confirm off and leaves
          // without copying; No lets cancelled run when the dialog is destroyed.
          bool isCancelled = false;
          // YESの場合
          Action yesCallback = () => {
            // With confirm off, the change check is skipped and the edits are dropped by returning
            // to the select scene.
            this.CancelButtonClickedOnAutoOrganizeScene(null, false);
          };

          // NOの場合
          Action noCallback = () => {
            isCancelled = true;
          };

          // 確認ダイアログを開く
          AlertDialog alertDialog = AlertDialog.OpenYesNo(this.dialogPanel.transform.parent, string.Empty, Text.Get("deck.organize.ui.cancel_confirm"), yesCallback, noCallback, true, noCallback, null, null, false);
          alertDialog.DestroyEvent += (TeldaRel.GameBehaviour unityObject) => {
            if (isCancelled) {
              if (cancelled != null) {
                cancelled();
              }
            }
          };
          return;
        }
      }

      // The select scene is entered directly, with no return-position check, on the deck that was
      // being auto organized.
      this.EnterSelectScene(this.autoOrganizeScene.DeckID);
    }

    /// <summary>
    /// ユニット自動編成画面で完了ボタンが押された
    /// </summary>
    private void CompleteButtonTappedOnAutoOrganizeScene() {
      // The edited model is copied into deckMap, and the dirty daos are written right away, before
      // the switch rather than after it as in DoneSwapScene. The UI is then refreshed and the
      // select scene entered on that deck.
      this.autoOrganizeScene.DeckModel.CopyTo(this.deckMap[this.autoOrganizeScene.DeckID]);
      
      // ユニットダオを更新する
      HeapManager.UpdateDirtyDao(false, null, true);
      
      // UIを更新する
      this.selectScene.DeckSelectController.UpdateUserCharacter(this.autoOrganizeScene.DeckID);

      this.EnterSelectScene(this.autoOrganizeScene.DeckID);
    }

    /// <summary>
    /// ユニットキャラクター入れ替え確認画面でキャンセルボタンが押された
    /// </summary>
    private void CancenButtonTappedOnSwapConfirmScene() {
      // Cancelling in the confirm scene goes back to the swap scene without calling the result
      // callback.
      this.EnterSwapScene();
    }

    /// <summary>
    /// ユニットキャラクター入れ替え確認画面でAndroidバックキーが押された
    /// </summary>
    private void BackRequestedOnSwapConfirmScene() {
      // The back key does the same as cancel.
      this.EnterSwapScene();
    }

    /// <summary>
    /// ユニット選択画面でAndroidバックキーが押された
    /// </summary>
    private void BackRequestedOnSelectScene() {
      // 遷移先が指定されていればコールバックを呼ぶ
      if (this.deckOrganizeSceneParameter.BackButtonCallback != null) {
        // A caller-given callback takes over the back action; otherwise the screen switches to the
        // city. The decide button also ends up here.
        this.deckOrganizeSceneParameter.BackButtonCallback();

      // 指定されていなければシティに戻る
      } else {
        SceneSwitcher.SwitchScene(Scenes.City, null, string.Empty);
      }
    }

    /// <summary>
    /// The select scene's decide button. Nothing shows a check of its own, so it leaves the screen
    /// as the back key does: through the caller's callback if one was given, else to the city.
    /// </summary>
    private void DecideButtonTappedOnSelectScene() {
      this.BackRequestedOnSelectScene();
    }

    /// <summary>
    /// A character was set to a slot of the deck edited in the swap scene. The swap controller
    /// updates its own view and the done button saves the edited deck; nothing shows more work
    /// here, so this does nothing.
    /// </summary>
    private void CharacterSetToSlot(
        IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deck,
        byte slotID,
        IOrganizedSpecialFeatureUserCharacter beforeCharacter,
        IOrganizedSpecialFeatureUserCharacter afterCharacter) {
    }

    /// <summary>
    /// ユニット検証エラーメッセージを表示する
    /// </summary>
    /// <param name="validationErrors">検証エラーリスト</param>
    private void ShowUnitValidationErrorDialog(IList<ValidationError> validationErrors) {
      // Each error opens its own dialog, so two errors open two. A missing leader opens an OK
      // alert on the panel's parent without fading the panel. Cost over goes through
      // ShowDeckCostOverDialog, which fades the panel in and hides it when closed.
      foreach (ValidationError validationError in validationErrors) {
        switch (validationError) {
        case ValidationError.NotSpecifiedLeader:
            // 本文
            string message0 = Text.Get("deck.organize.ui.select_leader");
            // キャプション文言
            string caption0 = string.Empty;
            // アラートダイアログを表示する
            AlertDialog.OpenOk(this.dialogPanel.transform.parent, caption0, message0, null, true, null, null, null, false);
          break;
        case ValidationError.CostOver:
          this.ShowDeckCostOverDialog();
          break;
        default:
          // Any value other than these two throws; no dialog is shown for it.
          throw new Exception(string.Format("Impossible error! error={0}", validationError.ToString()));
        }
      }
    }

    /// <summary>
    /// ダイアログ画面を表示する
    /// </summary>
    private void ShowDialogPanel() {
      // Same as the overload with no callback after the fade-in.
      this.ShowDialogPanel(null);
    }

    /// <summary>
    /// ダイアログ画面を表示する
    /// コールバックを渡す
    /// </summary>
    private void ShowDialogPanel(Action callback) {
      // The guard is held for the 0.2 second fade from alpha 0. When the fade ends, the callback
      // runs, then the tween component is destroyed and the guard lifted. EventDelegate.Set
      // replaces any earlier finish handler on that tween.
      TouchGuardManager.Guard("DeckOrganizeRoot.ShowDialogPanel");
      this.dialogPanel.gameObject.ShowByZ(0f);
      this.dialogPanel.alpha = 0.0f;
      TweenAlpha tweenAlpha = TweenAlpha.Begin(this.dialogPanel.gameObject, 0.2f, 1.0f);
      EventDelegate.Set(tweenAlpha.onFinished, () => {
        if (callback != null) {
          callback();
        }
        UnityEngine.Object.Destroy(tweenAlpha);
        TouchGuardManager.Unguard("DeckOrganizeRoot.ShowDialogPanel");
      });
    }

    /// <summary>
    /// ダイアログ画面を非表示にする
    /// </summary>
    private void HideDialogPanel() {
      // Hiding does not block touch. After the fade the panel is moved away with HideByZ and the
      // tween component is destroyed.
      TweenAlpha tweenAlpha = TweenAlpha.Begin(this.dialogPanel.gameObject, 0.2f, 0.0f);
      EventDelegate.Set(tweenAlpha.onFinished, () => {
        this.dialogPanel.gameObject.HideByZ(-10000f);
        UnityEngine.Object.Destroy(tweenAlpha);
      });
    }

    /// <summary>
    /// 全Bankがロードされた
    /// </summary>
    private void AllBankLoaded() {
      // Read by GetInitializer's wait loop.
      this.allBankLoaded = true;
    }
    /// <summary>
    /// ボイス再生処理
    /// </summary>
    /// <param name="characterID">再生するキャラクターのID</param>
    /// <param name="situationID">再生するボイスの場面</param>
    /// <param name="loadedCallback">ロードが完了したときのコールバック</param>
    private void PlayVoice(uint characterID, int situationID, Action loadedCallback = null) {
      // The coroutine runs on the shared CoroutineManager with no completion callback.
      CoroutineManager.Instance.StartCoroutine(this.GetPlayVoiceRoutine(characterID, situationID, loadedCallback), null);
    }

    /// <summary>
    /// ボイス再生処理のコルーチン
    /// </summary>
    /// <param name="characterID">再生するキャラクターのID</param>
    /// <param name="situationID">再生するボイスの場面</param>
    /// <param name="loadedCallback">ロードが完了したときのコールバック</param>
    private IEnumerator GetPlayVoiceRoutine(uint characterID, int situationID, Action loadedCallback = null) {
      // バンクを読み込む
      DeALAudio.Instance.LoadVoiceBank((int)characterID);
      // The bank is requested, then polled each frame until loaded; loadedCallback runs before
      // playback begins.
      string bankName = DeALAudio.Instance.GetVoiceBankName((int)characterID);

      // ロードが完了するまで待機
      while (!DeALAudio.Instance.IsBankLoaded(bankName)) {
        yield return null;
      }

      // コールバック
      if (loadedCallback != null) {
        loadedCallback.Invoke();
      }

      // ボイスを再生
      bool played = false;
      // The completion notice sets played, and the loop waits for it before unloading the bank. If
      // no notice ever arrives, the bank stays loaded.
      Action<TeldaRel.DeAL.PlayCompletedAudioNotice> voiceCallback = delegate(TeldaRel.DeAL.PlayCompletedAudioNotice notice) {
        played = true;
      };
      DeALAudio.Instance.PlayVoice((int)PlayVoiceSituations.DeckOrganizeSetCharacter, (int)characterID, voiceCallback);

      // 終了を検知する
      while (!played) {
        yield return null;
      }

      // バンクを開放
      DeALAudio.Instance.UnloadVoiceBank((int)characterID);
    }

    /// <summary>
    /// 所持キャラ数表示を初期化する
    /// </summary>
    /// <param name="capacity">キャラ所持可能数</param>
    /// <param name="count">キャラ所持数</param>
    private void InitializeCharacterNumLabel(uint capacity, uint count) {
      // The caller passes the user's CharacterNum as capacity and the inventory item count as
      // count. For example, capacity 100 and count 103 give "[FF0000]103[-]/100", with the count
      // in NGUI red; count 100 gives "100/100".
      if (capacity < count) {
        this.characterNumLabel.text = string.Format("[FF0000]{0}[-]/{1}", count, capacity);
      } else {
        this.characterNumLabel.text = string.Format("{0}/{1}", count, capacity);
      }
    }

    /// <summary>
    /// ユニットコストを初期化する
    /// </summary>
    private void InitializeDeckCostMax() {
      // ユニット制限情報が設定されている
      if (this.deckOrganizeSceneParameter.DeckOrganizeRestriction != null) {
        // A restriction without a cost value falls back to the user's own maximum. For example,
        // AllowedUnitCost 80 gives 80, and null gives userModel.DeckCostMax.
        uint? allowedUnitCost = this.deckOrganizeSceneParameter.DeckOrganizeRestriction.AllowedUnitCost;
        this.deckCostMax = allowedUnitCost.HasValue ? allowedUnitCost.Value : (uint)this.userModel.DeckCostMax;
        return;
      }

      // ユニット制限情報が設定されていない
      this.deckCostMax = (uint)this.userModel.DeckCostMax;
    }

    /// <summary>
    /// デッキのレアリティ最大値を取得する
    /// </summary>
    private void InitializeDeckRarityMax() {
      // Without a restriction, rarityTotalMax stays null and is passed as null to the select and
      // swap scenes.
      if (this.deckOrganizeSceneParameter.DeckOrganizeRestriction != null) {
        this.rarityTotalMax = this.deckOrganizeSceneParameter.DeckOrganizeRestriction.AllowedUnitRarityCost;
      }
    }

    /// <summary>
    /// デッキが限定戦場に出撃可能かを取得する
    /// </summary>
    private void InitializeLimitedWarField() {
      // Without a restriction, this stays null when passed to the select scene.
      if (this.deckOrganizeSceneParameter.DeckOrganizeRestriction != null) {
        this.allowedLimitedWarField = this.deckOrganizeSceneParameter.DeckOrganizeRestriction.AllowedLimitedWarField;
      }
    }

    /// <summary>
    /// キャラ毎に必要な情報を取得する
    /// </summary>
    private void InitializeExtraFeatureParam() {
      // Without a restriction or its parameter, extraFeatureParam stays null for the swap scene.
      if (this.deckOrganizeSceneParameter.DeckOrganizeRestriction != null &&
        this.deckOrganizeSceneParameter.DeckOrganizeRestriction.ExtraFeatureParam != null) {

        this.extraFeatureParam = this.deckOrganizeSceneParameter.DeckOrganizeRestriction.ExtraFeatureParam;
      }
    }

    /// <summary>
    /// キャラクターが編成可能かを判定するPredicateを初期化する
    /// </summary>
    private void InitializeCharacterPredicate() {
      // The fallback accepts every character, so the swap scene always gets a non-null predicate.
      if (this.deckOrganizeSceneParameter.DeckOrganizeRestriction != null &&
          this.deckOrganizeSceneParameter.DeckOrganizeRestriction.IsCharacterOrganizable != null) {
        this.isCharacterOrganizable = this.deckOrganizeSceneParameter.DeckOrganizeRestriction.IsCharacterOrganizable;
      } else {
        this.isCharacterOrganizable = (IUserCharacter userCharacter) => {
          return true;
        };
      }
    }

    /// <summary>
    /// ユニットの制限情報を初期化する
    /// </summary>
    private void InitializeDeckRestrictions() {
      // This must run after deckMap is built, because the NPC check is limited to its keys; the
      // rank match check takes no deck list. For each deck found, units 1 and 2 get a restriction
      // with the matching message. For example, deck 3 in an NPC event adds (3, 1) and (3, 2).
      IUnitRestrictions unitRestrictions = null;
      if (this.deckOrganizeSceneParameter.DeckOrganizeRestriction != null &&
          this.deckOrganizeSceneParameter.DeckOrganizeRestriction.UnitRestrictions != null) {
        unitRestrictions = this.deckOrganizeSceneParameter.DeckOrganizeRestriction.UnitRestrictions;
      }
      UnitRestrictions restrictions = new UnitRestrictions(unitRestrictions);

      // NPC進行中デッキに編集禁止フラグを付加する
      List<byte> attackingDeckIDsInNpcEvent = NPCAttackingDeckChecker.FindAttackingDeckIDs(new List<byte>(this.deckMap.Keys));
      foreach (byte deckID in attackingDeckIDsInNpcEvent) {
        // The unit IDs walked here are exactly 1 and 2.
        for (byte unitID = 1; unitID <= 2; unitID++) {
          restrictions.AddRestriction(deckID, unitID, Text.Get("deck.going_to_npc_event"));
        }
      }

      // RMC進行中デッキに編集禁止フラグを付加する
      List<byte> attackingDeckIDsInRmc = RmcUtilityAPI.FindAttackingDeckIDs();
      foreach (byte deckID in attackingDeckIDsInRmc) {
        for (byte unitID = 1; unitID <= 2; unitID++) {
          restrictions.AddRestriction(deckID, unitID, Text.Get("deck.going_to_rankmatch_event"));
        }
      }

      // The wrapped restrictions, including the NPC and rank match entries, are what the select
      // scene receives.
      this.unitRestrictions = restrictions;
    }

    /// <summary>
    /// シーン起動時に必要なパラメータを取得する
    /// </summary>
    /// <returns>シーンパラメータ</returns>
    private DeckOrganizeSceneParameter GetSceneParameter() {
      // シーン起動時に渡されたパラメータを取得する
      DeckOrganizeSceneParameter parameter = SceneSwitcher.GetAndDestroyParam<DeckOrganizeSceneParameter>();
      // The parameter is taken and destroyed in one call, so it is read once per scene load.
      // Without one, the screen opens the select scene on the user's current deck, with no
      // restrictions, and back goes to the city.
      if (parameter == null) {
        // 渡されていなければデフォルトのパラメータを生成する
        parameter = new DeckOrganizeSceneParameter(
          DeckOrganizeSceneParameter.InnerSceneType.Select,   // シーンタイプ
          null,                                               // デッキID
          null,                                               // ユニットID
          null,                                               // スロットID
          null,                                               // ユニットワールド座標
          null,                                               // 制限情報
          false,                                              // ユニット自動編成への遷移
          null,                                               // バックボタンクリック時のコールバック
          null);                                              // 選択キャラクターID
      }

      // パラメータを返す
      return parameter;
    }

    /// <summary>
    /// 現在開催中のイベントID一覧を取得する
    /// </summary>
    /// <returns>イベントID一覧</returns>
    private IList<int> GetCurrentEventIds() {
      // Returns null when no event is open, otherwise a list with each open event's ID in schedule
      // order.
      EventScheduleBuilder eventScheduleBuilder = new EventScheduleBuilder();
      IList<EventSchedule> eventScheduleList = eventScheduleBuilder.BuildOpeningEventSchedules();
      IList<int> eventIds = null;
      if (1 <= eventScheduleList.Count) {
        eventIds = new List<int>();
        foreach (EventSchedule schedule in eventScheduleList) {
          eventIds.Add(schedule.EventID);
        }
      }
      return eventIds;
    }

    /// <summary>
    /// デッキUIのアトラスを初期化する
    /// </summary>
    private void InitializeAdditiveDeckUIAtlas() {
      // アトラスをインスタンス
      this.additiveDeckUIAtlas = UnityEngine.Object.Instantiate(this.originalDeckUIAtlas);
      // 元のマテリアルを変更しないよう、アトラスのマテリアルをインスタンスする
      Material originalMaterial = UnityEngine.Object.Instantiate(additiveDeckUIAtlas.spriteMaterial);
      // 別のマテリアルを設定する
      this.additiveDeckUIAtlas.spriteMaterial = originalMaterial;
      // 加算フィルタを使用するshaderを設定する
      this.additiveDeckUIAtlas.spriteMaterial.shader = this.additiveShader;
      // 色を黒にする
      this.additiveDeckUIAtlas.spriteMaterial.color = Color.black;
    }
    #endregion
  }
}
