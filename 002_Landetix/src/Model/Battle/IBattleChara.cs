/*
 * Declares what the battle code can read from one combatant: identity, level, exp and maturity
 * figures, hit points, stat getters, abnormal states and bufs, skill gauge and skills, drops, and
 * position in the formation. DamageOverTimeThisTurn is the one property with a setter; every other
 * property is get-only. The other ThisTurn properties hand out per-turn data as objects.
 */
namespace Landetix.Model.Battle
{
	public interface IBattleChara
	{
		Landetix.Model.Character.Trait.TraitModel Trait {get;}
		Landetix.Model.Character.Trait.IResistance Resistance {get;}
		Landetix.Model.Clan.ClanModel Clan {get;}
		Landetix.Model.Character.CharacterType.CharacterTypeModel CharacterType {get;}
		
		BattleSimpleCharaDetailViewModel SimpleCharaDetailViewModel {get;}
		
		DamageOverTime DamageOverTimeThisTurn {get; set;}
		CharacterTypeCureInfo CharacterTypeCureInfoThisTurn {get;}
		
		TurnStartTraitRecovery TurnStartTraitRecoveryThisTurn {get;}
		
		byte SlotID {get;}
		
		bool IsLeader();
		
		Side GetSide();
		
		int GetIndexInUnit();
		
		int GetId();
		int GetCharaId();
		string GetName();
		PawnAttribute GetAttribute();
		uint GetBelongingTo();
		
		uint GetJobID();
		
		bool IsAIDriven();
		
		
		uint CurrentLv {get;}
		uint MaxLv {get;}
		uint Rarity {get;}
		int ExpForCurrentLv {get;}
		int MaxExpForCurrentLv {get;}
		
		int CurrentCharacterTypeMaturity {get;}
		int CurrentCharacterTypeMaxMaturity {get;}
		bool IsCharacterOnMaturePhase {get;}
		
		
		string NickName {get;}
		
		int GetHp();
		int GetHpMax();
		/// <summary>
		/// IsAlive and IsDeadFromFirst are separate queries, and GetHpRate is a float beside the
		/// int HP pair.
		/// </summary>
		bool IsAlive();
		bool IsDeadFromFirst();
		float GetHpRate();
		uint GetHpMaxAdditional();
		
		/// <summary>
		/// GetAtk, GetDef and GetWis take the chara on the other side plus an optional
		/// CWFSpecialEffectReviser that defaults to null, so their result can depend on the target.
		/// GetLuck takes neither.
		/// </summary>
		int GetAtk(IBattleChara defendingChara, CWFSpecialEffectReviser specialEffectReviser = null);
		int GetDef(IBattleChara defendingChara, CWFSpecialEffectReviser specialEffectReviser = null);
		int GetWis(IBattleChara defendingChara, CWFSpecialEffectReviser specialEffectReviser = null);
		int GetLuck();
		
		/// <summary>
		/// Two overloads: one with no argument and one narrowed to a single AbnormalStateID.
		/// </summary>
		bool IsValidAbnormalState();
		bool IsValidAbnormalState(Landetix.Model.Character.Trait.AbnormalStateID stateID);
		
		System.Collections.Generic.List<Landetix.Model.Character.Trait.AbnormalStateID> GetCurrentAbnormalState();
		System.Collections.Generic.List<Landetix.Model.Character.Trait.AbnormalStateID> GetCuredAbnormalStates();
		
		string GetResistsString();
		
		bool IsValidBuf(BufID bufID);
		System.Collections.Generic.List<BufInfo> GetBufs();
		System.Collections.Generic.List<BufID> GetAutoClearedBufs();
		
		/// <summary>
		/// Chooses a TraitKiller against the given target chara.
		/// </summary>
		Landetix.Model.Character.Trait.TraitKiller GetTargetKiller(IBattleChara targetChara);
		
		bool HasActiveSkill();
		int GetCurrentSkillGauge();
		int GetMaxSkillGauge();
		int GetAddedSkillGaugeByAttack();
		int GetAuraCount();
		
		
		IBattleActiveSkillModel GetActiveSkillIF();
		bool IsAbleSkill();
		bool IsSkillGaugeMax();
		bool IsSkillUsed();
		
		BattlePassiveSkillReviser GetPassiveSkill();
		
		System.Collections.Generic.List<BattleDropItemData> GetDropItemData();
		
		int GetPositionIndex();
		bool IsInFront();
		bool IsInRear();
		
		/// <summary>
		/// Same pattern as the abnormal state checks: one overload takes a SpecialFeatureType and
		/// one takes nothing.
		/// </summary>
		bool IsValidSpecialFeature(SpecialFeatureType sfType);
		bool IsValidSpecialFeature();
	}
}
