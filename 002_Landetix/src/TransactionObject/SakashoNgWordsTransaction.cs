using System;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Checks texts the player wrote (by field name) for words the server does not allow.
	/// </summary>
	public static class SakashoNgWordsTransaction
	{
		/// <summary>
		/// Sends the check; onValid is called when the texts may be used, onNgWords when one holds
		/// a word to correct. The wait object is done after either.
		/// </summary>
		public static IWaitObject Validate(Dictionary<string, string> texts, Action onValid, Action onNgWords)
		{
			return TransactionManager.EnqueueAndExec(new SakashoValidate(texts,
				() => { if (onValid != null) onValid(); },
				() => { if (onNgWords != null) onNgWords(); }));
		}
	}
}
