/*
 * Maps a battle-init-parameter key string to a BattleType through one fixed, ordered table, and
 * can list the table's keys in that same order. A key that is not in the table is logged as an
 * error and falls back to BattleType.Default.
 */
using System.Collections.Generic;
using Landetix.Library;

namespace Landetix.Model.Battle {
	/// <summary>
	/// バトルの種類分けに必要なユーティリティ
	/// </summary>
	public static class BattleTypeUtil {
		public const int Npc3ContinuousBattleBossIndex = 3;
		private class BattleTypeParam {
			public BattleTypeParam(string _initialKey, BattleType _battleType){
				this.key = _initialKey;
				this.battleType = _battleType;
			}
			public string key {get; private set;}
			public BattleType battleType {get; private set;}		
		}
		/// <summary>
		/// The order here is the order GetInitialKeyListPriorized returns. Both the Tutorial key
		/// and the WarField key map to BattleType.Default.
		/// </summary>
		private static BattleTypeParam[] battleTypeTablePriorized = {
			new BattleTypeParam("Tutorial.BattleInitParam",			BattleType.Default),
			new BattleTypeParam("WarField.BattleInitParam",			BattleType.Default),
			new BattleTypeParam("Pvp.BattleInitParam",				BattleType.Pvp),
			new BattleTypeParam("NPCWarField.BattleInitParam",		BattleType.NPCEvent),
			new BattleTypeParam("RankMatch.BattleInitParam",		BattleType.RankMatch),
		};

		public static BattleType InitialKey2BattleType(string initialKey) {
			// A linear scan using exact string equality, where the first match wins. For example,
			// "Pvp.BattleInitParam" returns BattleType.Pvp.
			foreach(var battleTypeParam in battleTypeTablePriorized) {
				if(battleTypeParam.key == initialKey) {
					return battleTypeParam.battleType;
				}
			}
			Debug.LogError(string.Format("battleInitParam initialKey [{0}] dose not exist in battleTypeTablePriorized", initialKey));
			return BattleType.Default;
		}

		/// <summary>
		/// Builds a new list on every call, so callers can change it without touching the table.
		/// </summary>
		public static List<string> GetInitialKeyListPriorized() {
			var initialKeys = new List<string>();
			foreach(var battleTypeParam in battleTypeTablePriorized) {
				initialKeys.Add(battleTypeParam.key);
			}
			return initialKeys;
		}
	}

}
