/*
 * Maps a numeric win-condition type to a new condition object bound to the given player and war
 * field.
 */
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Model.WinCondition
{
	/// <summary>
	/// WinConditionを生成するFactoryクラス
	/// </summary>
	public class WinConditionFactory
	{
		/// <summary>
		/// WinConditionを生成する
		/// </summary>
		public IWinCondition Create(uint winConditionType, IPlayer player, IWarField warField)
		{
			IWinCondition winCondition = null;

			switch (winConditionType)
			{
			case 1:
				winCondition = new DefeatMainUnit(player, warField);
				break;
			case 2:
				winCondition = new DefeatAll(player, warField);
				break;
			case 3:
				winCondition = new RoundLimit(player, warField);
				break;
			case 4:
				winCondition = new OccupyHomeArea(player, warField);
				break;
            case 5:
                winCondition = new OccupyObjectiveArea(player, warField);
                break;
			// Any code other than 1 to 5, including 0, yields a NullWinCondition, so callers never
			// receive null.
			default:
				winCondition = new NullWinCondition(player, warField);
				break;
			}
			return winCondition;
		}
	}
}
