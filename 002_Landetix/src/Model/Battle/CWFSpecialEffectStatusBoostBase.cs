/*
 * A shared base for status-boost effects that adds nothing to CWFSpecialEffectBase beyond passing
 * the master entry on.
 */
using Landetix.Dao.MasterData;
using Landetix.Library;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// CWF特殊効果基底クラス.
	/// ステータス補正の基底クラス
	/// </summary>
	public class CWFSpecialEffectStatusBoostBase : CWFSpecialEffectBase {
		public CWFSpecialEffectStatusBoostBase(ChallengeWarFieldSpecialEffectMasterEntry masterEntry) : base(masterEntry) {			
		}
	}
}
