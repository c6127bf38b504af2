using UnityEngine;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{

	/// <summary>
	/// BattlePawnActionAttackBase is the base class for attack-like actions.
	/// 
	/// The damage infomation in BattlePawnActionAttackBase can be assigned according to some target.
	/// </summary>
	public class BattlePawnActionAttackBase : BattlePawnAction
	{
		/// <summary>
		/// List of the pawns are going to be attacked.
		/// 
		/// It is usually assigned on inspector.
		/// </summary>
		[SerializeField]	public List<BattlePawn> TargetPawns = null;
		
		/// <summary>
		/// List of the infomation of the damage to each target.
		/// 
		/// It is usually assigned on inspector.
		/// </summary>
		[SerializeField] public List<BattleDamageInfo> DamageInfos = null;
		
		/// <summary>
		/// Gets the damage info for the specified pawn.
		/// 
		/// Because the BattleDamageInfo can't be referenced as a value type,
		/// BattleDamageInfo.Clone() is called by this.
		/// </summary>
		protected BattleDamageInfo CloneGetDamageInfo(BattlePawn targetPawn)
		{
			// Damage info is matched by the target's owner squad, not by pawn, so every pawn of
			// one squad gets the same entry. When entries repeat, the first match wins.
			BattleDamageInfo ret = DamageInfos.Find((x) =>{return x.TargetSquad == targetPawn.OwnerSquad;});
			if(null == ret)
			{
				Debug.LogError("damage info is not found");
				return null;
			}
			// A copy is returned so callers can change Dir and Slomo without altering the shared
			// entry in DamageInfos.
			return ret.Clone();
		}
		
		/// <summary>
		/// Checks the target parameters for attack is valid.
		/// </summary>
		protected bool CheckValidTargetParam()
		{
			if(null == TargetPawns || 0 == TargetPawns.Count)
			{
				Debug.LogWarning("Target pawns count is zero. it needs at least one target pawn.");
				return false;
			}

			if(null == DamageInfos || 0 == DamageInfos.Count)
			{
				Debug.LogWarning("Damage info count is zero. it needs at least one damage info.");
				return false;
			}
			
			bool bValid = true;
			// Every target needs a damage info for its squad; one missing entry fails the whole
			// check.
			foreach(BattlePawn targetPawn in TargetPawns)
			{
				BattlePawn target = targetPawn;
				BattleDamageInfo info = DamageInfos.Find((x) =>{return x.TargetSquad == target.OwnerSquad;});
				if(null == info)
				{
					Debug.LogWarning("Damage info is not found for a target pawn.");
					bValid = false;
					break;
				}
			}
			
			return bValid;
		}
	} // end of class.

} //end of namespace.
