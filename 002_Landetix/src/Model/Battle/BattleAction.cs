/*
 * Records what one character's action did in battle: the actor, the skill or special action behind
 * it, and one ActionDamageInfo per hit target. Action creators build an instance, call
 * CreateDamageInfo for each hit and fill in the returned object with damage, abnormal-state, buff
 * and trait records. Trait parameters triggered by the actor and skill gauge gained by the actor
 * stay on the action, while receiver-side ones go on each damage info. Trait parameters are
 * deduplicated with a HashSet, and a List keeps the order in which each was first added. Inside a
 * damage info, adding a state or buff removes it from the opposing list, so each ID sits in only
 * one outcome.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
	public class BattleAction
	{
		/// <summary>
		/// Set only through the constructor; there is no public setter, so the owner is fixed for
		/// the action's lifetime.
		/// </summary>
		private IBattleChara ownerChara;
		private BattleActiveSkillModel skillInfo;
		private BattleSpecialActionModel specialActionModel;
		/// <summary>
		/// Gets one entry per CreateDamageInfo call, so the same target can appear several times,
		/// for example once per hit of a continuous attack.
		/// </summary>
		private List<ActionDamageInfo> damageInfos = new List<ActionDamageInfo> ();

		/// <summary>
		/// Used only as a membership test so that triggeredBattleParametersByActor holds each
		/// parameter once, in first-added order.
		/// </summary>
		private HashSet<TraitBattleParameter> paramSetOfActor=new HashSet<TraitBattleParameter>();
		private List<TraitBattleParameter> triggeredBattleParametersByActor=new List<TraitBattleParameter> ();

		public BattleAction( IBattleChara actionOwner )
		{
			SetOwnerInfo (actionOwner);
		}

		/// <summary>
		/// Starts at 0 and is increased with += by TraitAddSkillGaugeForAttacker, so it is the
		/// total gauge the actor's traits added during this action.
		/// </summary>
		private int traitAddedSkillGauge;
		public int TraitAddedSkillGauge {
			get {
				return traitAddedSkillGauge;
			}
			set {
				traitAddedSkillGauge = value;
			}
		}
		/// <summary>
		/// Returns the stored list itself, so changes a caller makes to it show up on the action.
		/// </summary>
		public List<TraitBattleParameter> TriggeredBattleParametersByActor {
			get {
				return triggeredBattleParametersByActor;
			}
		}

		private void SetOwnerInfo( IBattleChara ownerChara)
		{
			this.ownerChara = ownerChara;
		}

		public void SetSkillInfo( BattleActiveSkillModel skillInfo )
		{
			this.skillInfo = skillInfo;
		}

		public void SetSpecialActionModel( BattleSpecialActionModel specialActionModel )
		{
			this.specialActionModel = specialActionModel;
		}

		/// <summary>
		/// The new info is registered before it is returned, so anything the caller later writes
		/// into it is visible through GetDamageInfo.
		/// </summary>
		public ActionDamageInfo CreateDamageInfo( IBattleChara target )
		{
			var damageInfo = new ActionDamageInfo ( target );
			damageInfos.Add (damageInfo);
			return damageInfo;
		}

		public IBattleChara GetOwnerchara()
		{
			return ownerChara;
		}

		public List<ActionDamageInfo> GetDamageInfo()
		{
			return this.damageInfos;
		}

		/// <summary>
		/// Sums dropSkillGauge over every damage info. For example, two hits dropping 3 and 5 give
		/// 8, and an action with no damage infos gives 0.
		/// </summary>
		public int GetTotalDropSkillGauge()
		{
			int dropSkillGauge = 0;
			foreach (ActionDamageInfo damageInfo in this.damageInfos) {
				dropSkillGauge += damageInfo.dropSkillGauge;
			}
			return dropSkillGauge;
		}

		/// <summary>
		/// True only after SetSkillInfo received a non-null model; setting a special action model
		/// does not count.
		/// </summary>
		public bool IsSkill()
		{
			return skillInfo != null;
		}

		public BattleActiveSkillModel GetSkill()
		{
			return skillInfo;
		}

		/// <summary>
		/// Plain concatenation onto a fixed folder, so a name "Foo" yields
		/// "Prefabs/Battle/Skill/Cutscene/Foo".
		/// </summary>
		public static string GetSkillPrefabFullPath( string skillPrefabName )
		{
			return "Prefabs/Battle/Skill/Cutscene/" + skillPrefabName;
		}

		public BattleSpecialActionModel GetSpecialActionModel()
		{
			return specialActionModel;
		}


		/// <summary>
		/// Call only after SetSpecialActionModel with a non-null model, because PrefabName is read
		/// from the model without a check.
		/// </summary>
		public string GetSpecialActionPrefabPath(){
			var model = GetSpecialActionModel ();
			return GetSpecialActionPrefabFullPath (model.PrefabName);
		}

		public static string GetSpecialActionPrefabFullPath( string specialActionPrefabName )
		{
			return "Prefabs/Battle/SpecialAction/" + specialActionPrefabName;
		}

		public void AddBattleParameterOfActor(TraitBattleParameter battleParameter)
		{
			// A null parameter is ignored.
			if (battleParameter == null) {
				return;
			}
			// HashSet.Add returns false for a parameter already seen, so a repeated trigger is not
			// listed twice.
			if (paramSetOfActor.Add (battleParameter)) {
				triggeredBattleParametersByActor.Add (battleParameter);
			}
		}

		public void AddBattleParametersOfActor(List<TraitBattleParameter> battleParameters)
		{
			// A null or empty list does nothing; each element then goes through the single add, so
			// nulls inside the list are skipped and duplicates dropped.
			if (battleParameters == null || battleParameters.Count == 0) {
				return;
			}
			foreach (var battleParameter in battleParameters) {
				AddBattleParameterOfActor (battleParameter);
			}
		}

		// 一つのActionで複数のターゲットにダメージを与えるとき、それらのターゲットごとに作る
		public class ActionDamageInfo
		{
			public ActionDamageInfo ( IBattleChara targetChara )
			{
				// 通常攻撃の親アクションでインスタンス作ってるパターン
				this.targetChara = targetChara;

				// Every list is created here, so the Add methods below never meet a null list.
				addedAbnormalStates = new List<AbnormalStateID>();
				resistedAbnormalStates = new List<AbnormalStateID> ();
				curedAbnormalStates = new List<AbnormalStateID>();
				bufInfos = new List<BufInfo>();
				clearedBufs = new List<BufID>();
				characterTypeEffectsAtk = new List<uint>();
				characterTypeEffectsDef = new List<uint>();
			}

			private int traitAddedSkillGauge;
			/// <summary>
			/// Plays the same deduplicating role as paramSetOfActor, but for parameters triggered
			/// on the receiving side.
			/// </summary>
			private HashSet<TraitBattleParameter> paramSetOfReceiver = new HashSet<TraitBattleParameter>();
			private List<TraitBattleParameter> triggeredBattleParametersByReceiver = new List<TraitBattleParameter> ();

			public IBattleChara targetChara { get; private set; }
			public DamageType damageType { get; private set; }
			/// <summary>
			/// Negative for heals, because AddRepairInfo stores the negated repair amount.
			/// </summary>
			public int damageValue { get; private set; }
			public bool isDeath { get; private set; }
			/// <summary>
			/// ApplyDamage passes 0 while the target survives and the target's additional max HP
			/// once it dies.
			/// </summary>
			public uint maxHpDec { get; private set; }
			public PawnAttributeMatchType attributeMatchType { get; private set; }
			public List<AbnormalStateID> addedAbnormalStates { get; private set; }
			public List<AbnormalStateID> resistedAbnormalStates { get; private set; }
			public List<AbnormalStateID> curedAbnormalStates { get; private set; }          // 状態異常回復
			public List<BufInfo> bufInfos { get; private set; }                             // バフセット
			public List<BufID> clearedBufs { get; private set; }                 // バフ解除
			public List<uint> characterTypeEffectsAtk { get; private set; }        // キャラクタータイプ与ダメージ効果の発動
			public List<uint> characterTypeEffectsDef { get; private set; }        // キャラクタータイプ被ダメージ効果の発動
			public int skillGaugeRecoverBySkill { get; private set; }
			public int dropSkillGauge { get; private set; }

			// コンボ情報保存用
			public ActiveSkillComboInfo activeSkillComboInfo
			{
				get;
				private set;
			}

			public int TraitAddedSkillGauge {
				get {
					return traitAddedSkillGauge;
				}
				set {
					traitAddedSkillGauge = value;
				}
			}
			public List<TraitBattleParameter> TriggeredBattleParametersByReceiver {
				get {
					return triggeredBattleParametersByReceiver;
				}
			}

			// active skill comboInfo 用
			public void SetActiveSkillComboInfo(ActiveSkillComboInfo comboInfo)
			{
				// clone
				this.activeSkillComboInfo = (comboInfo == null ) ? null : comboInfo.Clone();
			}

			// add damageInfo
			public void AddDamageInfo(DamageType damageType, int damageValue, PawnAttributeMatchType attributeMatchType, int dropSkillGauge , bool isDeath, uint maxHpDec)
			{
				// Each call overwrites the previous values instead of adding to them, so a second
				// call on the same info replaces the first hit's record.
				this.damageType = damageType;
				this.damageValue = damageValue;
				// 属性一致判定結果はクライアント側描画のために各ターゲットのダメージ情報内に含める
				this.attributeMatchType = attributeMatchType;
				// skillゲージ奪取情報
				this.dropSkillGauge = dropSkillGauge;
				this.isDeath = isDeath;
				this.maxHpDec = maxHpDec;
			}

			public void AddRepairInfo( int repairValue )
			{
				// A heal of 50 is stored as damageValue -50; isDeath and maxHpDec keep whatever
				// they held before.
				this.damageType = DamageType.ReoverHp;
				this.damageValue = -repairValue;
				this.attributeMatchType =  PawnAttributeMatchType.Even;
				// healでは吸収なし
				this.dropSkillGauge = 0;
			}

			//状態異常add
			public void AddGiveAbnormalStateInfo( AbnormalStateID addAbnormalState)
			{
				// A state given in this hit wins over earlier cure or resist records: it is listed
				// once as added and removed from the other two lists.
				if (!addedAbnormalStates.Contains (addAbnormalState)) {
					addedAbnormalStates.Add (addAbnormalState);
				}
				if (curedAbnormalStates.Contains (addAbnormalState)) {
					curedAbnormalStates.Remove (addAbnormalState);
				}

				if (resistedAbnormalStates.Contains (addAbnormalState)) {
					resistedAbnormalStates.Remove (addAbnormalState);
				}
			}

			//状態異常付与レジストレスト登録
			public void AddResistAbnormalState( AbnormalStateID resistedAbnormalState )
			{
				// A state already recorded as added is not also marked resisted.
				if (addedAbnormalStates.Contains (resistedAbnormalState)) {
					return;
				}
				if (!resistedAbnormalStates.Contains (resistedAbnormalState)) {
					resistedAbnormalStates.Add(resistedAbnormalState);
				}
			}

			// 状態異常回復add
			public void AddRecoverAbnormalStateInfo( AbnormalStateID curedAbnormalState)
			{
				// A cure removes the state from the added list but leaves the resisted list
				// untouched.
				if (!curedAbnormalStates.Contains (curedAbnormalState)) {
					curedAbnormalStates.Add (curedAbnormalState);
				}

				if (addedAbnormalStates.Contains (curedAbnormalState)) {
					addedAbnormalStates.Remove (curedAbnormalState);
				}
			}

			// 状態異常回復all
			public void AddRecoverAbnormalStateInfoAll()
			{
				// Runs the single cure for every value the AbnormalStateID enum defines, so every
				// added state is cleared from this info.
				foreach (AbnormalStateID curedAbnormalState in Enum.GetValues(typeof(AbnormalStateID))) {
					AddRecoverAbnormalStateInfo (curedAbnormalState);
				}
			}

			// state bufInfo add
			public void AddBuffInfo(BufInfo bufInfo)
			{
				// Only one BufInfo per bufID is kept: an existing entry with the same ID is
				// removed and a clone of the new one is stored instead of the passed object.
				BufInfo bafInfo = bufInfos.Find (x => x.bufID == bufInfo.bufID);
				if (bafInfo != null) {
					bufInfos.Remove (bafInfo);
				}
				bufInfos.Add (bufInfo.Clone());

				if (clearedBufs.Contains (bufInfo.bufID)) {
					clearedBufs.Remove (bufInfo.bufID);
				}
			}

			// state bufInfo clear
			public void AddClearedBuff(BufID bufID)
			{
				// Clearing a buff also drops any BufInfo with that ID, the reverse of AddBuffInfo
				// removing the ID from clearedBufs.
				if (!clearedBufs.Contains (bufID)) {
					clearedBufs.Add (bufID);
				}

				var bafInfo = bufInfos.Find (x => x.bufID == bufID);
				if (bafInfo != null) {
					bufInfos.Remove (bafInfo);
				}
			}

				// AtkキャラクタータイプによるエフェクトID add
			public void AddCharacterTypeEffectAtk(uint effectID)
			{
				// Effect IDs are kept once each, in first-seen order.
				if (!characterTypeEffectsAtk.Contains (effectID)) {
					characterTypeEffectsAtk.Add (effectID);
				}
			}

			// DefキャラクタータイプによるエフェクトID add
			public void AddCharacterTypeEffectDef(uint effectID)
			{
				if (!characterTypeEffectsDef.Contains (effectID))
				{
					characterTypeEffectsDef.Add (effectID);
				}
			}

			public void AddSkillGaugeRecoverBySkill( int recoverAmount )
			{
				// Despite the name, this overwrites the stored amount rather than adding to it.
				skillGaugeRecoverBySkill = recoverAmount;
			}

			public void AddBattleParameterOfReceiver(TraitBattleParameter battleParameter)
			{
				if (battleParameter == null) {
					return;
				}
				// Same null and duplicate handling as AddBattleParameterOfActor, applied to the
				// receiver's list.
				if (paramSetOfReceiver.Add (battleParameter)) {
					triggeredBattleParametersByReceiver.Add (battleParameter);
				}
			}

			public void AddBattleParametersOfReceiver(List<TraitBattleParameter> battleParameters)
			{
				if (battleParameters == null || battleParameters.Count == 0) {
					return;
				}
				foreach (var battleParameter in battleParameters) {
					AddBattleParameterOfReceiver (battleParameter);
				}
			}
		}
	}
}
