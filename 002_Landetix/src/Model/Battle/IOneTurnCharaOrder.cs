/*
 * Gives the front deployment list and a lookup of deployment info by position index.
 */
namespace Landetix.Model.Battle
{
	using Landetix.Model.Character.Trait;
	using System.Collections.Generic;
	
	public interface IOneTurnCharaOrder
	{
		List<IDeploymentInfo> DeploymentInfoListInFrontIF {get;}
		IDeploymentInfo FindIF(int inPositionIndex);
	}
}
