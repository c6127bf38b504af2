/*
 * One side's group of battle charas, linked back to its IBattlePlayerBase, with leader, alive-only
 * and by-id lookups plus location and passive skill data.
 */
namespace Landetix.Model.Battle
{
	using System.Collections.Generic;
	
	public interface IBattleUnit
	{
		IBattlePlayerBase GetPlayerIF();
		List<IBattleChara> GetCharasIF();
		Side GetSide();
		
		IBattleChara GetLeaderCharaIF();
		
		bool IsAlive();
		List<IBattleChara> GetAliveCharasIF();
		IBattleChara GetCharaOfIF(int battleCharaId);
		
		BattleLocationSkill GetLocationSkill();
		
		BattlePassiveSkillReviser GetPassiveSkill();
		
		bool IsThereAnySpecialFeaturedChara();
	}
}
