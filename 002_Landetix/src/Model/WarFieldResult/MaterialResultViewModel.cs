/*
 * Holds material sale figures for the result screen: the amount before, the increase and the
 * multiplied increase, clamped so any total stays at most 99999999.
 */
using System;

namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// 遺品の売却リザルトのビューモデル
	/// </summary>
	public class MaterialResultViewModel
	{
		public MaterialResultViewModel (uint before, uint deltaIncreased, float multiply)
		{
			Before = before;
			DeltaIncreased = deltaIncreased;
			// The multiplied increase is floored before clamping, so 7 with multiplier 1.5 gives
			// 10.
			DeltaIncreasedMultiplied = (uint)UnityEngine.Mathf.FloorToInt (deltaIncreased * multiply);
			Multiply = multiply;
			
			// Before is clamped first because the next two lines subtract it. With Before at
			// 99999990 and an increase of 20, DeltaIncreased becomes 9.
			Before = Math.Min (Before, 99999999);
			DeltaIncreased = Math.Min (Before + DeltaIncreased, 99999999) - Before;
			DeltaIncreasedMultiplied = Math.Min (Before + DeltaIncreasedMultiplied, 99999999) - Before;
		}
		
		public uint Before {
			get;
			protected set;
		}
		
		public uint DeltaIncreased {
			get;
			protected set;
		}
		
		public uint DeltaIncreasedMultiplied {
			get;
			protected set;
		}
		
		public float Multiply {
			get;
			protected set;
		}
	}
}
