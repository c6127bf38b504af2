/*
 * Opens and closes a trophy list panel built from a prefab, wires its header and footer
 * controllers and list events, requests per-event rankings, and tracks which trophy is selected
 * while favorites are being edited. Opening builds the panel, waits one frame, attaches the
 * controllers, then shows all three parts and waits for each to call back before registering with
 * the back-key history and lifting the touch guard. Closing unhooks events, hides the three parts,
 * waits the same way, then destroys the panel. The selection fields are shared by the click
 * handler, the grid-update handlers and the footer edit events.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Trophy.Model;
using Landetix.GameComponent.Trophy.UI;
using Landetix.Events;
using Landetix.Model.Inventory;


namespace Landetix.GameComponent.Trophy.Controller
{
	public class TrophyListController : GameBehaviour, TeldaRel.Scene.IBackKeyAcceptable
	{
		[SerializeField]
		private GameObject trophyUIListPrefab;

		[SerializeField]
		private GameObject parentGameObject;

		/// <summary>
		/// Passed to Initialize only when GetEventRanking adds the retriever component itself; a
		/// retriever already on the GameObject keeps its own setting.
		/// </summary>
		[SerializeField]
		private int parallelRankingResultRetrievingCount = 3;

		/// <summary>
		/// Resolved on the first GetEventRanking call and reused by every later opening.
		/// </summary>
		private IUserEventRankingResultRetriever userEventRankingResultRetriever;

		/// <summary>
		/// Set true at the start of opening and false at the start of closing, so ranking results
		/// that arrive during or after a close are dropped.
		/// </summary>
		private bool isOpen;

		private Action onClosed;

		private TrophyUIList trophyUIList;

		private TrophyListHeaderController headerController;

		private TrophyListFooterController footerController;

		/// <summary>
		/// OnContentUpdating clears this reference while currentSelectedInventoryItemTrophy stays
		/// set, so OnContentUpdated can find the same trophy again in the refreshed grid contents.
		/// </summary>
		private TrophyUIListGridItemContent currentContentHavingSelectedTrophy;

		private IInventoryItemTrophy currentSelectedInventoryItemTrophy;

		/// <summary>
		/// True from OnEnteringEdit until OnEditCompleted or OnEditCanceled; OnTrophyClicked
		/// changes the selection only while it is true.
		/// </summary>
		private bool isEditingFavorite;

		// Use this for initialization
		public void Initialize()
		{
		}

		public void OpenList(Action onOpened, Action onClosed)
		{
			// トロフィーを初期化
			InitializeTrophy();

			TrophyInventory trophyInventory = InventoryModel.GetInventory<TrophyInventory>();
			List<IInventoryItemTrophy> inventoryItemTrophyList = trophyInventory.GetClosedEventInventoryItemTrophy(true);

			OpenList(inventoryItemTrophyList, onOpened, onClosed);
		}

		public void OpenList(List<IInventoryItemTrophy> inventoryItemTrophyList, Action onOpened, Action onClosed)
		{
			StartCoroutine(OpenListRoutine(inventoryItemTrophyList, onOpened, onClosed));
		}

		private IEnumerator OpenListRoutine(List<IInventoryItemTrophy> inventoryItemTrophyList, Action onOpened, Action onClosed)
		{
			isOpen = true;

			// If the panel already exists, only onOpened fires; the stored onClosed and the
			// selection state are left unchanged.
			if (trophyUIList != null)
			{
				if (onOpened != null)
				{
					onOpened();
				}

				yield break;
			}

			string touchGuardKey = "TrophyListController.ShowList";
			// Blocks input until the show animations finish; the same key string must be passed to
			// Unguard.
			TouchGuardManager.Guard(touchGuardKey);

			this.onClosed = onClosed;

			currentContentHavingSelectedTrophy = null;
			currentSelectedInventoryItemTrophy = null;
			isEditingFavorite = false;

			GameObject trophyUIListGO = NGUITools.AddChild(parentGameObject, trophyUIListPrefab);
			Landetix.GameComponent.Common.UI.UIMisc.ToForefront(trophyUIListGO, false);

			trophyUIList = trophyUIListGO.GetComponent<TrophyUIList>();
			trophyUIList.Initialize();
			trophyUIList.TrophyClicked += OnTrophyClicked;

			// HACK:親がActiveになるのを待ちます
			// NGUIの制約として、OnResolutionChange内では、親子関係によるActive状態がキャッシュされているので。
			yield return null;

			headerController = trophyUIList.GetComponentInChildren<TrophyListHeaderController>();
			headerController.Initialize(trophyUIList);

			footerController = trophyUIList.GetComponentInChildren<TrophyListFooterController>();
			// The lambda reads this.onClosed when the footer's close action fires, not when the
			// lambda is created.
			footerController.Initialize(trophyUIList, () => CloseList(this.onClosed));
			footerController.EnteringEdit += OnEnteringEdit;
			footerController.EditCompleted += OnEditCompleted;
			footerController.EditCanceled += OnEditCanceled;

			trophyUIList.ContentUpdating += OnContentUpdating;
			trophyUIList.ContentUpdated += OnContentUpdated;

			trophyUIList.UpdateInventoryItemTrophyList(inventoryItemTrophyList);

			// 総合ランキングの値を更新
			headerController.UpdateTotalLabel(inventoryItemTrophyList);

			// ランキングを取得
			GetEventRanking(inventoryItemTrophyList);

			// Counter example: three increments bring it to 3, each Show callback lowers it by
			// one, and the loop ends at 0. A callback that fires at once just lowers the count
			// before the next increment.
			int waitCount = 0;

			waitCount++;
			trophyUIList.Show(() => waitCount--);

			waitCount++;
			headerController.Show(() => waitCount--);

			waitCount++;
			footerController.Show(() => waitCount--);

			while (waitCount > 0)
			{
				yield return null;
			}

			// Registered only after the panel is fully shown, so the back key then reaches Back
			// and closes the list.
			TeldaRel.Scene.HistoryManager.PushBackableElem(this);
			TouchGuardManager.Unguard(touchGuardKey);

			if (onOpened != null)
			{
				onOpened();
			}
		}
	
		public void CloseList(Action callback)
		{
			StartCoroutine(CloseListRoutine(callback));
		}

		public IEnumerator CloseListRoutine(Action callback)
		{
			isOpen = false;

			// Closing when no panel exists only runs the callback.
			if (trophyUIList == null)
			{
				if (callback != null)
				{
					callback();
				}

				yield break;
			}

			string touchGuardKey = "TrophyListController.CloseList";
			TouchGuardManager.Guard(touchGuardKey);

			// Handlers are detached before hiding, so clicks and edit events during the hide
			// animation no longer reach this controller.
			footerController.EnteringEdit -= OnEnteringEdit;
			footerController.EditCompleted -= OnEditCompleted;
			footerController.EditCanceled -= OnEditCanceled;
			trophyUIList.TrophyClicked -= OnTrophyClicked;
			trophyUIList.ContentUpdating -= OnContentUpdating;
			trophyUIList.ContentUpdated -= OnContentUpdated;

			int waitCount = 0;

			waitCount++;
			trophyUIList.Hide(() => waitCount--);

			waitCount++;
			headerController.Hide(() => waitCount--);

			waitCount++;
			footerController.Hide(() => waitCount--);

			while (waitCount > 0)
			{
				yield return null;
			}

			TeldaRel.Scene.HistoryManager.RemoveBackableElem(this);

			Destroy(trophyUIList.gameObject);
			// Nulling the field lets the next OpenListRoutine build a new panel instead of taking
			// the early-return path.
			trophyUIList = null;

			TouchGuardManager.Unguard(touchGuardKey);

			if (callback != null)
			{
				callback();
			}
		}

		private void GetEventRanking(List<IInventoryItemTrophy> inventoryItemTrophyList)
		{
			if (userEventRankingResultRetriever == null)
			{
				// Looking up by the interface type finds any component on this GameObject that
				// implements the retriever.
				Component existingRetriever = gameObject.GetComponent(typeof(IUserEventRankingResultRetriever));

				if (existingRetriever != null)
				{
					userEventRankingResultRetriever = existingRetriever as IUserEventRankingResultRetriever;
				}
				else
				{
					UserEventRankingResultRetriever addedRetriever = gameObject.AddComponent<UserEventRankingResultRetriever>();
					addedRetriever.Initialize(parallelRankingResultRetrievingCount);

					userEventRankingResultRetriever = addedRetriever;
				}
			}

			// The set removes duplicates, so trophies with event IDs 5, 5 and 7 produce a request
			// for [5, 7]. ID 0, a missing scheme type and RankMatch events are all left out.
			HashSet<int> eventIDSet = new HashSet<int>();

			inventoryItemTrophyList.ForEach(inventoryItemTrophy =>
				{
					ITrophyItemData trophyItemData = inventoryItemTrophy.TrophyItemData;

					int eventID = trophyItemData.EventID;

					if (eventID != 0 && trophyItemData.EventSchemeType != null)
					{
						if (trophyItemData.EventSchemeType.Value != EventSchemeType.RankMatch)
						{
							if (eventIDSet.Contains(eventID) == false)
							{
								eventIDSet.Add(eventID);
							}
						}
					}
				});

			List<int> eventIDList = new List<int>(eventIDSet);

			userEventRankingResultRetriever.Process(eventIDList, true, OnGetUserEventRankingResultCompleted);
		}

		private void OnGetUserEventRankingResultCompleted(Dictionary<int, Dao.PlayerData.IUserRankingRank> rankByEventID, bool hasNext)
		{
			// The panel may have been destroyed, or a close may have started, before the ranking
			// request completed.
			if (trophyUIList == null)
			{
				return;
			}

			if (isOpen == false)
			{
				Debug.LogWarning("TrophyUIList not opened.");
				return;
			}

			trophyUIList.UpdateEventRanking(rankByEventID);

			// アプリケーション通信処理をキューへコピー
			if (TeldaRel.Transaction.HeapManager.IsDirtyDaoExists)
			{
				TeldaRel.Transaction.HeapManager.UpdateDirtyDao(false);
			}
		}

		private void InitializeTrophy()
		{
			//----------------------------
			// トロフィーの初期化
			//
			TrophyInitializer trophyInitializer = new TrophyInitializer();
			trophyInitializer.Process();

			//
			// トロフィーの初期化
			//----------------------------
		}

		/// <summary>
		/// Called through the history manager registration made at the end of OpenListRoutine.
		/// </summary>
		public void Back()
		{
			CloseList(onClosed);
		}

		public void OnContentUpdating(UIScrollableGrid scrollableGrid)
		{
			if (currentContentHavingSelectedTrophy != null)
			{
				currentContentHavingSelectedTrophy.HideFocus();
				currentContentHavingSelectedTrophy = null;
			}
		}

		/// <summary>
		/// Every content that contains the selected trophy gets focus, and the last match becomes
		/// currentContentHavingSelectedTrophy.
		/// </summary>
		public void OnContentUpdated(UIScrollableGrid scrollableGrid)
		{
			if (currentSelectedInventoryItemTrophy != null)
			{
				foreach (IScrollableGridContent content in scrollableGrid.Contents)
				{
					TrophyUIListGridItemContent trophyUIListGridItemContent = content as TrophyUIListGridItemContent;

					if (trophyUIListGridItemContent == null)
					{
						continue;
					}

					int? selectedIndex = trophyUIListGridItemContent.GetIndexOfInventoryItemTrophy(currentSelectedInventoryItemTrophy);

					if (selectedIndex == null)
					{
						continue;
					}

					currentContentHavingSelectedTrophy = trophyUIListGridItemContent;

					trophyUIListGridItemContent.SelectedIndex = selectedIndex;
					trophyUIListGridItemContent.ShowFocus(selectedIndex.Value);

					footerController.SetSelectedInventoryItemTrophy(currentSelectedInventoryItemTrophy);
				}
			}
		}

		private void OnTrophyClicked(TrophyUIListGridItemContent trophyUIListGridItemContent, TrophyUIListGridItemTrophy trophyUIListGridItemTrophy)
		{
			// 前回選択されていた content 
			TrophyUIListGridItemContent lastSelectedTrophyUIListGridItemContent = currentContentHavingSelectedTrophy;

			// Ignores clicks outside favorite editing, and clicks on a content whose SelectedIndex
			// is null.
			if (trophyUIListGridItemContent.SelectedIndex != null && isEditingFavorite)
			{
				// 新規選択
				currentContentHavingSelectedTrophy = trophyUIListGridItemContent;
				currentSelectedInventoryItemTrophy = trophyUIListGridItemTrophy.CurrentInventoryItemTrophy;

				// 同一 contents でないのなら
				if (lastSelectedTrophyUIListGridItemContent != null)
				{
					// SelectedIndex is cleared only when focus moves to a different content; focus
					// on the previous content is always hidden before it is shown on the new one.
					if (lastSelectedTrophyUIListGridItemContent != currentContentHavingSelectedTrophy)
					{
						lastSelectedTrophyUIListGridItemContent.SelectedIndex = null;
					}

					lastSelectedTrophyUIListGridItemContent.HideFocus();
				}

				currentContentHavingSelectedTrophy.ShowFocus(trophyUIListGridItemContent.SelectedIndex.Value);

				footerController.SetSelectedInventoryItemTrophy(trophyUIListGridItemTrophy.CurrentInventoryItemTrophy);
			}
		}

		private void OnEnteringEdit(ITrophyItemData editingFavoriteTrophyItemData, List<ITrophyItemData> otherFavoriteTrophyItemDataList)
		{
			// A repeated enter event is ignored, so the disabled trophies already applied are not
			// applied again.
			if (isEditingFavorite == true)
			{
				return;
			}

			trophyUIList.EnableClick(true);
			// The other favorites are greyed out so they cannot be picked for the slot being
			// edited.
			trophyUIList.ChangeDisabledTrophies(otherFavoriteTrophyItemDataList);

			isEditingFavorite = true;
		}

		/// <summary>
		/// Removes the focus, clears both selection fields, restores disabled trophies and turns
		/// clicking off, returning the list to its browse state.
		/// </summary>
		private void OnEditCompleted()
		{
			if (currentContentHavingSelectedTrophy != null)
			{
				currentContentHavingSelectedTrophy.HideFocus();
			}

			isEditingFavorite = false;

			currentContentHavingSelectedTrophy = null;
			currentSelectedInventoryItemTrophy = null;

			trophyUIList.ClearDisabledTrophies();
			trophyUIList.EnableClick(false);
		}

		private void OnEditCanceled()
		{
			// Cancel uses the same reset as completion; no selection state from the edit is kept.
			OnEditCompleted();
		}
	}
}
