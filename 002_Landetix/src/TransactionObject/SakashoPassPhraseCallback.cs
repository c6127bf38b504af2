/*
 * Callback taking a code string and an int expireAt value.
 */
namespace Landetix.TransactionObject
{
	public delegate void SakashoPassPhraseCallback(string code, int expireAt);
}
