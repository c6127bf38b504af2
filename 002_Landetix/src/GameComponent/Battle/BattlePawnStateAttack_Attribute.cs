/*
 * Empty intermediate class that the per-unit attack states derive from.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class BattlePawnStateAttack_Attribute : BattlePawnStateAttack
	{
	}
}
//EOF
