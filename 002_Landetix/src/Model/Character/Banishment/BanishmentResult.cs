/*
 * Holds the outcome of a banishment: money before and after, plus item logs stored as hashtables.
 * ToString reports only the two money values.
 */
namespace Landetix.Model.Character.Banishment
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public class BanishmentResult
	{
		public int BeforeMoney;
		public int AfterMoney;

		public List<Hashtable>useItemLogs;

		public Hashtable getItemLog;

		public BanishmentResult()
		{
		}

		public override String ToString()
		{
			return String.Format("[BanishmentResult: BeforeMoney={0}, AfterMoney={1}]", this.BeforeMoney, this.AfterMoney);
		}
	}
}
