/*
 * Read access to a running battle. It gives the battle type, turn count, auto mode, helper data,
 * an optional weather override and the current enemy index. It answers queries on remaining enemy
 * units, damage boosts, the first attacking side, result availability and attribute matchups.
 * Per-side access goes through GetPlayerIF, GetUnitIF, GetLocationSkill and GetCharaIF by position
 * index, and Operator gives the battle operator.
 */
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
	public interface IBattle
	{
		BattleType	currentBattleType	{	get;}

		bool        IsAnotherPlayerBattleType 	{	get;}

		uint		TurnCount			{	get;}

		bool        IsAutoMode      { get;}

		CharacterData HelperCharacterData { get; }


		WeatherType? overridingWetherType {	get;}

		int		EnemyIndex		{	get;}

		bool	IsSwitchableNextEnemyUnit	();

		bool	IsThereRestOfEnemyUnit();

		bool IsDamageBoosted	( Side side );

		int	GetTargetFacePos ( int    posIndex,	Side	targetSide);

		Side	GetFirstAttackingSide();

		bool	IsThereAnyNotAliveUnit();

		bool	IsAvailableResult();

		BattleResult	GetResult();

		IBattlePlayerBase		GetPlayerIF	(Side	s);

		int		GetEnemyItemDropCount	();

		/// <summary>
		/// GetAttributesByMatchType is the reverse lookup: the attributes that have a given match
		/// type against a defender.
		/// </summary>
		PawnAttributeMatchType	GetAttributeMatchType		(	PawnAttribute	attacker,	PawnAttribute	defender);
		List<PawnAttribute>		GetAttributesByMatchType	(	PawnAttribute	defender,	PawnAttributeMatchType	matchType );

		BattleLocationSkill	GetLocationSkill	(	Side	side	);
		IBattleChara	GetCharaIF	(	int	positionIndex	,Side	side	);
		IBattleUnit		GetUnitIF	(	Side	side				);
		List<IBattleChara>	GetAllCharaIF();
		bool	IsSpecifiedAttackOrder();

		CWFSpecialEffectLogParameter	GetCWFSpecialEffectLogParameter();


		List<IBattleChara>	GetDamageOverTimeCharaListIF();

		IBattleOperator		Operator	{	get;}
	
	}
}
