/*
 * Shows or hides a tab at once by setting its AnimatedAlpha to 1 or 0; Setup does nothing.
 */
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcRankingPositionTabController : GameBehaviour
	{
		[SerializeField]
		private AnimatedAlpha mainAlpha = null;
		
		
		public void Setup()
		{
		}
		
		public void ShowImmediately()
		{
			mainAlpha.alpha = 1f;
		}
		
		public void HideImmediately()
		{
			mainAlpha.alpha = 0f;
		}
	}
}
