/*
 * A snapshot of one character's situation for the turn, which BattleUnitAI hands to
 * PrepareNextAIAction so the master AI can pick a matching action.
 */
namespace Landetix.Model.Battle
{
	/// AI行動決定の境界.
	public class BattleAIRequirement
	{
		public uint TurnCount;
		public uint LifeRatio;
		public uint LivingCharaNum;
		public bool HasSealAbnormalState;
		
		public BattleAIRequirement (
			uint turnCount,
			uint lifeRatio,
			uint livingCharaNum,
			bool hasSealAbnormalState)
		{
			this.TurnCount				= turnCount;
			this.LifeRatio				= lifeRatio;
			this.LivingCharaNum 		= livingCharaNum;
			this.HasSealAbnormalState 	= hasSealAbnormalState;
		}
	}
}
