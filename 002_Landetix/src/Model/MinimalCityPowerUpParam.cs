namespace Landetix.Model
{
	/// <summary>
	/// A city's bonuses to one kind of arms, as fractions (0.05 for 5%): life, attack, defence and
	/// wisdom. The default is no bonus.
	/// </summary>
	public class MinimalCityPowerUpParam
	{
		public MinimalCityPowerUpParam()
		{
		}

		public MinimalCityPowerUpParam(float life, float atk, float def, float wis)
		{
			Life = life;
			Atk = atk;
			Def = def;
			Wis = wis;
		}

		public float Life { get; private set; }
		public float Atk { get; private set; }
		public float Def { get; private set; }
		public float Wis { get; private set; }

		public override string ToString()
		{
			return string.Format("[MinimalCityPowerUpParam: Life={0}, Atk={1}, Def={2}, Wis={3}]", Life, Atk, Def, Wis);
		}
	}
}
