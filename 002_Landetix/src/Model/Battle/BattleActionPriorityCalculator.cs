/*
 * Computes the ordering key for an action. Outside player-versus-player battles the key packs
 * invoke timing, side and slot into decimal digits. In player-versus-player battles it is invoke
 * timing × 18,000,000 plus (wis + 15 × luck), with that second part capped. A character with the
 * first-attack feature can win a roll that multiplies the second part by 1000.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Battle
{
	public class BattleActionPriorityCalculator
	{
		private const int PvpAttackOrderLuckMultiplier = 15;
		private const int SpecialFeatureFirstAttackMultiplier = 1000;
		private const int WisMax = 3000;
		private const int LuckMax = 1000;
		private const int MaxParamPriorityPvp = 18000000;
		
		private bool IsAnotherPlayerBattleType;
		private BattleRandom Rand;
		private uint SpecialFeatureFirstAttackProb;
		
		public BattleActionPriorityCalculator(bool IsAnotherPlayerBattleType, BattleRandom Rand, uint SpecialFeatureFirstAttackProb)
		{
			this.IsAnotherPlayerBattleType = IsAnotherPlayerBattleType;
			this.Rand = Rand;
			this.SpecialFeatureFirstAttackProb = SpecialFeatureFirstAttackProb;
		}
		
		public int CalcPriority(int invokeTiming
			, bool isFirstAttackingSide
			, int deployIndex
			, BattleChara actChara
			)
		{
			if (IsAnotherPlayerBattleType) {
				return GetPvpActionOrderParam(actChara, invokeTiming);
			} else {
				return GetDefaultActionOrderParam(invokeTiming, isFirstAttackingSide, deployIndex);
			}
		}
		
		private int GetDefaultActionOrderParam(int invokeTiming, bool isFirstAttackingSide, int deployIndex)
		{
			// Example: timing 2, the first attacking side and slot 0 give 200 + 10 + 9 = 219.
			// Lower slots give larger values.
			return invokeTiming * 100 + (isFirstAttackingSide ? 1 : 0) * 10 + (9- deployIndex);
		}

		private int GetPvpActionOrderParam(BattleChara actChara, int invokeTiming)
		{
			int wis = actChara.GetWis(null, null);
			int luck = actChara.GetLuck();
			
			int priorityOfParam = GetPvpActionOrderParamBaseWithSpecialFeature(actChara);
			// The cap keeps the parameter part no larger than one timing step. A won first-attack
			// roll can push it past the cap: 20,000 × 1000 is cut to 18,000,000, while 6000 × 1000
			// stays as it is.
			if (priorityOfParam > MaxParamPriorityPvp) {
				global::Debug.LogError(string.Format("in calcutating Pvp attack order priority, paramer[{0}] (Wis:{1}, Luck:{2}) is out of range expected max[{3}] (WisMax:{4}, LuckMax:{5})", priorityOfParam, wis, luck, MaxParamPriorityPvp, WisMax, LuckMax));
				priorityOfParam = MaxParamPriorityPvp;
			}
			
			return invokeTiming * MaxParamPriorityPvp + priorityOfParam;
		}
		
		// 特殊特性なしver
		public static int GetPvpActionOrderParamBase(BattleChara actChara)
		{
			int wis = actChara.GetWis(null, null);
			int luck = actChara.GetLuck();
			
			int priorityOfParam = wis + (luck * PvpAttackOrderLuckMultiplier);
			
			return priorityOfParam;
		}
		
		// GetPvpActionOrderParamBaseに特殊特性コードをくっつけただけ
		private int GetPvpActionOrderParamBaseWithSpecialFeature(BattleChara actChara)
		{
			int priorityOfParam = GetPvpActionOrderParamBase(actChara);
			
			if (actChara.IsValidSpecialFeature(SpecialFeatureType.FirstAttack)) {
				// SpecialFeatureFirstAttackProb is compared against a roll from the range 0 to
				// 100, so it acts as a percent chance.
				int rand = Rand.Range(0, 100);
				if (rand < SpecialFeatureFirstAttackProb) {
					global::Debug.Log(string.Format("{0}:{1} won SpecialFeature [{2}] Lottery. Prob [{3}], Rand [{4}]", actChara.GetCharaId(), actChara.GetName(), SpecialFeatureType.FirstAttack, SpecialFeatureFirstAttackProb, rand));
					priorityOfParam *= SpecialFeatureFirstAttackMultiplier;
				}
			}
			
			return priorityOfParam;
		}
	}
}
