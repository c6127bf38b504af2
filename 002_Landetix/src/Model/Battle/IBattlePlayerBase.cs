/*
 * Exposes a battle player's name, side, unit and deployment order.
 */
namespace Landetix.Model.Battle
{
	public interface IBattlePlayerBase
	{
		string Name {get;}
		IOneTurnCharaOrder DeploymentInfoIF {get;}
		
		IBattleUnit GetUnitIF();
		
		Side GetSide();
	}
}
