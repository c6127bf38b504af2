using System;
using UnityEngine;

namespace Landetix.GameComponent.Common.Particle
{
	/// <summary>
	/// A thrown effect (arrow, spell) of the battle. It waits where it is put until Shoot, then
	/// flies from its Velocity, turning towards the target's bounding box and speeding up to
	/// SpeedLimit; when its path of a frame crosses the target, the target takes the damage and the
	/// projectile is destroyed. The spawn action runs on its first frame, the destroy action when it
	/// goes.
	/// </summary>
	public class ParticleBattleProjectile : GameBehaviour
	{
		public class TargetInfo
		{
			/// <summary> Distance from the start to the target along the segment; negative for a miss. </summary>
			public Func<Vector3, Vector3, float> IsLineHit;

			public Func<Bounds> GetBoundingBox;

			public Action<object, Vector3> TakeDamage;

			public TargetInfo(Func<Vector3, Vector3, float> isLineHit, Func<Bounds> getBoundingBox, Action<object, Vector3> takeDamage)
			{
				IsLineHit = isLineHit;
				GetBoundingBox = getBoundingBox;
				TakeDamage = takeDamage;
			}
		}

		public class DamageInfo
		{
			public object Info;

			public Vector3 Dir;

			public DamageInfo(object info, Vector3 dir)
			{
				Info = info;
				Dir = dir;
			}
		}

		public class SpawnAndDestroyAction
		{
			public Action OnSpawn;

			public Action OnDestroy;

			public SpawnAndDestroyAction(Action onSpawn, Action onDestroy)
			{
				OnSpawn = onSpawn;
				OnDestroy = onDestroy;
			}
		}

		/// <summary> The velocity at the shot, in world space once the thrower has turned it. </summary>
		public Vector3 Velocity = new Vector3(0f, 0f, 10f);

		public float SpeedLimit = 20f;

		/// <summary> How fast the flight turns to the target, per second. </summary>
		public float HomingRate = 4f;

		public SpawnAndDestroyAction spawnAndDestroyAction;

		private TargetInfo target;

		private DamageInfo damage;

		private bool spawned;

		private void Start()
		{
			spawned = true;
			if (spawnAndDestroyAction != null && spawnAndDestroyAction.OnSpawn != null)
			{
				spawnAndDestroyAction.OnSpawn();
			}
		}

		private void OnDestroy()
		{
			if (spawned && spawnAndDestroyAction != null && spawnAndDestroyAction.OnDestroy != null)
			{
				spawnAndDestroyAction.OnDestroy();
			}
		}

		public void Shoot(TargetInfo target, DamageInfo damage)
		{
			this.target = target;
			this.damage = damage;
		}

		private void Update()
		{
			if (target == null)
			{
				return;
			}

			Vector3 start = transform.position;
			Vector3 toTarget = target.GetBoundingBox().center - start;
			Velocity = Vector3.Lerp(Velocity, toTarget.normalized * SpeedLimit, Mathf.Clamp01(HomingRate * Time.deltaTime));
			Vector3 dest = start + Velocity * Time.deltaTime;

			float hit = target.IsLineHit(start, dest);
			if (hit >= 0f && hit <= (dest - start).magnitude)
			{
				TargetInfo hitTarget = target;
				target = null;
				hitTarget.TakeDamage(damage.Info, damage.Dir);
				Destroy(gameObject);
				return;
			}

			transform.position = dest;
			if (Velocity != Vector3.zero)
			{
				transform.rotation = Quaternion.LookRotation(Velocity);
			}
		}
	}
}
