/// <summary>
/// One condition of a player search: the named value of the player's data lies between From and
/// To; a null bound leaves that side open.
/// </summary>
public class SakashoPlayerCriteria
{
	public string Name { get; private set; }

	public int? From { get; private set; }

	public int? To { get; private set; }

	public static SakashoPlayerCriteria NewCriteriaFromTo(string name, int? from, int? to)
	{
		return new SakashoPlayerCriteria { Name = name, From = from, To = to };
	}
}
