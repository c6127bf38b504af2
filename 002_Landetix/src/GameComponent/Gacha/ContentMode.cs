namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// Which appearance list the gacha's character list shows; the values index the title keys.
	/// </summary>
	public enum ContentMode
	{
		Normal,
		Assurance,
	}
}
