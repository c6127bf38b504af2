	/*
	 * Declares the per-turn calls a battle driver makes: InitializeOneTurn returns
	 * TurnStartTraitRecovery entries, ProcessOneTurn returns BattleAction entries and
	 * FinalizeOneTurn returns nothing, with helper, unit switch, order and auto mode calls beside
	 * them.
	 */
	using System.Collections.Generic;
	
	namespace Landetix.Model.Battle
	{
		
		public interface IBattleOperator
		{
			List<TurnStartTraitRecovery> InitializeOneTurn();
			
			HelperAppearanceInfo TryAddHelper();
			
			IBattleUnit SwitchNextEnemyUnit();
			
			HelperAppearanceInfo RecoverUnitAll(Side side);
			
			void UpdateSelectEnemyCharaOrder();		
			
			void SpecifyUserCharaSelect(Side side, List<BattleUserPlayer.CharaSelect> list);
			
			List<BattleAction> ProcessOneTurn();
			
			void FinalizeOneTurn();
			
			void SetAutoMode(bool isEnableAutoMode);
		}
	}
