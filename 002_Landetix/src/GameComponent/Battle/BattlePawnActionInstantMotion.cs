using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle 
{
	/// <summary>
	/// This is a classes for the motion without parameters in a action of battle pawn.
	/// </summary>
	public class BattlePawnActionInstantMotion : BattlePawnAction
	{
		/// <summary>
		/// The target squad.
		/// </summary>
		[SerializeField]	public BattleSquad targetSquad;

		/// <summary>
		/// Parameters for motion.
		/// </summary>
		[SerializeField]	public MotionParam motionParam = new MotionParam();
		/// <summary>
		/// The rotation speed.
		/// </summary>
		[SerializeField] public float RotationSpeed = 10.0f;
		/// <summary>
		/// The point to look at.
		/// </summary>
		private Vector3 PointToLookAt;
		/// <summary>
		/// True during rotating.
		/// </summary>
		private bool isRotating = false;
		/// <summary>
		/// The stop rotation angle threshold.
		/// </summary>
		private float stopRotationAngleTheshold = 1.0f;
		/// <summary>
		/// True once the delay and the rotation are over and the motion has been asked to play.
		/// </summary>
		private bool isSequenceDone = false;

		/// <summary>
		/// Overrided this function to start action.
		/// </summary>
		protected override void BeginAction()
		{
			// 攻撃対象を見るように Pawn を回転させる.
			if(null != targetSquad)
			{
				PointToLookAt = targetSquad.BaryCenter;
				// ActionSequence starts Rotate after the delay; the flag lets EndAction stop it.
				isRotating = true;
			}
						
			StartCoroutine("ActionSequence");
		}
		
		/// <summary>
		/// Overrided this function to end action.
		/// </summary>
		protected override void EndAction()
		{
			if ( isRotating )
			{
				StopCoroutine("Rotate");
				isRotating = false;
			}
			StopCoroutine("ActionSequence");
		}
		
		/// <summary>
		/// Serves as the motion action sequence.
		/// </summary>
		private IEnumerator ActionSequence()
		{
			// 体勢を整える前に動きを停止する間、<Double>処理をウエイトさせる.
			if(0.0f < motionParam.AnimDelayTime)
			{
				// The optional delay comes before turning and before the animation starts.
				yield return BattleTapSpeedupUtil.WaitTimeDouble(motionParam.AnimDelayTime);
			}
		
			// The animation waits until the rotation has completed.
			if(null != targetSquad)
			{
				yield return StartCoroutine("Rotate");
			}
			
			// When the clip is missing or already playing, neither the sound nor the animation
			// starts.
			if( ( null != GetComponent<Animation>()[motionParam.AnimName] ) &&
				( false == GetComponent<Animation>().IsPlaying( motionParam.AnimName ) ) )
			{
				PlayAttackSE(AttackSEParam.PlayTimming.OnBegin);
				pawn.PlayAnimation(motionParam.AnimName, motionParam.AnimCrossFadeTime, motionParam.AnimStartTime, motionParam.AnimPlaybackSpeedRate * pawn.AttackSpeed);
			}
			isSequenceDone = true;
		}
		
		/// <summary>
		/// Serves to rotate the pawn.
		/// </summary>
		private IEnumerator Rotate()
		{
			// 普通に回転すればいいけど攻撃対象が自分の場合があるのでその場合なんとかする.
			Vector3 targetLookAtDir = Vector3.Normalize(PointToLookAt - this.transform.position);
			float angleToRotate = Vector3.Angle(this.transform.forward, targetLookAtDir);
			// A target at the pawn's own position gives a zero direction; that case, or an angle
			// under 1 degree, snaps and stops.
			if(UtilFunc.IsNearyZero(targetLookAtDir) || angleToRotate < stopRotationAngleTheshold)
			{
				this.transform.rotation = Quaternion.LookRotation(targetLookAtDir);
				yield break;
			}
			
			// 最大回転速度を角度が大きい場合に制限してやる
			float rotationSpeed = Mathf.Min(angleToRotate*0.2f, RotationSpeed);
			
			// The rate is capped at angle * 0.2 radians per second; for example, 30 degrees gives
			// 6. The cap holds for this rotation only; the field keeps its set speed.
			while(true)
			{
				if(Vector3.Angle(this.transform.forward, targetLookAtDir) < stopRotationAngleTheshold)
				{
					this.transform.rotation = Quaternion.LookRotation(targetLookAtDir);
					yield break;
				}
				else
				{
					float deltaTime = pawn.DeltaTime;
					Vector3 lookAt = Vector3.RotateTowards(this.transform.forward, targetLookAtDir, rotationSpeed*deltaTime, 0);
					this.transform.rotation = Quaternion.LookRotation(lookAt);
					
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// This function is the process at the timing of anim event fired.
		/// </summary>
		protected override void OnAnimNotify(string message)
		{
			if("Set" == message)
			{
				// A "Set" animation event maps to the OnSet sound timing and a "Shoot" event to
				// OnShoot; any other message is ignored.
				PlayAttackSE(AttackSEParam.PlayTimming.OnSet);
			}
			else if("Shoot" == message)
			{
				PlayAttackSE(AttackSEParam.PlayTimming.OnShoot);
			}
		}

		/// <summary>
		/// Checks this action is finished.
		/// </summary>
		public override bool IsFinished()
		{
			// The action finishes when the motion clip stops playing after the delay and rotation.
			return isBegun && isSequenceDone && !GetComponent<Animation>().IsPlaying(motionParam.AnimName);
		}

		/// <summary>
		/// Motion parameters.
		/// </summary>
		[System.Serializable]
		public class MotionParam
		{
			/// <summary>
			/// The name of the anim.
			/// </summary>
			public string AnimName = "ThrowAttack01";
			/// <summary>
			/// The anim cross fade time.
			/// </summary>
			public float AnimCrossFadeTime = 0.2f;
			/// <summary>
			/// The anim playback speed rate.
			/// </summary>
			public float AnimPlaybackSpeedRate = 1.0f;
			/// <summary>
			/// The anim start time.
			/// </summary>
			public float AnimStartTime;
			/// <summary>
			/// The anim delay time.
			/// </summary>
			public float AnimDelayTime;
		}
	} // end of class.
} //end of namespace.
