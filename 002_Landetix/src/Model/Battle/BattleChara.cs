/*
 * Holds one character's state for a battle, built from a CharacterData clone plus master data, and
 * works out the numbers that state drives: HP changes, abnormal states, buffs, the skill gauge and
 * attack, defense and wisdom values. A battle is expected to call PreProcessTurn at the start of
 * each turn and PostProcessTurn at its end. Per-turn results such as damage over time, cures and
 * auto-cleared buffs are stored in between so callers can read them back. Whether the character is
 * driven by a BattleCharacterAI or by the user is decided by whether an AI was built from
 * BattleAIID. Many values also depend on the parent unit set through SetUnit.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using Landetix.Model.Clan;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
	public class BattleChara: IBattleChara
	{
		/// <summary>
		/// Counts every BattleChara constructed; it is shared by all instances and never reset.
		/// </summary>
		private static int instanceCount = 0;

		/// <summary>
		/// Takes the next counter value at construction, so the first instance gets 1. IsLeader
		/// compares these ids rather than the character id, so two copies of the same character
		/// stay distinct.
		/// </summary>
		private readonly int id = ++instanceCount;

		private CharacterData characterData;
		public TraitBattleParameterReviser BattleParameterReviser { get { return battleParameterReviser; } }
		public CharacterTypeReviser CharacterTypeReviser { get; private set; }
		public BattleUnitModel ParentUnit { get { return this.parentUnit; } }
		public TraitModel Trait { get { return this.characterData.Trait; } }
		public IResistance Resistance { get { return this.characterData.Resistance; } }
		public ClanModel Clan { get; private set; }
		public CharacterTypeModel CharacterType { get; private set; }

		public BattleSimpleCharaDetailViewModel SimpleCharaDetailViewModel { get; private set; }

		public DamageOverTime DamageOverTimeThisTurn { get; set; }
		public CharacterTypeCureInfo CharacterTypeCureInfoThisTurn { get; private set; }
		public TurnStartTraitRecovery TurnStartTraitRecoveryThisTurn { get; private set; }

		public const int INVALID_ID = -1;

		public const int RESISTS_VALUE_MAX = 100;

		public const uint InvalidBattleAIID = uint.MaxValue;

		//攻撃時スキルゲージ増加量
		private int addedSkillGaugeByAttack = 0;
		/// <summary>
		/// Sum of the raw values passed to AddSkillGaugeByAttack, before clamping.
		/// addedSkillGaugeByAttack holds what was actually added. With the gauge at 95 of 100,
		/// adding 10 gives 5 there and 10 here.
		/// </summary>
		private int auraCountByAttack = 0;

		/// <summary>
		/// Set once in the constructor, from the HP the character entered battle with.
		/// </summary>
		private bool isDeadFromFirst = false;

		//行動AI
		private BattleCharacterAI battleCharacterAI = null;
		/// <summary>
		/// Last action chosen by PrepareNextAIAction; GetAIAction returns it.
		/// </summary>
		private BattleAIActionModel aiAction = null;

		private BattleSpecialActionModel battleSpecialAction = null;

		private BattleActiveSkillModel battleActiveSkill = null;

		/// <summary>
		/// Starts as a reviser built with null and is replaced through SetPassiveSkillReviser.
		/// </summary>
		private BattlePassiveSkillReviser passiveSkillReviser = new BattlePassiveSkillReviser(null);

		private KillerReviser killerReviser = null;

		private BattleLocationSkill locationSkill = null;

		private AbnormalStateReviser abnormalStateReviser = new AbnormalStateReviser();

		private TraitBattleParameterReviser battleParameterReviser = null;

		private BufReviser bufReviser = new BufReviser();

		/// <summary>
		/// Replaced each turn by UpdateAbnormalStateRecovery and only handed out as copies.
		/// </summary>
		private List<AbnormalStateID> autoCuredStateList = new List<AbnormalStateID>();

		private List<BufID> autoClearedBufList = new List<BufID>();

		private BattleUnitModel parentUnit = null;

		#region lifecycle
		public BattleChara(CharacterData characterData)
		{
			// Keeps the result of Clone; every later read and write goes to it, and
			// MakeCharacterData returns a further Clone of it.
			this.characterData = characterData.Clone();
			var characterMaster = BattleCharaBuilder.GetCharaMaster(characterData.CharacterID);

			// Runs first because IsAIDriven, used later in CreateAddtionalCharacterData, depends
			// on the AI that Initialize builds.
			Initialize(characterMaster);

			this.killerReviser = new KillerReviser(this.Trait.Killers);
			this.battleParameterReviser = new TraitBattleParameterReviser(this, this.Trait.BattleParameters);

			// A CurrentCharacterTypeID of 0 means the character has no type, and CharacterType
			// stays null.
			if (this.characterData.CurrentCharacterTypeID != 0)
			{
				CharacterType = new CharacterTypeBuilder().BuildByID(this.characterData.CurrentCharacterTypeID);
			}
			else
			{
				CharacterType = null;
			}

			// Built after CharacterType is chosen, since the reviser takes it, possibly null.
			CharacterTypeReviser = new CharacterTypeReviser(this.GetAttribute(), CharacterType);
			CharacterTypeCureInfoThisTurn = new CharacterTypeCureInfo();

			// Captured before any damage is applied, so it only reflects the HP the character
			// arrived with.
			this.isDeadFromFirst = !this.IsAlive();

			CreateAddtionalCharacterData(characterMaster);
            // Built last so the view model receives a fully initialized character.
            SimpleCharaDetailViewModel = new BattleSimpleCharaDetailViewModel(this);
            
		}

		/// <summary>
		/// Fills NickName, IsCharacterOnMaturePhase and CurrentCharacterTypeMaxMaturity. Both flags
		/// are forced off or empty for AI-driven characters.
		/// </summary>
		private void CreateAddtionalCharacterData(CharacterMasterEntry characterMaster){
			if (IsAIDriven())
			{
				NickName = string.Empty;
			}
			else
			{
				NickName = characterMaster.Nickname;
			}

			if (IsAIDriven())
			{
				IsCharacterOnMaturePhase = false;
			}
			else if( characterMaster.CanMature && CurrentLv == MaxLv && CurrentCharacterTypeMaturity >= 0 ){
				IsCharacterOnMaturePhase = true;
			}else{
				IsCharacterOnMaturePhase = false;
			}
			
			var character = new Character.CharacterBuilder().BuildByCharacterMaster( characterMaster );
			
			// -1 marks "no character type". Otherwise, for example, MaturityMax 100 with a
			// coefficient of 1.5 gives round(150) = 150.
			CurrentCharacterTypeMaxMaturity = CharacterType == null ? -1 : (int)Math.Round(CharacterType.MaturityMax * character.CharacterTypeMaxMaturityCoefficient);

		}

		private void Initialize(CharacterMasterEntry characterMaster)
		{

			this.battleActiveSkill = new BattleActiveSkillModel((int)characterMaster.SkillID, (int)characterMaster.SuperSkillID);



			this.Clan = new ClanBuilder().BuildByClanID(this.characterData.BelongingTo);

			// A BattleAIID of 0 or uint.MaxValue means no AI, which makes IsAIDriven false and the
			// character user-driven.
			if (this.characterData.BattleAIID == InvalidBattleAIID || this.characterData.BattleAIID == 0)
			{
				this.battleCharacterAI = null;
			}
			else
			{
				var builder = new BattleCharacterAIBuilder();
				this.battleCharacterAI = builder.BuildByBattleAIID(this.characterData.BattleAIID);
			}
		}
		#endregion lifecycle

		public byte SlotID { get { return this.characterData.SlotID; } }

		/// <summary>
		/// After this call IsAIDriven returns false, and GetAIAction and PrepareNextAIAction throw.
		/// </summary>
		public void InvalidateAI()
		{
			this.battleCharacterAI = null;
		}

		public BattleAIActionModel GetAIAction()
		{
			if (!this.IsAIDriven())
			{
				throw new Exception("Cannot use AIAction of user's character.");
			}
			return this.aiAction;
		}

		/// <summary>
		/// Asks the AI for its next action and stores it. Active skill and special action choices
		/// also replace the character's current skill or special action model. Any other action
		/// type is reported as NormalAttack, while the stored aiAction keeps its own type.
		/// </summary>
		public BattleAIActionType PrepareNextAIAction(BattleAIRequirement battleAIRequirement, BattleRandom rand)
		{
			if (!this.IsAIDriven())
			{
				throw new Exception("Cannot use AI of user's character.");
			}
			this.aiAction = this.battleCharacterAI.RetrieveNextAIAction(battleAIRequirement, rand);
			switch (aiAction.AIActionType)
			{
				case BattleAIActionType.NormalAttack:
					return aiAction.AIActionType;
				case BattleAIActionType.ActiveSkill:
					this.battleActiveSkill = aiAction.ActiveSkill;
					return aiAction.AIActionType;
				case BattleAIActionType.SpecialAction:
					this.battleSpecialAction = aiAction.SpecialAction;
					return aiAction.AIActionType;
				default:
					return BattleAIActionType.NormalAttack;
			}
		}

		/// <summary>
		/// Forwards to the AI only when one exists; user-driven characters ignore the call.
		/// </summary>
		public void OnAbnormalActionExecuted()
		{
			if (IsAIDriven())
			{
				this.battleCharacterAI.OnAbnormalActionExecuted();
			}
		}

		public void SetPassiveSkillReviser(BattlePassiveSkillReviser passiveSkillReviser)
		{
			this.passiveSkillReviser = passiveSkillReviser;
		}

		public void SetLocationSkill(BattleLocationSkill locationSkill)
		{
			this.locationSkill = locationSkill;
		}

		public void SetBattleRandom(BattleRandom battleRandom)
		{
			battleParameterReviser.SetBattleRandom(battleRandom);
		}

		public void SetUnit(BattleUnitModel unit)
		{
			this.parentUnit = unit;
		}

		#region public method

		//リーダーか？
		public bool IsLeader()
		{
			// False when there is no unit or the unit has no leader.
			if (this.parentUnit != null)
			{
				var leaderChara = this.parentUnit.GetLeaderChara();
				if (leaderChara != null)
				{
					return leaderChara.GetId() == this.GetId();
				}
			}
			return false;
		}

		public Side GetSide()
		{
			// Logs and returns Side.Invalid when the unit or its player is missing, rather than
			// throwing.
			if (this.parentUnit == null)
			{
				Debug.LogError("unit is null");
				return Side.Invalid;
			}
			if (this.parentUnit.GetPlayer() == null)
			{
				Debug.LogError("player is null");
				return Side.Invalid;
			}
			return this.parentUnit.GetPlayer().GetSide();
		}

		public int GetIndexInUnit()
		{
			// Returns 0 when no unit is set, and -1 from IndexOf when the unit does not list this
			// character.
			if (this.parentUnit == null)
			{
				Debug.LogError("unit is null");
				return 0;
			}
			return this.parentUnit.GetCharas().IndexOf(this);
		}

		public bool IsAIDriven()
		{
			return this.battleCharacterAI != null;
		}

		public int GetId()
		{
			return this.id;
		}

		public int GetCharaId()
		{
			return (int)this.characterData.CharacterID;
		}

		public string GetName()
		{
			return this.characterData.Name;
		}

		public PawnAttribute GetAttribute()
		{
			// Casts through int to map the stored id onto PawnAttribute values.
			return (PawnAttribute)(int)this.characterData.AttributeID;
		}

		public uint GetBelongingTo()
		{
			return this.characterData.BelongingTo;
		}

		public uint GetJobID()
		{
			return this.characterData.JobID;
		}

		//共通
		public uint CurrentLv { get { return this.characterData.Lv; } }

		public uint MaxLv { get { return this.characterData.MaxLv; } }

		/// <summary>
		/// Gets the rarity.
		/// </summary>
		/// <returns>The rarity.</returns>
		public uint Rarity { get { return this.characterData.Rarity; } }

		public int ExpForCurrentLv { get { return this.characterData.ExpForCurrentLv; } }

		public int MaxExpForCurrentLv { get { return this.characterData.MaxExpForCurrentLv; } }

		public int CurrentCharacterTypeMaturity { get { return characterData.CurrentCharacterTypeMaturity; } }

		public int CurrentCharacterTypeMaxMaturity { get; private set; }

		public bool IsCharacterOnMaturePhase { get; private set; }

		public string NickName { get; private set; }

		/// <summary>
		/// Applies damage but lets a guts trait leave the character alive at 1 HP. With 50 HP, 80
		/// damage and a trait that fires, revDamage becomes 49 and HP ends at 1. Without valid
		/// traits the damage passes through unchanged, and revDamage reports what was actually
		/// subtracted.
		/// </summary>
		public void SubtractHpWithGuts(int damage, List<TraitBattleParameter> validTraits, out TraitBattleParameter gutsInvokedParam, out int revDamage)
		{
			gutsInvokedParam = null;
			revDamage = damage;
			if (validTraits != null && validTraits.Count > 0)
			{
				int hp = GetHp();
				gutsInvokedParam = BattleParameterReviser.GetGutsJudgement(revDamage, hp, validTraits);
				//根性発動したら残りHP1
				if (gutsInvokedParam != null)
				{
					revDamage = hp - 1;
				}
			}
			SubtractHp(revDamage);
		}

		public void SubtractHp(int value)
		{
			// Logs and ignores the call for a dead character, so LastLife is not overwritten.
			if (!IsAlive())
			{
				Debug.LogError("This chara has already been dead!");
				return;
			}

			// LastLife keeps the value from before this hit so the HP change can be computed
			// later.
			this.characterData.LastLife = this.characterData.CurrentLife;

			//実HP
			if ((long)this.characterData.CurrentLife <= value)
			{
				characterData.CurrentLife = 0;
			}
			else
			{
				characterData.CurrentLife = (uint)((long)characterData.CurrentLife - value);
			}

			Debug.Log("\tdamage: " + value);
		}

		/// <summary>
		/// Adds HP, capped at GetHpMax, and returns the amount actually gained. With 90 of 100 HP,
		/// adding 20 leaves 100 and returns 10.
		/// </summary>
		public int AddHp(int value)
		{

			var max = (uint)GetHpMax();
			characterData.LastLife = this.characterData.CurrentLife;

			//実HP
			characterData.CurrentLife = (uint)(characterData.CurrentLife + value);

			//最大値で止める
			if (characterData.CurrentLife > max)
			{
				characterData.CurrentLife = max;
			}
			return (int)(characterData.CurrentLife - characterData.LastLife);
		}

		public int GetHp()
		{
			return (int)this.characterData.CurrentLife;
		}

		/// <summary>
		/// Gets the hp max.
		/// </summary>
		/// <returns>The hp max.</returns>
		public int GetHpMax()
		{
			// The base MaxLife plus the unit's character-type bonus when a unit is set.
			var corrected = this.characterData.MaxLife;
			if (this.parentUnit != null)
			{
				corrected += this.parentUnit.GetCharacterTypeUnitReviser().AdditionalLife;
			}
			return (int)corrected;
		}

		public bool IsAlive()
		{
			return this.GetHp() > 0;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is Dead from first.
		/// </summary>
		/// <value><c>true</c> if this instance is dead from first; otherwise, <c>false</c>.</value>
		/// <returns>The is dead from first.</returns> 
		public bool IsDeadFromFirst()
		{
			return this.isDeadFromFirst;
		}

		public float GetHpRate()
		{
			// Divides by GetHpMax, so this depends on the unit bonus too. UpdateSkillOrSuperSkill
			// compares the result with 0.2.
			return (float)GetHp() / GetHpMax();
		}

		public uint GetHpMaxAdditional()
		{
			// Stays 0 unless a unit is set and the character type has basic effects. The rate from
			// GetParameterEffect is not used.
			uint addition = 0;
			if (this.parentUnit != null)
			{
				if (this.CharacterType != null && this.CharacterType.BasicEffects != null)
				{
					float rate;
					CharacterTypeEffectApplicationModel.GetParameterEffect(out addition, out rate, Character.CharacterModel.Properties.Life, this.CharacterType.BasicEffects);
				}
			}
			return addition;
		}

		public void RecoverHp()
		{
			// Adds the full max HP; AddHp caps the result, so this restores HP to the maximum.
			AddHp(GetHpMax());
		}

		/// <summary>
		/// Order matters: HP is restored before UpdateSkillOrSuperSkill re-checks the HP rate.
		/// </summary>
		public void RecoverAll()
		{
			RecoverHp();
			ClearAbnormalStateAll();
			UpdateSkillOrSuperSkill();
		}

		/// <summary>
		/// Updates the character type cure.
		/// </summary>
		/// <param name="battle">Battle のインスタンス</param> 
		public void UpdateCharacterTypeCure(Battle battle)
		{
			// Only living characters are processed; the heal part also needs HP below max and a
			// battle.
			if (IsAlive())
			{
				if (battle != null && GetHp() < GetHpMax())
				{
					var side = this.GetSide();
					// Side B characters get no heal from this path.
					if (side != Side.B)
					{
						var amountRate = CharacterTypeReviser.GetCureCoeff(CureModel.TimingType.AfterEndOfTurn);
						// The effect id is read only after GetCureCoeff has been called; nonzero
						// means a cure effect applies this turn.
						if (CharacterTypeReviser.LastInvokedEffectIdCure != 0)
						{
							var player = battle.GetPlayer(side);
							// The heal is a share of max HP. With max 200 and a rate of 0.1 that
							// is 20, and AddHp may reduce it at the cap.
							var recoveredValue = (int)(GetHpMax() * amountRate);
							recoveredValue = AddHp(recoveredValue);
							CharacterTypeCureInfoThisTurn.AddCure(CharacterTypeReviser.LastInvokedEffectIdCure, recoveredValue);

							if (player != null)
							{
								// Living front-row allies other than this character are healed
								// with the same rate. Their cure records use effect id 0, while
								// this character's record carries the effect id.
								foreach (var deployInfo in player.DeploymentInfo.DeploymentInfoList)
								{
									BattleChara ally = null;
									if (DeploymentInfo.IsInFront(deployInfo))
									{
										ally = deployInfo.Chara;
										if (ally != null && ally != this && ally.IsAlive())
										{
											recoveredValue = (int)(ally.GetHpMax() * amountRate);
											recoveredValue = ally.AddHp(recoveredValue);
											ally.CharacterTypeCureInfoThisTurn.AddCure(0, recoveredValue);
										}
									}
								}
							}
						}
					}
				}

				if (GetCurrentAbnormalState().Count > 0)
				{
					// The return value is not used; the call comes before the effect id below is
					// read.
					CharacterTypeReviser.GetAbnormalStateToleranceCoeff();
					if (CharacterTypeReviser.LastInvokedEffectIdAbnormalStateTolerance != 0)
					{
						ClearAbnormalStateAll();
						CharacterTypeCureInfoThisTurn.AddAbnormalStateTolerance(CharacterTypeReviser.LastInvokedEffectIdAbnormalStateTolerance);
					}
				}
			}
		}

		/// <summary>
		/// 異常状態が行動不能な状態か
		/// </summary>
		/// <param name="actionModel">Action model.</param>
		/// <returns><c>true</c>, if disable skill by abnormal state was ised, <c>false</c> otherwise.</returns>
		public bool IsDisableSkillByAbnormalState(out BattleSpecialActionModel actionModel)
		{
			return abnormalStateReviser.IsDisableSkillByAbnormalState(out actionModel);
		}

		/// <summary>
		/// Determines whether this instance is disable action by abnormal state the specified actionModel random.
		/// </summary>
		/// <returns><c>true</c> if this instance is disable action by abnormal state the specified actionModel; otherwise, <c>false</c>.</returns>
		/// <param name="actionModel">Action model.</param>
		/// <param name="random">Random.</param>
		public bool IsDisableActionByAbnormalState(out BattleSpecialActionModel actionModel, BattleRandom random)
		{
			return abnormalStateReviser.IsDisableActionByAbnormalState(out actionModel, random);
		}

		/// <summary>
		/// Updates the damage over time.
		/// </summary>
		public void UpdateDamageOverTime()
		{
			if (!IsAlive())
			{
				return;
			}
			// The reviser returns HP after this turn's damage-over-time tick, and the difference
			// is the damage. With 100 HP and 90 after the tick, damagePoint is 10.
			var hpAfterTick = abnormalStateReviser.UpdateHp(GetHp(), GetHpMax());
			var damagePoint = GetHp() - hpAfterTick;
			if (0 < damagePoint)
			{
				// Uses turn-start traits, so guts can also save a character from damage over time.
				var validTraits = BattleParameterReviser.GetAvailableParameters(TraitInvocationType.TurnStart, BattleActionType.None, TraitBattleParamData.ParamTargetValidType.ValidOnAttack);
				TraitBattleParameter gutsInvokedParam = null;
				int revDamage = 0;
				SubtractHpWithGuts(damagePoint, validTraits, out gutsInvokedParam, out revDamage);
				if (gutsInvokedParam != null)
				{
					damagePoint = revDamage;
				}
				// Recorded only when there was damage. Otherwise the property stays null, as
				// PreProcessTurn leaves it.
				this.DamageOverTimeThisTurn = new DamageOverTime(damagePoint, !IsAlive(), gutsInvokedParam);
			}
		}

		/// <summary>
		/// Determines whether this instance is valid AbnormalState.
		/// </summary>
		/// <returns><c>true</c> if this instance is valid AbnormalState; otherwise, <c>false</c>.</returns>
		public bool IsValidAbnormalState()
		{
			return abnormalStateReviser.DoseExistAbnormalState();
		}

		/// <summary>
		/// 異常状態が存在しかどうか
		/// </summary>
		/// <returns><c>true</c>, if valid abnormal state was ised, <c>false</c> otherwise.</returns>
		/// <param name="stateID">State I.</param>
		public bool IsValidAbnormalState(AbnormalStateID stateID)
		{
			return abnormalStateReviser.DoseExistAbnormalState(stateID);
		}

		public List<AbnormalStateID> GetCurrentAbnormalState()
		{
			return abnormalStateReviser.GetCurrentAbnormalState();
		}

		public void AddAbnormalState(AbnormalStateID stateID)
		{
			abnormalStateReviser.AddAbnormalState(stateID);
		}

		public void ClearAbnormalState(AbnormalStateID stateID)
		{
			abnormalStateReviser.ClearAbnormalState(stateID);
		}

		public void ClearAbnormalStateAll()
		{
			abnormalStateReviser.ClearAbnormalStateAll();
		}

		/// <summary>
		/// Checks the cured abnormal state on damage.
		/// </summary>
		/// <param name="random">Random.</param>
		public List<AbnormalStateID> CheckCuredAbnormalStateOnDamage(BattleRandom random)
		{
			return abnormalStateReviser.CheckCuredAbnormalStateOnDamage(random);
		}

		/// <summary>
		/// 異常に対しての回復処理
		/// </summary>
		/// <param name="random">Random.</param>
		private void UpdateAbnormalStateRecovery(BattleRandom random)
		{
			if (IsValidAbnormalState())
			{
				// Stores which states were cured automatically this turn; without a state the list
				// is reset to empty, so last turn's cures are not reported again.
				autoCuredStateList = abnormalStateReviser.UpdateCure(this, random);
			}
			else
			{
				autoCuredStateList = new List<AbnormalStateID>();
			}
		}

		public List<AbnormalStateID> GetCuredAbnormalStates()
		{
			// Returns a copy so callers cannot change the stored list.
			return new List<AbnormalStateID>(autoCuredStateList);
		}

		public uint GetResistsValue(AbnormalStateID stateID)
		{
			// Sums the base resistance, the unit's type bonus and the type coefficient as a
			// percentage, capped at 100. With 30 base, 10 from the unit and a 0.2 coefficient the
			// result is 60.
			var resistsValue = Resistance.GetResistsValue(stateID);

			if (this.parentUnit != null)
			{
				resistsValue += this.parentUnit.GetCharacterTypeUnitReviser().GetAdditionalAbnormalStateTolerance(stateID);
			}

			resistsValue += (uint)(CharacterTypeReviser.GetAbnormalStateToleranceCoeff() * 100);

			if (resistsValue > RESISTS_VALUE_MAX)
			{
				resistsValue = RESISTS_VALUE_MAX;
			}
			return resistsValue;
		}

		public string GetResistsString()
		{
			var resists = new StringBuilder();
			const string format = "resist_trait.name_format";

			string result = null;
			string resistString = null;

			uint resistsValue;
			// Every abnormal state is checked (not the none/InvalidID placeholders), and only nonzero
			// resists are listed, one per line. The method returns null, not an empty string, when
			// there are none.
			foreach (AbnormalStateID state in Enum.GetValues(typeof(AbnormalStateID)))
			{
				if (!AbnormalStateIDUtil.IsValidAbnormalStateID(state)) continue;
				resistsValue = GetResistsValue(state);
				if (resistsValue > 0)
				{
					resistString = Text.Get(format, new object[] { AbnormalStateIDUtil.GetAbnormalStateName(state), resistsValue.ToString() });
					if (0 < resists.Length)
					{
						resists.AppendLine();
					}
					resists.Append(resistString);
				}
			}

			if (0 < resists.Length)
			{
				result = resists.ToString();
			}
			return result;
		}

		public float GetAdditionalAbnormalCausing()
		{
			float percent = 0;

			if (this.parentUnit != null)
			{
				// Converts a percentage into a fraction: 15 becomes 0.15. It is 0 without a unit.
				percent = (float)this.parentUnit.GetCharacterTypeUnitReviser().AdditionalAbnormalCausing * 0.01f;
			}

			return percent;
		}

		public bool IsValidDisableActionAbnormalState()
		{
			return abnormalStateReviser.IsThereAnyValidDisableActionAbnormalState();
		}

		//バフ関連
		public BufInfo AddBuf(BufID bufID, int coeff, int turn)
		{
			return bufReviser.AddBuf(bufID, coeff, turn);
		}

		public bool IsValidBuf(BufID bufID)
		{
			return bufReviser.IsValidBuf(bufID);
		}

		public List<BufInfo> GetBufs()
		{
			return bufReviser.GetBufs();
		}

		public void ClearBuf(BufID BufID)
		{
			bufReviser.ClearBuf(BufID);
		}

		public void ClearBufAll()
		{
			bufReviser.ClearBufAll();
		}

		/// <summary>
		/// 効果量計算
		/// </summary>
		/// <param name="passiveCoeff">Passive coeff.</param>
		/// <param name="locationCoeff">Location coeff.</param>
		/// <param name="killerCoeff">Killer coeff.</param>
		/// <param name="characterTypeUnitCoeff">Character type unit coeff.</param>
		/// <param name="characterTypeCoeff">Character type coeff.</param>
		private int BufParam(int baseValue, int passiveCoeff, int locationCoeff, int killerCoeff, float characterTypeUnitCoeff, int characterTypeCoeff)
		{

			// Passive and location coefficients are percentages floored at 0, the unit coefficient
			// is a fraction added to 1, and the killer and type percentages are summed. With base
			// 1000, passive 100, location 100, unit 0.1, killer 100 and type 0 the result is 1000
			// × 1 × 1 × 1.1 × 1.0 = 1100, truncated to int.
			var passiveRatio = Math.Max(passiveCoeff / 100f, 0);
			var locationRatio = Math.Max(locationCoeff / 100f, 0);
			var characterTypeUnitRatio = 1 + characterTypeUnitCoeff;
			var killerRatio = (killerCoeff / 100f);
			var characterTypeRatio = (characterTypeCoeff / 100f);

			float a = passiveRatio * locationRatio * characterTypeUnitRatio * (killerRatio + characterTypeRatio);
			return (int)(baseValue * a);
		}

		//攻守智挑に使用
		public int GetAtk(IBattleChara defendingChara, CWFSpecialEffectReviser specialEffectReviser = null)
		{
			var baseAtk = GetBaseAtk();
			var passiveCoef = passiveSkillReviser.AtkCoeff();
			// With no valid location skill, 100 is used, which is 100% in BufParam and leaves the
			// value unchanged. The same pattern appears in GetDef and GetWis.
			var locationCoef = locationSkill == null || !locationSkill.IsValid() ? RESISTS_VALUE_MAX : locationSkill.AtkCoeff();
			var killerCoef = killerReviser.AtkCoeff(defendingChara);
			var characterTypeUnitCoef = this.parentUnit != null ? this.parentUnit.GetCharacterTypeUnitReviser().CoefficientAtk : 0;
			var characterTypeCoef = CharacterTypeReviser.GetAtkCoeff(defendingChara);
			return BufParam(baseAtk, passiveCoef, locationCoef, killerCoef, characterTypeUnitCoef, characterTypeCoef);
		}

		public int GetDef(IBattleChara defendingChara, CWFSpecialEffectReviser specialEffectReviser = null)
		{
			var baseDef = GetBaseDef();
			var passiveCoef = passiveSkillReviser.DefCoeff();
			var locationCoef = locationSkill == null || !locationSkill.IsValid() ? RESISTS_VALUE_MAX : locationSkill.DefCoeff();
			var killerCoef = killerReviser.DefCoeff(defendingChara);
			var characterTypeUnitCoef = this.parentUnit != null ? this.parentUnit.GetCharacterTypeUnitReviser().CoefficientDef : 0;
			var characterTypeCoef = CharacterTypeReviser.GetDefCoeff(defendingChara);
			return BufParam(baseDef, passiveCoef, locationCoef, killerCoef, characterTypeUnitCoef, characterTypeCoef);
		}

		public int GetWis(IBattleChara defendingChara, CWFSpecialEffectReviser specialEffectReviser = null)
		{
			var baseWis = GetBaseWis();
			var passiveCoef = passiveSkillReviser.WisCoeff();
			var locationCoef = locationSkill == null || !locationSkill.IsValid() ? RESISTS_VALUE_MAX : locationSkill.WisCoeff();
			var killerCoef = killerReviser.WisCoeff(defendingChara);
			var characterTypeUnitCoef = this.parentUnit != null ? this.parentUnit.GetCharacterTypeUnitReviser().CoefficientWis : 0;
			var characterTypeCoef = CharacterTypeReviser.GetWisCoeff(defendingChara);
			return BufParam(baseWis, passiveCoef, locationCoef, killerCoef, characterTypeUnitCoef, characterTypeCoef);
		}

		/// <summary>
		/// Lu値は1以下は存在しない
		/// </summary>
		public int GetLuck()
		{
			// Luck below 1 is raised to 1.
			return Math.Max(1, (int)this.characterData.Luck);
		}

		public float GetGiveDamageCoeff()
		{
			// get buff value
			return bufReviser.GetGiveDamageCoff();
		}

		public float GetTakeDamageCoeff()
		{
			var abnormalValue = this.abnormalStateReviser.GetTakeDamageCoeff();

			// get buff value
			var bufValue = bufReviser.GetTakeDamageCoff();

			// Abnormal-state and buff coefficients multiply, so 1.2 and 0.5 give 0.6.
			return abnormalValue * bufValue;
		}

		private void UpdateBufTurn()
		{
			// Buffs that expired during this turn's update are kept until the next turn for
			// GetAutoClearedBufs.
			autoClearedBufList = bufReviser.UpdateTurn();
		}

		public List<BufID> GetAutoClearedBufs()
		{
			// Returns a copy so callers cannot change the stored list.
			return new List<BufID>(autoClearedBufList);
		}
		#endregion public method

		public TraitKiller GetTargetKiller(IBattleChara targetChara)
		{
			return killerReviser.GetTargetKiller(targetChara);
		}

		#region skill gauge
		/// <summary>
		/// スキルを持っているか
		/// </summary>
		/// <returns><c>true</c> id valid normal skill<br/>
		/// <c>false</c> otherwise.</returns>
		public bool HasActiveSkill()
		{
			var skill = GetActiveSkill();
			// A character counts as having a skill when either the normal or the super skill is
			// valid; the gauge methods below treat a skill-less character as having a 0 gauge.
			if (skill.NormalSkillParam.IsValid || skill.SuperSkillParam.IsValid)
			{
				return true;
			}
			return false;
		}

		public int GetCurrentSkillGauge()
		{
			if (!HasActiveSkill())
			{
				return 0;
			}
			// The raw gauge is -1 after SetSkillUsed, and this method reports that as 0.
			var ret = GetRawCurrentSkillGauge();
			if (ret < 0)
			{
				return 0;
			}
			return ret;
		}

		public void AddSkillGaugeByAttack(int addValue, CWFSpecialEffectReviser cwfSpecialEffectReviser = null)
		{
			// Stores the amount AddSkillGauge actually added, after the coefficient and the cap.
			addedSkillGaugeByAttack += AddSkillGauge(addValue, cwfSpecialEffectReviser);
			auraCountByAttack += addValue;
		}


		/// <summary>
		/// 計算。＋して最大値で止める
		/// </summary>
		/// <returns>The skill gauge.</returns>
		/// <param name="addValue">Add value.</param>
		public int AddSkillGauge(int addValue, CWFSpecialEffectReviser cwfSpecialEffectReviser = null)
		{
			if (!HasActiveSkill())
			{
				return 0;
			}
			int skill = GetRawCurrentSkillGauge();
			int max = GetMaxSkillGauge();
			// A gauge already at max is left unchanged and returns 0.
			if (skill < max)
			{
				var correctValue = addValue;
				if (cwfSpecialEffectReviser != null)
				{
					// The special-effect coefficient scales the amount before the cap, and the
					// result is truncated to int.
					correctValue = (int)(correctValue * cwfSpecialEffectReviser.GetSkillGaugeCoeff());
				}

				// With 90 of 100 and 20 added the result is capped at 100 and 10 is returned.
				int after = skill + correctValue;
				if (after > max)
				{
					after = max;
				}
				SetRawCurrentSkillGauge(after);
				return after - skill;
			}
			return 0;
		}

		public void SetSkillGaugeRate(float gaugeRate)
		{
			// Sets the gauge to a fraction of max. With max 100 and rate 0.5 the target is 50.
			// From 80 the diff is -30, so the raw gauge is set to 50 directly; from 20 the diff is
			// 30 and is added through AddSkillGauge.
			var skillGaugeValue = GetMaxSkillGauge() * gaugeRate;
			var skillGaugeValueInt = (int)Math.Round(skillGaugeValue);
			var diff = skillGaugeValueInt - GetCurrentSkillGauge();
			if (diff < 0 && HasActiveSkill())
			{
				SetRawCurrentSkillGauge(skillGaugeValueInt);
			}
			else
			{
				AddSkillGauge(diff);
			}
		}

		public void SetSkillGaugeMax()
		{
			// Adds the full max, which AddSkillGauge caps, so the gauge ends at max.
			AddSkillGauge((int)this.characterData.MaxBtlSklGauge);
		}

		public int GetMaxSkillGauge()
		{
			if (!HasActiveSkill())
			{
				return 0;
			}
			//通常スキル最大値
			return (int)this.characterData.MaxBtlSklGauge;
		}

		/// <summary>
		/// Gets the added skill gauge by attack.
		/// </summary>
		/// <returns>The added skill gauge by attack.</returns>
		public int GetAddedSkillGaugeByAttack()
		{
			if (!HasActiveSkill())
			{
				return 0;
			}
			return this.addedSkillGaugeByAttack;
		}

		public int GetAuraCount()
		{
			return this.auraCountByAttack;
		}

		/// <summary>
		/// HPを見て覚醒にする
		/// </summary>
		private void UpdateSkillOrSuperSkill()
		{
			// Switches to the super skill when HP is at or below 20% of max and a valid super
			// skill exists. For example, 20 of 100 HP gives 0.2 and turns it on. Otherwise the
			// normal skill is used.
			if (!HasActiveSkill())
			{
				return;
			}
			if (GetHpRate() <= 0.2f && GetActiveSkill().SuperSkillParam.IsValid && GetActiveSkill().SuperSkillParam.IsSuperSkill)
			{
				GetActiveSkill().SetSuperSkill(true);
			}
			else
			{
				GetActiveSkill().SetSuperSkill(false);
			}
		}
		#endregion skill



		public BattleActiveSkillModel GetActiveSkill()
		{
			return this.battleActiveSkill;
		}

		public IBattleActiveSkillModel GetActiveSkillIF()
		{
			return this.GetActiveSkill();
		}

		public bool IsAbleSkill()
		{
			if (!HasActiveSkill())
			{
				return false;
			}
			// The Seal abnormal state blocks the skill even with a full gauge.
			if (IsValidAbnormalState(AbnormalStateID.Seal))
			{
				return false;
			}
			if (!IsAlive())
			{
				return false;
			}
			// Needs a full gauge and a nonzero max, so a max of 0 never allows the skill.
			return this.characterData.CurrentBtlSklGauge >= this.characterData.MaxBtlSklGauge && this.characterData.MaxBtlSklGauge != 0;
		}

		public bool IsSkillGaugeMax()
		{
			return this.characterData.CurrentBtlSklGauge >= this.characterData.MaxBtlSklGauge && this.characterData.MaxBtlSklGauge != 0;
		}

		public TurnStartTraitRecovery PreProcessTurn(BattleRandom random, bool isFirstTurn, CWFSpecialEffectReviser cwfSpecialEffectReviser = null)
		{
			// Clears last turn's per-turn records first so stale damage, cures and gauge counts
			// are not reported for this turn.
			DamageOverTimeThisTurn = null;

			CharacterTypeCureInfoThisTurn.Clear();

			addedSkillGaugeByAttack = 0;
			auraCountByAttack = 0;

			UpdateAbnormalStateRecovery(random);

			UpdateBufTurn();

			// Turn-start traits run after abnormal-state recovery and buff expiry, and before the
			// super-skill check, which then sees any HP they changed.
			TurnStartTraitRecoveryThisTurn = TurnStartTraitRecovery.ProcessTurnStartTrait(this, isFirstTurn, cwfSpecialEffectReviser);

			UpdateSkillOrSuperSkill();

			this.CharacterTypeReviser.IsSatisfyCureCondition = false;

			return TurnStartTraitRecoveryThisTurn;
		}

		public void PostProcessTurn(int addSkillGaugeValue, CWFSpecialEffectReviser cwfSpecialEffectReviser = null)
		{
			// A used skill (gauge -1) restarts the gauge at 0 instead of adding this turn's gain.
			if (IsSkillUsed())
			{
				this.ResetSkillGauge();
			}
			else
			{
				if (this.IsAlive())
				{
					this.AddSkillGauge(addSkillGaugeValue, cwfSpecialEffectReviser);
				}
			}
			UpdateSkillOrSuperSkill();
		}

		/// <summary>
		/// Sets the skill used.
		/// </summary>
		public void SetSkillUsed()
		{
			// -1 marks the skill as used this turn; IsSkillUsed and PostProcessTurn check for a
			// negative gauge.
			this.characterData.CurrentBtlSklGauge = -1;
		}

		public bool IsSkillUsed()
		{
			return this.characterData.CurrentBtlSklGauge < 0;
		}

		public BattleSpecialActionModel GetAISpecialAction()
		{
			return this.battleSpecialAction;
		}

		public BattlePassiveSkillReviser GetPassiveSkill()
		{
			return this.passiveSkillReviser;
		}

		public CharacterTypeReviser GetCharacterTypeReviser()
		{
			return this.CharacterTypeReviser;
		}

		/// <summary>
		/// ドロップアイテムリストを取得する
		/// </summary>
		/// <returns>The drop item data.</returns>
		public List<BattleDropItemData> GetDropItemData()
		{
			var ret = new List<BattleDropItemData>();
			// Wraps each reserved loot entry as one drop item, in the same order.
			foreach (CharacterReservedLoot loot in this.characterData.ReservedLoots)
			{
				ret.Add(new BattleDropItemData(loot));

			}
			return ret;
		}

		public int GetPositionIndex()
		{
			// Needs SetUnit to have been called and the unit to have a player. Returns -1 when the
			// deployment info does not contain this character.
			var info = this.parentUnit.GetPlayer().DeploymentInfo.Find(this);
			if (info != null)
			{
				return info.PositionIndex;
			}
			return -1;
		}

		public bool IsInFront()
		{
			// Same lookup as GetPositionIndex; a character missing from deployment is neither in
			// front nor in the rear.
			var info = this.parentUnit.GetPlayer().DeploymentInfo.Find(this);
			if (info != null)
			{
				return DeploymentInfo.IsInFront(info);
			}
			return false;
		}

		public bool IsInRear()
		{
			var info = this.parentUnit.GetPlayer().DeploymentInfo.Find(this);
			if (info != null)
			{
				return DeploymentInfo.IsInRear(info);
			}
			return false;
		}

		#region private function
		private int GetRawCurrentSkillGauge()
		{
			return this.characterData.CurrentBtlSklGauge;
		}

		private void SetRawCurrentSkillGauge(int skillGauge)
		{
			this.characterData.CurrentBtlSklGauge = skillGauge;
		}

		private void ResetSkillGauge()
		{
			this.characterData.CurrentBtlSklGauge = 0;
		}


		private int GetBaseAtk()
		{
			return (int)this.characterData.EffectiveAtk;
		}

		private int GetBaseDef()
		{
			return (int)this.characterData.EffectiveDef;
		}

		private int GetBaseWis()
		{
			return (int)this.characterData.EffectiveWis;
		}


		#endregion private function

		public CharacterData MakeCharacterData(bool isFinishBattle)
		{
			return this.characterData.Clone();
		}

		public bool IsValidSpecialFeature(SpecialFeatureType sfType)
		{
			// True when at least one entry equals the requested type.
			var ret = this.characterData.validSpecialFeatures.FindAll(x => x == sfType);
			return ret.Count > 0;
		}

		public bool IsValidSpecialFeature()
		{
			// True when any special feature is present.
			return this.characterData.validSpecialFeatures.Count > 0;
		}
	}
}
