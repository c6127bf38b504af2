/*
 * Pairs a skill-gauge rate with its weight. GaugeRate is fixed once constructed, WeightedProb
 * stays settable, and Clone copies both values into a new instance.
 */
namespace Landetix.Model.Battle
{
	public class WeightedSkillGaugeRate
	{
		public WeightedSkillGaugeRate(uint _GaugeRate, uint _WeightedProb)
		{
			GaugeRate = _GaugeRate;
			WeightedProb = _WeightedProb;
		}

		/// <summary>
		/// スキルゲージ上昇率
		/// </summary>
		public uint GaugeRate { get; private set; }

		/// <summary>
		/// スキルゲージ上昇率の確率
		/// </summary>
		public uint WeightedProb { get; set; }

		/// <summary>
		/// シャローコピー
		/// </summary>
		/// <returns></returns>
		public WeightedSkillGaugeRate Clone()
		{
			WeightedSkillGaugeRate rate = new WeightedSkillGaugeRate(GaugeRate, WeightedProb);
			return rate;
		}
	}
}
