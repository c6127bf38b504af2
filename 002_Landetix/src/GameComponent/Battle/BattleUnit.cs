using System.Collections.Generic;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// One side's squads in the battle scene (BattleGameInfo's FriendUnit or EnemyUnit): finds a
	/// squad by its index, lists the rear squads, and lists the side's characters that the end of
	/// a turn heals or hurts over time.
	/// </summary>
	public class BattleUnit : GameBehaviour
	{
		private List<BattleSquad> squads;

		public List<BattleSquad> Squads
		{
			get
			{
				if (squads == null)
				{
					squads = new List<BattleSquad>(GetComponentsInChildren<BattleSquad>(true));
				}
				return squads;
			}
		}

		public Side GetSide()
		{
			return BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit == this ? Side.A : Side.B;
		}

		public BattleSquad SquadOfIndex(int squadIndex)
		{
			return Squads.Find(squad => squad.SquadIndex == squadIndex);
		}

		public List<BattleSquad> GetSquadRears()
		{
			return Squads.FindAll(squad => squad.Rear);
		}

		/// <summary>
		/// Battles against another player have no rear positions: the rear squads are removed.
		/// </summary>
		public void TrimRearSquad()
		{
			GetSquadRears().ForEach(squad =>
			{
				Squads.Remove(squad);
				Destroy(squad.gameObject);
			});
		}

		/// <summary>
		/// A side without squads cannot fight.
		/// </summary>
		public bool IsValid()
		{
			return Squads.Count > 0;
		}

		public bool IsCompletelyDestroyed()
		{
			return Squads.TrueForAll(squad => squad.IsCompletelyDestroyed());
		}

		public bool HasHates()
		{
			return Squads.Exists(squad => squad.HasHates());
		}

		public List<IBattleChara> GetCureHpCharaList()
		{
			return GetCharas().FindAll(chara => chara.CharacterTypeCureInfoThisTurn != null
				&& chara.CharacterTypeCureInfoThisTurn.CureEffectID != 0 && chara.CharacterTypeCureInfoThisTurn.CureAmount > 0);
		}

		public List<IBattleChara> GetCuredAbnormalStateCharaList()
		{
			return GetCharas().FindAll(chara => chara.CharacterTypeCureInfoThisTurn != null
				&& chara.CharacterTypeCureInfoThisTurn.AbnormalStateToleranceEffectID != 0);
		}

		public List<IBattleChara> GetDamagedOverTimeCharaList()
		{
			return GetCharas().FindAll(chara => chara.DamageOverTimeThisTurn != null);
		}

		private List<IBattleChara> GetCharas()
		{
			return new List<IBattleChara>(BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetUnitIF(GetSide()).GetCharasIF());
		}
	}
}
