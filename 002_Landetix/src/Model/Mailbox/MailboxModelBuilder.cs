using System.Collections.Generic;
using Landetix.Dao.MutableDao;

namespace Landetix.Model.Mailbox
{
	/// <summary>
	/// Builds the mailbox from the present box in the heap, in its order; no present box gives an
	/// empty mailbox.
	/// </summary>
	public class MailboxModelBuilder
	{
		public List<MailboxModel> BuildReceived()
		{
			return Build(true);
		}

		public List<MailboxModel> BuildUnreceived()
		{
			return Build(false);
		}

		private List<MailboxModel> Build(bool received)
		{
			List<MailboxModel> models = new List<MailboxModel>();
			UserPresentBox presentBox = DaoFacade.GetDao<UserPresentBox>();
			if (presentBox == null) {
				return models;
			}
			foreach (UserPresentBoxEntry entry in presentBox.ToList()) {
				if (entry.IsReceived == received) {
					models.Add(new MailboxModel(entry));
				}
			}
			return models;
		}
	}
}
