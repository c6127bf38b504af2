using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary> Tells the store the player's birth year and month, for its age limits on purchases. </summary>
	public class SakashoSetBirthday : SakashoTransactionObject
	{
		private int year;
		private int month;

		public SakashoSetBirthday(int year, int month)
		{
			this.year = year;
			this.month = month;
		}

		protected override void SendSakashoRequest()
		{
			SakashoPayment.SetBirthday(year, month, SakashoSuccessCallback, SakashoErrorCallback);
		}
	}
}
