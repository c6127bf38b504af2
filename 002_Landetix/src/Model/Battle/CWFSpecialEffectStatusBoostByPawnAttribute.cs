/*
 * The effect created for AttributeStatusBoost entries. It holds only its master entry, which the
 * reviser collects into its attribute-boost cache.
 */
using Landetix.Dao.MasterData;
using Landetix.Library;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// CWF特殊効果.
	/// 手駒の属性によるステータス補正
	/// </summary>
	public class CWFSpecialEffectStatusBoostByPawnAttribute : CWFSpecialEffectStatusBoostBase {
		public CWFSpecialEffectStatusBoostByPawnAttribute(ChallengeWarFieldSpecialEffectMasterEntry masterEntry) : base(masterEntry) {	
		}
	}
}
