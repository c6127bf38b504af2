namespace Landetix.Model.Character
{
	/// <summary>
	/// How a raw value maps to a parameter rank.
	/// </summary>
	public interface ICharacterParameterRankStrategy
	{
		CharacterParameterRankModel EnrankValue(uint value);
	}
}
