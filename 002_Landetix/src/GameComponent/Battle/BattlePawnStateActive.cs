/*
 * Idle state of a pawn. Its coroutine can first turn the pawn to its base look-at point and then
 * starts the wait action. It answers damage and hate events by moving to the damaged or defend
 * state.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.Battle
{
	public class BattlePawnStateActive : BattlePawnState
	{
		public	bool	bRotateToBase	= false;
		public	float	crossfadeTime	= 0.2f;
		
		public BattlePawnStateActive ()
		{
			stateName = "Active";
		}
		
		protected override void	OnBeginState(string previousPhase)
		{
		}

		protected override IEnumerator	Coroutine()
		{
			if ( bRotateToBase )
			{
				// The loop below holds back the wait action until this rotation finishes.
				BattlePawnActionRotateTo rotateToInitial = pawn.DoAction<BattlePawnActionRotateTo>() as BattlePawnActionRotateTo;
				rotateToInitial.PointToLookAt= pawn.BaseLookAtPosition;
				while (!rotateToInitial.IsFinished())
				{
					yield return null;
				}
			}
			
			BattlePawnActionWait waitAction = pawn.DoAction<BattlePawnActionWait>() as BattlePawnActionWait;
			// Crossfade is assigned after DoAction returns the wait action.
			waitAction.crossfadeTime = crossfadeTime;
		}
		
		public override bool	DoHandleEvent( int eventID )
		{
			// Accepts only TakeDamage and TakeHate; any other ID returns false.
			return ( eventID == (int)(BattlePawnStateEvID.TakeDamage) ||
					 eventID == (int)(BattlePawnStateEvID.TakeHate) );
		}
		
		protected override bool HandleEvent(BattleStateEvParam ev)
		{
			BattlePawnStateEvParam	event_param	= ev as BattlePawnStateEvParam;
			BattlePawnStateEvID		event_id	= (BattlePawnStateEvID)ev.ID;
			switch( event_id )
			{
				case BattlePawnStateEvID.TakeDamage:
				{
					BattlePawnStateDamaged damaged = pawn.StateMachine.GetState<BattlePawnStateDamaged>();
					if( damaged != null )
					{
						// The damaged state receives the incoming damage and "Defend" as its
						// PushBackStateName before it is entered.
						damaged.DamageInfo		= event_param.DamageInfo;
						damaged.PushBackStateName	= "Defend";
						damaged.GotoThis();	
					}
				}
				break;
				case BattlePawnStateEvID.TakeHate:
				{
					BattlePawnStateDefend defend = pawn.StateMachine.GetState<BattlePawnStateDefend>();
					if( defend != null )
					{
						defend.GotoThis();	
					}
				}
				break;
			}
			
			// Returns true even when the required state is absent and no transition happens.
			return true;	
		}
	}
}
//EOF
