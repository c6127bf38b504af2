/*
 * An effect whose Value1 is read as a percentage multiplier for the skill gauge recast: 120 gives
 * 1.2, and a null master entry gives 1.0.
 */
using Landetix.Dao.MasterData;
using Landetix.Library;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// CWF特殊効果.
	/// 熟練度ゲージリキャストをX%補正する
	/// </summary>
	public class CWFSpecialEffectSkillGaugeBoost : CWFSpecialEffectBase {
		public CWFSpecialEffectSkillGaugeBoost(ChallengeWarFieldSpecialEffectMasterEntry masterEntry) : base(masterEntry) {
			
		}
		
		public float SkillGaugeCoeff {
			get {
				if(masterEntry == null) {
					return 1.0f;
				}
				return (float)(masterEntry.Value1) / 100f;
			}
		}
	}
}
