/*
 * Holds a copied array of active special effects and derives the skill-gauge and recovery-skill
 * coefficients from it. Subsets by effect type are split out on first access and cached. This
 * depends on the effect array never changing, which copying it both in and out keeps true. Each
 * coefficient starts at 1, adds every matching effect's deviation from 1, and is floored at 0.
 */
using Landetix.Dao.MasterData;
using Landetix.Library;
using System;

namespace Landetix.Model.Battle {
	/// <summary>
	/// CWF特殊効果群に対した基礎パラメーターに対してどのような値を変化させるかを担当する.
	/// CWF類破棄時に一緒に破棄すること. 
	/// 加算されるで判定されない値には対象のメソッドを追加して処理を記述して対応
	/// </summary>
	public class CWFSpecialEffectReviser {
		private CWFSpecialEffectBase[] validEffectList;
		private CWFSpecialEffectStatusBoostByPawnAttribute[]     byAttrListCache;
		private CWFSpecialEffectStatusBoostByBenlongTo[] byBelongingToListCache;
		private CWFSpecialEffectSkillGaugeBoost[] skillGaugeBoostListCache;
		private CWFSpecialEffectRecoverSkillBoost[] recoverSkillBoostListCache;
		/// <summary>
		/// Initializes a new instance of the <see cref="Landetix.Model.Battle.CWFSpecialEffectReviser"/> class.
		/// </summary>
		/// <param name="validEffectList">valid CWF特殊効果エントリー</param>
		public CWFSpecialEffectReviser(CWFSpecialEffectBase[] validEffectList) {
			// A null or empty input leaves validEffectList null, and DoseExistAnyValidEffect then
			// reports false.
			if(validEffectList != null && validEffectList.Length >0 ) {
				this.validEffectList = (CWFSpecialEffectBase[])validEffectList.Clone();
			}
		}
		
		/// <summary>
		/// 有効リストプロパティ
		/// </summary>
		public CWFSpecialEffectBase[] ValidEffectList {
			get {
				if(this.validEffectList != null) {
					// Returns a copy, so callers cannot replace the entries the caches were built
					// from.
					return (CWFSpecialEffectBase[])this.validEffectList.Clone();
				}
				return null;
			}
		}
		
		/// <summary>
		/// 1個でも有効な補正が存在する可能性があるかどうかの判定
		/// </summary>
		public bool DoseExistAnyValidEffect {
			get {
				return this.validEffectList != null && this.validEffectList.Length > 0;
			}
		}
		
		/// <summary>
		/// 特殊補正から特定の効果Listを作成
		/// </summary>
		/// <param name="baseList">Base list.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		private T[] CreateListCache<T>(CWFSpecialEffectBase[] baseList) where T : CWFSpecialEffectBase {
			// Uses two passes, one to count and one to fill, which gives an array of exact size.
			// Entries that fail the is test are skipped, and a null entry always fails it.
			var resultLength = 0;
			
			foreach(var effect in baseList) {
				if(effect is T) {
					resultLength++;
				}
			}
			
			var result = new T[resultLength];
			var count = 0;
			foreach(var effect in baseList) {
				if(effect is T) {
					result[count] = effect as T;
					count++;
				}
			}
			
			return result;		
		}
		
		/// <summary>
		/// 手駒の属性による特殊補正を持っているList
		/// </summary>
		private CWFSpecialEffectStatusBoostByPawnAttribute[] byAttrList {
			get {
				// Built once when effects exist. With no effects the cache stays null and this
				// getter returns null, which is why the public methods check
				// DoseExistAnyValidEffect first.
				if(byAttrListCache == null && this.DoseExistAnyValidEffect) {
					byAttrListCache = this.CreateListCache<CWFSpecialEffectStatusBoostByPawnAttribute>(this.validEffectList);
				}
				return byAttrListCache;			
			}
		}
		
		/// <summary>
		/// 手駒の帰属による特殊補正を持っているList
		/// </summary>
		private CWFSpecialEffectStatusBoostByBenlongTo[] byBelongingToList {
			get {
				if(byBelongingToListCache == null && this.DoseExistAnyValidEffect) {
					byBelongingToListCache = this.CreateListCache<CWFSpecialEffectStatusBoostByBenlongTo>(this.validEffectList);
				}
				return byBelongingToListCache;			
			}
		}
		
		/// <summary>
		/// 熟練度ゲージリキャストの特殊補正を持っているList
		/// </summary>
		private CWFSpecialEffectSkillGaugeBoost[] skillGaugeBoostList {
			get {
				if(skillGaugeBoostListCache == null && this.DoseExistAnyValidEffect) {
					skillGaugeBoostListCache = this.CreateListCache<CWFSpecialEffectSkillGaugeBoost>(this.validEffectList);
				}
				return skillGaugeBoostListCache;			
			}
		}
		
		/// <summary>
		/// 回復魔法リキャストの特殊補正を持っているList
		/// </summary>
		private CWFSpecialEffectRecoverSkillBoost[] recoverSkillBoostList {
			get {
				if(recoverSkillBoostListCache == null && this.DoseExistAnyValidEffect) {
					recoverSkillBoostListCache = this.CreateListCache<CWFSpecialEffectRecoverSkillBoost>(this.validEffectList);
				}
				return recoverSkillBoostListCache;			
			}
		}		

		/// <summary>
		/// 熟練度ゲージリキャスト時間に関する補正を取得する。defaultは1f
		/// </summary>
		/// <returns> 熟練度ゲージリキャスト時間</returns>
		public float GetSkillGaugeCoeff() {
			if(this.DoseExistAnyValidEffect == false) { 
				return 1f; 
			}
			var result = 1f;
			// Deviations are added, not multiplied. Example: boosts of 0.8 and 0.9 give 1 - 0.2 -
			// 0.1 = 0.7, not 0.72.
			foreach(var effect in this.skillGaugeBoostList) {
				result += effect.SkillGaugeCoeff - 1f;
			}
			
			// Three boosts of 0.5 sum to -0.5, and this returns 0.
			result = Math.Max(result, 0f);
			
			return result;
		}
		
		/// <summary>
		/// 回復魔法リキャスト時間に関する補正を取得する. defaultは1f
		/// </summary>
		/// <returns> 回復魔法リキャスト時間</returns>
		public float GetRecoverSkillCoeff() {
			if(this.DoseExistAnyValidEffect == false) { 
				return 1f; 
			}
			
			var result = 1f;
			foreach(var effect in this.recoverSkillBoostList) {
				// Same additive rule as GetSkillGaugeCoeff: boosts of 1.2 and 0.9 give 1.1.
				result += effect.RecoverSkillCoeff - 1f;
			}
			
			result = Math.Max(result, 0f);
			
			return result;		
		}		
	}
}
