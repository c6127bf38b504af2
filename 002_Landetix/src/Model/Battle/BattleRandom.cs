/*
 * Random source for battles built on System.Random. A negative seed gives an unseeded generator,
 * while any other seed repeats the same sequence.
 */
using System;

namespace Landetix.Model.Battle{
	public class BattleRandom
	{

		private System.Random rng;
		
		public BattleRandom (int seed)
		{
			if (seed < 0) {
				rng = new System.Random ();
			} else {
				rng = new System.Random (seed);
			}
		}
		
		public float value {
			get{
				float result = (float)this.rng.NextDouble ();
				return result;
			}
		}
		
		public float Range(float min, float max){
			if (min > max) {
				throw new ArgumentOutOfRangeException ("Error creating random value! min is greater than max.");
			}
			float result = ((float)rng.NextDouble () * (max - min)) + min;
			return result;
		}
		
		public int Range (int min, int max)
		{
			if (min > max) {
				throw new ArgumentOutOfRangeException ("Error creating random value! min is greater than max.");
			}
			// max is exclusive and min == max returns min, so Range(1, 4) yields 1, 2 or 3.
			int result = this.rng.Next (min, max);
			return result;
		}
	}
}
