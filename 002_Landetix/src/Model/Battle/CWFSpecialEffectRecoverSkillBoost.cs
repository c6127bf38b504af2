/*
 * An effect whose Value1 is read as a percentage multiplier for recovery skill cool time: 80 gives
 * 0.8, and a null master entry gives 1.0.
 */
using Landetix.Dao.MasterData;
using Landetix.Library;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// CWF特殊効果.
	/// 回復スキルのクールタイムを補正する
	/// </summary>
	public class CWFSpecialEffectRecoverSkillBoost : CWFSpecialEffectBase {
		public CWFSpecialEffectRecoverSkillBoost(ChallengeWarFieldSpecialEffectMasterEntry masterEntry) : base(masterEntry) {
			
		}
		
		public float RecoverSkillCoeff {
			get {
				if(masterEntry == null) {
					return 1.0f;
				}
				return (float)(masterEntry.Value1) / 100f;
			}
		}
	}
}
