/*
 * Runs the owned-character list screen. Initialize registers back-key handling, sets up the HUD
 * and background, and builds the deck model, then starts the GetInitializer coroutine. That
 * coroutine loads two audio banks, starts the BGM, resets the scroll panel and builds the grid
 * from the player's characters. Each cell is stored by instance ID; a tap opens a detail dialog,
 * and the sort dialog calls SetSortType, which reorders the grid and tells every cell which
 * property its detail label shows. When a drag ends, deck textures of cells out of view are
 * disposed; on unload the BGM stops, the banks unload and the cache is cleared.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.CharacterOwnList;
using Landetix.GameComponent.Hud;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.SceneRoot;
using TeldaRel.DeAL;
using TeldaRel.Scene;

namespace Landetix.SceneRoot
{
	/// <summary>
	/// キャラクター所持一覧画面
	/// </summary>
	public class CharacterOwnListRoot : SceneRoot, IBackKeyAcceptable
	{
		/// <summary>
		/// GetInitializer copies these into currentSortType and currentOrder, so they override the
		/// field initializers each time the screen starts.
		/// </summary>
		private const SortType DEFAULT_SORT_TYPE = SortType.Date;	// デフォルトのソートタイプ
		private const Order DEFAULT_ORDER = Order.Desc;	// デフォルトのオーダー

		[SerializeField] private UITexture backgroundTexture = null;
		
		[SerializeField] private UIScrollableGrid uiScrollableGrid = null;
		
		[SerializeField] private UILabel characterPossessionNumLabel = null;	// 所持しているキャラクター数のラベル
		
		[SerializeField] private GameObject sortTypeDialogPrefab = null; // ソートするための選択肢を表示するタイプ
		
		[SerializeField] private GameObject sortTypeButton = null;	// ソートのタイプを表示する箇所
		[SerializeField] private GameObject backButton = null;	// 戻るボタン
		
		[SerializeField] private ListUserCharacterController switchTimingCharacterController = null;	// 一覧に表示するキャラクター表示言語のコントローラー
		[SerializeField] private ListDetailedUserCharacterController switchTimingDetailedCharacterController = null;	// 詳細情報に表示するキャラクター表示言語のコントローラー
		
		[SerializeField] private UISwitchingLabel switchTimingLabel = null;	// 切り替えタイミングのラベル
		[SerializeField] private UISwitchingSprite switchTimingSprite = null;	// 切り替えタイミングの画像
		
		[SerializeField] private UIRoot uiRoot = null;
		[SerializeField] private UIRect container = null;
		[SerializeField] private GameObject characterDetailPrefab = null;
		
		[SerializeField] private NoCharaController noCharaController = null;	// キャラクターを持っていない時のパネル
		
		/// <summary>
		/// Keyed by InstanceID and null until InitializeCharacterCollection runs; SetSortType
		/// returns early while it is null or empty.
		/// </summary>
		private IDictionary<uint, CharacterOwnListGridContent> listedUserCharacterMap = null;	// 一覧に表示されているキャラクター
		
		private CharacterComparer<CharacterOwnListGridContent> characterComparer = null;
		
		private IResourceCache resourceCache = null;
		
		private TimeLine timeLine = new TimeLine();

		private SortType currentSortType = SortType.Date; // 現在のソートタイプ
		private Order currentOrder = Order.Desc; // 現在のオーダー
		
		private int currentPossessionCharacterNum = 0; // 現在の所持しているキャラクターの数
		
		private DecksModel decks;
		
		// BGM/SEの操作をまとめたもの
		private AudioEvent bgmEvent;
		
		/// <summary>
		/// Initializes a new instance of the CharacterOwnListRoot.
		/// </summary>
		public CharacterOwnListRoot()
		{
		}
		
		
		/// <summary>
		/// 初期化メソッド
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			
			// Registered first, so the hardware back key reaches Back, which goes through the same
			// path as the back button.
			HistoryManager.PushBackableElem((IBackKeyAcceptable)this);
			
			HudManager.ResetAnchors();
			HudManager.HideHeader(null, false);
			HudManager.ShowFooter(HudMode.CharacterOwnList, false);	// Android対応で戻るボタンをフッターに移動
			
			// 背景テクスチャの設定
			backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>("Textures/CharacterList/BG/back_board.png");
			
			// Must run before the coroutine starts, because InitializeCharacterCollection checks
			// each character against decks.
			ResetDecks();
			
			StartCoroutine(GetInitializer());
		}
		
		/// <summary>
		/// 後ろに進む操作が行われたときに呼び出すメソッド
		/// </summary>
		public void Back(){
			BackButtonClicked();
		}

		/// <summary>
		/// シーンの終了前の処理
		/// </summary>
		protected override void OnSceneUnloadStarted()
		{
			// The coroutine may not have started the BGM yet when the scene unloads; clearing the
			// field stops the same event being stopped twice.
			if (bgmEvent != null) {
				bgmEvent.Stop();
				bgmEvent = null;
			}
			
			// Banks are unloaded in the reverse order of LoadBank.
			UnloadBank();
			
			// キャッシュを破棄
			CachedResourceManager.Instance.DisposeAllQueue();
			CachedResourceManager.Instance.DisposeAllResource();
		}
		
		public IEnumerator GetInitializer ()
		{
			// The container stays invisible while the grid is built and is shown again after one
			// more frame.
			container.alpha = 0;
			
			currentSortType = DEFAULT_SORT_TYPE;
			currentOrder = DEFAULT_ORDER;
			
			// リソースマネージャー
			resourceCache = CachedResourceManager.Instance.ResourceCache;
			
			// キャラクター比較クラスのインスタンスを取得
			characterComparer = new CharacterComparer<CharacterOwnListGridContent>(CharacterComparer<CharacterOwnListGridContent>.CharacterAttributeWeightType.Default, null);
			
			yield return null;
			
			// LoadBank is stepped by hand, so each of its yields becomes one frame here; this
			// coroutine resumes only after both banks report loaded.
			IEnumerator iter = LoadBank();
			while (iter.MoveNext()){
				yield return 0;
			}
			
			// BGMの初回の演奏
			bgmEvent = DeALAudio.Instance.Play("CommonNormalBGM", "BGM", null);
			
			// カメラ座標を初期化
			UIPanel clipPanel = uiScrollableGrid.transform.parent.GetComponent<UIPanel>();
			// Zeroing the panel position and the clip offset together puts the list back at its
			// start.
			clipPanel.transform.localPosition = Vector3.zero;
			clipPanel.clipOffset = Vector2.zero;
			
			InitializeCharacterCollection();
			
			yield return null;
			container.alpha = 1;
			
			// InitializeCharacterCollection enables the sort button when there are characters;
			// with none, this branch disables it and shows the empty panel instead.
			if (currentPossessionCharacterNum == 0) {
				noCharaController.gameObject.SetActive(true);
				noCharaController.Fadein ();
				
				UIButton btn = sortTypeButton.GetComponent<UIButton>();
				btn.isEnabled = false;
			}
		}
		
		/// <summary>
		/// 並び順選択ボタンを操作したときに呼ばれるメソッド
		/// </summary>
		public void SortOrderButtonClicked()
		{
			// アイコンからの操作を抑制
			TouchGuardManager.Guard("CharacterOwnListRoot.SortOrderButtonClicked");
			
			// The dialog is parented under the first UIRoot found among the children, not the
			// serialized uiRoot.
			GameObject sortTypeDialogObject = NGUITools.AddChild(GetComponentInChildren<UIRoot>().gameObject, sortTypeDialogPrefab);
			UserCharacterSortTypeDialogController controller = sortTypeDialogObject.GetComponent<UserCharacterSortTypeDialogController>();
			
			// A null sortType leaves the current sort and order unchanged.
			controller.SortTypeSelected += delegate (SortType? sortType, Order? order) {
				if (sortType != null) {
					SetSortType((SortType)sortType, (Order)order);
				}
			};
			
			// The dialog opens with the current choice selected.
			controller.Open(currentSortType, currentOrder);
			
			// アイコンからの操作を許可
			TouchGuardManager.Unguard("CharacterOwnListRoot.SortOrderButtonClicked");
		}
		
		/// <summary>
		/// 戻るボタンを操作したときに呼ばれるメソッド
		/// </summary>
		public void BackButtonClicked()
		{
			TouchGuardManager.Guard ("CharacterOwnListRoot.BackButtonClicked");

			// 履歴が残ってしまうので、さしあたっては街に戻る。
			SceneSwitcher.SwitchScene(Scenes.City, null, string.Empty);
			
			TouchGuardManager.Unguard ("CharacterOwnListRoot.BackButtonClicked");
		}
		
		private void InitializeCharacterCollection()
		{
			// Grid の中身を構築
			listedUserCharacterMap = new Dictionary<uint, CharacterOwnListGridContent>();
			
			// グリッドに表示するコンテンツ群
			List<IScrollableGridContent> gridContents = new List<IScrollableGridContent>();
			
			// ユーザーキャラクターモデルの構築
			List<UserCharacterModel> userCharacterModels = new List<UserCharacterModel>(new UserCharacterBuilder().BuildAll());
			
			// This count drives both the possession label and the empty-screen check in
			// GetInitializer.
			currentPossessionCharacterNum = userCharacterModels.Count;

			// With zero characters gridContents stays empty, but the grid is still assigned,
			// hooked for drags and given a comparer below.
			if (currentPossessionCharacterNum != 0) {
				noCharaController.gameObject.SetActive (false);
				
				UIButton btn = sortTypeButton.GetComponent<UIButton>();
				btn.isEnabled = true;
				
				// お気に入りの情報を構築
				FavoriteCharacterDetectionModel favoriteCharacterDetectionModel = new FavoriteCharacterDetectionModel();
				
				foreach (UserCharacterModel uniqueUserCharacterModel in userCharacterModels) {
					bool isOrganizedInDeck = false;

					if (decks.IsOrganized(uniqueUserCharacterModel)) {
						isOrganizedInDeck = true;
					}
					
					bool isFavoriteCharacter = false;
					
					if (favoriteCharacterDetectionModel.IsFavoriteCharacter(uniqueUserCharacterModel)) {
						isFavoriteCharacter = true;
					}
					
					// CharacterOwnListGridContentにモデルの情報を渡す
					CharacterOwnListGridContent gridContent = new CharacterOwnListGridContent(resourceCache, uniqueUserCharacterModel, switchTimingLabel.GetTimingInfo, switchTimingSprite.GetTimingInfo, isOrganizedInDeck, isFavoriteCharacter);
					
					// The handlers start coroutines so the short delay before opening the detail
					// does not block the grid's input callback.
					gridContent.Tapped += delegate(CharacterOwnListGridContent tappedObj) { StartCoroutine(OnTapCharacterIter(tappedObj)); };
					gridContent.LongTapped += delegate(CharacterOwnListGridContent tappedObj) { StartCoroutine(OnLongTapCharacterIter(tappedObj)); };
						
					// A repeated InstanceID would replace the earlier map entry, while both cells
					// stay in gridContents.
					listedUserCharacterMap[uniqueUserCharacterModel.InstanceID] = gridContent;
						
					gridContents.Add(gridContent);
				}
				
				if (userCharacterModels.Count > 0) {
					// A separate model is built from the first character's CharacterID, marked
					// protected and organized, only to initialize the shared switch-timing
					// controllers.
					UserCharacterDataEntry dataEntry = new UserCharacterDataEntry(userCharacterModels[0].CharacterID);
					UserCharacterModel model = new UserCharacterBuilder().BuildByUserCharacterData(dataEntry);
					model.IsProtected = true;
					switchTimingCharacterController.IsOrganizedInDeck = true;
					IEnumerator initializer = switchTimingCharacterController.GetInitializer(resourceCache, model, timeLine, null);
					// Both initializers are run to completion in the same frame by calling
					// MoveNext until they end, so none of their yields wait for a frame.
					while(initializer.MoveNext()) { }
				
					IEnumerator initializer2 = switchTimingDetailedCharacterController.GetInitializer(null, null);
					while(initializer2.MoveNext()) { }
				}
			}

			uiScrollableGrid.onDragFinished += OnDragFinished;

			// 配置情報を設定
			uiScrollableGrid.Contents = gridContents;
			
			// Applies the default comparer and sorts the new contents, so the first display is
			// already ordered by date, newest first.
			SetSortType(currentSortType, currentOrder);

			// Must run after currentPossessionCharacterNum is set above.
			UpdatePossessionCharacterNum();
		}
		
		private IEnumerator OnTapCharacterIter (CharacterOwnListGridContent tappedObj)
		{
			// 重複してタップされないようにガードを掛ける(ガードを掛けるのが早いとモーションが止まるので遅らせる)
			TouchGuardManager.Guard("CharacterOwnListRoot.CallCharacterDetail.Tap");
			
			// 音源の演奏
			DeALAudio.Instance.Play("CommonUISE", "Okay", null);
			
			// 少し待たないとモーションが途中で止まって見える
			yield return new WaitForSeconds(0.075f);
			
			UserCharacterModel tappedCharacter = tappedObj.Character;
			GameObject characterDetailObject = NGUITools.AddChild(uiRoot.gameObject, characterDetailPrefab);
			CharacterDetailController characterDetailController = characterDetailObject.GetComponent<CharacterDetailController>();
			
			// Only the tap path sets IsUnloadTexture; the long-tap path leaves the controller's
			// default.
			characterDetailController.IsUnloadTexture = true;
			// When the detail closes, the tapped cell refreshes its badge, since the detail screen
			// may change what the badge shows.
			characterDetailController.Closing += delegate { tappedObj.UpdateBadge(); };
			
			uint internalNum = 24;
			characterDetailController.Initialize(tappedCharacter as IUserCharacter, internalNum);
			
			// The guard spans the 0.075 second wait and the detail setup, so a second tap cannot
			// open another detail meanwhile.
			TouchGuardManager.Unguard("CharacterOwnListRoot.CallCharacterDetail.Tap");
		}
		
		private IEnumerator OnLongTapCharacterIter (CharacterOwnListGridContent tappedObj)
		{
			// 重複してタップされないようにガードを掛ける(ガードを掛けるのが早いとモーションが止まるので遅らせる)
			TouchGuardManager.Guard("CharacterOwnListRoot.CallCharacterDetail.LongTap");
			
			// 音源の演奏
			DeALAudio.Instance.Play("CommonUISE", "Okay", null);
			
			// 少し待たないとモーションが途中で止まって見える
			yield return new WaitForSeconds(0.075f);
			
			UserCharacterModel tappedCharacter = tappedObj.Character;
			GameObject characterDetailObject = NGUITools.AddChild(uiRoot.gameObject, characterDetailPrefab);
			CharacterDetailController characterDetailController = characterDetailObject.GetComponent<CharacterDetailController>();
			
			// Same as the tap path, except that IsUnloadTexture is not set here.
			characterDetailController.Closing += delegate { tappedObj.UpdateBadge(); };
			
			uint internalNum = 24;
			characterDetailController.Initialize(tappedCharacter as IUserCharacter, internalNum);
			
			TouchGuardManager.Unguard("CharacterOwnListRoot.CallCharacterDetail.LongTap");
		}
		
		private void UpdatePossessionCharacterNum ()
		{
			// 登録可能なキャラクター数を取得
			int maxRegisterCharacterNum = ModelFacade.Get<UserModel>().CharacterNum;
			
			// For example, 37 owned characters with CharacterNum 100 shows "37/100".
			characterPossessionNumLabel.text = currentPossessionCharacterNum + "/" + maxRegisterCharacterNum;
		}
		
		private void ResetDecks() {
			Dictionary<byte, UserDeckModel> userDeckMap = new UserDeckModelBuilder().BuildAll();
			decks = new DecksBuilder().BuildByDeckMap(userDeckMap);
		}
		
		/// <summary>
		/// Maps a sort type to the property the cells' detail labels display; any sort type not
		/// listed falls back to CharacterLevel.
		/// </summary>
		private UserCharacterModel.Properties GetPropertyForSortType(SortType sortType)
		{
			UserCharacterModel.Properties targetPorperty = UserCharacterModel.Properties.CharacterLevel;
			
			switch (sortType) {
			case SortType.Date:
				targetPorperty = UserCharacterModel.Properties.CreatedAt;
				break;
			case SortType.Rarity:
				targetPorperty = UserCharacterModel.Properties.Rarity;
				break;
			case SortType.Life:
				targetPorperty = UserCharacterModel.Properties.Life;
				break;
			case SortType.Defense:
				targetPorperty = UserCharacterModel.Properties.Defence;
				break;
			case SortType.Cost:
				targetPorperty = UserCharacterModel.Properties.Cost;
				break;
			case SortType.BelongingTo:
				targetPorperty = UserCharacterModel.Properties.BelongingTo;
				break;
			case SortType.Level:
				targetPorperty = UserCharacterModel.Properties.CharacterLevel;
				break;
			case SortType.Attack:
				targetPorperty = UserCharacterModel.Properties.Attack;
				break;
			case SortType.Wisdom:
				targetPorperty = UserCharacterModel.Properties.Wisdom;
				break;
			case SortType.Luck:
				targetPorperty = UserCharacterModel.Properties.Luck;
				break;
			}
			
			return targetPorperty;
		}
		
		private void SetSortType(SortType sortType, Order order)
		{
			// The state and comparer are updated before the empty check, so a list that is empty
			// now still keeps the chosen order.
			currentSortType = sortType;
			currentOrder = order;
			
			// ソート条件を設定
			uiScrollableGrid.Comparer = characterComparer.GetComparer(currentSortType, currentOrder);
			
			// 存在しない場合は以下の処理を受け付けず終了
			if(listedUserCharacterMap == null || listedUserCharacterMap.Count == 0) {
				return;	
			}
			
			// ソートの時間を計測
			float start = Time.realtimeSinceStartup;
			
			// ソート
			uiScrollableGrid.Sort();
			
			// 最後のComparerを保存
			characterComparer.LastComparer = uiScrollableGrid.Comparer;
			
			// The elapsed realtime is in seconds and is multiplied by 1000; for example 0.0123
			// seconds is logged as 12.3000msec.
			Debug.Log(string.Format("Consumed {0:F4}msec for sort", (Time.realtimeSinceStartup - start) * 1000));
			
			// ソートタイプに合致するプロパティを取得
			UserCharacterModel.Properties targetProperty = GetPropertyForSortType(sortType);
			
			// 詳細ラベルの更新タイミングを設定
			switchTimingDetailedCharacterController.DetailLabelTarget = targetProperty;
			switchTimingDetailedCharacterController.SyncDetailLabelTiming();
			
			foreach (CharacterOwnListGridContent gridContent in listedUserCharacterMap.Values) {
				gridContent.SetDetailLabelTarget(targetProperty);
			}
		}
		
		/// <summary>
		/// Both loads are requested before any wait, so they proceed together; the method then
		/// polls each bank once per frame and yields one extra frame at the end.
		/// </summary>
		private IEnumerator LoadBank ()
		{
			DeALAudio.Instance.LoadBank("CommonUISE");
			DeALAudio.Instance.LoadBank("CommonNormalBGM");
			
			while(DeALAudio.Instance.IsBankLoaded("CommonUISE") == false) {
				yield return 0;
			}
			
			while(DeALAudio.Instance.IsBankLoaded("CommonNormalBGM") == false) {
				yield return 0;
			}
			
			yield return 0;
		}
		
		private void UnloadBank ()
		{
			DeALAudio.Instance.UnloadBank("CommonNormalBGM");
			DeALAudio.Instance.UnloadBank("CommonUISE");
		}

		private void OnDragFinished()
		{
			// Eviction runs only when a drag ends, not on every scroll step.
			UnloadUnusedResources();
		}
		
		// 必要に応じて未使用かつ不要となったアセットをアンロードする
		private void UnloadUnusedResources()
		{
			// 表示に必要なキャラクターIDのリストを構築する
			IList<uint> requiredCharacterIdList = new List<uint>();
			
			// Only cells the grid currently shows are counted as needed.
			foreach (CharacterOwnListGridContent content in uiScrollableGrid.ShownContents) {
				requiredCharacterIdList.Add(content.Character.CharacterID);
			}
		
			// 表示に必要なアセットのリストを構築する
			IList<string> requiredTexturePathList = new List<string>();
			
			foreach (uint characterId in requiredCharacterIdList) {
				// Each visible character needs two textures, the deck main image and its mask.
				requiredTexturePathList.Add(Landetix.Library.Resource.Path.Character.DeckMain(characterId));
				requiredTexturePathList.Add(Landetix.Library.Resource.Path.Character.DeckMainMask(characterId));
			}
		
			// 所持する全キャラクター数-表示に必要なキャラクター数のアセットをアンロード対象にして捨てる
			IList<string> unloadableTexturePathList = new List<string>();
			
			foreach(string  item in resourceCache.CachedResourceList) {
				// Only cached paths starting with the DeckMains prefix can be evicted, and only
				// when they match none of the needed paths; other cached resources are never
				// touched here.
				if(requiredTexturePathList.IndexOf(item) < 0 && item.StartsWith("Textures/Character/DeckMains")) {
					unloadableTexturePathList.Add(item);
				}
			}
			
			// アンロードする
			foreach (string unloadableItem in unloadableTexturePathList) {
				Debug.Log(string.Format("unloading unused asset: {0}", unloadableItem));
				
				CachedResourceManager.Instance.DisposeResource(unloadableItem);
			}
		}
    }
}
