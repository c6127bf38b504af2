/*
 * Read-only description of a character kind: names and texts, rarity, cost, attribute and clan,
 * enhancement, sell and luck bounds, skill names and models, parameter ranks, lineage and
 * character type. It has no current level or exp; ILeveledCharacter adds those. Its methods derive
 * stats and exp from a level, rank a value, test attribute and lineage, and turn luck into a life
 * bonus.
 */
namespace Landetix.Model.Character
{
	using Landetix.Dao.MasterData;
	using Landetix.Model.Character.Trait;
	using Landetix.Model.Character.CharacterType;
	using Landetix.Model.Clan;
	using Landetix.Model.Character.Enhancement;
	
	public interface ICharacter
	{
		uint CharacterID {get;}
		string Name {get;}
		string Kana {get;}
		string Nickname {get;}
		string Description {get;}
		uint AttributeID {get;}
		string AttributeName {get;}
		bool AllowedToBeInDeck {get;}
		uint BelongingTo {get;}
		uint Rarity {get;}
		uint Cost {get;}
		
		/// <summary>
		/// Character type maturity uses a float coefficient beside uint maxima.
		/// </summary>
		uint CharacterTypeID {get;}
		float CharacterTypeMaxMaturityCoefficient {get;}
		uint CharacterTypeMaturityMax {get;}
		uint EnhancementMaturity {get;}
		uint EnhancementExpBase {get;}
		uint EnhancementLevelMin {get;}
		uint EnhancementLevelMax {get;}
		uint EnhancementActiveSkillLevelMin {get;}
		uint EnhancementActiveSkillLevelMax {get;}
		uint SellPriceMin {get;}
		uint SellPriceMax {get;}
		uint JobID {get;}
		string MessageNew {get;}
		string MessageEvolution {get;}
		string ClanName {get;}
		string BattlePassiveSkillName {get;}
		string BattlePassiveSkillDescription {get;}
		string BattlePassiveSkillSummary {get;}
		string BattleActiveSkillName {get;}
		string BattleSuperSkillName {get;}
		uint BattleSkillGaugeMax {get;}
		uint LuckMin {get;}
		uint LuckMax {get;}
		bool CanMature {get;}
		
		CharacterAttributeModel Attribute {get;}
		Landetix.Model.Curve.CurveBase EnhancementCurve {get;}
		
		CharacterLevelModel CharacterLevelModel {get;}
		
		ClanModel ClanModel {get;}
		
		TraitModel TraitModel {get;}
		IResistance ResistanceModel {get;}
		
		BattleActiveSkillModel BattleActiveSkill {get;}
		BattleActiveSkillModel BattleSuperSkill {get;}
		CharacterParameterRankModel RankOfAttack {get;}
		CharacterParameterRankModel RankOfDefense {get;}
		CharacterParameterRankModel RankOfWisdom {get;}
		
		CharacterLineageModel LineageModel {get;}
		
		CharacterTypeModel CharacterTypeModel {get;}
		
		/// <summary>
		/// The four stat getters and the two required-exp getters take a level. GetLevelOfExp goes
		/// the other way, from exp to level.
		/// </summary>
		uint GetAtkOfLevel(uint level);
		uint GetDefenseOfLevel(uint level);
		uint GetWisdomOfLevel(uint level);
		uint GetLifeOfLevel(uint level);
		uint GetLevelOfExp(uint exp);
		uint GetRequiredExpOfLevel(uint level);
		uint GetRequiredExpDiffOfLevel(uint level);
		/// <summary>
		/// Maps a raw uint onto a CharacterParameterRankModel, the same signature that
		/// ICharacterParameterRankStrategy declares.
		/// </summary>
		CharacterParameterRankModel EnrankValue(uint value);
		bool IsAttribute(CharacterAttributeModel.Types type);
		uint GetLuckLifeBonusOfLuck(uint luck);
		/// <summary>
		/// Takes another ICharacter, so lineage can be compared across any two characters.
		/// </summary>
		bool IsOnSameLineage(ICharacter character);
	}
}
