using System;

namespace Landetix.Model.Curve
{
	/// <summary>
	/// Growth along rate^exponent: early growth (exponent below 1) gains most in the low levels,
	/// late growth (above 1) in the high ones, and normal growth is a straight line.
	/// </summary>
	public class PowerModel : CurveBase
	{
		public static readonly PowerModel Early = new PowerModel(0.5f);
		public static readonly PowerModel Normal = new PowerModel(1f);
		public static readonly PowerModel Late = new PowerModel(2f);

		private readonly float exponent;

		public PowerModel(float exponent)
		{
			this.exponent = exponent;
		}

		protected override float GetRate(float rate)
		{
			return (float)Math.Pow(rate, exponent);
		}
	}
}
