using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Keeps chosen channels of chosen bones still while legacy Animation clips play: each frame,
	/// after the clips have posed the bones, every registered bone is put back on its ignored
	/// channels.
	/// </summary>
	public class MotionIgnoreForLegacyAnimaiton : GameBehaviour
	{
		private readonly List<IgnoreBoneForRegacyAnimation> ignoreBones = new List<IgnoreBoneForRegacyAnimation>();

		/// <summary> The entry of the named bone, or null when it has none. </summary>
		public IgnoreBoneForRegacyAnimation GetIgnoreBone(string boneName)
		{
			return ignoreBones.Find(x => x.targetBone != null && x.targetBone.name == boneName);
		}

		public void AddIgnoreBone(IgnoreBoneForRegacyAnimation ignoreBone)
		{
			ignoreBones.Add(ignoreBone);
		}

		/// <summary> Every bone moves with its clips again. </summary>
		public void ClearIgnoreAll()
		{
			ignoreBones.ForEach(x => x.ClearIgnoreAll());
		}

		private void LateUpdate()
		{
			ignoreBones.ForEach(x => x.Apply());
		}
	}

	/// <summary>
	/// One bone's ignored channels (MotionIgnoreTargetFlag bits) and the pose they are held at,
	/// taken when a channel starts to be ignored.
	/// </summary>
	public class IgnoreBoneForRegacyAnimation
	{
		public Transform targetBone;

		private MotionIgnoreTargetFlag flags;

		private Vector3 position;

		private Vector3 rotation;

		private Vector3 scale;

		/// <summary> Adds the given channels to the ignored ones, held at the bone's present pose. </summary>
		public void SetIgnore(MotionIgnoreTargetFlag targetFlags)
		{
			flags |= targetFlags;
			if (targetBone != null)
			{
				position = targetBone.localPosition;
				rotation = targetBone.localRotation.eulerAngles;
				scale = targetBone.localScale;
			}
		}

		public void ClearIgnoreAll()
		{
			flags = 0;
		}

		public void Apply()
		{
			if (targetBone == null || flags == 0)
			{
				return;
			}
			targetBone.localPosition = Hold(targetBone.localPosition, position, MotionIgnoreTargetFlag.TransX, MotionIgnoreTargetFlag.TransY, MotionIgnoreTargetFlag.TransZ);
			targetBone.localRotation = Quaternion.Euler(Hold(targetBone.localRotation.eulerAngles, rotation, MotionIgnoreTargetFlag.RotX, MotionIgnoreTargetFlag.RotY, MotionIgnoreTargetFlag.RotZ));
			targetBone.localScale = Hold(targetBone.localScale, scale, MotionIgnoreTargetFlag.ScaleX, MotionIgnoreTargetFlag.ScaleY, MotionIgnoreTargetFlag.ScaleZ);
		}

		private Vector3 Hold(Vector3 current, Vector3 held, MotionIgnoreTargetFlag x, MotionIgnoreTargetFlag y, MotionIgnoreTargetFlag z)
		{
			return new Vector3(
				(flags & x) != 0 ? held.x : current.x,
				(flags & y) != 0 ? held.y : current.y,
				(flags & z) != 0 ? held.z : current.z);
		}
	}
}
