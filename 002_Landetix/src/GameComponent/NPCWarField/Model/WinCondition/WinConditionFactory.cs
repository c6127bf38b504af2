/*
 * Maps a numeric win-condition type to a condition object for one player.
 */
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Model.WinCondition
{
	public class WinConditionFactory
	{
		public WinConditionFactory()
		{
		}

		public IWinCondition Create(uint winConditionType, IPlayer player, IWarField warField)
		{
			IWinCondition winCondition = null;

			// Codes 1, 2, 4 and 5 each have their own class; 3, 0 and every other value get a
			// NullWinCondition, so the result is never null.
			switch (winConditionType)
			{
				case 1 :			// 敵軍大将
					winCondition = new DefeatMainUnit (player, warField);
					break;
				
				case 2 :			// 敵軍殲滅
					winCondition = new DefeatAll (player, warField);
					break;
				
				case 4 :			// 本陣を制圧する
					winCondition = new OccupyHomeArea (player, warField);
					break;
				
				case 5 :			// 目標エリアを制圧する
					winCondition = new OccupyObjectiveArea (player, warField);
					break;
				
				default:
					winCondition = new NullWinCondition (player, warField);
					break;
			}

			return winCondition;
		}
	}
}
