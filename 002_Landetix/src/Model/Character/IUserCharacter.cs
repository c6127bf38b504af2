/*
 * An owned character as the player's collection sees it: disposal and creation time, settable New,
 * Evolved and Protected flags, limit break state, and Update calls for character type, effects,
 * trait and resistance models.
 */
namespace Landetix.Model.Character
{
	using System;
	using System.Collections.Generic;
	
	using Landetix.Model.Character.Trait;
	using Landetix.Model.Character.CharacterType;
	using Landetix.Dao.PlayerData;
	
	public interface IUserCharacter : ICharacter, ILeveledCharacter
	{
		bool IsDisposed{get;}
		long CreatedAt{get;}
		
		bool IsNew {get; set;}
		bool IsEvolved {get; set;}
		bool IsProtected {get; set;}
		
		uint LastMaturingCharacterTypeID {get;}
		
		bool IsEnhancedFully {get;}
		bool IsLimitBreakable {get;}
		
		void UpdateCurrentCharacterType();
		void UpdateMaturedCharacterTypeEffects();
		void UpdateTraitModel();
		void UpdateResistanceModel();
		bool IsExtraFeatureMatch(int matchTypeID);
		/// <summary>
		/// ExtraFeatureInitialize takes an optional list of nullable ids, and
		/// ExtraFeatureBuildByList takes an optional callback; both default to null.
		/// </summary>
		void ExtraFeatureInitialize(IList<uint?> extraFeatureList = null);
		void ExtraFeatureBuildByList(Action callback = null);
		uint AddLimitBreakExp(uint exp);
		uint AddLimitBreakLevel(uint level);
		void UpdateCharacterBoostModel(List<IUserWarFieldParameterBoostSettingData> userWarFieldParameterBoostSettingData);
	}
}
