using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// Action to blow off the pawn by the huge damages. 
	/// </summary>
	public class BattlePawnActionBlowOffOnPhysics : BattlePawnAction
	{
		/// <summary>
		/// Information of the damage when the pawn is blown off.
		/// </summary>
		[SerializeField]	public BattleDamageInfo DamageInfo = null;
		
		/// <summary>
		/// The sleep velocity of rigidbody.
		/// </summary>
		[SerializeField] public float sleepVelocity = 0.3f;
		/// <summary>
		/// The sleep angular velocity of rigidbody.
		/// </summary>
		[SerializeField] public float sleepAngularVelocity = 0.1f;
		/// <summary>
		/// The time out seconds.
		/// </summary>
		[SerializeField] public float timeOut = 2.0f;
		
		/// <summary>
		/// When the blow off end, it is true.
		/// </summary>
		private bool bFinishBlowOff = false;
		/// <summary>
		/// The previous sleep velocity value of rigidbody.
		/// </summary>
		private float prevSleepVelocity;
		
		/// <summary>
		/// The previous sleep angular velocity value of rigidbody.
		/// </summary>
		private float prevSleepAngularVelocity;
		
		/// <summary>
		/// The elapsed time.
		/// </summary>
		private float elapsedTime = 0.0f;
		
		// Twist speed to blow off...
		/// <summary>
		/// The threwhold speed to twist.
		/// </summary>
		private const float ThesholdSpeedToTwist = 2.0f;
		/// <summary>
		/// The twist speed.
		/// </summary>
		private const float TwistSpeed = 1.0f;
		/// <summary>
		/// The twist speed gain rate.
		/// </summary>
		private const float TwistSpeedGainRate = 0.1f;
		/// <summary>
		/// The twist speed reduction rate.
		/// </summary>
		private const float TwistSpeedReductionRate = 1.0f;
		/// <summary>
		/// The twist speed reduction minimum.
		/// </summary>
		private const float TwistSpeedReductionMin = 0.05f;
		
		/// <summary>
		/// Overrided this function to start action.
		/// </summary>
		protected override void BeginAction ()
		{
			// The physics setup runs only when a BlownOffLoop clip exists. Otherwise the rigidbody
			// keeps its current state and BlownOff may go straight to the dead animation.
			if(null != GetComponent<Animation>()["BlownOffLoop"])
			{
				// backup a values.
				prevSleepVelocity = GetComponent<Rigidbody>().sleepVelocity;
				// The sleep thresholds are saved here so EndAction can restore them.
				prevSleepAngularVelocity = GetComponent<Rigidbody>().sleepAngularVelocity;
				
				// calc a vector of damage dir.
				Vector3 dir;
				// Impulse damage pushes away from the hit position; other damage uses the given
				// direction as is.
				if(DamageInfo.IsImpulse)
				{	// source and target position specified...
					dir = this.transform.position - DamageInfo.Pos;
				}
				else
				{	// source pos and direction specified...
					dir = DamageInfo.Dir;
				}
				dir.Normalize();
				
				// set rotation for opposite direction of damage dir. 
				this.transform.rotation = Quaternion.LookRotation(new Vector3(-dir.x, 0, -dir.z));
				
				// set up the phisics parameters...
				GetComponent<Rigidbody>().isKinematic = false;
				GetComponent<Rigidbody>().sleepVelocity = sleepVelocity;
				GetComponent<Rigidbody>().sleepAngularVelocity = sleepAngularVelocity;
				// The force is scaled by a random 0.8 to 1.2 so pawns hit alike do not fly the
				// same way.
				GetComponent<Rigidbody>().AddForce(dir * DamageInfo.ImpactPower * Random.Range(0.8f,1.2f));
				GetComponent<Collider>().enabled = true;
			}

			// initialize clocal variable...
			bFinishBlowOff = false;
			elapsedTime = 0;

			// start a coroutine...
			StartCoroutine("BlownOff");
			StartCoroutine("BlownOffTwist");
		}
		
		
		/// <summary>
		/// Overrided this function to end action.
		/// </summary>
		protected override void EndAction ()
		{
			// reset prev phisics parameters...
			GetComponent<Rigidbody>().isKinematic = true;
			GetComponent<Collider>().enabled = false;
			// The thresholds saved in BeginAction are restored here; without a BlownOffLoop clip
			// they were never saved.
			GetComponent<Rigidbody>().sleepVelocity = prevSleepVelocity;
			GetComponent<Rigidbody>().sleepAngularVelocity = prevSleepAngularVelocity;

			// end a coroutine...
			StopCoroutine("BlownOff");
			StopCoroutine("BlownOffTwist");
		}
		
		/// <summary>
		/// This function is processed during blowing off.
		/// </summary>
		private IEnumerator BlownOff()
		{
			// play the "blowing off" animation...
			pawn.PlayAnimation("BlownOffStart", 0.0f, 0.0f, 1.0f);

			// Waiting one frame lets the start animation begin before the kinematic check and the
			// IsPlaying checks.
			yield return null;
			
			// if isKinematic == true ...
			if(GetComponent<Rigidbody>().isKinematic)
			{
				yield return StartCoroutine(BlowOffDead());
				yield break;
			}
			
			// only while a blow off status...
			while(true)
			{
				// get a delta time...
				float dtTime = Time.deltaTime;
				
				// accumlate a elapsed time...
				elapsedTime += dtTime;

				// The action ends when physics sleeps under the thresholds set in BeginAction, or
				// after timeOut seconds (2 s by default), whichever comes first.
				if(GetComponent<Rigidbody>().IsSleeping() || elapsedTime >= timeOut)
				{	// feel asleep or time out...
					bFinishBlowOff = true;
					break;
				}
				
				yield return null;
			}
		}
		
		private IEnumerator BlowOffDead()
		{
			while(true)
			{
				if(GetComponent<Animation>().IsPlaying("BlownOffStart") == false )
				{
					break;
				}
				
				yield return null;
			}
			
			// play the "dead" animation...
			pawn.PlayAnimation("BlownOffToDead", 0.0f, 0.0f, 1.0f);
			
			yield return null;

			// only while dead...
			while(true)
			{
				if(GetComponent<Animation>().IsPlaying("BlownOffToDead") == false )
				{
					break;
				}
				
				yield return null;
			}
			
			bFinishBlowOff = true;
			
			yield break;
		}
		
		private IEnumerator BlownOffTwist()
		{
			
			if(null == GetComponent<Animation>()["BlownOffLoop"])
			{
				yield break;
			}
				
			while(true)
			{
				if(GetComponent<Animation>().IsPlaying("BlownOffStart") == false )
				{
					break;
				}
				
				yield return null;
			}
			
			if(GetComponent<Animation>().IsPlaying("BlownOffToDead") == true )
			{
				yield break;
			}
			
			// Twisting starts only after the start clip ends and the speed exceeds 2. Playback
			// speed grows by 0.1 per unit above that; for example, a velocity of 12 gives 1 + 10 *
			// 0.1 = 2.
			if(GetComponent<Rigidbody>().velocity.magnitude > ThesholdSpeedToTwist)
			{
				// rotate around the vertical axes for blow off twisting...
				float speed = TwistSpeed + (GetComponent<Rigidbody>().velocity.magnitude -ThesholdSpeedToTwist) * TwistSpeedGainRate;
				float accel = TwistSpeedReductionRate;
				
				float curretnSpeed= speed;
				
				pawn.PlayAnimation("BlownOffLoop", TwistSpeedGainRate, 0.0f, curretnSpeed);
				while(true)
				{
					// reset normalized speed because currentNormalizedSpeed resetted in PlayAnimation() function.
					GetComponent<Animation>()["BlownOffLoop"].speed = curretnSpeed;
					
					// twisting process ...
					curretnSpeed -= accel * Time.deltaTime;
					// Playback speed falls by 1 per second, and the loop stops once current *
					// initial drops below 0.05. For example, starting from 2 it runs about 1.98 s.
					if(curretnSpeed * speed < TwistSpeedReductionMin)
					{
						break;
					}
					yield return null;
				}
			}
			yield break;
		}
		
		/// <summary>
		/// This function is processed when a collision occured.
		/// </summary>
		void OnCollisionEnter( Collision c )
		{
			if(null == c)
			{
				Debug.LogWarning("hit collision is null.");
				return ;
			}
			if(null == pawn)
			{
				Debug.LogWarning("pawn is null in OnCollisionEnter()");
				return ;
			}
				
			for(int i=0;i<c.contacts.Length;++i)
			{
				// A contact whose normal opposes, or is perpendicular to, the current velocity
				// switches to the dead animation with a 0.2 s fade.
				if(Vector3.Dot(GetComponent<Rigidbody>().velocity,c.contacts[i].normal)<=0)
				{
					pawn.PlayAnimation("BlownOffToDead", 0.2f, 0, 1.0f);
					break;
				}
			}
		}
		
		/// <summary>
		/// Checks this action is finished.
		/// </summary>
		public override bool IsFinished()
		{
			return bFinishBlowOff;
		}

	} // end of class.

} //end of namespace.
