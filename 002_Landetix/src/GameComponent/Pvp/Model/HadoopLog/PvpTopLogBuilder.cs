/*
 * Builds the PvP top-screen log record from the user's common character columns, the visit count
 * and the current opponent list. For each opponent it records the user ID and the IDs of
 * characters whose slot is disclosed. Only the first three opponents' disclosed lists get their
 * own columns; e.g. with two opponents the third column is empty.
 */
using System.Collections.Generic;

using Landetix.Events.Common.UserEventData;
using Landetix.HadoopLogs;

namespace Landetix.GameComponent.Pvp.Model.HadoopLog
{
	public class PvpTopLogBuilder
	{
		public PvpTopLogBuilder() 
		{ 
		}

		public Landetix.HadoopLogs.PvpTopLog BuildLog(PvpUserEventSchemeDataModel userEventSchemeDataModel, IPvpUser user, IPvpUserStatus userStatus, IPvpUserRating userRating, IPvpOpponentCollection opponentCollection)
		{
			var pvpCommonLogData = new PvpCommonLogData(userEventSchemeDataModel, user.Unit);


			var visitCount = userEventSchemeDataModel.VisitCount;
			var opponentUserIDStrs = new List<string>();
			var disclosedCharacterIDStrsList = new List<List<string>>();
			opponentCollection.Opponents.ForEach(opponent =>
			{
				var disclosedCharacterIDStrs = new List<string>();

				opponentUserIDStrs.Add(opponent.UserID.ToString());
				var disclosedSlots = opponent.DisclosedSlots;
				opponent.Unit.Characters.ForEach(character =>
				{
					// A character is logged only when its SlotID is among the opponent's disclosed
					// slots; an opponent with none disclosed contributes an empty list.
					if(disclosedSlots.Contains(character.SlotID)) {
						disclosedCharacterIDStrs.Add(character.CharacterID.ToString());
					}
				});

				disclosedCharacterIDStrsList.Add(disclosedCharacterIDStrs);
			});

			var pvpBattleLog = new Landetix.HadoopLogs.PvpTopLog(pvpCommonLogData.EventID, pvpCommonLogData.CharacterID, pvpCommonLogData.CharacterRarity, pvpCommonLogData.CharacterLevel,
			                                 pvpCommonLogData.CharacterWisdom, pvpCommonLogData.CharacterLuck, pvpCommonLogData.CharacterLife, pvpCommonLogData.InitialRating,
			                                 visitCount,
			                                 string.Join(",", opponentUserIDStrs.ToArray()),
			                                 disclosedCharacterIDStrsList.Count > 0 ? string.Join(",", disclosedCharacterIDStrsList[0].ToArray()) : string.Empty,
			                                 disclosedCharacterIDStrsList.Count > 1 ? string.Join(",", disclosedCharacterIDStrsList[1].ToArray()) : string.Empty,
			                                 disclosedCharacterIDStrsList.Count > 2 ? string.Join(",", disclosedCharacterIDStrsList[2].ToArray()) : string.Empty
			                                 );
			return pvpBattleLog;
		}
	}

}
