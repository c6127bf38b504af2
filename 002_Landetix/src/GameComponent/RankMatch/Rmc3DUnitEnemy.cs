/*
 * An enemy-side unit whose only change is that each troop is created as an Rmc3DTroopEnemy.
 */
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	//! 3d部隊オブジェクトコンポーネント
	public class Rmc3DUnitEnemy : Rmc3DUnitBase
	{	
		//! 部隊生成
		protected override Rmc3DTroop CreateTroop( GameObject go, Rmc3DPawnMaterial pawnMaterial )
		{
			var troop =  go.AddComponent< Rmc3DTroopEnemy >();
			troop.Initialize( go, pawnMaterial );
			return troop;
		}
	}
}
