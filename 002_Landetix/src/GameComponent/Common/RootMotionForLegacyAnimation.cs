using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Root motion for clips played through the legacy Animation component. Each frame, after the
	/// clip has posed the bones, it measures how far the root bone moved and turned since the last
	/// frame and hands that on as rootVelocity (per second) and rootRotation, so that the owner moves
	/// the object; on the axes it hands on, the bone is put back to its rest pose. positionType picks
	/// the axes: All, XZ_only or Y_only are handed on and held, Ignore is held only, None is left
	/// alone.
	/// rotationType does the same for the turn: All, Y_only (the turn about the vertical axis),
	/// Ignore, None.
	/// </summary>
	public class RootMotionForLegacyAnimation : GameBehaviour
	{
		/// <summary> The model's root bone, taken again by ResetRootBone. </summary>
		public Transform rootBone;

		public RootPositionType positionType = RootPositionType.None;

		public RootRotationType rotationType = RootRotationType.None;

		public Vector3 rootVelocity { get; private set; }

		public Quaternion rootRotation { get; private set; }

		private Transform bone;

		private Vector3 restPosition;

		private Vector3 lastPosition;

		private Quaternion restRotation;

		private Quaternion lastRotation;

		private void Awake()
		{
			ResetRootBone();
		}

		/// <summary>
		/// Measuring starts again from the bone's present pose; unless keepRestPose is set, that
		/// pose also becomes the rest pose the bone is held at.
		/// </summary>
		public void InitializeRootMotionParameter(bool keepRestPose)
		{
			rootVelocity = Vector3.zero;
			rootRotation = Quaternion.identity;
			if (bone == null)
			{
				return;
			}
			lastPosition = bone.localPosition;
			lastRotation = bone.localRotation;
			if (!keepRestPose)
			{
				restPosition = lastPosition;
				restRotation = lastRotation;
			}
		}

		public void SwitchRootBone(Transform target)
		{
			bone = target;
			InitializeRootMotionParameter(false);
		}

		public void ResetRootBone()
		{
			SwitchRootBone(rootBone);
		}

		private void LateUpdate()
		{
			if (bone == null || Time.deltaTime <= 0f)
			{
				return;
			}

			Vector3 position = bone.localPosition;
			Vector3 moved = position - lastPosition;
			lastPosition = position;
			Vector3 handedOn = Vector3.zero;
			Vector3 held = position;
			switch (positionType)
			{
			case RootPositionType.All:
				handedOn = moved;
				held = restPosition;
				break;
			case RootPositionType.XZ_only:
				handedOn = new Vector3(moved.x, 0f, moved.z);
				held = new Vector3(restPosition.x, position.y, restPosition.z);
				break;
			case RootPositionType.Y_only:
				handedOn = new Vector3(0f, moved.y, 0f);
				held = new Vector3(position.x, restPosition.y, position.z);
				break;
			case RootPositionType.Ignore:
				held = restPosition;
				break;
			}
			rootVelocity = handedOn / Time.deltaTime;
			bone.localPosition = held;

			Quaternion rotation = bone.localRotation;
			Quaternion turned = Quaternion.Inverse(lastRotation) * rotation;
			lastRotation = rotation;
			rootRotation = Quaternion.identity;
			switch (rotationType)
			{
			case RootRotationType.All:
				rootRotation = turned;
				bone.localRotation = restRotation;
				break;
			case RootRotationType.Y_only:
				rootRotation = Quaternion.Euler(0f, turned.eulerAngles.y, 0f);
				bone.localRotation = Quaternion.Euler(rotation.eulerAngles.x, restRotation.eulerAngles.y, rotation.eulerAngles.z);
				break;
			case RootRotationType.Ignore:
				bone.localRotation = restRotation;
				break;
			}
		}
	}
}
