using Landetix.Dao.MutableDao;

namespace Landetix.Model.Mailbox
{
	/// <summary>
	/// One present in the player's mailbox, a row of the present box kept in the heap.
	/// </summary>
	public class MailboxModel
	{
		private readonly UserPresentBoxEntry entry;

		public MailboxModel(UserPresentBoxEntry entry)
		{
			this.entry = entry;
		}

		/// <summary> The present box row itself, which the present box view receives and copies. </summary>
		public UserPresentBoxEntry UserPresentBoxEntry { get { return entry; } }

		public bool Received { get { return entry.IsReceived; } }

		public long CreatedAt { get { return entry.CreatedAt; } }
	}
}
