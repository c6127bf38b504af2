using UnityEngine;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// This is a action for firing a rifle.
	/// </summary>
	public class BattlePawnActionFireRifle : BattlePawnActionThrowProjectile
	{
		/// <summary>
		/// Name of the anim.
		/// </summary>
		[SerializeField]	public string AnimName = "Attack01";
		/// <summary>
		/// The resource path of the rifle bullet.
		/// </summary>
		[SerializeField] public string BulletResourcePath = string.Empty;
		
		/// <summary>
		/// This function is processed when the firing action is started.
		/// </summary>		
		protected override void BeginAction()
		{
			throwParam.AnimName					= AnimName;
			throwParam.AnimCrossFadeTime		= 0.1f;
			throwParam.ProjectilePrefabPath		= BulletResourcePath;
			throwParam.pawnAttributeForDamage	= PawnAttribute.Rifle;
			
			//アニメーション内に設置した、弾を打ち出すタイミングのイベントメッセージ.
			throwParam.AnimEventMessageSet		= string.Empty;
			// The projectile is released on the "Fire" animation event; no set message is used.
			throwParam.AnimEventMessageShoot	= "Fire";

			// ProjectileをアタッチするBone
			throwParam.ProjectileAttachBone		= "hu_R_hand_point 1";
			
			// The offset and rotation are relative to the hand bone named above.
			throwParam.ProjectileLocalPos		= new Vector3(0.4f, 0, 0);
			throwParam.ProjectileLocalRot		= new Vector3(0.0f, 90.0f, 0.0f);

			// The base class is called last so it reads the parameters filled in here.
			base.BeginAction();
		}
	}
}
