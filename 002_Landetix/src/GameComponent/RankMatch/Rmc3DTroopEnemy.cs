/*
 * An enemy troop that names its start-of-battle animation after its own index and the selected
 * friend unit.
 */
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	//! 部隊オブジェクトコンポーネント
	public class Rmc3DTroopEnemy : Rmc3DTroop
	{
		//=========================================================================
		//! public
		//=========================================================================		
		//=========================================================================
		//! protected
		//=========================================================================
		//! アニメ名取得
		protected override string GetStartBattleAnimationStateName()
		{
			// Only a friend index of 2 selects the R variant, and any other value gives L.
			// TroopIndex 7 with friend index 2 gives "enemy_07R", since D2 pads the index to two
			// digits.
			int selectFriendIndex = Rmc3DRoot.Instance.GetSelectedFrinedUnitIndex();
			
			//! 名称決め打ち
			var lr = ( selectFriendIndex == 2 ) ? "R" : "L";
			
			var unitIndexString = TroopIndex.ToString( "D2" );
			
			return string.Format( startBattleAnimationNameFormat, unitIndexString, lr );
		}
		
		//=========================================================================
		//! private
		//=========================================================================
		private static readonly string startBattleAnimationNameFormat = "enemy_{0}{1}";
	}
}
