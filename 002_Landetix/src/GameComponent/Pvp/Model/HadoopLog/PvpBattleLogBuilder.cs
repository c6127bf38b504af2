/*
 * Flattens the outcome of a finished PvP battle into a single PvpBattleLog record. It combines the
 * event scheme data, user status and rating, the last opponent and the point rewards. List-valued
 * data becomes comma-joined strings, and absent lists become empty strings. PvpCommonLogData
 * collects the user's per-character columns. The same columns are reused by the top-screen log
 * builder.
 */
using System.Collections.Generic;

using Landetix.Events.Common.UserEventData;
using Landetix.Events.Common.UserEventResultData;
using Landetix.HadoopLogs;
using Landetix.Model.Item;

namespace Landetix.GameComponent.Pvp.Model.HadoopLog
{
	public class PvpBattleLogBuilder
	{
		public PvpBattleLogBuilder() 
		{ 
		}


		public Landetix.HadoopLogs.PvpBattleLog BuildLog(PvpUserEventSchemeDataModel userEventSchemeDataModel, PvpUserEventResultSchemeDataModel uUserEventResultSchemeDataModel, IPvpUser user, IPvpUserStatus userStatus, IPvpUserRating userRating, IPvpOpponent lastOpponent, IPvpPointReward pointReward, IPvpPointRangeReward pointRangeReward)
		{
			var pvpCommonLogData = new PvpCommonLogData(userEventSchemeDataModel, user.Unit);

			// lastOpponent must be a Unity Component whose GameObject carries an
			// IPvpOpponentUserRating; its Value is logged as the opponent's rating.
			var opponentUserRating = (lastOpponent as UnityEngine.Component).GetComponent(typeof(IPvpOpponentUserRating)) as IPvpOpponentUserRating;

			var targetTotalLife = lastOpponent.Unit.TotalMaxLife();
			var targetCharacterIDStrs = new List<string>();
			lastOpponent.Unit.Characters.ForEach(character =>
			{
				targetCharacterIDStrs.Add(character.CharacterID.ToString());
			});

			var remainingLifeOfOpponent = userEventSchemeDataModel.LastRemainingLifeOfOpponent;
			var remainingLifeOfPlayer = userEventSchemeDataModel.LastRemainingLifeOfPlayer;

			int recoverBattlePowerItemCount = 0;
			int recoverBattlePowerKillerItemCount = 0;
			// Consumed item counts are read from keys "1" and "3" and parsed from their ToString
			// text. A missing key or a null dictionary leaves the count at 0; for example, {"1":
			// 2} gives 2 and 0.
			if (userEventSchemeDataModel.ConsumedRecoverBattlePowerItemCount != null)
			{
				if (userEventSchemeDataModel.ConsumedRecoverBattlePowerItemCount.ContainsKey("1")) {
					recoverBattlePowerItemCount = int.Parse(userEventSchemeDataModel.ConsumedRecoverBattlePowerItemCount["1"].ToString());
				}
				if (userEventSchemeDataModel.ConsumedRecoverBattlePowerItemCount.ContainsKey("3")) {
					recoverBattlePowerKillerItemCount = int.Parse(userEventSchemeDataModel.ConsumedRecoverBattlePowerItemCount["3"].ToString());
				}
			}

			int battlePowerAfterConsumed = userEventSchemeDataModel.LastBattlePowerAfterConsumed;

			// Each score list is joined in order with commas, e.g. [3,1,2] becomes "3,1,2"; a null
			// list logs as an empty string, and the three blocks below follow the same pattern.
			string playerAttackOrderScoresStr = string.Empty;
			if (userEventSchemeDataModel.LastPlayerAttackOrderScores != null)
			{
				var attackOrderScoresStr = new List<string>();
				userEventSchemeDataModel.LastPlayerAttackOrderScores.ForEach(score =>
				{
					attackOrderScoresStr.Add(score.ToString());
				});
				playerAttackOrderScoresStr = string.Join(",", attackOrderScoresStr.ToArray());
			}

			string opponentAttackOrderScoresStr = string.Empty;
			if (userEventSchemeDataModel.LastOpponentAttackOrderScores != null)
			{
				var targetAttackOrderScoresStr = new List<string>();
				userEventSchemeDataModel.LastOpponentAttackOrderScores.ForEach(score =>
				{
					targetAttackOrderScoresStr.Add(score.ToString());
				});
				opponentAttackOrderScoresStr = string.Join(",", targetAttackOrderScoresStr.ToArray());
			}

			string playerSkillGaugesStr = string.Empty;
			if (userEventSchemeDataModel.LastPlayerSkillGauges != null)
			{
				var skillGaugesStr = new List<string>();
				userEventSchemeDataModel.LastPlayerSkillGauges.ForEach(gauge =>
				{
					skillGaugesStr.Add(gauge.ToString());
				});
				playerSkillGaugesStr = string.Join(",", skillGaugesStr.ToArray());
			}

			string opponentSkillGaugesStr = string.Empty;
			if (userEventSchemeDataModel.LastOpponentSkillGauges != null)
			{
				var targetSkillGaugesStr = new List<string>();
				userEventSchemeDataModel.LastOpponentSkillGauges.ForEach(gauge =>
				{
					targetSkillGaugesStr.Add(gauge.ToString());
				});
				opponentSkillGaugesStr = string.Join(",", targetSkillGaugesStr.ToArray());
			}
			
			int pointRewardGold = 0;
			int pointRewardMaterial = 0;
			var pointRewardOtherStrs = new List<string>();
			// pointReward is required to be non-null. Gold and Material amounts are summed, and
			// every other gift becomes a "type,element,amount" triple. Because the triples are
			// later joined with commas too, two other gifts yield six comma-separated fields.
			pointReward.Gifts.ForEach(gift =>
			{
				if(gift.ItemType == Landetix.Model.Inventory.InventoryItemType.Gold) pointRewardGold += (int)gift.Amount;
				else if(gift.ItemType == Landetix.Model.Inventory.InventoryItemType.Material) pointRewardMaterial += (int)gift.Amount;
				else {
					string otherStr = string.Format("{0},{1},{2}", gift.ItemType.GetHashCode().ToString(), gift.ElementID.ToString(), gift.Amount.ToString());
					pointRewardOtherStrs.Add(otherStr);
				}
			});

			int pointRangeRewardGold = 0;
			var pointRangeRewardCharacterStrs = new List<string>();
			// A null range reward logs 0 gold and an empty character list. Range gifts that are
			// neither gold nor characters are only warned about and do not appear in the log.
			if(pointRangeReward != null) {
				pointRangeReward.Gifts.ForEach(gift =>
				{
					if(gift.ItemType == Landetix.Model.Inventory.InventoryItemType.Gold) pointRangeRewardGold += (int)gift.Amount;
					else if(gift.ItemType == Landetix.Model.Inventory.InventoryItemType.Character) {
						pointRangeRewardCharacterStrs.Add(gift.ElementID.ToString());
					}
					else {
						Debug.LogWarning("Other point range reward: " + gift.ToString());
					}
				});
			}

			// A win is logged as 1 and anything else as 2. The opponent index is shifted to start
			// at 1. The opponent's available point and money are logged only on a win and as 0
			// otherwise. Skip Battle is logged as 1 or 0.
			var pvpBattleLog = new Landetix.HadoopLogs.PvpBattleLog(pvpCommonLogData.EventID, pvpCommonLogData.CharacterID, pvpCommonLogData.CharacterRarity, pvpCommonLogData.CharacterLevel,
			                                     pvpCommonLogData.CharacterWisdom, pvpCommonLogData.CharacterLuck, pvpCommonLogData.CharacterLife, pvpCommonLogData.InitialRating, 
			                                     userEventSchemeDataModel.DidPlayerWin ? 1 : 2, 
			                                     lastOpponent.Index + 1,
			                                     lastOpponent.UserID,
			                                     targetTotalLife,
			                                     remainingLifeOfOpponent,
			                                     remainingLifeOfPlayer,
			                                     userEventSchemeDataModel.LastConsumedBattlePower,
			                                     recoverBattlePowerItemCount,
			                                     recoverBattlePowerKillerItemCount,
			                                     battlePowerAfterConsumed,
			                                     userStatus.ConsecutiveWinCount,
			                                     userRating.LastValue,
			                                     userRating.Value,
			                                     opponentUserRating.Value,
			                                     userEventSchemeDataModel.LastOpponentInternalRatingAfterBattle,
			                                     userStatus.BattleCount,
			                                     playerAttackOrderScoresStr,
			                                     opponentAttackOrderScoresStr,
			                                     playerSkillGaugesStr,
			                                     opponentSkillGaugesStr,
			                                     userEventSchemeDataModel.DidPlayerWin ? lastOpponent.AvailablePoint : 0,
			                                     userEventSchemeDataModel.DidPlayerWin ? lastOpponent.AvailableMoney : 0,
			                                     pointRewardGold,
			                                     pointRewardMaterial,
			                                     string.Join(",", pointRewardOtherStrs.ToArray()),
			                                     pointRangeRewardGold,
			                                     string.Join(",", pointRangeRewardCharacterStrs.ToArray()),
			                                     string.Empty,
			                                     userEventSchemeDataModel.SkipBattle ? 1 : 0,
			                                     userEventSchemeDataModel.LastComboSkill
			                                     );
			return pvpBattleLog;
		}

	}

	/// <summary>
	/// Builds one string per attribute for the user's characters, in unit order. Each property
	/// re-joins its list with commas on every access; e.g. characters with IDs 10 and 20 give
	/// CharacterID "10,20". Wisdom uses EffectiveWis, while life uses MaxLife.
	/// </summary>
	public class PvpCommonLogData
	{
		public PvpCommonLogData(PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel, IPvpUnit userUnit)
		{
			EventID = pvpUserEventSchemeDataModel.EventID;
			InitialRating = pvpUserEventSchemeDataModel.InitialRating;

			totalLife = 0;
			characterIDStrs = new List<string>();
			characterLifeStrs = new List<string>();
			characterRarityStrs = new List<string>();
			characterLevelStrs = new List<string>();
			characterWisdomStrs = new List<string>();
			characterLuckStrs = new List<string>();
			userUnit.Characters.ForEach(character =>
			{
				totalLife += (int)character.MaxLife;
				characterIDStrs.Add(character.CharacterID.ToString());
				characterLifeStrs.Add(character.MaxLife.ToString());
				characterRarityStrs.Add(character.Rarity.ToString());
				characterLevelStrs.Add(character.Lv.ToString());
				characterWisdomStrs.Add(character.EffectiveWis.ToString());
				characterLuckStrs.Add(character.Luck.ToString());
			});
		}

		private int totalLife;
		private List<string> characterIDStrs;
		private List<string> characterLifeStrs;
		private List<string> characterRarityStrs;
		private List<string> characterLevelStrs;
		private List<string> characterWisdomStrs;
		private List<string> characterLuckStrs;

		public int EventID { get; private set; }
		public int InitialRating { get; private set; }
		public string CharacterID { get { return string.Join(",", characterIDStrs.ToArray()); } }
		public string CharacterRarity { get { return string.Join(",", characterRarityStrs.ToArray()); } }
		public string CharacterLevel { get { return string.Join(",", characterLevelStrs.ToArray()); } }
		public string CharacterWisdom { get { return string.Join(",", characterWisdomStrs.ToArray()); } }
		public string CharacterLuck { get { return string.Join(",", characterLuckStrs.ToArray()); } }
		public string CharacterLife { get { return string.Join(",", characterLifeStrs.ToArray()); } }
	}
}
