/*
 * Base for pawn states that caches the BattlePawn found on the same GameObject at initialization,
 * plus an event parameter carrying a pawn and its damage info.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class BattlePawnState : BattleState
	{
		protected BattlePawn pawn;

		protected override void OnInitialize ()
		{
			pawn = this.GetComponent<BattlePawn> ();
		}
	}

	public class BattlePawnStateEvParam : BattleStateEvParam
	{
		public BattlePawn			Pawn;
		public BattleDamageInfo		DamageInfo;
	}
}
//EOF
