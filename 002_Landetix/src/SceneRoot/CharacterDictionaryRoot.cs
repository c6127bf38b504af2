/*
 * Builds the character dictionary scene: a scrollable grid with one entry per character from a
 * statistic taken at the current time, a registered/total count, a sort dialog, back navigation,
 * background music and unloading of off-screen character textures after drags. Initialize prepares
 * the HUD and background and starts GetInitializer, which hides the container, sets up comparers,
 * reads the scene parameter, waits for two audio banks, starts the BGM, resets the clip panel,
 * fills the grid and then shows the container. Only registered entries react to taps, each opening
 * a character detail prefab. On unload the BGM is stopped, banks are unloaded and all cached
 * resources are disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Scene;
using TeldaRel.DeAL;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.SceneParameter;
using UnityEngine;
using Landetix.GameComponent.CharacterDictionary;

namespace Landetix.SceneRoot {

public class CharacterDictionaryRoot : SceneRoot, IBackKeyAcceptable {
	
	private const SortType DEFAULT_SORT_TYPE = SortType.Kana;
	
	[SerializeField]
	private UITexture backgroundTexture;
	[SerializeField]
	private UIScrollableGrid uiScrollableGrid;
	[SerializeField]
	private GameObject sortTypeDialogPrefab;
	[SerializeField]
	private GameObject sortTypeButton;
	[SerializeField]
	private GameObject backButton;
	[SerializeField]
	private GameObject globalButton;
	[SerializeField]
	private UILabel countLabel;
	[SerializeField]
	private ListOriginalCharacterController switchTimingOriginalCharacterController;
	[SerializeField]
	private ListDetailedOriginalCharacterController switchTimingDetailedOriginalCharacterController;
	[SerializeField]
	private UISwitchingLabel switchTimingLabel;
	[SerializeField]
	private UISwitchingSprite switchTimingSprite;

	[SerializeField]
	private UIRoot uiRoot;
	[SerializeField]
	private UIRect container;

	[SerializeField]
	private GameObject characterDetailPrefab;
	
	/// <summary>
	/// Comparer per sort type; SetSortType indexes this directly, so any type passed there needs an
	/// entry here, and only four are added.
	/// </summary>
	private IDictionary<SortType, IComparer<IScrollableGridContent>> sortingFunctions;
	/// <summary>
	/// Grid entries keyed by CharacterID; a repeated ID overwrites the earlier entry here, while
	/// the contents list keeps both.
	/// </summary>
	private IDictionary<uint, DictionaryCharacterListGridContent> listedUserCharacterMap;
	
   	private IResourceCache resourceCache;
	private SortType currentSortType;
	/// <summary>
	/// The BGM event started in GetInitializer; nulled after stopping so a second unload call does
	/// not stop it again.
	/// </summary>
	private AudioEvent ae;	
	
	/// <summary>
	/// Decides the back destination and whether the global button is shown.
	/// </summary>
	private Landetix.Model.SceneParameter.CharacterDictionarySceneParameter sceneParameter;
	
	protected override void Initialize() {
		
		base.Initialize();

		// Registers this scene for the back key, which arrives through Back and ends in
		// BackButtonClicked.
		HistoryManager.PushBackableElem(this);
		HudManager.ResetAnchors();
		HudManager.HideHeader();
		HudManager.ShowFooter(HudMode.CharacterDictionary);
		
		backgroundTexture.mainTexture = CachedResourceManager.Instance
			.ResourceCache.GetResource<Texture>("Textures/CharacterList/BG/back_board.png");
		
		InitializeDebugMenu();
		StartCoroutine(GetInitializer());		
	}
	
	public void Back() {
		BackButtonClicked();
	}

	// UnloadSceneに先駆けて呼ばれる
	protected override void OnSceneUnloadStarted() {
		// The BGM is stopped before UnloadBank removes the bank it plays from.
		if(ae != null) {
			ae.Stop();
			ae = null;
		}		
		
		UnloadBank();		
		
		CachedResourceManager.Instance.DisposeAllQueue();
		CachedResourceManager.Instance.DisposeAllResource();		
	}
	
	public IEnumerator GetInitializer() {

		// Hidden until the grid is filled; alpha is set back to 1 at the end of this coroutine.
		container.alpha = 0.0f;
		
		// Only records Kana as the type preselected in the sort dialog; no comparer is given to
		// the grid until SetSortType runs.
		currentSortType = SortType.Kana;
		resourceCache = CachedResourceManager.Instance.ResourceCache;
		
		// sort処理の初期化
		InitializeSortFunctions();

		this.sceneParameter = GetSceneParameter();
		// When opened from Profile, the global button is hidden and the back button uses the
		// "ButtonBack" sprite.
		if(this.sceneParameter.BackScene == CharacterDictionarySceneParameter.BackSceneType.Profile)
		{
			globalButton.SetActive(false);
			
			var backButtonSprite = backButton.GetComponent<UIButton>();
			backButtonSprite.normalSprite = "ButtonBack";
		}

		yield return null;
		
		// LoadBank is stepped by hand, one frame per step, so Play below runs only after both
		// banks report loaded.
		IEnumerator iter = LoadBank();
		while(iter.MoveNext()) {
			yield return 0;	
		}		
		
		ae = TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonNormalBGM", "BGM", null);
		
			
		// Memo : 不正な bound を防ぐ
		var clipPanel = uiScrollableGrid.transform.parent.GetComponent<UIPanel>();
		clipPanel.transform.localPosition = Vector3.zero;
		clipPanel.clipOffset = Vector2.zero;
		//~Memo
		
		InitializeCharacterCollection();
		// One frame passes after filling the grid before the container is revealed.
		yield return null;

		container.alpha = 1.0f;
		
	}
	
	
	private Landetix.Model.SceneParameter.CharacterDictionarySceneParameter GetSceneParameter() {
		var param = SceneSwitcher.GetAndDestroyParam<Landetix.Model.SceneParameter.CharacterDictionarySceneParameter>();
		// No parameter means the scene was not opened from Profile, so back leads to City.
		return param ?? new Landetix.Model.SceneParameter.CharacterDictionarySceneParameter(Landetix.Model.SceneParameter.CharacterDictionarySceneParameter.BackSceneType.City);
	}
	
	public void SortOrderButtonClicked() {
		
		// The handler is attached before Open, so a selection made in the dialog reaches
		// SetSortType.
		var dialogObject = NGUITools.AddChild(GetComponentInChildren<UIRoot>().gameObject, sortTypeDialogPrefab);
		var controller = dialogObject.GetComponent<OriginalCharacterSortTypeDialogController>();
		
		controller.SortTypeSelected += sortType => {
			// A null selection leaves the current order untouched.
			if(sortType != null) {
				SetSortType(sortType.Value);
			}
		};
		
		controller.Open(currentSortType);
	}
	
	public void BackButtonClicked() {
		
		// Guard and Unguard use the same key, bracketing the scene switch call.
		TouchGuardManager.Guard("CharacterDictionaryRoot.BackButtonClicked");
		
		if(this.sceneParameter.BackScene == CharacterDictionarySceneParameter.BackSceneType.Profile)
		{
			SceneSwitcher.SwitchScene(Scenes.Profile);
		}
		else
		{
			SceneSwitcher.SwitchScene(Scenes.City);
		}
		
		TouchGuardManager.Unguard("CharacterDictionaryRoot.BackButtonClicked");
	}

	private void InitializeCharacterCollection() {
		
		// Rebuilt on every call, so SetSortType sees only the entries of the latest fill.
		listedUserCharacterMap = new Dictionary<uint, DictionaryCharacterListGridContent>();
		
		// リストに表示するカード類を取得
		var contents = new List<IScrollableGridContent>();
		// The statistic is built for the current Unix time in seconds.
		var timestamp = DateUtil.UnixTimeAsSecs();
		var builder = new CharacterDictionaryStatisticBuilder();
		var statistic = builder.BuildByTimestamp(timestamp);

		var cmList = statistic.CharacterModelList;
		
		foreach(CharacterModel characterModel in cmList) {
			var registered = statistic.IsRegistered(characterModel.CharacterID);
			var characterDictionaryModel = statistic.GetDictionaryModel(characterModel.CharacterID);
			var content = new DictionaryCharacterListGridContent(
					resourceCache,
					characterModel, 
					characterDictionaryModel, 
					registered, 
					switchTimingLabel.GetTimingInfo, switchTimingSprite.GetTimingInfo);
			
			
			// Unregistered entries get no handlers, so tapping them does nothing.
			if(registered) {
				content.Tapped += tappedObj => { StartCoroutine(OnTapCharacterIter(tappedObj)); };
				
				content.LongTapped += tappedObj => { StartCoroutine(OnLongTapCharacterIter(tappedObj)); };
			}

			listedUserCharacterMap[characterModel.CharacterID] = content;
			contents.Add(content);
		}
		
		// The last character seeds the two switch-timing controllers; their initializers are run
		// to completion within this frame by looping MoveNext, and skipped when the list is empty.
		if(cmList != null && cmList.Count > 0) {
			var lastCharacter = cmList[cmList.Count - 1];
			var sotIter = switchTimingOriginalCharacterController.GetInitializer(resourceCache, lastCharacter);
			while(sotIter.MoveNext()) { }
			var sotIter2 = switchTimingDetailedOriginalCharacterController.GetInitializer(null, null);
			while(sotIter2.MoveNext()) { }
		}
		
		// Attached once per fill; each finished drag triggers the texture cleanup.
		uiScrollableGrid.onDragFinished += OnDragFinished;
		
		uiScrollableGrid.Contents = contents;
		
		// For example 12 registered out of 40 gives "12/40".
		countLabel.text = GetCountText(statistic.Registered, statistic.Total);
		
	}
	
	/// <summary>
	/// Plays the confirm sound, waits 0.075 s, then adds a detail view for the tapped character
	/// under uiRoot; the guard spans both the wait and the creation.
	/// </summary>
	private IEnumerator OnTapCharacterIter(DictionaryCharacterListGridContent tappedObj) {
		
		TouchGuardManager.Guard("CharacterDictionaryRoot.CallCharacterDetail.Tap");
		
		TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay", null);
		yield return new WaitForSeconds(0.075f);
		
		var tappedCharacter = tappedObj.Character;
		var detailObject = NGUITools.AddChild(uiRoot.gameObject, characterDetailPrefab);
		var detail = detailObject.GetComponent<CharacterDetailController>();
		
		// The detail view shows PARAM_MAX and unloads its texture itself.
		detail.IsUnloadTexture = true;
		detail.Initialize(tappedCharacter, (uint)CharacterDetailController.ShowType.PARAM_MAX);
		
		TouchGuardManager.Unguard("CharacterDictionaryRoot.CallCharacterDetail.Tap");
	}
	/// <summary>
	/// Long tap opens the same detail view as a tap, under its own guard key.
	/// </summary>
	private IEnumerator OnLongTapCharacterIter(DictionaryCharacterListGridContent tappedObj) {
		
		TouchGuardManager.Guard("CharacterDictionaryRoot.CallCharacterDetail.LongTap");
		
		TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay", null);
		yield return new WaitForSeconds(0.075f);
		
		var tappedCharacter = tappedObj.Character;
		var detailObject = NGUITools.AddChild(uiRoot.gameObject, characterDetailPrefab);
		var detail = detailObject.GetComponent<CharacterDetailController>();
		
		detail.IsUnloadTexture = true;
		detail.Initialize(tappedCharacter, (uint)CharacterDetailController.ShowType.PARAM_MAX);
		
		TouchGuardManager.Unguard("CharacterDictionaryRoot.CallCharacterDetail.LongTap");
	}

	private void InitializeSortFunctions() {
		
		// A SortedList keyed by the enum keeps the comparers ordered by SortType value.
		sortingFunctions = new SortedList<SortType, IComparer<IScrollableGridContent>>();
		sortingFunctions[SortType.Rarity] = new DictionaryCharacterComparer.DefaultComparer(new DictionaryCharacterComparer.RarityComparer());
		sortingFunctions[SortType.BelongingTo] = new DictionaryCharacterComparer.DefaultComparer(new DictionaryCharacterComparer.BelongingToComparer());
		sortingFunctions[SortType.Attribute] = new DictionaryCharacterComparer.DefaultComparer(new DictionaryCharacterComparer.AttributeComparer());
		sortingFunctions[SortType.Kana] = new DictionaryCharacterComparer.DefaultComparer(new DictionaryCharacterComparer.KanaComparer());
		
	}
	
	/// <summary>
	/// Picks the property shown in each entry's detail label; types without a case here, such as
	/// Kana, Attribute and any other, fall back to ID.
	/// </summary>
	private CharacterModel.Properties GetPropertyForSortType(SortType sortType) {
		
		switch(sortType) {
		case SortType.Rarity:
			return CharacterModel.Properties.Rarity;
		case SortType.Life:
			return CharacterModel.Properties.Life;
		case SortType.Defense:
			return CharacterModel.Properties.Defence;
		case SortType.Cost:
			return CharacterModel.Properties.Cost;
		case SortType.BelongingTo:
			return CharacterModel.Properties.BelongingTo;
		case SortType.Attack:
			return CharacterModel.Properties.Attack;
		case SortType.Wisdom:
			return CharacterModel.Properties.Wisdom;
		default:
			return CharacterModel.Properties.ID;
		}
		
	}
	
	private void SetSortType(SortType sortType) {
		
		currentSortType = sortType;

		// The comparer must be set before Sort, which orders the grid with it.
		uiScrollableGrid.Comparer = sortingFunctions[currentSortType];
		
		var timeBeforeSort = Time.realtimeSinceStartup;
		uiScrollableGrid.Sort();
		// realtimeSinceStartup is in seconds, so 0.0025 s is logged as "2.5000msec".
		Debug.Log(string.Format("Consumed {0:F4}msec for sort", (Time.realtimeSinceStartup - timeBeforeSort) * 1000.0f));
		
		var targetProperty = GetPropertyForSortType(sortType);
		
		switchTimingDetailedOriginalCharacterController.DetailLabelTarget = targetProperty;
		switchTimingLabel.ResetAnimation();
		switchTimingSprite.ResetAnimation();
		
		// Null before the grid is filled; then only the grid and the timing controllers are
		// updated.
		if(listedUserCharacterMap != null) {
			foreach(var content in listedUserCharacterMap.Values) {
				content.SetDetailLabelTarget(targetProperty);
			}
		}
	}
	
	private string GetCountText(int reg, int total) {
		return string.Format("{0}/{1}", reg.ToString(), total.ToString());
	}
	
	/// <summary>
	/// Requests both banks, then waits for each in turn, yielding one extra frame after both are
	/// loaded.
	/// </summary>
	private IEnumerator LoadBank() {
		
		// Load Bank
		TeldaRel.Singleton<DeALAudio>.Instance.LoadBank("CommonUISE");
		TeldaRel.Singleton<DeALAudio>.Instance.LoadBank("CommonNormalBGM");
		
		// Wait Load completely
		while(!TeldaRel.Singleton<DeALAudio>.Instance.IsBankLoaded("CommonUISE")) {
			yield return 0;	
		}
		while(!TeldaRel.Singleton<DeALAudio>.Instance.IsBankLoaded("CommonNormalBGM")) {
			yield return 0;	
		}
		
		yield return 0;	
	}
	
	/// <summary>
	/// Banks are released in the reverse of their load order.
	/// </summary>
	private void UnloadBank() {
		TeldaRel.Singleton<DeALAudio>.Instance.UnloadBank("CommonNormalBGM");
		TeldaRel.Singleton<DeALAudio>.Instance.UnloadBank("CommonUISE");
	}
	
	private void OnDragFinished() {
		UnloadUnusedResources();
	}
	
	/// <summary>
	/// Keeps the deck main texture and mask of each entry currently shown and disposes every other
	/// cached path under "Textures/Character/DeckMains"; with IDs 5 and 7 on screen, four paths are
	/// kept and any other DeckMains texture is released.
	/// </summary>
	private void UnloadUnusedResources() {
		IList<uint> iconIDs = new List<uint>();
		foreach(DictionaryCharacterListGridContent content in uiScrollableGrid.ShownContents) {
			iconIDs.Add(content.Character.CharacterID);
		}
		
		IList<string> resources = new List<string>();
		foreach(uint iconID in iconIDs) {
			resources.Add(Path.Character.DeckMain(iconID));
			resources.Add(Path.Character.DeckMainMask(iconID));
		}
		
		IList<string> unusedResources = new List<string>();
		foreach(string resourcePath in resourceCache.CachedResourceList) {
			// Paths outside the DeckMains prefix, such as the background board, are never released
			// here.
			if(resources.IndexOf(resourcePath) < 0 && resourcePath.StartsWith("Textures/Character/DeckMains")) {
				unusedResources.Add(resourcePath);
			}
		}
		
		foreach(string unusedResource in unusedResources) {
			Debug.Log(string.Format("unloading unused asset: {0}", unusedResource));
			CachedResourceManager.Instance.DisposeResource(unusedResource);
		}
	}
	
	private void InitializeDebugMenu() {

	}
}

}
