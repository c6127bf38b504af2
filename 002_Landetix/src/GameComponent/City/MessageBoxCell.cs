using System;
using UnityEngine;
using Landetix.Dao.MutableDao;
using Landetix.Model.Inventory;
using Landetix.Model.Mailbox;

namespace Landetix.GameComponent.City
{
	/// <summary>
	/// One gift of the present box list: the first line of its message, its age, and whether it
	/// has been claimed. A tap claims an unclaimed gift, or shows a claimed one again.
	/// </summary>
	public class MessageBoxCell : GameBehaviour
	{
		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UILabel dateLabel;

		[SerializeField]
		private GameObject receivedMark;

		private PresentBoxView presentBoxView;

		public MailboxModel MailData { get; private set; }

		/// <summary>The gift's item; null when its name and value match no item.</summary>
		public IItem Item { get; private set; }

		public void Initialize(PresentBoxView presentBoxView, MailboxModel mailData, OverlayEffectController overlayController)
		{
			this.presentBoxView = presentBoxView;
			this.MailData = mailData;
			UserPresentBoxEntry entry = mailData.UserPresentBoxEntry;
			// Currencies have a fixed element ID; for items the gift's value is the element ID.
			InventoryItemType itemType = InventoryItemType.Convert(entry.ItemName, entry.ItemValue, entry.ItemType);
			this.Item = InventoryDataModel.GetItemData(itemType, InventoryItemType.ConvertToElementID(entry.ItemName, entry.ItemValue, entry.ItemType));
			int titleEnd = entry.Message.IndexOf('\n');
			this.titleLabel.text = titleEnd > 0 ? entry.Message.Substring(0, titleEnd) : entry.Message;
			// CreatedAt is in seconds, UnixTime in milliseconds, as in MailMessagePopup.
			this.dateLabel.text = CityUITools.FormattedMailTimeReceived(TimeSpan.FromMilliseconds(DateUtil.UnixTime() - (entry.CreatedAt * 1000L)));
			this.SetReceivedStyle(entry.IsReceived);
		}

		public void SetReceivedStyle(bool received)
		{
			this.receivedMark.SetActive(received);
		}

		public void OnClick()
		{
			if (this.MailData.UserPresentBoxEntry.IsReceived)
			{
				this.presentBoxView.DisplaySingleMail(this, true);
			}
			else
			{
				this.presentBoxView.FetchSingleMail(this);
			}
		}
	}
}
