using Landetix.Dao.MasterData;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// キャラクタータイプによる回復の情報を記録するクラス
	/// </summary>
	public class CharacterTypeCureInfo
	{

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CharacterTypeCureInfo()
		{
			// Zero in CureEffectID means no cure has been recorded yet this turn; AddCure relies
			// on it.
			CureEffectID = 0;
			CureAmount = 0;
            AbnormalStateToleranceEffectID = 0;
		}

		/// <summary>
		/// 記録したこのターンの回復を起こした回復効果ID
		/// </summary>
		public uint CureEffectID { get; private set; }

		/// <summary>
		/// 記録したこのターンの回復量
		/// </summary>
		public int CureAmount { get; private set; }

        /// <summary>
        /// 記録した異常状態耐性を変化させた効果ID
        /// </summary>
        public uint AbnormalStateToleranceEffectID { get; private set; }

		/// <summary>
		/// キャラクター行動終了時にクリア
		/// </summary>
		public void Clear()
		{
			CureEffectID = 0;
			CureAmount = 0;
            AbnormalStateToleranceEffectID = 0;
		}

		/// <summary>
		/// 回復を記録
		/// </summary>
		/// <param name="effectID"></param>
		/// <param name="cureAmount"></param>
		public void AddCure(uint effectID, int cureAmount)
		{
			// Only the first effect of the turn is kept as the cause, while amounts from later
			// effects still add up. Example: cures of 30 by effect 7 then 20 by effect 9 leave ID
			// 7 and amount 50.
			if (CureEffectID == 0)
			{
				CureEffectID = effectID;
			}

			CureAmount += cureAmount;
		}

        /// <summary>
        /// 異常状態耐性の変化を記録
        /// </summary>
        /// <param name="effectID"></param>
        public void AddAbnormalStateTolerance(uint effectID)
        {
            // Unlike cures, a later tolerance change overwrites the earlier effect ID.
            AbnormalStateToleranceEffectID = effectID;
        }
	}
}
