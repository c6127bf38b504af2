/*
 * Base for squad actions. Each one wraps a SquadActionInfo and exposes its owner, target squads
 * and damage entries. Subclasses override ActionCoroutine, which ends at once here, and use the
 * helpers to wait for targets, to collect defeated enemies that carry chibi-character loot, and to
 * show the actor's trait log.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	public class SquadActionBase
	{
		#region --Fields--
		protected SquadActionInfo squadActionInfo = null;
		#endregion

		#region --Constractors--

		public SquadActionBase(SquadActionInfo squadActionInfo)
		{
			this.squadActionInfo = squadActionInfo;
		}

		#endregion

		#region --IEnumerator methods--

		public virtual IEnumerator ActionCoroutine()
		{
			yield break;
		}
		#endregion

		public Landetix.Model.Battle.IBattleChara GetOwnerChara()
		{
			return squadActionInfo.OwnerChara;
		}
		public BattleSquad GetOwnerSquad()
		{
			return squadActionInfo.OwnerSquad;
		}

		public List<BattleSquad> GetTargetSquads()
		{
			return squadActionInfo.TargetSquads;
		}

		public List<BattleDamageInfo> GetBattleDamageInfos()
		{
			return squadActionInfo.DamageInfoList;
		}

		/// <summary>
		/// True when no target squad is still attacking; an empty target list also gives true.
		/// </summary>
		public bool IsTargetsMovementCompleted()
		{
			var result = squadActionInfo.TargetSquads.Find(n => { return n.IsAttacking(); });
			return result == null;
		}

		/// <summary>
		/// Keeps only entries where a non-friend squad died. Each one is looked up as a side B
		/// chara by squad index and kept if its drops include at least one ChibiChara loot entry.
		/// Results are added once per damage entry, so a squad listed twice is added twice.
		/// </summary>
		public List<Landetix.Model.Battle.IBattleChara> GetCaptureCharaList()
		{
			var damageInfoList = GetBattleDamageInfos().FindAll(dInfo =>
				{
					return dInfo.TargetSquad != null
						&& !dInfo.TargetSquad.IsFriend
						&& dInfo.IsDeath;
				});

			List<Landetix.Model.Battle.IBattleChara> captureCharaList = new List<Landetix.Model.Battle.IBattleChara>();
			foreach (var dInfo in damageInfoList)
			{
				var ifChara = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetCharaIF(
					dInfo.TargetSquad.SquadIndex, Landetix.Model.Battle.Side.B);

				if (ifChara == null)
				{
					continue;
				}

				var lootDataList = ifChara.GetDropItemData().FindAll(lootData =>
					{
						return lootData.lootType == Landetix.Dao.MasterData.LootMasterEntry.LootType.ChibiChara;
					});
				if (lootDataList.Count > 0)
				{
					captureCharaList.Add(ifChara);
				}
			}

			return captureCharaList;
		}

		protected void ShowTraitLogOfActor()
		{
			// Does nothing when no trait parameters were triggered by the actor.
			if (squadActionInfo.TriggeredBattleParametersByActor.Count > 0)
			{
				var logParam = Model.Battle.TraitLogParameter.BuildParam(
					squadActionInfo.OwnerChara, squadActionInfo.TriggeredBattleParametersByActor);

				BattleHUD hud = BattleSceneSingletonBase<BattleHUD>.Instance;
				hud.ShowTraitLogAndEffect(logParam);
			}
		}
	}
}
