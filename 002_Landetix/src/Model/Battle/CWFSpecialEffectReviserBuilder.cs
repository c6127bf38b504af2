/*
 * Builds a CWFSpecialEffectReviser either from effect IDs resolved through the master table in
 * HeapManager, or from master entries passed in directly. Both paths skip null entries and assert
 * on types not defined in SpecialEffectType. Both use two passes: count the usable entries, then
 * allocate an array of that size and create each effect through CreateEffect. When nothing usable
 * is found, the reviser gets null and reports no effects.
 */
using Landetix.Dao.MasterData;
using Landetix.Library;
using TeldaRel.Transaction;

namespace Landetix.Model.Battle {
	/// <summary>
	/// CWF特殊効果汎用りバイザーを生産する
	/// </summary>
	public static class CWFSpecialEffectReviserBuilder {

		/// <summary>
		/// IDの配列からCWF特殊効果のリバイザーを生産する
		/// </summary>
		/// <returns>
		/// The by identifier.
		/// </returns>
		/// <param name='validCWFSpecialEffectIdList'>
		/// Valid CWF special effect identifier list.
		/// </param>
		public static CWFSpecialEffectReviser BuildById(uint[] validCWFSpecialEffectIdList) {
			CWFSpecialEffectBase[] validEffectList = null;
			if(validCWFSpecialEffectIdList != null && validCWFSpecialEffectIdList.Length > 0) {
				// The master table is looked up by its type name. The as cast gives null instead
				// of throwing when the table is missing or has another type, and the else branch
				// below handles that case.
				var challengeWarFieldSpecialEffectMaster =
					HeapManager.Get(typeof(ChallengeWarFieldSpecialEffectMaster).ToString())
						as ChallengeWarFieldSpecialEffectMaster;
				if(challengeWarFieldSpecialEffectMaster != null) {
					var resultLength = 0;
					foreach(var id in validCWFSpecialEffectIdList) {
						// Missing IDs are logged and skipped, so the result can be shorter than
						// the ID list. A duplicate ID is counted again and creates a second
						// effect.
						var resultHolder = challengeWarFieldSpecialEffectMaster.GetEntry<ChallengeWarFieldSpecialEffectMasterEntry>(id);
						if(resultHolder == null) {
							Debug.LogError(string.Format("ChallengeWarFieldSpecialEffectMasterEntry (id : {0}) is not found", id));
							continue;
						}
						// The raw Type is cast to the enum and checked with Enum.IsDefined. An
						// undefined value goes to Assert.OnFailed and is left out of the count.
						if(System.Enum.IsDefined(typeof(SpecialEffectType), (SpecialEffectType)resultHolder.Type)) {
							resultLength++;
						}
						else {
							// debug　enumに存在しない値がスルーするのを見つけるためのバーグチェック
							Assert.OnFailed(string.Format(
								"ChallengeWarFieldSpecialEffect Type [{0}] is not defined",
								resultHolder.Type
							));
						}
					}
					
					if(resultLength > 0) {
						validEffectList = new CWFSpecialEffectBase[resultLength];
						var count = 0;
						foreach(var id in validCWFSpecialEffectIdList) {
							// The second pass repeats the lookup and both tests, so the number of
							// filled slots equals resultLength. The filters in the two passes must
							// stay identical.
							var resultHolder = challengeWarFieldSpecialEffectMaster.GetEntry<ChallengeWarFieldSpecialEffectMasterEntry>(id);
							if(resultHolder == null) {
								continue;
							}
							if(System.Enum.IsDefined(typeof(SpecialEffectType), (SpecialEffectType)resultHolder.Type)) {
								var createdEffect = CreateEffect(resultHolder);
								validEffectList[count] = createdEffect;
								count++;
							}
						}
					}
				}
				else {
					Debug.LogError("failed to HeapManager.Get(ChallengeWarFieldSpecialEffectMaster)");
				}
				
			}
			
			return new CWFSpecialEffectReviser(validEffectList);
		}
		
		/// <summary>
		/// 特殊効果マスターデータエントリーの配列からCWF特殊効果のリバイザーを生産する
		/// </summary>
		/// <returns>
		/// The by entry.
		/// </returns>
		/// <param name='validCWFSpecialEffectEntryList'>
		/// Valid CWF special effect entry list.
		/// </param>
		public static CWFSpecialEffectReviser BuildByEntry(ChallengeWarFieldSpecialEffectMasterEntry[] validCWFSpecialEffectEntryList) {
			CWFSpecialEffectBase[] validEffectList = null;
			if(validCWFSpecialEffectEntryList != null && validCWFSpecialEffectEntryList.Length > 0) {
				var resultLength = 0;
				foreach(var entry in validCWFSpecialEffectEntryList) {
					if(entry == null) {
						continue;
					}
					// Uses the same tests as the ID path, but with no table lookup. A null element
					// is skipped silently.
					if(System.Enum.IsDefined(typeof(SpecialEffectType), (SpecialEffectType)entry.Type)) {
						resultLength++;
					}
					else {
						// debug　enumに存在しない値が来た時
						Assert.OnFailed(string.Format(
							"ChallengeWarFieldSpecialEffect Type [{0}] is not defined",
							entry.Type
						));						
					}
				}

				if(resultLength > 0) {
					validEffectList = new CWFSpecialEffectBase[resultLength];
					var count = 0;
					foreach(var entry in validCWFSpecialEffectEntryList) {
						if(entry == null) {
							continue;
						}
						if(System.Enum.IsDefined(typeof(SpecialEffectType), (SpecialEffectType)entry.Type)) {
							var createdEffect = CreateEffect(entry);
							validEffectList[count] = createdEffect;
							count++;
						}
					}
				}
			}
			
			return new CWFSpecialEffectReviser(validEffectList);
		}



		/// <summary>
		/// マスターデータをもとにCWF特殊効果クラスを生成
		/// </summary>
		/// <returns>生成した CWF 特殊効果</returns>
		/// <param name='entry'>CWF特殊効果マスターデータ</param>
		private static CWFSpecialEffectBase CreateEffect(ChallengeWarFieldSpecialEffectMasterEntry entry) {
			// Maps each handled type to its effect class. A type that is defined but has no case
			// here triggers Assert.OnFailed and returns null.
			CWFSpecialEffectBase effect = null;
			var type = (SpecialEffectType)entry.Type;
			
			switch(type) {
				case SpecialEffectType.AttributeStatusBoost:
					effect = new CWFSpecialEffectStatusBoostByPawnAttribute(entry);
					break;
				case SpecialEffectType.BelongingToStatusBoost:
					effect = new CWFSpecialEffectStatusBoostByBenlongTo(entry);
					break;
				case SpecialEffectType.RecoverSkillBoost:
					effect = new CWFSpecialEffectRecoverSkillBoost(entry);
					break;
				case SpecialEffectType.SkillGaugeBoost:
					effect = new CWFSpecialEffectSkillGaugeBoost(entry);
					break;
				default:
					// debug　switch文でカバーしていないenumの値が来たとき
					Assert.OnFailed(string.Format(
						"ChallengeWarFieldSpecialEffect Type [{0}] is not handled",
						entry.Type
					));
					break;
			}
			return effect;			
		}
	}
}
