using System.Collections.Generic;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Checks texts the player wrote (by field name) against the server's word list. A text that
	/// must be corrected ends the transaction with ErrorValidationCorrectionRequired in ErrorObj
	/// and calls onRefused.
	/// </summary>
	public class SakashoValidate : SakashoTransactionObject
	{
		private Dictionary<string, string> texts;
		private SakashoValidateCallback onValid;
		private SakashoValidateSwallowCallback onRefused;

		public SakashoValidate(Dictionary<string, string> texts, SakashoValidateCallback onValid, SakashoValidateSwallowCallback onRefused)
		{
			this.texts = texts;
			this.onValid = onValid;
			this.onRefused = onRefused;
		}

		protected override void SendSakashoRequest()
		{
			SakashoValidation.Validate(texts, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void OnSuccess()
		{
			if (onValid != null)
			{
				onValid();
			}
		}

		protected override void OnSwallow()
		{
			if (onRefused != null)
			{
				onRefused();
			}
		}

		/// <summary> A refusal that no swallow dialog took still reaches onRefused. </summary>
		protected override void OnError()
		{
			if (ErrorObj != null && ErrorObj.ErrorId == SakashoErrorId.ErrorValidationCorrectionRequired)
			{
				OnSwallow();
			}
		}
	}
}
