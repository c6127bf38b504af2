/*
 * The effect created for BelongingToStatusBoost entries. It holds only its master entry, and the
 * reviser caches it in its own list.
 */
using Landetix.Dao.MasterData;
using Landetix.Library;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// CWF特殊効果.
	/// 手駒の帰属によるステータス補正
	/// </summary>
	public class CWFSpecialEffectStatusBoostByBenlongTo : CWFSpecialEffectStatusBoostBase {
		public CWFSpecialEffectStatusBoostByBenlongTo(ChallengeWarFieldSpecialEffectMasterEntry masterEntry) : base(masterEntry) {	
		}
	}
}
