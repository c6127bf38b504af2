/*
 * Base for components that hold the status displays of the characters on one side and keep them in
 * step with battle events. Subclasses supply the list of statuses, the side, and lookups from a
 * squad or a character to its status. ConnectEvents subscribes the handlers to the scene's
 * BattleEventHandler, and DisconnectEvents must later remove the same handlers. Each handler looks
 * up the status of the affected squad or character and returns quietly when this manager does not
 * own it, so every manager can receive every event. Turn, icon and particle commands are applied
 * to each status that GetAllStatusBase returns.
 */
using UnityEngine;
using System.Collections.Generic;

using Landetix.Model.Battle;


namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// キャラクタの状態表示を管理する。
	/// </summary>
	public abstract class BattleCharaStatusManagerBase : GameBehaviour
	{
		/// <summary>
		/// Called fresh by every bulk method below, so the subclass's current list is used each
		/// time.
		/// </summary>
		public abstract List<BattleCharaStatusBase> GetAllStatusBase();
		/// <summary>
		/// Expected to return null for a squad this manager does not show; every squad-based
		/// handler relies on that to ignore other sides' events.
		/// </summary>
		protected abstract BattleCharaStatusBase GetCharaStatusBaseFromSquad(BattleSquad squad);
		/// <summary>
		/// Same rule as the squad lookup, used for events that name a character rather than a
		/// squad, such as rear-row damage.
		/// </summary>
		protected abstract BattleCharaStatusBase GetCharaStatusBaseFromPosChara(IBattleChara chara);
		public abstract Side GetSide();

		/// <summary>
		/// １ターン前処理
		/// </summary>
		public virtual void PreProcessOneTurn()
		{
			List<BattleCharaStatusBase> allStatus = GetAllStatusBase();

			foreach (BattleCharaStatusBase status in allStatus)
			{
				status.PreProcessOneTurn();
			}
		}

		/// <summary>
		/// パーティクル等の終了処理
		/// </summary>
		public virtual void PostProcessOneTurn()
		{
			List<BattleCharaStatusBase> allStatus = GetAllStatusBase();

			foreach (BattleCharaStatusBase status in allStatus)
			{
				status.PostProcessOneTurn();
			}
		}

		/// <summary>
		/// 異常とBufアイコンのOpenCloseを行う
		/// </summary>
		/// <param name="isOpen"></param>
		public virtual void SetAbnormalAndBufIconsOpenClose(bool isOpen)
		{
			List<BattleCharaStatusBase> allStatus = GetAllStatusBase();

			foreach (BattleCharaStatusBase status in allStatus)
			{
				status.IsOpenAbnormalAndBufIcons = isOpen;
			}
		}

		/// <summary>
		/// パーティクルの再生を一時停止
		/// </summary>
		public virtual void SuspendParticles()
		{
			List<BattleCharaStatusBase> allStatus = GetAllStatusBase();
			foreach (BattleCharaStatusBase status in allStatus)
			{
				status.SuspendParticles();
			}
		}

		/// <summary>
		/// パーティクルの再生を再開
		/// </summary>
		public virtual void ResumeParticles()
		{
			List<BattleCharaStatusBase> allStatus = GetAllStatusBase();
			foreach (BattleCharaStatusBase status in allStatus)
			{
				status.ResumeParticles();
			}
		}

		/// <summary>
		/// Default no-op; the dispatcher calls this only on Side B managers.
		/// </summary>
		public virtual void UpdateTargetMark(int currentFrindPos)
		{
			// 有効でないグリッドの場合は何もしない（A側）
		}

		public virtual void SetEnableTargetMark(bool isEnable)
		{
			// 有効でないグリッドの場合は何もしない（A側）
		}

		/// <summary>
		/// HP定数値の予想を表示する
		/// </summary>
		/// <param name="maxHpChange"></param>
		/// <param name="ignoreBattleChara"></param>
		public void UpdateHpStatus(int maxHpChange, IBattleChara ignoreBattleChara = null)
		{
			// 変化が無い場合は何もしない
			if (maxHpChange == 0) { return; }

			List<BattleCharaStatusBase> allStatus = GetAllStatusBase();
			// With no chara given, ignoreCharaId is -1, so only a status whose chara reports id -1
			// would be skipped.
			int ignoreCharaId = (ignoreBattleChara != null) ? ignoreBattleChara.GetId() : -1;
			foreach (BattleCharaStatusBase status in allStatus)
			{
				// GetBattleChara() is called on every status, so each status must have a chara
				// here.
				if (ignoreCharaId == status.GetBattleChara().GetId()) { continue; }
				// The same change is applied to every remaining status in this manager, not only
				// to one character.
				status.UpdateHpStatus(maxHpChange);
			}
		}

		/// <summary>
		/// HP定数値の予想を表示する
		/// </summary>
		/// <param name="damageInfo"></param>
		private void UpdateHpStatus(BattleDamageInfo damageInfo)
		{
			// 死亡時以外HP定数予測ステータスは出さない
			if (damageInfo.IsDeath && 0 < damageInfo.MaxHpDec)
			{
				// Turns the decrease into a negative change, e.g. MaxHpDec 30 gives -30, then
				// calls the int overload with no ignored chara.
				int maxHpChange = -(int)(damageInfo.MaxHpDec);
				UpdateHpStatus(maxHpChange);
			}
		}

		/// <summary>
		/// Default false; the dispatcher ORs this across all managers.
		/// </summary>
		public virtual bool IsThereAnyDeadAnimation
		{
			get { return false; }
		}


		/// <summary>
		/// 各種イベントリスナを設定する
		/// </summary>
		protected void ConnectEvents()
		{
			// Each += here needs a matching -= in DisconnectEvents; otherwise the singleton keeps
			// calling this component after it is gone.
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadTakenDamageListener += OnTakeDamage;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadCompletelyDestroyedListener += OnSquadDestroyed;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventTakenDamageRearListener += OnTakeDamageRear;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadInvokeNormalAttackListener += OnSquadInvokeNormalAttack;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadInvokeSkillListener += OnSquadInvokeSkill;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadFinishSkillListener += OnSquadFinishSkill;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadTargettedListener += OnSquadTargetted;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadUntargettedListener += OnSquadUnTargetted;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadTakenSkillAuraListener += OnSquadTakenSkillAura;
		}

		/// <summary>
		/// 各種イベントリスナを解除する
		/// </summary>
		protected void DisconnectEvents()
		{
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadTakenDamageListener -= OnTakeDamage;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadCompletelyDestroyedListener -= OnSquadDestroyed;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventTakenDamageRearListener -= OnTakeDamageRear;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadInvokeNormalAttackListener -= OnSquadInvokeNormalAttack;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadInvokeSkillListener -= OnSquadInvokeSkill;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadFinishSkillListener -= OnSquadFinishSkill;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadTargettedListener -= OnSquadTargetted;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadUntargettedListener -= OnSquadUnTargetted;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadTakenSkillAuraListener -= OnSquadTakenSkillAura;
		}

		/// <summary>
		/// 対象に選出されていた
		/// </summary>
		protected virtual void OnSquadTargetted(BattleSquad victim, BattleSquad instigator)
		{
			// Null means the victim is not shown by this manager, so the event is ignored.
			BattleCharaStatusBase charaStatus = GetCharaStatusBaseFromSquad(victim);
			if (charaStatus == null)
			{
				return;
			}

			charaStatus.OnSquadTargeted(instigator);
		}

		/// <summary>
		/// 対象に選出されなくなった
		/// </summary>
		protected virtual void OnSquadUnTargetted(BattleSquad victim, BattleSquad instigator)
		{
			BattleCharaStatusBase charaStatus = GetCharaStatusBaseFromSquad(victim);
			if (charaStatus == null)
			{
				return;
			}

			charaStatus.OnSquadUnTargetted(instigator);
		}

		/// <summary>
		/// ダメージを受けた時の処理
		/// </summary>
		protected virtual void OnTakeDamage(BattleSquad victim, BattleDamageInfo damageInfo, int count)
		{
			BattleCharaStatusBase charaStatus = GetCharaStatusBaseFromSquad(victim);
			if (charaStatus == null)
			{
				return;
			}

			// The status updates first; the maximum HP forecast for the whole manager follows and
			// only fires on death.
			charaStatus.OnTakeDamage(damageInfo);

			// 死亡時は定数による最大HP変化を予想として表示
			UpdateHpStatus(damageInfo);
		}

		/// <summary>
		/// 後列キャラがダメージを受けた時の処理
		/// </summary>
		protected virtual void OnTakeDamageRear(IBattleChara chara, BattleDamageInfo damageInfo)
		{
			// Rear-row damage is found by character, not by squad.
			BattleCharaStatusBase charaStatus = GetCharaStatusBaseFromPosChara(chara);
			if (charaStatus == null)
			{
				return;
			}

			charaStatus.OnTakeDamage(damageInfo);
			// Unlike front damage, the status log is played here, with null passed as the second
			// argument.
			BattleSquadDamageDirection.PlayStatusLog(chara, null, damageInfo);

			// 死亡時は定数による最大HP変化を予想として表示
			UpdateHpStatus(damageInfo);
		}

		/// <summary>
		/// Squadが壊滅状態になった時の処理
		/// </summary>
		/// <param name="destroyedSquad"></param>
		protected virtual void OnSquadDestroyed(BattleSquad destroyedSquad)
		{
			BattleCharaStatusBase charaStatus = GetCharaStatusBaseFromSquad(destroyedSquad);
			if (charaStatus == null)
			{
				return;
			}

			charaStatus.OnSquadDestroyed();
		}

		/// <summary>
		/// Squadが通常攻撃を発動した時の処理
		/// </summary>
		protected virtual void OnSquadInvokeNormalAttack(SquadActionInfo squadActionInfo, int times)
		{
			// Routed by the acting squad (OwnerSquad), not by its target.
			BattleCharaStatusBase charaStatus = GetCharaStatusBaseFromSquad(squadActionInfo.OwnerSquad);
			if (charaStatus == null)
			{
				return;
			}

			charaStatus.OnSquadInvokeNormalAttack(squadActionInfo, times);
		}

		/// <summary>
		/// Squadでスキルが発動を開始した時の処理
		/// </summary>
		protected virtual void OnSquadInvokeSkill(SquadActionInfo squadActionInfo)
		{
			BattleCharaStatusBase charaStatus = GetCharaStatusBaseFromSquad(squadActionInfo.OwnerSquad);
			if (charaStatus == null)
			{
				return;
			}
 
			charaStatus.OnSquadInvokeSkill(squadActionInfo);
		}

		/// <summary>
		/// Squadでスキルの発動が完了した時の処理
		/// </summary>
		protected virtual void OnSquadFinishSkill(SquadActionInfo squadActionInfo)
		{
			BattleCharaStatusBase charaStatus = GetCharaStatusBaseFromSquad(squadActionInfo.OwnerSquad);
			if (charaStatus == null)
			{
				return;
			}

			charaStatus.OnSquadFinishSkill(squadActionInfo);
		}

		/// <summary>
		/// Squadがスキルオーラを状態を取得した時の処理
		/// </summary>
		protected virtual void OnSquadTakenSkillAura(BattleSquad squad)
		{
			BattleCharaStatusBase charaStatus = GetCharaStatusBaseFromSquad(squad);
			if (charaStatus == null)
			{
				return;
			}

			charaStatus.OnSquadTakenSkillAura();
		}
	}
}
