/*
 * Tells whether a deck is the one fighting in a live NPC battle session, which means a session
 * exists, has not expired, has a battle under way and uses that deck.
 */
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Model.NPCWarField;

namespace Landetix.GameComponent.NPCWarField.Helper {
	public class NPCAttackingDeckChecker {

		public static bool IsAttackingNow(byte deckId) {
			var sessionModel = new UserNPCWarFieldSessionModelBuilder().Build();
			if (!sessionModel.HasSession) {
				return false;
			}
			if (sessionModel.IsExpired) {
				return false;
			}
			if (sessionModel.BattleStatus == UserNPCWarFieldSessionDataEntry.BattleStatusType.NoneOrDone) {
				return false;
			}
			if (sessionModel.BattleDeckID != deckId) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rebuilds the session model once per ID, so the result lists the input IDs that pass, in
		/// input order and with duplicates kept.
		/// </summary>
		public static List<byte> FindAttackingDeckIDs(List<byte> deckIDs) {
			List<byte> attackingDeckIDs = new List<byte>();
			foreach (var deckID in deckIDs) {
				if (IsAttackingNow(deckID)) {
					attackingDeckIDs.Add(deckID);
				}
			}
			return attackingDeckIDs;
		}
	}
}
