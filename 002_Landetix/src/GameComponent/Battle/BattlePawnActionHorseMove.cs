using UnityEngine;

namespace Landetix.GameComponent.Battle 
{
	/// <summary>
	/// This is the class for the action of rild pawn's move.
	/// </summary>
	public class BattlePawnActionHorseMove : BattlePawnActionMove
	{
		/// <summary>
		/// The counter force rate.
		/// </summary>
		[SerializeField] public float CounterForceRate = 2.0f;
	   
		/// <summary>
		/// This function is processed when the rild pawn's moving.
		/// </summary>
		protected override bool Move(float deltaTime, Vector3 destPosition, float destPointRadius)
		{
			// 曲がる処理...
			Vector3 predirection = Vector3.RotateTowards(velocityDir, destPosition-this.transform.position, Mathf.Deg2Rad*RotSpeedMax*deltaTime, 0);
			// Turning is limited to RotSpeedMax degrees per second toward the destination.
			Vector3 f = predirection * Accel;

			// 横カウンターによる補正力の計算...
			Vector3 counterforce = -velocityDir * (1-Vector3.Dot(predirection, velocityDir)*0.5f) * CounterForceRate * MoveSpeedScale;

			//             力の合成  /  加速度の計算
			Velocity += (f+counterforce)*deltaTime;
			
			// max speed...
			speed = Mathf.Min( speed, MoveSpeedMax );
			
			// ロード中はまだモデルが登録されてないので、Root Motionからのスピードは0で計算されてしまう.
			// そのため、speedからスピードを取得する.
			float rootSpeed = speed;
			// On the XZ plane, root motion speed replaces the clamped speed.
			if(pawn.RootMotion.positionType == Landetix.GameComponent.Common.RootPositionType.XZ_only)
			{
				rootSpeed = pawn.RootMotion.rootVelocity.magnitude;
			}

			float move_ammount = rootSpeed * deltaTime * MoveSpeedScale;

			// 移動先を急に変更した時の対処、移動先と現在地の間に球がある時はその時点で停止.
			float moveResult = BattlePawn.CheckHitWithSphereAndLine(DestinationPos, destPointRadius, this.transform.position, this.transform.position + velocityDir * move_ammount);
			// A non-negative result means this step reaches the destination sphere, so the pawn
			// moves only that far and returns false to report arrival.
			if(moveResult >= 0.0f)
			{
				this.transform.position += velocityDir * moveResult;
				this.transform.rotation = Quaternion.LookRotation(velocityDir);
				return false;
			}
			
			// 出力制限がかかるので指定移動量に達してない可能性がある					
			this.transform.position += velocityDir * move_ammount;
			this.transform.rotation = Quaternion.LookRotation(velocityDir);

			// Returning true means the pawn is still travelling.
			return true;
		}

	} // end of class.
} //end of namespace.
