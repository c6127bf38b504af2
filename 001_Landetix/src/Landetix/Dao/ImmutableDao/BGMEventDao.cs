/*
 * Defines a read-only collection over BGMEventDaoEntry and the entry type itself, whose scene,
 * bank, event, period type and open and close values can be set only from inside the class.
 */
using System.Collections;

namespace Landetix.Dao.ImmutableDao {
	public class BGMEventDao : TeldaRel.Transaction.ImmutableDaoBase<BGMEventDaoEntry> {
		public BGMEventDao(IList list) : base(list) {}
		public BGMEventDao(IDictionary dict) : base(dict) {}
	}

	public class BGMEventDaoEntry : TeldaRel.Transaction.DaoEntry {

		public BGMEventDaoEntry() {}
		public BGMEventDaoEntry(IDictionary dict) : base(dict) {}

		public string SceneName {
			get;
			private set;
		}

		public string BankName {
			get;
			private set;
		}

		public string EventName {
			get;
			private set;
		}

		public int PeriodType {
			get;
			private set;
		}

		public long OpenedAt {
			get;
			private set;
		}

		public long ClosedAt {
			get;
			private set;
		}

		/// <summary>
		/// Concatenates every property into one brace-delimited line; a null string property adds
		/// nothing to the text rather than throwing.
		/// </summary>
		public override string ToString ()
		{
			return "{ SceneName:" + SceneName + 
				" BankName:" + BankName + 
					" EventName:" + EventName + 
					" PeriodType:" + PeriodType + 
					" OpenedAt:" + OpenedAt + 
					" ClosedAt:" + ClosedAt +
				" }";
		}
	}
}
