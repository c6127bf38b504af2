/*
 * Builds and animates a trophy list in two layouts: trophies grouped by month, and owned trophies
 * split into rank-match and non-rank-match sections. The public update and mode calls start
 * coroutines that can fade the current panel out, rebuild the active UIScrollableGrid's content
 * list from the stored inventory trophies, then fade back in, raising events before and after.
 * Each rebuild also refills a map from trophy data to its grid content, which the disabled-trophy
 * and click-toggle methods use to reach contents already on screen. Stored event rankings are
 * reapplied on every rebuild. Initialize must run before any content update, because it creates
 * the collections and picks the starting grid and panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using Landetix.Dao.PlayerData;
using UnityEngine;

namespace Landetix.GameComponent.Trophy.UI
{
	/// <summary>
	/// トロフィーの一覧表示を制御するコンポーネント。
	/// </summary>
	public class TrophyUIList : GameBehaviour
	{
		/// <summary>
		/// Every event starts with an empty delegate, so Invoke and direct calls never hit a null
		/// event even when nobody has subscribed.
		/// </summary>
		public event Action<TrophyUIListGridItemContent, TrophyUIListGridItemTrophy> TrophyClicked = delegate { };
		public event Action<Mode> ModeChanging = delegate { };
		public event Action<Mode> ModeChanged = delegate { };
		public event Action<UIScrollableGrid> ContentUpdating = delegate { };
		public event Action<UIScrollableGrid> ContentUpdated = delegate { };

		/// <summary>
		/// トロフィー一覧の表示モード。
		/// </summary>
		public enum Mode
		{
			GroupedByMonth	= 1,	//!< 月別
			Categorized		= 2,	//!< アイテム別
		}

		/// <summary>
		/// Set to GroupedByMonth by Initialize; ChangeModeRoutine assigns the new mode before
		/// raising ModeChanging, so listeners already see the target mode.
		/// </summary>
		public Mode CurrentMode { get; private set; }

		/// <summary>
		/// Only read when the categorized layout is rebuilt; changing it has no visible effect
		/// until the next rebuild in Categorized mode.
		/// </summary>
		public IComparer<IInventoryItemTrophy> CurrentComparer { get; private set; }

		/// <summary>
		/// 現在表示中かどうかを取得する。
		/// </summary>
		/// <value>表示中ならtrue。</value>
		public bool Visible
		{
			get
			{
				return this.visible;
			}
			// Changes only the panel's alpha (1 or 0); the objects stay active, so a hidden list
			// keeps its grid contents and state.
			set
			{
				this.visible = value;
				this.panel.alpha = (value ? 1.0f : 0.0f);
			}
		}

		/// <summary>
		/// 現在のモードでトロフィーがソート可能かどうかを取得する。
		/// </summary>
		/// <value>ソート可能な場合はtrue</value>
		public bool IsSortable
		{
			// Only the categorized layout passes CurrentComparer to its grouping, so sorting
			// matters there alone.
			get
			{
				return this.CurrentMode == Mode.Categorized;
			}
		}

		[SerializeField]
		private UIPanel panel;
		[SerializeField]
		private UIScrollableGrid groupedByMonthScrollableGrid;
		[SerializeField]
		private UIScrollableGrid categorizedScrollableGrid;
		[SerializeField]
		private GameObject groupedByMonthPanel;
		[SerializeField]
		private GameObject categorizedPanel;
		[SerializeField]
		private GameObject background;
		[SerializeField]
		private TrophyUIListLabelAlphaNotifier labelAlphaNotifier;
		[SerializeField]
		private GameObject headerItemPrefab;
		[SerializeField]
		private GameObject spacerItemPrefab;

		/// <summary>
		/// The two headers and the spacer are made once, on the first categorized rebuild, and
		/// reused afterwards; the one spacer object backs every spacer content in the list.
		/// </summary>
		private GameObject rankMatchHeaderGameObject;
		private GameObject nonRankMatchHeaderGameObject;
		private GameObject spacerGameObject;
		private bool visible;
		private bool isClickEnabled;

		/// <summary>
		/// Source for every rebuild; replaced by reference, not copied, in
		/// UpdateInventoryItemTrophyList.
		/// </summary>
		private List<IInventoryItemTrophy> inventoryItemTrophyList;
		/// <summary>
		/// Maps each trophy's data to the grid content that shows it. Several keys usually share
		/// one content, and the map is recreated on every rebuild.
		/// </summary>
		private Dictionary<ITrophyItemData, TrophyUIListGridItemContent> contentByTrophyItemData;
		/// <summary>
		/// Passed by reference to each new content, so contents built later start with the current
		/// disabled set.
		/// </summary>
		private List<ITrophyItemData> disabledTrophyItemDataList;
		/// <summary>
		/// Persists across rebuilds, so rankings received earlier are applied to contents created
		/// later.
		/// </summary>
		private Dictionary<int, IUserRankingRank> rankingRankByEventID;

		/// <summary>
		/// トロフィーの種別ごとの表示数。
		/// </summary>
		[SerializeField]
		private int trophyCountPerCategorizedContent = 4;

		[SerializeField]
		private string rankMatchHeaderTitle = string.Empty;
		[SerializeField]
		private string nonRankMatchHeaderTitle = string.Empty;

		/// <summary>
		/// 表示中のスクロールグリッド。
		/// </summary>
		private UIScrollableGrid currentScrollableGrid;

		/// <summary>
		/// 表示中のパネルオブジェクト。
		/// </summary>
		private GameObject currentPanel;

		/// <summary>
		/// Starts hidden; Show must run before the list appears.
		/// </summary>
		public void Awake()
		{
			this.Visible = false;
		}

		/// <summary>
		/// トロフィー一覧を初期化する。
		/// </summary>
		public void Initialize()
		{
			// Anchors this widget to its parent, then resets the parent's anchors.
			this.GetComponent<UIRect>().SetAnchor(transform.parent);
			this.transform.parent.GetComponent<UIRect>().ResetAnchors();

			// Until this runs these collections are null; the disabled-trophy and click methods
			// check for null and tolerate being called earlier, but content rebuilds do not.
			this.inventoryItemTrophyList = new List<IInventoryItemTrophy>();
			this.contentByTrophyItemData = new Dictionary<ITrophyItemData, TrophyUIListGridItemContent>();
			this.disabledTrophyItemDataList = new List<ITrophyItemData>();
			this.rankingRankByEventID = new Dictionary<int, IUserRankingRank>();
			this.CurrentMode = Mode.GroupedByMonth;
			this.currentScrollableGrid = groupedByMonthScrollableGrid;
			this.currentPanel = groupedByMonthPanel;
			CurrentComparer = new TrophyEvaluationComparer();
			isClickEnabled = false;
		}

		/// <summary>
		/// トロフィー一覧を更新する。
		/// </summary>
		/// <param name="inventoryItemTrophyList">インベントリアイテムトロフィーリスト。</param>
		public void UpdateInventoryItemTrophyList(List<IInventoryItemTrophy> inventoryItemTrophyList)
		{
			// Rebuilds the current layout right away without hiding; the work runs as a coroutine,
			// so it is not finished when this returns.
			this.inventoryItemTrophyList = inventoryItemTrophyList;
			this.UpdateContent();
		}

		/// <summary>
		/// トロフィー一覧コンテンツを更新する。
		/// </summary>
		/// <param name="hideBeforeUpdate">更新前にリストを非表示にする場合はtrue。リストのアニメーション表示中に入れ替えたい場合にtrue。</param>
		public void UpdateContent(bool hideBeforeUpdate = false, Action callback = null)
		{
			// Returns at once; pass callback to learn when the rebuild (and any fade) has
			// finished.
			StartCoroutine(UpdateContentRoutine(hideBeforeUpdate, callback));
		}

		/// <summary>
		/// トロフィー一覧コンテンツを更新する。
		/// </summary>
		/// <param name="hideBeforeUpdate">更新前にリストを非表示にする場合はtrue。リストのアニメーション表示中に入れ替えたい場合にtrue。</param>
		public IEnumerator UpdateContentRoutine(bool hideBeforeUpdate = false, Action callback = null)
		{
			// Raised before any fade, with the grid active at that moment.
			this.ContentUpdating.Invoke(this.currentScrollableGrid);

			// Hide reports completion through its callback, so the flag is polled once per frame
			// until the fade-out ends before the content is replaced.
			if (hideBeforeUpdate) {
				var hiding = true;
				this.Hide(() => hiding = false);
				while (hiding) {
					yield return null;
				}
			}

			// Any unknown mode value falls back to the month layout.
			switch (this.CurrentMode) {
				case Mode.GroupedByMonth:
					UpdateGroupedByMonthContent();
					break;
				case Mode.Categorized:
					UpdateCategorizedContent();
					break;
				default:
					UpdateGroupedByMonthContent();
					break;
			}

			// Fades back in with the same per-frame polling, so ContentUpdated and the callback
			// come after the list is fully visible again.
			if (hideBeforeUpdate) {
				var showing = true;
				this.Show(() => showing = false);
				while (showing) {
					yield return null;
				}
			}

			this.ContentUpdated.Invoke(this.currentScrollableGrid);

			if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// トロフィー一覧の表示モードを変更する。
		/// </summary>
		/// <param name="mode">変更するモード。</param>
		/// <param name="callback">変更が完了したときに呼ばれるコールバック。</param>
		public void ChangeMode(Mode mode, Action callback)
		{
			StartCoroutine(ChangeModeRoutine(mode, callback));
		}

		/// <summary>
		/// トロフィー一覧の表示モードを変更する。
		/// </summary>
		/// <param name="mode">変更するモード。</param>
		/// <param name="callback">変更が完了したときに呼ばれるコールバック。</param>
		public IEnumerator ChangeModeRoutine(Mode mode, Action callback)
		{
			// Asking for the current mode skips the fade and both mode events and only calls the
			// callback.
			if (this.CurrentMode == mode) {
				if (callback != null) {
					callback();
				}
				yield break;
			}

			this.CurrentMode = mode;

			// Raised before the fade-out, while currentPanel is still the old panel, so the old
			// layout is what fades away.
			this.ModeChanging.Invoke(mode);

			var hiding = true;
			this.Hide(() => hiding = false);
			while (hiding) {
				yield return null;
			}

			// currentScrollableGrid and currentPanel are switched only after the old panel has
			// faded, so the following Show fades in the new panel.
			switch (this.CurrentMode) {
				case Mode.GroupedByMonth:
					this.currentScrollableGrid = groupedByMonthScrollableGrid;
					this.currentPanel = groupedByMonthPanel;
					this.groupedByMonthScrollableGrid.Contents = new List<IScrollableGridContent>();
					this.UpdateGroupedByMonthContent();
					break;
				case Mode.Categorized:
					this.currentScrollableGrid = categorizedScrollableGrid;
					this.currentPanel = categorizedPanel;
					this.groupedByMonthScrollableGrid.Contents = new List<IScrollableGridContent>();
					this.UpdateCategorizedContent();
					break;
				default:
					this.currentScrollableGrid = groupedByMonthScrollableGrid;
					this.currentPanel = groupedByMonthPanel;
					this.categorizedScrollableGrid.Contents = new List<IScrollableGridContent>();
					this.UpdateGroupedByMonthContent();
					break;
			}

			// ModeChanged and the callback wait until the new panel has finished fading in.
			var showing = true;
			this.Show(() => showing = false);
			while (showing) {
				yield return null;
			}

			this.ModeChanged.Invoke(mode);


			if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// イベントのランキング順位を更新する。
		/// </summary>
		/// <param name="rankByEventID">ランキング順位辞書。</param>
		public void UpdateEventRanking(Dictionary<int, IUserRankingRank> rankByEventID)
		{
			// Merge rule: an event ID already stored keeps its old rank, and only new IDs are
			// added.
			foreach (var rank in rankByEventID) {
				if (this.rankingRankByEventID.ContainsKey(rank.Key)) {
					continue;
				}
				this.rankingRankByEventID.Add(rank.Key, rank.Value);
			}

			// Only contents of the grid now shown are updated with the given dictionary; the other
			// layout picks up the stored ranks at its next rebuild.
			this.UpdateEventRankingOfContents(this.currentScrollableGrid.Contents, rankByEventID);
		}

		/// <summary>
		/// 一時無効の状態を持つトロフィーのデータを変更する。
		/// </summary>
		/// <param name="disabledTrophyItemDataList">一時無効状態のトロフィーデータのリスト。</param>
		public void ChangeDisabledTrophies(List<ITrophyItemData> disabledTrophyItemDataList)
		{
			// Removes the disabled mark of every previously disabled trophy from its content
			// first, so a trophy missing from the new list becomes enabled again.
			if (this.disabledTrophyItemDataList != null && this.contentByTrophyItemData != null) {
				this.disabledTrophyItemDataList.ForEach(disabledTrophyItemData => {
					if (this.contentByTrophyItemData.ContainsKey(disabledTrophyItemData)) {
						this.contentByTrophyItemData[disabledTrophyItemData].RemoveDisabledTrophy(disabledTrophyItemData);
					}
				});
			}

			// A null argument only clears the marks; the stored list stays as it was.
			if (disabledTrophyItemDataList != null) {
				// Copied, so later changes to the caller's list do not alter the stored set;
				// trophies with no content in the map are stored but not marked.
				this.disabledTrophyItemDataList = new List<ITrophyItemData>(disabledTrophyItemDataList);

				if (this.contentByTrophyItemData != null) {
					this.disabledTrophyItemDataList.ForEach(disabledTrophyItemData => {
						if (this.contentByTrophyItemData.ContainsKey(disabledTrophyItemData)) {
							this.contentByTrophyItemData[disabledTrophyItemData].AddDisabledTrophy(disabledTrophyItemData);
						}
					});
				}
			}
		}

		/// <summary>
		/// 一時無効の状態を持つトロフィーの一覧をクリアする。
		/// </summary>
		public void ClearDisabledTrophies()
		{
			// A new empty list is assigned rather than cleared in place, so contents holding the
			// old list reference still see its old entries.
			if ( this.disabledTrophyItemDataList != null ) {
				this.disabledTrophyItemDataList = new List<ITrophyItemData>();
			}

			// A content mapped from several trophies receives this call once per trophy.
			if ( this.contentByTrophyItemData != null ) {
				foreach ( var content in this.contentByTrophyItemData ) {
					content.Value.ClearDisabledTrophies();
				}
			}
		}

		/// <summary>
		/// クリック処理の許可状態を変更する。
		/// </summary>
		/// <param name="enabled">クリック処理が許可されている場合はtrue。</param>
		public void EnableClick(bool enabled)
		{
			// Stored so contents created by later rebuilds start with the same click state.
			this.isClickEnabled = enabled;

			// Existing contents are reached through the map, so a content shared by several
			// trophies is toggled several times with the same value.
			if (this.contentByTrophyItemData != null) {
				foreach (var content in this.contentByTrophyItemData) {
					content.Value.EnableClick(enabled);
				}
			}
		}

		public void ChangeSortOrder(IComparer<IInventoryItemTrophy> comparer)
		{
			// Only stores the comparer; call UpdateContent afterwards to re-sort what is shown.
			this.CurrentComparer = comparer;
		}

		/// <summary>
		/// トロフィー一覧を表示する。
		/// </summary>
		public void Show(Action callback = null)
		{
			StartCoroutine(ShowRoutine(callback));
		}

		/// <summary>
		/// トロフィー一覧を隠す。
		/// </summary>
		public void Hide(Action callback = null)
		{
			StartCoroutine(HideRoutine(callback));
		}

		private IEnumerator ShowRoutine(Action callback)
		{
			// Visible is set before the fade so the panel's alpha is 1 while currentPanel fades
			// from its current alpha to 1 over 0.2 seconds.
			Visible = true;

			// Label alpha updates are paused while the list animates and resume only once the fade
			// ends.
			this.labelAlphaNotifier.Stop();

			//背景のアニメーション
			var tweenAlpha = TweenAlpha.Begin(currentPanel.gameObject, 0.2f, 1.0f);
			tweenAlpha.method = UITweener.Method.Linear;

			var waiting = true;
			tweenAlpha.SetOnFinished(() => waiting = false);

			//アニメーション中のTrophyUIListGridItemContentの折りたたみが効かなくなるので、
			//折りたたみの確定処理の後に移動の開始処理を行う。
			yield return null;

			//トロフィー一覧のアニメーション
			ShowGridContents();

			while (waiting) {
				yield return null;
			}

			// Resumes label alpha updates only after the background fade has finished.
			this.labelAlphaNotifier.Play();

			if (callback != null) {
				callback();
			}
		}

		private IEnumerator HideRoutine(Action callback)
		{
			//背景のアニメーション
			var tweenAlpha = TweenAlpha.Begin(currentPanel.gameObject, 0.2f, 0.0f);
			tweenAlpha.method = UITweener.Method.Linear;

			var waiting = true;
			tweenAlpha.SetOnFinished(() => waiting = false);

			// Polls each frame until the 0.2-second fade to 0 ends; Visible is cleared only
			// afterwards, so the fade stays visible.
			while (waiting) {
				yield return null;
			}

			// Label updates stop only after the fade, so labels keep changing while the list fades
			// out.
			this.labelAlphaNotifier.Stop();
			Visible = false;

			if (callback != null) {
				callback();
			}
		}

		private void PlayStraight(GameObject go, string clipName)
		{
			// Resets the clip to time 0 at normal speed so it always plays forward from the start.
			go.GetComponent<Animation>()[clipName].speed = 1.0f;
			go.GetComponent<Animation>()[clipName].time = 0.0f;
			go.GetComponent<Animation>().Play(clipName);
		}

		private void PlayReversed(GameObject go, string clipName)
		{
			// Negative speed with time set to 1.0 makes the clip run backward from that point.
			go.GetComponent<Animation>()[clipName].speed = -1.0f;
			go.GetComponent<Animation>()[clipName].time = 1.0f;
			go.GetComponent<Animation>().Play(clipName);
		}

		private void ShowGridContents()
		{
			// Contents the grid has no object for are skipped; the rest each play their own show
			// animation.
			this.currentScrollableGrid.Contents.ForEach(content => {
				var gameObject = this.currentScrollableGrid.GetGameObjectOfContent(content);
				// Assumes every object with content carries a TrophyUIListGridItem; otherwise the
				// Show call fails.
				if (gameObject != null) {
					var trophyUIListGridItem = gameObject.GetComponent<TrophyUIListGridItem>();
					trophyUIListGridItem.Show();
				}
			});
		}

		/// <summary>
		/// グリッドコンテンツのイベント順位を更新する。
		/// </summary>
		/// <param name="contents">グリッドコンテンツ。</param>
		/// <param name="rankByEventID">ランキング順位辞書。</param>
		private void UpdateEventRankingOfContents(List<IScrollableGridContent> contents, Dictionary<int, IUserRankingRank> rankByEventID)
		{
			// A grid whose contents are not set yet is ignored.
			if (contents == null) {
				return;
			}

			// Contents of other types are skipped by the as-cast, which gives null for them.
			contents.ForEach(content => {
				var trophyUIListGridItemContent = content as TrophyUIListGridItemContent;
				if (trophyUIListGridItemContent != null) {
					trophyUIListGridItemContent.UpdateEventRanking(rankByEventID);
				}
			});
		}

		/// <summary>
		/// アイテム別のトロフィー一覧を更新する。
		/// </summary>
		private void UpdateCategorizedContent()
		{
			// The map is rebuilt from scratch so trophies that vanished from the list drop out of
			// it.
			this.contentByTrophyItemData = new Dictionary<ITrophyItemData, TrophyUIListGridItemContent>();

			// Listeners are detached from the current children before new contents are assigned,
			// so items the grid replaces stop receiving alpha changes.
			CancelLabelAlphaListeners(this.categorizedScrollableGrid);

			// The header and spacer objects are placed under the categorized grid once and kept;
			// later rebuilds wrap the same objects in new content entries.
			if (this.rankMatchHeaderGameObject == null) {
				//ランクマヘッダーを作って入れる
				this.rankMatchHeaderGameObject = Instantiate(this.headerItemPrefab) as GameObject;
				this.rankMatchHeaderGameObject.transform.parent = this.categorizedScrollableGrid.transform;
				this.rankMatchHeaderGameObject.transform.localScale = Vector3.one;
			
				this.rankMatchHeaderGameObject.GetComponentInChildren<UILabel>().text = this.rankMatchHeaderTitle;
			}

			if (this.nonRankMatchHeaderGameObject == null) {
				//非ランクマヘッダーを作って入れる
				this.nonRankMatchHeaderGameObject = Instantiate(this.headerItemPrefab) as GameObject;
				this.nonRankMatchHeaderGameObject.transform.parent = this.categorizedScrollableGrid.transform;
				this.nonRankMatchHeaderGameObject.transform.localScale = Vector3.one;
			
				this.nonRankMatchHeaderGameObject.GetComponentInChildren<UILabel>().text = this.nonRankMatchHeaderTitle;
			}

			if (this.spacerGameObject == null) {
				//スペーサーを作って入れる
				this.spacerGameObject = Instantiate(this.spacerItemPrefab) as GameObject;
				this.spacerGameObject.transform.parent = this.categorizedScrollableGrid.transform;
				this.spacerGameObject.transform.localScale = Vector3.one;
			}

			// Returns both sections as lists of trophy lists, each inner list becoming one grid
			// row; the count per row comes from trophyCountPerCategorizedContent (4 unless set in
			// the inspector).
			var categorizedAndSortedTrophiesList = GetCategorizedAndSortedTrophiesList(this.inventoryItemTrophyList, CurrentComparer, this.trophyCountPerCategorizedContent);

			// Resulting order: rank header, then each rank list followed by a spacer, then the
			// non-rank header, then each non-rank list followed by a spacer. For example, two rank
			// lists and no non-rank trophies give 8 entries: header, list, spacer, list, spacer,
			// header, empty placeholder, spacer.
			var scrollableGridContents = new List<IScrollableGridContent>();

			//ランクマヘッダー
			var rankMatchHeader = new TrophyUIListGridItemContent(this.rankMatchHeaderGameObject);
			scrollableGridContents.Add(rankMatchHeader);

			//ランクマトロフィーリストを作って入れる

			foreach (var rankTrophiesList in categorizedAndSortedTrophiesList[true]) {
				// Each list gets the current disabled set, the click handler and the current click
				// state.
				var content = new TrophyUIListGridItemContent(rankTrophiesList, this.disabledTrophyItemDataList, this.OnTrophyClicked, this.isClickEnabled);
				scrollableGridContents.Add(content);

				var spacerContent = new TrophyUIListGridItemContent(this.spacerGameObject);
				scrollableGridContents.Add(spacerContent);

				// If a trophy's data shows up twice, the first content keeps the mapping.
				rankTrophiesList.ForEach(inventoryItemTrophy => {
					if (!this.contentByTrophyItemData.ContainsKey(inventoryItemTrophy.TrophyItemData)) {
						this.contentByTrophyItemData.Add(inventoryItemTrophy.TrophyItemData, content);
					}
				});
			}

			// An empty section still shows its header, followed by an empty placeholder content
			// and a spacer.
			if (categorizedAndSortedTrophiesList[true].Count == 0) {
				var content = new TrophyUIListGridItemContent(null);
				scrollableGridContents.Add(content);

				var spacerContent = new TrophyUIListGridItemContent(this.spacerGameObject);
				scrollableGridContents.Add(spacerContent);
			}

			//非ランクマヘッダー
			var nonRankMatchHeader = new TrophyUIListGridItemContent(this.nonRankMatchHeaderGameObject);
			scrollableGridContents.Add(nonRankMatchHeader);

			//非ランクマトロフィーリストを作って入れる
			foreach (var nonRankTrophiesList in categorizedAndSortedTrophiesList[false]) {
				var content = new TrophyUIListGridItemContent(nonRankTrophiesList, this.disabledTrophyItemDataList, this.OnTrophyClicked, this.isClickEnabled);
				scrollableGridContents.Add(content);

				var spacerContent = new TrophyUIListGridItemContent(this.spacerGameObject);
				scrollableGridContents.Add(spacerContent);

				nonRankTrophiesList.ForEach(inventoryItemTrophy => {
					if (!this.contentByTrophyItemData.ContainsKey(inventoryItemTrophy.TrophyItemData)) {
						this.contentByTrophyItemData.Add(inventoryItemTrophy.TrophyItemData, content);
					}
				});
			}

			if (categorizedAndSortedTrophiesList[false].Count == 0) {
				var content = new TrophyUIListGridItemContent(null);
				scrollableGridContents.Add(content);

				var spacerContent = new TrophyUIListGridItemContent(this.spacerGameObject);
				scrollableGridContents.Add(spacerContent);
			}

			// Stored rankings are applied before the grid takes the contents.
			this.UpdateEventRankingOfContents(scrollableGridContents, this.rankingRankByEventID);

			// Assigning Contents is what replaces the grid's displayed items.
			this.categorizedScrollableGrid.Contents = scrollableGridContents;

			// Subscribes every item trophy under the grid after the new contents are assigned, so
			// new items follow label alpha changes.
			SetupLabelAlphaListeners(this.categorizedScrollableGrid);
		}

		/// <summary>
		/// 月別のトロフィー一覧を更新する。
		/// </summary>
		private void UpdateGroupedByMonthContent()
		{
			// Same rebuild as the categorized layout, but without headers or spacers and with no
			// sorting by CurrentComparer.
			this.contentByTrophyItemData = new Dictionary<ITrophyItemData, TrophyUIListGridItemContent>();

			//取得時刻のリスト（取得時刻ごとが月ごと）
			var trophyGroupedByMonth = new TrophyGroupedByMonthEnumerator( this.inventoryItemTrophyList );

			CancelLabelAlphaListeners(this.groupedByMonthScrollableGrid);

			var scrollableGridContents = new List<IScrollableGridContent>();

			// Each step yields the trophy list of one month.
			while( trophyGroupedByMonth.MoveNext() ) {
				var trophyListInCurrentMonth = trophyGroupedByMonth.Current;

				//１個でも持ってるトロフィーが月に１つでもあれば表示するコンテンツを作る
				var holdingInventoryItemTrophy = trophyListInCurrentMonth.Find( (inventoryItemTrophy) => { return inventoryItemTrophy.Count != 0; } );
				// A month where every trophy has Count 0 gets no content, so only months holding
				// at least one owned trophy appear.
				if (holdingInventoryItemTrophy != null) {
					//取得済みの月
					var content = new TrophyUIListGridItemContent(trophyListInCurrentMonth, this.disabledTrophyItemDataList, this.OnTrophyClicked, this.isClickEnabled );
					scrollableGridContents.Add(content);
					
					trophyListInCurrentMonth.ForEach(inventoryItemTrophy => {
						if (!this.contentByTrophyItemData.ContainsKey(inventoryItemTrophy.TrophyItemData)) {
							this.contentByTrophyItemData.Add(inventoryItemTrophy.TrophyItemData, content);
						}
					});
				}
			}

			// With no qualifying month the grid still receives one placeholder content, so it is
			// never left empty.
			if (scrollableGridContents.Count == 0) {
				var content = new TrophyUIListGridItemContent(null);
				content.FixedTime = DateUtil.UnixTime() / 1000L; //取得時刻ゼロで折りたたみを回避
				scrollableGridContents.Add(content);
			}

			// Stored rankings are applied before the grid takes the contents.
			this.UpdateEventRankingOfContents(scrollableGridContents, this.rankingRankByEventID);

			this.groupedByMonthScrollableGrid.Contents = scrollableGridContents;

			SetupLabelAlphaListeners(this.groupedByMonthScrollableGrid);
		}

		/// <summary>
		/// グリッドコンテンツと、表示状態の変化を通知するイベントとを関連づける。
		/// </summary>
		/// <param name="grid"></param>
		private void SetupLabelAlphaListeners(UIScrollableGrid grid)
		{
			// GetComponentsInChildren without arguments skips inactive objects, so only active
			// item trophies are subscribed.
			var trophyUIListGridItems = grid.GetComponentsInChildren<TrophyUIListGridItemTrophy>();
			Array.ForEach(trophyUIListGridItems, trophyUIListGridItemTrophy => { labelAlphaNotifier.ValueChanged += trophyUIListGridItemTrophy.ChangeLabelAlpha; });
		}

		/// <summary>
		/// グリッドコンテンツと、表示状態の変化を通知するイベントとの関連づけを解除する。
		/// </summary>
		/// <param name="grid"></param>
		private void CancelLabelAlphaListeners(UIScrollableGrid grid)
		{
			// Runs before new contents are assigned, so the set found here is the outgoing items.
			var trophyUIListGridItems = grid.GetComponentsInChildren<TrophyUIListGridItemTrophy>();
			//NOTE: ScrollableGrid は、 UpdateContent を呼ぶタイミングと、 子要素が破棄され親から外れるタイミングと、実際に破棄されるタイミングがある。
			//      Destroy が遅れる可能性があるので、子の破棄に合わせて、その子に対する登録解除をしてはならない。
			//      Trophy が MonoBehaviour になっているのもこの Destroy のせい。
			Array.ForEach(trophyUIListGridItems, trophyUIListGridItemTrophy => { labelAlphaNotifier.ValueChanged -= trophyUIListGridItemTrophy.ChangeLabelAlpha; });
		}

		/// <summary>
		/// トロフィーをカテゴリ分類し、ソートしてリストにして返す。
		/// </summary>
		/// <param name="inventoryItemTrophyList">インベントリアイテムトロフィーのリスト。</param>
		/// <param name="comparer">ソート用の比較クラス。</param>
		/// <param name="trophyCountPerIteration">1つのリストに格納する数。</param>
		/// <returns>カテゴリ分類してソートしたトロフィーリスト。リストオブジェクト -> (リストのリスト) -> トロフィー で２重になっている。リストオブジェクトのデフォルトはfalse</returns>
		private Dictionary<bool, List<List<IInventoryItemTrophy>>> GetCategorizedAndSortedTrophiesList(List<IInventoryItemTrophy> inventoryItemTrophyList, IComparer<IInventoryItemTrophy> comparer, int trophyCountPerIteration)
		{
			//イテレーション数を省略して使えるようにデフォルトで１
			if (trophyCountPerIteration <= 0) {
				// Non-positive counts become 1, so a value of 0 gives one trophy per inner list.
				trophyCountPerIteration = 1;
			}

			//１つでも持ってるトロフィーだけに絞る
			var ownedInventoryItemTrophyList = inventoryItemTrophyList.FindAll((inventoryItemTrophy) => inventoryItemTrophy.Count != 0);

			// Both keys are always added, so callers can index [true] and [false] even when a
			// section is empty.
			var returnValue = new Dictionary<bool, List<List<IInventoryItemTrophy>>>();

			var rankTrophiesList = new List<List<IInventoryItemTrophy>>();
			returnValue.Add(true, rankTrophiesList);

			var nonRankTrophiesList = new List<List<IInventoryItemTrophy>>();
			returnValue.Add(false, nonRankTrophiesList);

			// Only owned trophies (Count not 0) are grouped here; unowned ones never reach the
			// categorized view.
			var categorizedCollection = new TrophyCategorizedCollection(ownedInventoryItemTrophyList);

			//ランクマトロフィーを入れていく
			var rankedTrophiesEnumerator = categorizedCollection.GetTrophyListEnumerator(true, comparer, trophyCountPerIteration);
			while (rankedTrophiesEnumerator.MoveNext()) {
				rankTrophiesList.Add(rankedTrophiesEnumerator.Current);
			}

			//非ランクマトロフィーを入れていく
			var nonRankedTrophiesEnumerator = categorizedCollection.GetTrophyListEnumerator(false, comparer, trophyCountPerIteration);
			while (nonRankedTrophiesEnumerator.MoveNext()) {
				nonRankTrophiesList.Add(nonRankedTrophiesEnumerator.Current);
			}

			// The true key holds rank-match lists and the false key the others, each in the order
			// its enumerator yields them.
			return returnValue;
		}

		/// <summary>
		/// トロフィーがクリックされたときに呼ばれる処理。
		/// </summary>
		/// <param name="trophyUIListGridItemContent">トロフィーのコンテンツ。</param>
		/// <param name="trophyUIListGridItemTrophy">クリックされたトロフィー。</param>
		private void OnTrophyClicked(TrophyUIListGridItemContent trophyUIListGridItemContent, TrophyUIListGridItemTrophy trophyUIListGridItemTrophy)
		{
			// Forwards clicks from any content to TrophyClicked subscribers without filtering;
			// whether clicks happen at all is set per content through EnableClick.
			this.TrophyClicked(trophyUIListGridItemContent, trophyUIListGridItemTrophy);
		}
	}
}
