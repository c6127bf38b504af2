/*
 * Issues a pass-phrase request through the transaction manager and returns the wait object; the
 * result reaches the given callback.
 */
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.TransactionObject;

namespace Landetix.GameComponent.Other {
	public class PassPhraseTransaction {
		public static IWaitObject GetPassPhrase(SakashoPassPhraseCallback callback) {
			var request = new SakashoPassPhrase(callback);
			return TransactionManager.EnqueueAndExec(request);
		}
	}
}
