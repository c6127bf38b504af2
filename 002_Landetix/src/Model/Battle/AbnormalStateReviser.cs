/*
 * Tracks which abnormal states a battle character holds and turns them into battle effects: action
 * and skill blocking, a damage-taken multiplier, poison HP loss, and cure rolls. Each held state
 * maps to an AbnormalStateInfo whose counters drive the rolls, and Sleep uses a subclass that also
 * counts hits. GetStateModel builds master-data models on first use and caches them per instance.
 * These models supply the special action shown when a state blocks and the per-turn recovery rate
 * table. Every roll draws from the BattleRandom the caller passes in, so the order of calls
 * decides which roll gets which number.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Character.Trait;
using Landetix.Model.Character;

namespace Landetix.Model.Battle
{
	/// 異常状態.
	public class AbnormalStateInfo
	{
		public AbnormalStateInfo () {}
		/// <summary>
		/// Turns the state has been held. UpdateCure uses it as the recovery table index before
		/// incrementing it, so the first cure check reads entry 0.
		/// </summary>
		public uint currentTurn;

		/// <summary>
		/// Runs when a state that is already held is added again. It restarts the counters instead
		/// of stacking a second entry, and subclasses clear their own fields in OnReset.
		/// </summary>
		public void Reset()
		{
			currentTurn = 0;
			OnReset ();
		}
		
		protected virtual void OnReset () {}
	}
	
	/// 睡眠.
	public class AbnormalStateInfoSleep : AbnormalStateInfo
	{
		public AbnormalStateInfoSleep () {}
		/// <summary>
		/// Hits taken while asleep. CheckCuredAbnormalStateOnDamage indexes
		/// sleepBreakProbByDamageHit with it and then increments it.
		/// </summary>
		public int damagedCountWhileSleep;
		
		protected override void OnReset ()
		{
			damagedCountWhileSleep = 0;
		}
	}
	
	/// <summary>
	/// 異常状態への補正を行う.
	/// </summary>
	public class AbnormalStateReviser
	{
		const float WeakTakeDamageCoeff			= 1.5f;
		const float PoisonDamageCoeff 			= 0.1f;
		const int 	PalalysisDisableActionProb	= 70;
		/// <summary>
		/// Percent chance that a damage hit wakes the character, indexed by hits already taken
		/// while asleep: 50 for the first hit, 75 for the second, 100 for the third. Any later
		/// index breaks sleep without a roll.
		/// </summary>
		static readonly int[] sleepBreakProbByDamageHit = new int[] { 50, 75, 100 };
		/// <summary>
		/// IsDisableActionByAbnormalState checks these in this order, so Panic's special action
		/// wins when several are held.
		/// </summary>
		static readonly AbnormalStateID[] disabledActionStates = new AbnormalStateID[] { AbnormalStateID.Panic, AbnormalStateID.Palalysis, AbnormalStateID.Sleep };
		/// <summary>
		/// GetStateModel fills this on first use and never removes entries, so a model that built
		/// successfully is kept for the life of the reviser.
		/// </summary>
		Dictionary<AbnormalStateID, AbnormalStateModel> abnormalStateMasterCacheDict = new Dictionary<AbnormalStateID, AbnormalStateModel>();
		/// <summary>
		/// Held states. Every DoseExistAbnormalState check only tests whether a key is present.
		/// </summary>
		Dictionary<AbnormalStateID, AbnormalStateInfo> 	abnormalStateInfos			  = new Dictionary<AbnormalStateID, AbnormalStateInfo>();
		
		/// <summary>
		/// 被ダメージ回数ごとの睡眠解除確率.
		/// </summary>
		public int[] SleepBreakProbByDamageHit 
		{ 
			get { 
				return AbnormalStateReviser.sleepBreakProbByDamageHit; 
			} 
		}
		
		/// <summary>
		/// 行動不能な異常状態.
		/// </summary>
		public AbnormalStateID[] DisableActionStates 
		{ 
			get { 
				return AbnormalStateReviser.disabledActionStates; 
			} 
		}
		
		public AbnormalStateReviser () {}
		
		/// <summary>
		/// 異常状態の種類に応じた状態情報を生成する
		/// </summary>
		/// <returns>
		/// 状態情報
		/// </returns>
		private AbnormalStateInfo CreateStateInfo(AbnormalStateID stateID)
		{
			AbnormalStateInfo info = null;
			// Sleep needs the subclass because CheckCuredAbnormalStateOnDamage casts to
			// AbnormalStateInfoSleep and skips the wake check when the cast yields null.
			if(stateID == AbnormalStateID.Sleep) {
				info = new AbnormalStateInfoSleep();
			} else {
				info = new AbnormalStateInfo();
			}
			return info;
		}
		
		/// <summary>
		/// 異常状態を追加する
		/// </summary>
		public void AddAbnormalState (AbnormalStateID stateID)
		{
			// Dictionary.Add throws on a duplicate key, so re-adding a held state resets its
			// counters instead. For example, a poison at turn 3 starts over at turn 0.
			if (abnormalStateInfos.ContainsKey (stateID)) {
				AbnormalStateInfo info = abnormalStateInfos[stateID];
				info.Reset();
				return;
			}
			AbnormalStateInfo sleepInfo = CreateStateInfo(stateID);
			abnormalStateInfos.Add(stateID, sleepInfo);
		}
		
		/// <summary>
		/// 異常状態を解除する
		/// </summary>
		public void ClearAbnormalState (AbnormalStateID stateID)
		{
			if(abnormalStateInfos.ContainsKey(stateID)) {
				abnormalStateInfos.Remove(stateID);
			}
		}

		/// <summary>
		/// 指定した異常状態を保持しているかどうかを判定する
		/// </summary>
		public bool DoseExistAbnormalState (AbnormalStateID stateID)
		{
			if(abnormalStateInfos.ContainsKey(stateID)) {
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// 異常状態を一つでも保持しているかどうかを判定する
		/// </summary>
		public bool DoseExistAbnormalState ()
		{
			if(abnormalStateInfos.Count > 0) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// 現在保有している異常状態一覧を取得する
		/// </summary>
		public List<AbnormalStateID> GetCurrentAbnormalState ()
		{
			List<AbnormalStateID> abnormalStates = new List<AbnormalStateID>();
			// Walks the enum rather than the dictionary, so the list follows enum declaration
			// order, not the order the states were added.
			foreach (AbnormalStateID stateID in System.Enum.GetValues(typeof(AbnormalStateID))) {
				if(DoseExistAbnormalState(stateID)) {
					abnormalStates.Add(stateID);
				}
			}
			return abnormalStates;
		}
		
		/// <summary>
		/// 保持している異常状態を一括で解除する
		/// </summary>
		public void ClearAbnormalStateAll ()
		{
			abnormalStateInfos.Clear();
		}
		
		/// <summary>
		/// スキルを使用不能にする状態かを判定する
		/// </summary>
		/// <returns>
		/// スキル使用可能か. true: 使用不能、false: 使用可能
		/// </returns>
		public bool IsDisableSkillByAbnormalState (out BattleSpecialActionModel actionModel)
		{
			actionModel = null;
			if (DoseExistAbnormalState (AbnormalStateID.Seal)) {
				actionModel = GetSpecialActionModel (AbnormalStateID.Seal);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// 行動不能にする状態かを判定する
		/// </summary>
		/// <returns>
		/// 行動不能か. true: 不能、false: 可能
		/// </returns>
		public bool IsDisableActionByAbnormalState (out BattleSpecialActionModel actionModel, BattleRandom random)
		{
			actionModel = null;
			// Paralysis blocks only when random.Range(1, 101) returns 70 or less. A failed
			// paralysis roll falls through, so a held Sleep can still block. A random number is
			// drawn only when paralysis is held.
			foreach(AbnormalStateID state in DisableActionStates) {
				if (DoseExistAbnormalState (state)) {
					if (state == AbnormalStateID.Palalysis && random.Range (1, 101) > PalalysisDisableActionProb) {
						continue;
					}
					actionModel = GetSpecialActionModel (state);
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns null when the state is not held or its model cannot be built, so a caller may
		/// get true with a null action model.
		/// </summary>
		private BattleSpecialActionModel GetSpecialActionModel (AbnormalStateID stateID)
		{
			if (DoseExistAbnormalState (stateID)) {
				AbnormalStateModel model = GetStateModel (stateID);
				if (model == null) {
					return null;
				}
				return model.BattleSpecialActionModel;
			}
			return null;
		}
		
		/// <summary>
		/// 異常状態による被ダメージ補正値
		/// </summary>
		public float GetTakeDamageCoeff ()
		{
			if (DoseExistAbnormalState (AbnormalStateID.Weak)) {
				return AbnormalStateReviser.WeakTakeDamageCoeff;
			}
			return 1.0f;
		}
		
		/// <summary>
		/// 有効な行動不能異常を保持しているかどうかを判定する
		/// </summary>
		public bool IsThereAnyValidDisableActionAbnormalState ()
		{
			foreach(AbnormalStateID state in DisableActionStates) {
				if (DoseExistAbnormalState (state)) {
					return true;
				}
			}
			return false;
		}
				
		/// <summary>
		/// ダメージによる異常状態回復のチェックを行う
		/// </summary>
		/// <returns>
		/// 回復した異常状態の一覧
		/// </returns>
		public List<AbnormalStateID> CheckCuredAbnormalStateOnDamage (BattleRandom random)
		{
			List<AbnormalStateID> result = new List<AbnormalStateID>();
			AbnormalStateID checkTarget = AbnormalStateID.Sleep;
			if (DoseExistAbnormalState (checkTarget)) {
				AbnormalStateInfoSleep info = abnormalStateInfos[checkTarget] as AbnormalStateInfoSleep;
				if (info != null) {
					bool isDoSleepBreak = false;
					// 設定外の値の場合はリカバー
					if(SleepBreakProbByDamageHit.Length <= info.damagedCountWhileSleep) {
						isDoSleepBreak =true;
					} else {
						// Example: on the second hit while asleep the index is 1, so a roll of 75
						// or less wakes the character.
						int prob = SleepBreakProbByDamageHit[info.damagedCountWhileSleep];
						int value = random.Range(1, 101);
						if(value <= prob) {
							isDoSleepBreak = true;
						}
					}
					// タイミングダメージによる異常状態回復
					if(isDoSleepBreak) {
						ClearAbnormalState(checkTarget);
						result.Add(checkTarget);
					}
					// リカバー確認が終わったので、被ダメージ回数加算
					info.damagedCountWhileSleep++;
				}
			}
			return result;
		}
		
		/// <summary>
		/// 毒状態のHP補正を反映したHPを返す
		/// </summary>
		/// <param name="currentHp">
		/// <see cref="System.Int32"/>
		/// </param>
		/// <param name="maxHp">
		/// <see cref="System.Int32"/>
		/// </param>
		/// <returns>
		/// <see cref="System.Int32"/>
		/// </returns>
		public int UpdateHp (int currentHp, int maxHp)
		{
			if (DoseExistAbnormalState (AbnormalStateID.Poision)) {
				// Loss is 10% of max HP, truncated: maxHp 250 costs 25 and maxHp 9 costs 0. The
				// result is not clamped, so it can go below zero.
				int damage = (int)(maxHp * AbnormalStateReviser.PoisonDamageCoeff);
				return (currentHp - damage);
			}
			return currentHp;
		}

		/// <summary>
		/// Rolls a cure once per call for each held state and advances each state's turn counter
		/// whether or not it cured. Cured states are removed only after the loop, because removing
		/// keys while enumerating Keys would make the enumerator throw.
		/// </summary>
		public List<AbnormalStateID> UpdateCure (BattleChara ownerBattleChara, BattleRandom random)
		{
			List<AbnormalStateID> result = new List<AbnormalStateID>();
			
			foreach(AbnormalStateID abnormalStateID in abnormalStateInfos.Keys) {
				AbnormalStateInfo info = abnormalStateInfos[abnormalStateID];
				
				// 異常状態回復の抵抗値取得.
				uint resistValue = ownerBattleChara.GetResistsValue (abnormalStateID);
	
				// リカバー.
				if (LotAbnormalStateCure(abnormalStateID, info.currentTurn, resistValue, random)) {
					result.Add(abnormalStateID);
				}
	
				// ターン加算.
				info.currentTurn++;
			}
			
			foreach(AbnormalStateID recoveredState in result) {
				ClearAbnormalState(recoveredState);
			}
			
			return result;
		}

		/// A = 異常状態回復方法の回復率 * (1 + 抵抗値の解除率 / 100)	※抵抗値の解除率は(55など小数)で指定されているため、Masterから読む場合は、/100して代入する
		/// B = 【 0 <= A <= 100] の値を乱数で発生させる
		private bool LotAbnormalStateCure (AbnormalStateID stateID, uint currentTurn, uint resistValue, BattleRandom random)
		{
			// Example: recovery rate 40 and resist value 50 give 40 * 1.5 = 60, so a roll of 60 or
			// less cures. The cast back to uint truncates any fraction.
			uint recoverProb   = GetRecoverProb (stateID, currentTurn);
			float recoverProbD = recoverProb * (1f + resistValue / 100f);
			uint value = (uint)recoverProbD;
			if (random.Range (1, 101) > value) {
				return false;
			}
			return true;
		}
		
		private AbnormalStateModel GetStateModel (AbnormalStateID abnormalStateID)
		{
			// Invalid IDs and failed builds log an error and return null. A failed build is not
			// cached, so the next call tries to build again.
			if (!AbnormalStateIDUtil.IsValidAbnormalStateID (abnormalStateID)) {
				global::Debug.LogError (string.Format ("abnormalstateID[{0}] is not defined", abnormalStateID));
				return null;
			}
			if(abnormalStateMasterCacheDict.ContainsKey(abnormalStateID)) {
				return abnormalStateMasterCacheDict[abnormalStateID];
			}
			AbnormalStateModel model = AbnormalStateModelBuilder.BuildByAbnormalStateID (abnormalStateID);
			if (model == null) {
				global::Debug.LogError (string.Format ("failed to build model of abnormalStateID[{0}]", abnormalStateID));
				return null;
			}
			abnormalStateMasterCacheDict.Add (abnormalStateID, model);
			return model;
		}

		private uint GetRecoverProb (
			AbnormalStateID abnormalStateID,
			uint turnCount
			)
		{
			AbnormalStateModel model = GetStateModel (abnormalStateID);
			if (model == null) {
				return 0;
			}

			if (model.GetRecoverRateTable.Length == 0) {
				return 0;
			}

			// Turns past the end of the table reuse its last entry: table {10, 30, 60} at turn 5
			// gives 60.
			uint index = turnCount;

			if (model.GetRecoverRateTable.Length <= index) {
				index = (uint)(model.GetRecoverRateTable.Length - 1);
			}

			return model.GetRecoverRateTable [index];
		}
	}
}
