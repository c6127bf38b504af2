/*
 * Picks which killer trait applies against a given target and turns it into attack, defence and
 * wisdom percentages. The constructor copies the given killers. GetTargetKiller keeps the valid
 * ones whose belonging or job ID matches the target, chooses the one whose summed AtkUp, DefUp and
 * WisUp is highest, and caches it by the target's ID. The three coefficient methods share that
 * lookup and return 100 when no killer applies.
 */
using System.Collections.Generic;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// キラー補正計算担当クラス.
	/// </summary>
	public class KillerReviser
	{
		/// <summary>
		/// キラーのリスト.
		/// </summary>
		private List<TraitKiller> killers = new List<TraitKiller>();

		/// <summary>
		/// キャッシュされたキラー情報.
		/// Key: キャラクターID, 値: キラー
		/// </summary>
		private Dictionary<int, TraitKiller> killerCache = new Dictionary<int, TraitKiller>();

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="_killers">キラーのリスト.</param>
		public KillerReviser(List<TraitKiller> _killers)
		{
			// The list is copied, so later changes to the caller's list do not reach this
			// instance; a null argument throws when the foreach begins.
			killers.Clear();
			foreach (TraitKiller killer in _killers)
			{
				killers.Add(killer);
			}
		}

		/// <summary>
		/// 対象キャラクターに対して有効なキラー.
		/// </summary>
		/// <returns>対象のキラー.</returns>
		/// <param name="targetChara">対象キャラクター.</param>
		public TraitKiller GetTargetKiller(IBattleChara targetChara)
		{
			if (targetChara == null)
			{
				return null;
			}

			// キャッシュされていたらそのキラーを返す
			if (killerCache.ContainsKey(targetChara.GetId()))
			{
				return killerCache[targetChara.GetId()];
			}

			List<TraitKiller> enableKillers = new List<TraitKiller>();	// 対象キャラクターに有効なキラーリスト

			// 適用されるキラー検索
			foreach (TraitKiller killer in killers)
			{
				if (!killer.IsValid)
				{
					continue;
				}

				// Each killer checks one criterion, chosen by its target type; any other type
				// never matches.
				switch (killer._TargetType)
				{
				case TraitKiller.TargetType.BelongingTo:
					if (killer.TargetBelongingTo == targetChara.GetBelongingTo())
					{
						enableKillers.Add(killer);
					}
					break;
				case TraitKiller.TargetType.JobID:
					if (killer.TargetJobID == targetChara.GetJobID())
					{
						enableKillers.Add(killer);
					}
					break;
				default:
					break;
				}
			}

			// 複数ヒットしていた場合は最も補正値が高いキラーを返す
			TraitKiller bestKiller = null;
			// Starting at -1 lets any valid killer with a score of 0 or more win; on equal scores
			// the earliest killer in list order stays chosen.
			int bestScore = -1;
			foreach (TraitKiller killer in enableKillers)
			{
				int score = CalcScore(killer);
				if (score > bestScore)
				{
					bestKiller = killer;
					bestScore = score;
				}
			}

			// キャッシュする
			if (bestKiller != null)
			{
				// ContainsKey was checked above, so this Add never meets an existing key for the
				// same ID.
				killerCache.Add(targetChara.GetId(), bestKiller);
			}

			return bestKiller;
		}

		/// <summary>
		/// キラーと能力値補正のスコアを計算する。
		/// </summary>
		/// <returns>スコア。大きい方が優秀と判定される。有効なキラーで無い場合、-1。</returns>
		/// <param name="killer">キラー.</param>
		int CalcScore(TraitKiller killer)
		{
			if (!killer.IsValid)
			{
				return -1;
			}

			// The three bonuses are summed and truncated, so AtkUp 120, DefUp 100 and WisUp 100
			// score 320.
			return (int)(killer.AtkUp + killer.DefUp + killer.WisUp);
		}

		/// <summary>
		/// 攻撃力計算時のキラー補正計算.
		/// </summary>
		/// <returns>攻撃力補正パーセンテージ.</returns>
		/// <param name="defendingChara">backvalue登録対象キャラクター.</param>
		public int AtkCoeff(IBattleChara defendingChara)
		{
			TraitKiller killer = GetTargetKiller(defendingChara);

			if (killer == null || !killer.IsValid)
			{
				// 100 is the neutral percentage, leaving the stat unchanged when no valid killer
				// applies.
				return 100;
			}

			// The killer's value is truncated to an int percentage.
			return (int)killer.AtkUp;
		}

		/// <summary>
		/// 防御力計算時のキラー補正計算.
		/// </summary>
		/// <returns>防御力補正パーセンテージ.</returns>
		/// <param name="defendingChara">backvalue登録対象キャラクター.</param>
		public int DefCoeff(IBattleChara defendingChara)
		{
			TraitKiller killer = GetTargetKiller(defendingChara);

			if (killer == null || !killer.IsValid)
			{
				return 100;
			}

			return (int)killer.DefUp;
		}

		/// <summary>
		/// 知力計算時のキラー補正計算.
		/// </summary>
		/// <returns>知力補正パーセンテージ.</returns>
		/// <param name="defendingChara">backvalue登録対象キャラクター.</param>
		public int WisCoeff(IBattleChara defendingChara)
		{
			TraitKiller killer = GetTargetKiller(defendingChara);

			if (killer == null || !killer.IsValid)
			{
				return 100;
			}

			return (int)killer.WisUp;
		}
	}
}
