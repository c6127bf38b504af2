using UnityEngine;
using Landetix.Model.Battle;

/// <summary>
/// BattlePawnAction stands for the most fundamental action component of BattlePawn.
/// 
/// It is served for basic function to manage the begin/end of the action, and the events of the action.
/// </summary>
namespace Landetix.GameComponent.Battle
{
	public class BattlePawnAction : GameBehaviour
	{
		/// <summary>
		/// Is this action began?
		/// </summary>
		/// <value><c>true</c> if this instance is begun; otherwise, <c>false</c>.</value>
		public bool isBegun
		{
			get
			{
				return bBegun;
			}
			private set
			{
				bBegun = value;
			}
		}
		private bool bBegun = false;
		
		/// <summary>
		/// The pawn which owns this action.
		/// </summary>
		protected BattlePawn pawn;
		
		/// <summary>
		/// This member begins the action.
		/// 
		/// Please override this member in the inherited class if you want to implement the function to initialize.
		/// </summary>
		protected virtual void BeginAction()
		{
			// Override this member in the inherited class to implement initialization.
		}
		
		/// <summary>
		/// This member ends the action.
		/// 
		/// Please override this member in the inherited class if you want to implement the function to terminate.
		/// </summary>
		protected virtual void EndAction()
		{
			// Override this member in the inherited class to implement termination.
		}
		
		/// <summary>
		/// This member is called once when the anim event occurs.
		/// 
		/// Please override this member in the inherited class if you want to get the anim event.
		/// </summary>
		protected virtual void OnAnimNotify(string message)
		{
			// Override this member in the inherited class to implement handling of anim events.
		}
		
		/// <summary>
		/// Check this action is finished.
		/// 
		/// Please override this member in inherited class if you want to change the finishing conditon from the defaults.
		/// 
		/// The default get a true value.
		/// </summary>
		public virtual bool IsFinished()
		{
			// Override this member in the inherited class to change the finishing conditon from the defaults.
			return true;
		}
		
		/// <summary>
		/// Raised when the object becomes enabled and active.
		/// </summary>
		void Start()
		{
			// Get a instance of pawn.
			pawn = GetComponent<BattlePawn>();
			
			// BeginAction runs before bBegun is set, so an IsFinished override that tests isBegun
			// still reports false while BeginAction itself runs.
			BeginAction();
			
			bBegun = true;
		}
		
		/// <summary>
		/// This member stops the action of a pawn.
		/// 
		/// It calls EndAction() to inherited class, and it stop the action.
		/// </summary>
		public void StopAction()
		{
			// Stopping runs only the subclass EndAction; isBegun stays true afterwards.
			EndAction();
		}
		
		/// <summary>
		/// This member notifies the event of the anim.
		/// 
		/// It calls OnAnimNotify() to inherited class.
		/// </summary>
		public void EventAnimNotify(string message)
		{
			OnAnimNotify(message);
		}
		
		/// <summary>
		/// Gets a transform of bone that matches the requested bone name in a pawn.
		/// </summary>
		protected Transform GetBone(string boneName)
		{
			return pawn.GetBone(boneName);
		}
		
		/// <summary>
		/// Plays the attack sound effect from owner squad.
		/// </summary>
		protected void PlayAttackSE(AttackSEParam.PlayTimming timming)
		{
			BattleSquad squad = pawn.OwnerSquad;
			// With no owner squad or no attack sound settings, no sound plays for any timing.
			if(null == squad || null == squad.AttackSE)
			{
				return;
			}
			
			// 射撃の攻撃モーションでは、スキル効果音によって攻撃タイミング音声が上書きされないように発声を一度のみにする.
			if(AttackSEParam.PlayTimming.OnShoot == timming)
			{				
				// The normal attack sound plays at most once per squad, because the flag lives on
				// the squad and is shared by every pawn in it.
				if(squad.AttackSE.IsEnableNormalAttackSE && squad.IsPlaiedNormalAttackSE == false)
				{
					float delay = 0.0f;
					BattleSoundUtil.PlaySquadAttack(squad, delay);
					squad.IsPlaiedNormalAttackSE = true;
				}
			}
			
			// スキル効果音を鳴らすかどうか.
			if(squad.AttackSE.skillSEPlayTimming == timming)
			{
				bool bResult = false;
				// A negative maxPlayTimes means no limit and zero means the skill sound never
				// plays. A positive value caps plays per squad; for example, 3 allows plays while
				// the counter is 0, 1 or 2.
				if(squad.AttackSE.skillSEParam.maxPlayTimes < 0)			// 回数制限なし
				{
					bResult = true;
				}
				if((squad.AttackSE.skillSEParam.maxPlayTimes > 0) &&		// 1回以上
				   (squad.AttackSkillSEPlayTimes < squad.AttackSE.skillSEParam.maxPlayTimes))
				{
					bResult = true;
				}
				
				if(true == bResult)
				{					
					float delay = squad.AttackSE.skillSEPlayDelayTime;
			
					// モーションが射撃モードの場合.
					if(squad.AttackSE.IsEnableNormalAttackSE &&
				  	  PawnAttribute.Rifle == squad.GetPawnAttribute())
					{
						// Rifle squads with a normal attack sound get the skill sound half a
						// second later; for example, a 0.2 s setting plays at 0.7 s.
						delay += 0.5f; // 射撃モードの場合は攻撃SEが鳴る前にスキルSEが鳴るので、座標一定になるように、遅延させる
					}
					
					BattleSoundUtil.PlaySkillAttackSE(squad, squad.AttackSE.skillSEParam, delay);
					// The counter is kept on the squad, so the cap covers all of its pawns
					// together.
					squad.AttackSkillSEPlayTimes++;
				}
			}
		}

	} // end of class.
} //end of namespace.
