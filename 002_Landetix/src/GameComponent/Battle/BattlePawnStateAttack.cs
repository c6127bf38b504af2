/*
 * Shared base for attack states. It holds the configured damage entries and gives subclasses
 * helpers to clone those entries stamped with the attacking pawn, and to notify targets when
 * targeting starts and ends.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	public class BattlePawnStateAttack : BattlePawnState
	{
		[SerializeField	]
		public List<BattleDamageInfo>	DamageInfos;
		
		public BattlePawnStateAttack ()
		{
			stateName = "Attack";
		}
		
		/// <summary>
		/// Builds a new list with one clone per configured entry, each filled with this pawn, its
		/// squad and its attribute; DamageInfos must be non-null.
		/// </summary>
		protected List<BattleDamageInfo> CopyGetDamamgeInfos()
		{
			List<BattleDamageInfo> copiedInfos = new List<BattleDamageInfo>();
			
			foreach( var info in DamageInfos )
			{
				BattleDamageInfo copiedInfo		= info.Clone();
				copiedInfo.From					= pawn;
				copiedInfo.FromSquad			= pawn.OwnerSquad ;
				copiedInfo.PawnType				= pawn.GetPawnAttribute();
				
				copiedInfos.Add( copiedInfo );
			}
			
			return	copiedInfos;	
		}

		protected override void OnBeginState (string previousPhase)
		{
		}
		
		protected override void OnEndState (string nextPhase)
		{
		}
		
		protected void Target()
		{
			foreach( BattlePawn target in pawn.Targets )
			{
				target.NotifyTargetted( pawn, true );	
			}
			// Set only after every target has been notified; Untarget does not clear it.
			pawn.TargetNotified	= true;
		}
		protected void Untarget()
		{
			foreach( BattlePawn target in pawn.Targets )
			{
				target.NotifyFinishTargetted( pawn, true );	
			}
		}

		public void DebugDumpTarget()
		{
			string	str	= string.Empty;

			foreach( BattlePawn target in pawn.Targets )
			{
				str	+= target.name + ", ";	
			}
			
			Debug.Log (pawn.name + "'s target name:" + str );
		}
	}
}
//EOF
