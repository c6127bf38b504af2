/*
 * Shows the player's present box as a paged list of unread or already received mail, and claims
 * the unread ones from the server. LoadMailboxData fills the two sorted model lists,
 * DisplayMailboxPage turns one 20-entry slice of the list for the current mode into cells under
 * the grid, and the page and mode buttons re-run that rendering. Claiming goes through the
 * FetchCells coroutine, shared by the fetch-all button and single-mail taps. It sends one request
 * per reward kind, updates local inventory and the received-mail cache, then hands the claimed
 * cells to a callback that hides this dialog and opens a result popup. The controllers set through
 * the Set methods must be in place before the dialog opens, because PrepareOpenInternal uses both.
 */
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using Landetix;
using Landetix.Dao;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Dao.MutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using Landetix.HadoopLogs;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.Mailbox;
using Landetix.TransactionObject;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetix.GameComponent.City
{
	public class PresentBoxView : GameDialogBase
	{
		[SerializeField]
		private bool playBackwardsShowAnimationForHide;

		[SerializeField]
		private string showAnimationName;

		[SerializeField]
		private string hideAnimationName;

		[SerializeField]
		private GameObject messageCellPrefab;

		[SerializeField]
		private UIScrollView scrollView;

		[SerializeField]
		private UIGrid listGrid;

		[SerializeField]
		private UIButton cancelButton;

		[SerializeField]
		private UIButton fetchAllButton;

		[SerializeField]
		private Transform anchor;

		[SerializeField]
		private Transform popupParent;

		[SerializeField]
		private UITweener notificationTween;

		[SerializeField]
		private GameObject noMessagesGO;

		[SerializeField]
		private GameObject noUnreadMessagesGO;

		[SerializeField]
		private UIButton nextPageButton;

		[SerializeField]
		private UIButton previousPageButton;

		[SerializeField]
		private UILabel pageLabel;

		[SerializeField]
		private GameObject messagePopupSingle;

		[SerializeField]
		private GameObject messagePopupGroup10Prefab;

		[SerializeField]
		private GameObject messagePopupGroup20Prefab;

		[SerializeField]
		private UIRect rootRect;

		[SerializeField]
		private UIButton messageModeButton;

		[SerializeField]
		private string messageModeButtonReadSpriteName;

		[SerializeField]
		private string messageModeButtonUnreadSpriteName;

		[SerializeField]
		private UILabel warningLabelRead;

		[SerializeField]
		private UILabel warningLabelUnread;

		/// <summary>
		/// Number of cells shown per page; the page-count and index arithmetic in both display
		/// methods depends on it.
		/// </summary>
		private readonly int PageSize = 20;

		/// <summary>
		/// Cells currently instantiated under the grid; each page change destroys and rebuilds
		/// them.
		/// </summary>
		private List<MessageBoxCell> cellList = new List<MessageBoxCell>();

		/// <summary>
		/// Set for the whole run of FetchCells, so a second claim cannot start while requests are
		/// pending.
		/// </summary>
		private bool isFetching;

		/// <summary>
		/// Filled by SakashoGetInventoryRecordsCallback and consumed by AddItemsToInventory once
		/// the item request succeeds.
		/// </summary>
		private List<UserPresentBoxEntry> fetchedInventoryEntries = new List<UserPresentBoxEntry>();

		private List<MailboxModel> readMessageList = new List<MailboxModel>();

		private List<MailboxModel> unreadMessageList = new List<MailboxModel>();

		private PresentBoxView.EMessageShowMode messageShowMode;

		/// <summary>
		/// One-based index, clamped to numDisplayPages whenever a page is rendered.
		/// </summary>
		private int currentDisplayPage = 1;

		private int numDisplayPages;

		protected OverlayEffectController overlayController;

		protected PresentBoxController presentBoxController;

		/// <summary>
		/// Setting the mode also swaps the button sprite and the warning labels. The button gets
		/// the sprite named for the other mode, the one a press switches to. The backing field
		/// starts as UnreadOnly without these visuals, so PrepareOpenInternal assigns it through
		/// this setter.
		/// </summary>
		private PresentBoxView.EMessageShowMode MessageShowMode
		{
			get
			{
				return this.messageShowMode;
			}
			set
			{
				this.messageShowMode = value;
				switch (this.messageShowMode)
				{
				case PresentBoxView.EMessageShowMode.ReadOnly:
					this.messageModeButton.normalSprite = this.messageModeButtonUnreadSpriteName;
					this.warningLabelRead.gameObject.SetActive(true);
					this.warningLabelUnread.gameObject.SetActive(false);
					break;
				case PresentBoxView.EMessageShowMode.UnreadOnly:
					this.messageModeButton.normalSprite = this.messageModeButtonReadSpriteName;
					this.warningLabelRead.gameObject.SetActive(false);
					this.warningLabelUnread.gameObject.SetActive(true);
					break;
				default:
					global::Debug.LogWarning(string.Format("invalid EMessageShowMode value [{0}]", value));
					break;
				}
			}
		}

		public void SetOverlayController(OverlayEffectController overlayController)
		{
			this.overlayController = overlayController;
		}

		public void SetPresentBoxController(PresentBoxController presentBoxController)
		{
			this.presentBoxController = presentBoxController;
		}

		public void SetAnchorParent(Transform anchorParent)
		{
			this.anchor = anchorParent;
		}

		/// <summary>
		/// Both lists end up newest first by CreatedAt. The unread list is filtered again on
		/// Received, so an entry the builder returns that is already marked received is left out of
		/// the unread view.
		/// </summary>
		private void LoadMailboxData()
		{
			this.unreadMessageList = new MailboxModelBuilder().BuildUnreceived();
			this.unreadMessageList = (from mail in this.unreadMessageList
			orderby mail.CreatedAt descending
			select mail).ToList<MailboxModel>();
			this.unreadMessageList = (from mail in this.unreadMessageList
			where !mail.Received
			select mail).ToList<MailboxModel>();
			this.readMessageList = new MailboxModelBuilder().BuildReceived();
			this.readMessageList = (from mail in this.readMessageList
			orderby mail.CreatedAt descending
			select mail).ToList<MailboxModel>();
		}

		private void DisplayMailboxPage(int pageNumber, PresentBoxView.EMessageShowMode showMode)
		{
			switch (showMode)
			{
			case PresentBoxView.EMessageShowMode.ReadOnly:
				this.DisplayMailboxReadPage(pageNumber);
				break;
			case PresentBoxView.EMessageShowMode.UnreadOnly:
				this.DisplayMailboxUnreadPage(pageNumber);
				break;
			default:
				global::Debug.LogWarning(string.Format("invalid showMode=[{0}]", showMode));
				break;
			}
		}

		/// <summary>
		/// Rebuilds the grid for one page of unread mail. With 45 unread entries there are
		/// ceil(45/20)=3 pages, and page 3 covers indices 40..59; the loop stops at 45, giving 5
		/// cells. An empty list still counts as one page, so the label reads 1/1 and not 1/0.
		/// Requests past the last page are clamped to it.
		/// </summary>
		private void DisplayMailboxUnreadPage(int pageNumber)
		{
			// DestroyImmediate, not Destroy, so the old cells are gone before listGrid.Reposition
			// lays out the children; a deferred destroy would leave them in the layout for this
			// frame.
			foreach (MessageBoxCell cell in this.cellList)
			{
				UnityEngine.Object.DestroyImmediate(cell.gameObject);
			}
			this.cellList.Clear();
			this.numDisplayPages = Mathf.Max(Mathf.CeilToInt((float)this.unreadMessageList.Count / (float)this.PageSize), 1);
			if (pageNumber > this.numDisplayPages)
			{
				pageNumber = this.numDisplayPages;
			}
			this.currentDisplayPage = pageNumber;
			int firstIndex = (this.currentDisplayPage - 1) * this.PageSize;
			int lastIndex = firstIndex + this.PageSize - 1;
			for (int i = firstIndex; i <= lastIndex; i++)
			{
				if (i >= this.unreadMessageList.Count)
				{
					break;
				}
				this.cellList.Add(this.ConstructMessageCell(this.unreadMessageList[i]));
			}
			this.noUnreadMessagesGO.SetActive(this.unreadMessageList.Count == 0);
			this.noMessagesGO.SetActive(false);
			this.listGrid.Reposition();
			this.scrollView.ResetPosition();
			this.UpdatePageControls();
			// Claiming everything is only offered while something is unclaimed.
			this.fetchAllButton.isEnabled = (this.unreadMessageList.Count > 0);
		}

		/// <summary>
		/// Same paging as the unread variant over the received list. Fetch-all stays disabled here
		/// because nothing in this view can be claimed.
		/// </summary>
		private void DisplayMailboxReadPage(int pageNumber)
		{
			foreach (MessageBoxCell cell in this.cellList)
			{
				UnityEngine.Object.DestroyImmediate(cell.gameObject);
			}
			this.cellList.Clear();
			this.numDisplayPages = Mathf.Max(Mathf.CeilToInt((float)this.readMessageList.Count / (float)this.PageSize), 1);
			if (pageNumber > this.numDisplayPages)
			{
				pageNumber = this.numDisplayPages;
			}
			this.currentDisplayPage = pageNumber;
			int firstIndex = (this.currentDisplayPage - 1) * this.PageSize;
			int lastIndex = firstIndex + this.PageSize - 1;
			for (int i = firstIndex; i <= lastIndex; i++)
			{
				if (i >= this.readMessageList.Count)
				{
					break;
				}
				this.cellList.Add(this.ConstructMessageCell(this.readMessageList[i]));
			}
			this.noUnreadMessagesGO.SetActive(false);
			// Checking the built cells is equivalent to checking the list here, since the page is
			// clamped to one that holds entries whenever any exist.
			this.noMessagesGO.SetActive(this.cellList.Count == 0);
			this.listGrid.Reposition();
			this.scrollView.ResetPosition();
			this.UpdatePageControls();
			this.fetchAllButton.isEnabled = false;
		}

		protected override void PrepareOpen()
		{
			base.PrepareOpen();
			this.PrepareOpenInternal();
		}

		/// <summary>
		/// Data must be loaded before the first page is drawn, and the mode is set through the
		/// property first so its sprite and labels match. InvalidateSelf runs by name until OnOpen
		/// stops it by the same name. The close button is registered with the tutorial mask before
		/// the tutorial is told the mailbox opened.
		/// </summary>
		private void PrepareOpenInternal()
		{
			this.listGrid.Reposition();
			this.scrollView.ResetPosition();
			this.overlayController.Overlay(true);
			this.LoadMailboxData();
			this.MessageShowMode = PresentBoxView.EMessageShowMode.UnreadOnly;
			this.DisplayMailboxPage(1, this.MessageShowMode);
			this.SetHasNewNotification(this.presentBoxController.HasNewNotification);
			base.StartCoroutine("InvalidateSelf");
			Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.PresentBoxCloseSelection, this.cancelButton.gameObject);
			Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.OpenMailBox, null);
		}

		/// <summary>
		/// Starts the looping attention tween only when it is not running, and rewinds it before
		/// disabling so it stops at its first frame. Repeated calls with the same value do nothing.
		/// </summary>
		public void SetHasNewNotification(bool hasNewNotification)
		{
			if (hasNewNotification)
			{
				if (!this.notificationTween.enabled)
				{
					this.notificationTween.enabled = true;
					this.notificationTween.style = UITweener.Style.Loop;
					this.notificationTween.ResetToBeginning();
					this.notificationTween.PlayForward();
				}
			}
			else if (this.notificationTween.enabled)
			{
				this.notificationTween.ResetToBeginning();
				this.notificationTween.enabled = false;
			}
		}

		protected override void OnClose()
		{
			this.overlayController.Overlay(false);
			base.OnClose();
		}

		/// <summary>
		/// Instantiates a cell under the grid and resets its scale to one after reparenting. The
		/// cell keeps a reference back to this view, which is how taps reach FetchSingleMail or
		/// DisplaySingleMail.
		/// </summary>
		private MessageBoxCell ConstructMessageCell(MailboxModel mailModel)
		{
			GameObject cellObject = UnityEngine.Object.Instantiate<GameObject>(this.messageCellPrefab);
			cellObject.transform.parent = this.listGrid.gameObject.transform;
			cellObject.transform.localScale = Vector3.one;
			MessageBoxCell cell = cellObject.GetComponent<MessageBoxCell>();
			cell.Initialize(this, mailModel, this.overlayController);
			return cell;
		}

		/// <summary>
		/// Claims every unclaimed mail among the given cells. Type 0 entries go through the
		/// inventory-record request and type 1 entries through the virtual-currency request; any
		/// other type throws. Each group is only marked received, restyled and added to
		/// fetchedCells when its own request succeeds, so a partial failure can still report cells
		/// with success false. Afterwards the received cache is merged, saved and the in-memory
		/// lists are refreshed before the callback runs.
		/// </summary>
		private IEnumerator FetchCells(List<MessageBoxCell> cellList, FetchCellCallback callback)
		{
			this.isFetching = true;
			List<MessageBoxCell> unreadItemCells = new List<MessageBoxCell>();
			List<MessageBoxCell> unreadVCCells = new List<MessageBoxCell>();
			List<MessageBoxCell> fetchedCells = new List<MessageBoxCell>();
			bool getInventoryRecordsSuccess = true;
			bool receiveVirtualCurrencyFromInventorySuccess = true;
			// Only INVENTORY_NOT_FOUND gets its own dialog here, which returns to the title scene.
			// A request given up surfaces through IsSuccess being false and the generic failure
			// dialog.
			Action<SakashoErrorId> onSwallowCallback = delegate(SakashoErrorId errorid)
			{
				if (errorid == SakashoErrorId.INVENTORY_NOT_FOUND)
				{
					AlertDialog.OpenOk(this.popupParent, Text.Get("error.network_error_message", new object[0]), Text.Get("SakashoError.inventory_not_found_error", new object[0]), delegate
					{
						SceneSwitcher.SwitchScene(Scenes.Title, null, string.Empty);
					}, true, null, null, null, false);
				}
			};
			// The received-mail cache lives in HeapManager under its type name; on first use an
			// empty one is created and registered so the merge below always has a target.
			UserReceivedMailData receivedMailData = (UserReceivedMailData)HeapManager.Get(typeof(UserReceivedMailData).ToString());
			if (receivedMailData == null)
			{
				receivedMailData = new UserReceivedMailData(new List<UserPresentBoxEntry>());
				HeapManager.Add(typeof(UserReceivedMailData).ToString(), receivedMailData);
			}
			// Mail already marked received is skipped, so tapping a claimed cell or pressing
			// fetch-all twice sends nothing for it.
			foreach (MessageBoxCell mail in cellList)
			{
				if (!mail.MailData.UserPresentBoxEntry.IsReceived)
				{
					uint itemType = mail.MailData.UserPresentBoxEntry.ItemType;
					if (itemType != 0u)
					{
						if (itemType != 1u)
						{
							throw new Exception(string.Format("Invalid item type=[{0}]", mail.MailData.UserPresentBoxEntry.ItemType));
						}
						unreadVCCells.Add(mail);
					}
					else
					{
						unreadItemCells.Add(mail);
					}
				}
			}
			LoadingIndicator loadingIndicator = null;
			// Inventory rewards are applied from the entries returned by the server through
			// SakashoGetInventoryRecordsCallback, not from the cell data.
			if (unreadItemCells.Count > 0)
			{
				List<int> itemIDList = unreadItemCells.ConvertAll<int>((MessageBoxCell mail) => (int)mail.MailData.UserPresentBoxEntry.ID);
				IWaitObject itemWaitObject = TransactionManager.EnqueueAndExec(new SakashoGetInventoryRecords(itemIDList.ToArray(), new SakashoGetInventoryRecordsCallback(this.SakashoGetInventoryRecordsCallback), onSwallowCallback));
				loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
				TouchGuardManager.Guard("SakashoGetInventoryRecords");
				// Polls the request once per frame while a loading indicator and a touch guard
				// keyed by the request name block input.
				while (!itemWaitObject.IsDone)
				{
					yield return null;
				}
				loadingIndicator.Close();
				TouchGuardManager.Unguard("SakashoGetInventoryRecords");
				// On failure a dialog offers a return to the title scene, and none of these cells
				// are marked received.
				if (!itemWaitObject.IsSuccess)
				{
					getInventoryRecordsSuccess = false;
					this.ShowDialogOnFailedToFetch();
				}
				if (getInventoryRecordsSuccess)
				{
					this.AddItemsToInventory(this.fetchedInventoryEntries);
					foreach (MessageBoxCell cell in unreadItemCells)
					{
						cell.MailData.UserPresentBoxEntry.Receive();
						cell.SetReceivedStyle(true);
						fetchedCells.Add(cell);
					}
				}
			}
			if (unreadVCCells.Count > 0)
			{
				List<int> vcIDList = unreadVCCells.ConvertAll<int>((MessageBoxCell mail) => (int)mail.MailData.UserPresentBoxEntry.ID);
				// Runs only when the currency request succeeds and sends a get-item log per
				// claimed currency entry. Inventory rewards are logged instead inside
				// AddItemsToInventory.
				Action onSuccessCallBack = delegate
				{
					foreach (MessageBoxCell vcCell in unreadVCCells)
					{
						UserPresentBoxEntry userPresentBoxEntry = vcCell.MailData.UserPresentBoxEntry;
						InventoryItemType item = InventoryItemType.Convert(userPresentBoxEntry.ItemName, userPresentBoxEntry.ItemValue, userPresentBoxEntry.ItemType);
						GetItemLog.SendOnPresentBox(item.MasterDataName, item.ElementID, userPresentBoxEntry.ItemCount, userPresentBoxEntry.ItemType, userPresentBoxEntry.InventoryType);
					}
				};
				IWaitObject vcWaitObject = TransactionManager.EnqueueAndExec(new SakashoReceiveVirtualCurrencyFromInventory(vcIDList.ToArray(), onSuccessCallBack, onSwallowCallback));
				// If the item request already opened an indicator, its pending close is
				// interrupted so the same indicator stays up for the second request instead of a
				// new one.
				if (loadingIndicator == null)
				{
					loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
				}
				else
				{
					loadingIndicator.InterruptClose();
				}
				TouchGuardManager.Guard("SakashoReceiveVirtualCurrencyFromInventory");
				while (!vcWaitObject.IsDone)
				{
					yield return null;
				}
				loadingIndicator.Close();
				TouchGuardManager.Unguard("SakashoReceiveVirtualCurrencyFromInventory");
				if (!vcWaitObject.IsSuccess)
				{
					receiveVirtualCurrencyFromInventorySuccess = false;
					this.ShowDialogOnFailedToFetch();
				}
				if (receiveVirtualCurrencyFromInventorySuccess)
				{
					foreach (MessageBoxCell cell in unreadVCCells)
					{
						cell.MailData.UserPresentBoxEntry.Receive();
						cell.SetReceivedStyle(true);
						fetchedCells.Add(cell);
					}
				}
			}
			// Each claimed entry is copied into the cache with ReceivedAt forced to at least 1, so
			// the copy never carries a zero or negative receipt time.
			List<UserPresentBoxEntry> receivedEntries = receivedMailData.Entries<UserPresentBoxEntry>();
			foreach (MessageBoxCell cell in fetchedCells)
			{
				UserPresentBoxEntry newReceivedEntry = new UserPresentBoxEntry(cell.MailData.UserPresentBoxEntry.ID, cell.MailData.UserPresentBoxEntry.Message, cell.MailData.UserPresentBoxEntry.ItemName, cell.MailData.UserPresentBoxEntry.ItemValue, cell.MailData.UserPresentBoxEntry.ItemCount, cell.MailData.UserPresentBoxEntry.ItemType, cell.MailData.UserPresentBoxEntry.InventoryType, cell.MailData.UserPresentBoxEntry.CreatedAt, (cell.MailData.UserPresentBoxEntry.ReceivedAt > 0L) ? cell.MailData.UserPresentBoxEntry.ReceivedAt : 1L);
				receivedEntries.Add(newReceivedEntry);
			}
			// The cache keeps only the 100 newest entries by CreatedAt. With 95 cached and 10
			// newly claimed, the 105 sorted entries are cut at index 100 and the 5 oldest dropped.
			receivedEntries = (from entry in receivedEntries
			orderby entry.CreatedAt descending
			select entry).ToList<UserPresentBoxEntry>();
			int numReceivedEntries = receivedEntries.Count;
			if (numReceivedEntries > 100)
			{
				receivedEntries.RemoveRange(100, numReceivedEntries - 100);
			}
			// The cache is cleared and refilled with clones, so it holds no shared instances with
			// the list built above.
			receivedMailData.Clear();
			foreach (UserPresentBoxEntry entryToCopy in receivedEntries)
			{
				receivedMailData.InsertEntry(entryToCopy.Clone());
			}
			if (HeapManager.IsDirtyDaoExists)
			{
				HeapManager.UpdateDirtyDao(false, null, true);
			}
			// Claimed models leave the unread list directly, while the read list is rebuilt from
			// the updated cache so it reflects the trim to 100.
			foreach (MessageBoxCell cell in fetchedCells)
			{
				this.unreadMessageList.Remove(cell.MailData);
			}
			this.readMessageList = new MailboxModelBuilder().BuildReceived();
			this.readMessageList = (from mail in this.readMessageList
			orderby mail.CreatedAt descending
			select mail).ToList<MailboxModel>();
			this.presentBoxController.UpdateNewMailCount();
			this.isFetching = false;
			// The success flag is true only if every request that was sent succeeded; a group with
			// no cells counts as success.
			if (callback != null)
			{
				callback(getInventoryRecordsSuccess && receiveVirtualCurrencyFromInventorySuccess, fetchedCells);
			}
			yield return null;
		}

		private void ShowDialogOnFailedToFetch()
		{
			AlertDialog.OpenOk(this.popupParent, Text.Get("error.network_error_message", new object[0]), Text.Get("SakashoError.get_inventory_error", new object[0]), delegate
			{
				SceneSwitcher.SwitchScene(Scenes.Title, null, string.Empty);
			}, true, null, null, null, false);
		}

		/// <summary>
		/// Entries whose name and value do not convert to an inventory type are skipped for the
		/// inventory but still logged. A SoldierCapacity reward with InventoryType 108 also raises
		/// the user's purchased character capacity by its count. The claimed IDs are then passed to
		/// UpdateDirtyDao and the new-mail count is refreshed.
		/// </summary>
		private void AddItemsToInventory(List<UserPresentBoxEntry> entries)
		{
			foreach (UserPresentBoxEntry entry in entries)
			{
				InventoryItemType inventoryItemType = InventoryItemType.Convert(entry.ItemName, entry.ItemValue);
				if (inventoryItemType != null)
				{
					InventoryModel.AddEntry(inventoryItemType, entry.ItemValue, entry.ItemCount);
					if (inventoryItemType == InventoryItemType.SoldierCapacity && entry.InventoryType == 108u)
					{
						UserModel userModel = ModelFacade.Get<UserModel>();
						userModel.PurchasedCharacterCapacityCount += entry.ItemCount;
					}
				}
			}
			foreach (UserPresentBoxEntry entry in entries)
			{
				GetItemLog.SendOnPresentBox(entry.ItemName, entry.ItemValue, entry.ItemCount, entry.ItemType, entry.InventoryType);
			}
			List<int> checkedUpdatedIDList = entries.ConvertAll<int>((UserPresentBoxEntry entry) => (int)entry.ID);
			HeapManager.UpdateDirtyDao(false, checkedUpdatedIDList.ToArray(), true);
			this.presentBoxController.UpdateNewMailCount();
		}

		/// <summary>
		/// Passed to the inventory-record request as its success callback; it only stores the
		/// returned entries for FetchCells to apply.
		/// </summary>
		public void SakashoGetInventoryRecordsCallback(UserPresentBox userPresentBox)
		{
			this.fetchedInventoryEntries = userPresentBox.Entries<UserPresentBoxEntry>();
		}

		public void OpenNotificationDialog()
		{
			this.SetHasNewNotification(false);
			this.presentBoxController.OpenNotificationDialog();
		}

		/// <summary>
		/// Both page handlers do nothing at the ends, and DisplayMailboxPage clamps again in case
		/// the list shrank.
		/// </summary>
		public void OnClickNextPage()
		{
			if (this.currentDisplayPage < this.numDisplayPages)
			{
				this.currentDisplayPage++;
				this.DisplayMailboxPage(this.currentDisplayPage, this.MessageShowMode);
			}
		}

		public void OnClickPreviousPage()
		{
			if (this.currentDisplayPage > 1)
			{
				this.currentDisplayPage--;
				this.DisplayMailboxPage(this.currentDisplayPage, this.MessageShowMode);
			}
		}

		/// <summary>
		/// Enabled state is only written when it actually changes, so buttons already in the right
		/// state are left untouched.
		/// </summary>
		private void UpdatePageControls()
		{
			this.pageLabel.text = string.Format("{0}/{1}", this.currentDisplayPage, this.numDisplayPages);
			if (this.currentDisplayPage > 1)
			{
				if (!this.previousPageButton.isEnabled)
				{
					this.previousPageButton.isEnabled = true;
				}
			}
			else if (this.previousPageButton.isEnabled)
			{
				this.previousPageButton.isEnabled = false;
			}
			if (this.currentDisplayPage < this.numDisplayPages)
			{
				if (!this.nextPageButton.isEnabled)
				{
					this.nextPageButton.isEnabled = true;
				}
			}
			else if (this.nextPageButton.isEnabled)
			{
				this.nextPageButton.isEnabled = false;
			}
		}

		/// <summary>
		/// Toggles between the two modes and always restarts at page 1, since the other list may
		/// have fewer pages.
		/// </summary>
		public void OnChangeShowModePressed()
		{
			switch (this.MessageShowMode)
			{
			case PresentBoxView.EMessageShowMode.ReadOnly:
				this.MessageShowMode = PresentBoxView.EMessageShowMode.UnreadOnly;
				break;
			case PresentBoxView.EMessageShowMode.UnreadOnly:
				this.MessageShowMode = PresentBoxView.EMessageShowMode.ReadOnly;
				break;
			}
			this.DisplayMailboxPage(1, this.MessageShowMode);
		}

		/// <summary>
		/// Passes the cells of the current page only, so one press claims at most 20 mails.
		/// </summary>
		public void OnFetchAllPressed()
		{
			if (!this.isFetching)
			{
				base.StartCoroutine(this.FetchCells(this.cellList, new FetchCellCallback(this.onFetchAllFinished)));
			}
		}

		/// <summary>
		/// Only claimed cells that carry an Item go into the popup, and the 10-slot prefab is used
		/// for up to 10 of them, otherwise the 20-slot one. Input is guarded under this class's
		/// name until the hide animation ends. The page is redrawn once the popup opens, so claimed
		/// cells disappear behind it, and this dialog is shown again when the popup closes.
		/// </summary>
		private void onFetchAllFinished(bool success, List<MessageBoxCell> fetchedCells)
		{
			List<IItem> itemList = new List<IItem>();
			List<int> itemCountList = new List<int>();
			foreach (MessageBoxCell cell in fetchedCells)
			{
				if (cell.Item != null)
				{
					itemList.Add(cell.Item);
					itemCountList.Add((int)cell.MailData.UserPresentBoxEntry.ItemCount);
				}
			}
			string type = base.GetType().Name;
			TouchGuardManager.Guard(type);
			this.Hide(delegate
			{
				TouchGuardManager.Unguard(type);
				GameObject popupObject = UnityEngine.Object.Instantiate<GameObject>((itemList.Count <= 10) ? this.messagePopupGroup10Prefab : this.messagePopupGroup20Prefab);
				popupObject.transform.parent = this.popupParent;
				popupObject.transform.localScale = Vector3.one;
				popupObject.transform.localPosition = Vector3.zero;
				popupObject.transform.localRotation = Quaternion.identity;
				NGUITools.SetLayer(popupObject.gameObject, this.popupParent.gameObject.layer);
				MailMessageGroupPopup popup = popupObject.GetComponent<MailMessageGroupPopup>();
				popup.SetAnchor(this.anchor);
				popup.Initialize(itemList, itemCountList);
				popup.OnDialogOpened += delegate
				{
					this.DisplayMailboxPage(this.currentDisplayPage, this.MessageShowMode);
				};
				popup.OnDialogClosed += delegate
				{
					this.Show(null);
				};
				popup.LateOpen(null);
			});
		}

		/// <summary>
		/// Claims one mail through the same coroutine as fetch-all; taps during a running claim are
		/// ignored.
		/// </summary>
		public void FetchSingleMail(MessageBoxCell mailCell)
		{
			if (!this.isFetching)
			{
				base.StartCoroutine(this.FetchCells(new List<MessageBoxCell>
				{
					mailCell
				}, new FetchCellCallback(this.onFetchSingleFinished)));
			}
		}

		/// <summary>
		/// A popup appears only if the claim succeeded and the cell was actually claimed; a cell
		/// that was already received produces nothing here.
		/// </summary>
		private void onFetchSingleFinished(bool success, List<MessageBoxCell> fetchedCells)
		{
			if (success && fetchedCells.Count > 0)
			{
				this.DisplaySingleMail(fetchedCells[0], false, delegate
				{
					this.DisplayMailboxPage(this.currentDisplayPage, this.MessageShowMode);
				});
			}
		}

		/// <summary>
		/// Hides this dialog, then opens the single-mail popup, placing it under popupParent and on
		/// that parent's layer only when a parent is set. The optional onDialogOpened is attached
		/// directly and may be null; closing the popup shows this dialog again.
		/// </summary>
		public void DisplaySingleMail(MessageBoxCell mailCell, bool read, Action onDialogOpened = null)
		{
			string type = base.GetType().Name;
			TouchGuardManager.Guard(type);
			this.Hide(delegate
			{
				TouchGuardManager.Unguard(type);
				GameObject popupObject = UnityEngine.Object.Instantiate<GameObject>(this.messagePopupSingle);
				if (this.popupParent != null)
				{
					popupObject.transform.parent = this.popupParent;
					popupObject.transform.localScale = Vector3.one;
					popupObject.transform.localPosition = Vector3.zero;
					popupObject.transform.localRotation = Quaternion.identity;
					NGUITools.SetLayer(popupObject.gameObject, this.popupParent.gameObject.layer);
				}
				MailMessagePopup popup = popupObject.GetComponent<MailMessagePopup>();
				popup.SetAnchor(this.anchor);
				popup.Initialize(mailCell.MailData.UserPresentBoxEntry, read, mailCell.Item);
				popup.OnDialogOpened += onDialogOpened;
				popup.OnDialogClosed += delegate
				{
					this.Show(null);
				};
				popup.LateOpen(null);
			});
		}

		/// <summary>
		/// Stops the per-frame invalidation started in PrepareOpenInternal. Stopping by name
		/// matches how it was started.
		/// </summary>
		protected override void OnOpen()
		{
			base.OnOpen();
			base.StopCoroutine("InvalidateSelf");
		}

		/// <summary>
		/// Invalidates the root rect and its children every frame while the open transition runs,
		/// so layout follows the animation.
		/// </summary>
		private IEnumerator InvalidateSelf()
		{
			while (true)
			{
				this.rootRect.Invalidate(true);
				yield return null;
			}
		}

		public void Show(Action onShowFinished = null)
		{
			base.StartCoroutine(CityUITools.PlayAnimation(base.GetComponent<Animation>(), this.showAnimationName, false, this.rootRect, onShowFinished));
		}

		/// <summary>
		/// Either plays the show animation in reverse or a separate hide animation, chosen by the
		/// serialized flag; the callback runs when CityUITools reports the animation finished.
		/// </summary>
		public void Hide(Action onHideFinished = null)
		{
			if (this.playBackwardsShowAnimationForHide)
			{
				base.StartCoroutine(CityUITools.PlayAnimation(base.GetComponent<Animation>(), this.showAnimationName, true, this.rootRect, onHideFinished));
			}
			else
			{
				base.StartCoroutine(CityUITools.PlayAnimation(base.GetComponent<Animation>(), this.hideAnimationName, false, this.rootRect, onHideFinished));
			}
		}

		/// <summary>
		/// UnreadOnly has value 0, which makes it the default of the backing field before any
		/// assignment.
		/// </summary>
		private enum EMessageShowMode
		{
			UnreadOnly,
			ReadOnly
		}
	}
}
