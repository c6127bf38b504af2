/*
 * Holds money figures for the result screen: the amount before, the increase, and the increase
 * after a multiplier. The two-argument constructor uses multiplier 1 and stores the values
 * unclamped. The three-argument constructor floors the multiplied increase, then clamps both
 * increases so that the amount before plus either increase is at most 99999999.
 */
using System;

namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// 銭の変化量のビューモデル
	/// </summary>
	public class MoneyResultViewModel
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="beforeMoney">変化前の銭の量</param>
		/// <param name="deltaMoneyIncreased">変化で増加した量</param>
		public MoneyResultViewModel (uint beforeMoney, uint deltaMoneyIncreased)
		{
			BeforeMoney = beforeMoney;
			DeltaMoneyIncreased = deltaMoneyIncreased;
			DeltaMoneyIncreasedMultiplied = deltaMoneyIncreased;
			// No clamping happens on this path, so values above 99999999 pass through unchanged.
			Multiply = 1;
		}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="before">変化前の銭の量</param>
		/// <param name="deltaIncreased">変化で増加した量</param>
		/// <param name="multiply">増加量に掛ける倍率</param>
		public MoneyResultViewModel (uint before, uint deltaIncreased, float multiply)
		{
			BeforeMoney = before;
			DeltaMoneyIncreased = deltaIncreased;
			// An increase of 150 with multiplier 1.5 gives 225, and with 1.33 it gives 199.5,
			// floored to 199.
			DeltaMoneyIncreasedMultiplied = (uint)UnityEngine.Mathf.FloorToInt (deltaIncreased * multiply);
			Multiply = multiply;
			
			// BeforeMoney is clamped first because the next lines subtract it. With 100000005
			// before and an increase of 10, the results are BeforeMoney 99999999 and
			// DeltaMoneyIncreased 0.
			BeforeMoney = Math.Min (BeforeMoney, 99999999);
			DeltaMoneyIncreased = Math.Min (BeforeMoney + DeltaMoneyIncreased, 99999999) - BeforeMoney;
			DeltaMoneyIncreasedMultiplied = Math.Min (BeforeMoney + DeltaMoneyIncreasedMultiplied, 99999999) - BeforeMoney;
		}
		
		/// プレイヤーの所持金を参照していないため MoneyModel には依存しない
		/// 現状ビューモデルでは Model には依存するとの判断
		/// はじめの Money
		public uint BeforeMoney {
			get;
			protected set;
		}
		
		/// リザルトで増加した銭
		public uint DeltaMoneyIncreased {
			get;
			protected set;
		}
		
		/// リザルトで増加した銭(倍率考慮済み)
		public uint DeltaMoneyIncreasedMultiplied {
			get;
			protected set;
		}
		
		/// 倍率
		public float Multiply {
			get;
			protected set;
		}
	}
}
