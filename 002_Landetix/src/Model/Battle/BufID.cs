namespace Landetix.Model.Battle
{
	/// <summary>
	/// Explicit int IDs; keep them stable.
	/// </summary>
	public enum BufID : int
	{
		giveDamageUp     = 1,
		takeDamageDown   = 2,
		// No buff: the ailment icons' and the status logs' placeholders.
		none             = 0,
		InvalidID        = -1,
	}
}
