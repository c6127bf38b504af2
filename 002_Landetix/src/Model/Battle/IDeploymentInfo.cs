/*
 * Read-only placement record pairing a battle chara with its current and previous position index.
 */
namespace Landetix.Model.Battle
{
	public interface IDeploymentInfo
	{
		IBattleChara CharaIF {get;}
		int PositionIndex {get;}
		int PrevPositionIndex {get;}
		bool IsPositionChanged {get;}
		bool IsInvokeSkill {get;}
		bool IsThisInFront {get;}
		bool IsThisInRear {get;}
	}
}
