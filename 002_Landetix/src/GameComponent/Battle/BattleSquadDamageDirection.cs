using UnityEngine;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// What is shown when a squad is hit. The first troop hit of each hit raises the squad's damage
	/// event (the damage number and the status panel) and plays the hit's status changes; every
	/// troop hit is counted, which the attacker waits for.
	/// </summary>
	public static class BattleSquadDamageDirection
	{
		public static void EventPawnTakenDamage(BattleSquad squad, BattlePawn victim, BattleDamageInfo damageInfo, BattleSquad.SquadDamageInfo damage)
		{
			if (damage.Count == 0)
			{
				BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadTakenDamage(squad, damageInfo, squad.TimesThisGotDamageFromSquads);
				PlayStatusLog(squad.GetThisBattleChara(), squad, damageInfo);
			}
			++damage.Count;
		}

		/// <summary>
		/// Log lines, sounds and effects of the status changes of a hit on chara. The effects are
		/// shown on the squad; a rear chara (no squad) gets the log and sounds only.
		/// </summary>
		public static void PlayStatusLog(IBattleChara chara, BattleSquad squad, BattleDamageInfo damageInfo)
		{
			var logWindow = BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow;
			bool isDeath = damageInfo.IsDeath;
			Vector3 pos = squad != null ? squad.SpawnPointForGeneral.transform.position : Vector3.zero;

			foreach (var stateID in damageInfo.AddedAbnormalStates)
			{
				logWindow.ShowStatusLog(chara, AbnormalAndBufDirectionType.AbnormalStateAdd, stateID, BufID.none, 0, isDeath);
				BattleSoundUtil.PlayAbnormalStateAdd(stateID);
				if (squad != null) BattleSceneSingletonBase<BattleEffect>.Instance.EmitAbnormalEffect(stateID, pos, Quaternion.identity);
			}
			foreach (var stateID in damageInfo.ResistedAbnormalStates)
			{
				logWindow.ShowStatusLog(chara, AbnormalAndBufDirectionType.AbnomarlStateResist, stateID, BufID.none, 0, isDeath);
				BattleSoundUtil.PlayAbnormalStateResist();
				if (squad != null) BattleSceneSingletonBase<BattleEffect>.Instance.EmitAbnormalResistEffect(pos, Quaternion.identity);
			}
			// A cure of every state (the action's cure-all lists each value) is one line.
			var curedStates = damageInfo.CuredAbnormalStates.FindAll(AbnormalStateIDUtil.IsValidAbnormalStateID);
			if (curedStates.Count > AbnormalStateIDUtil.AbnormalStateIDMax - AbnormalStateIDUtil.AbnormalStateIDMin)
			{
				logWindow.ShowStatusLog(chara, AbnormalAndBufDirectionType.AbnomarlStateCureAll, AbnormalStateID.none, BufID.none, 0, isDeath);
			}
			else
			{
				foreach (var stateID in curedStates)
				{
					logWindow.ShowStatusLog(chara, AbnormalAndBufDirectionType.AbnomarlStateCure, stateID, BufID.none, 0, isDeath);
				}
			}
			foreach (var bufInfo in damageInfo.bufInfos)
			{
				logWindow.ShowStatusLog(chara, AbnormalAndBufDirectionType.BufAdd, AbnormalStateID.none, bufInfo.bufID, 0, isDeath);
				BattleSoundUtil.PlayBufAdd(bufInfo.bufID);
				if (squad != null) BattleSceneSingletonBase<BattleEffect>.Instance.EmitBufEffect(bufInfo.bufID, pos, Quaternion.identity);
			}
			foreach (var bufID in damageInfo.clearedBufs)
			{
				logWindow.ShowStatusLog(chara, AbnormalAndBufDirectionType.BufClear, AbnormalStateID.none, bufID, 0, isDeath);
			}

			// The character type effects of the attacker (dealt damage) and of chara (taken damage).
			IBattleChara attacker = damageInfo.FromSquad != null ? damageInfo.FromSquad.GetThisBattleChara() : null;
			foreach (var effectID in damageInfo.characterTypeEffectsAtk)
			{
				logWindow.ShowStatusLog(attacker, AbnormalAndBufDirectionType.CharacterTypeEffect, AbnormalStateID.none, BufID.none, effectID, isDeath);
			}
			foreach (var effectID in damageInfo.characterTypeEffectsDef)
			{
				logWindow.ShowStatusLog(chara, AbnormalAndBufDirectionType.CharacterTypeEffect, AbnormalStateID.none, BufID.none, effectID, isDeath);
			}
		}

		/// <summary>
		/// True when the hit adds, resists or cures an abnormal state, or adds or clears a buff.
		/// </summary>
		public static bool IsAnyAbnormalStateChangeOrBuf(BattleDamageInfo damageInfo)
		{
			return damageInfo.AddedAbnormalStates.Count > 0 || damageInfo.ResistedAbnormalStates.Count > 0
				|| damageInfo.CuredAbnormalStates.Count > 0 || damageInfo.bufInfos.Count > 0
				|| damageInfo.clearedBufs.Count > 0;
		}
	}
}
