/*
 * Moves this object so it appears over a 3D object on screen. It projects the followee's pose plus
 * an offset through the followee's camera, unprojects the result through the follower camera, and
 * keeps its own z. Cameras are found by their layer culling masks when they are not assigned.
 * Following runs in Awake, Start or Update according to the flags, in edit mode as well.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	[ExecuteInEditMode]
	public class UIFollow3DObject : GameBehaviour
	{
		[SerializeField] public GameObject followee;
		[SerializeField] public Camera followeeCamera;
		[SerializeField] public Camera followerCamera;

		[SerializeField] public bool doOnAwake = false;
		[SerializeField] public Vector3 followeeOffsetPosition = Vector3.zero;
		[SerializeField] public bool doOnStart = true;
		[SerializeField] public bool doOnUpate = true;


		public bool SearchCamera()
		{
			if (followerCamera != null && followeeCamera != null)
			{
				return true;
			}

			if (followee == null)
			{
				return false;
			}

			bool found = false;

			int foleloweeLayerMask = 1 << followee.layer;

			int myLayerMask = 1 << this.gameObject.layer;

			var cams = GameObject.FindObjectsOfType<Camera>();

			// A camera that sees both layers only counts as the followee camera. A later match
			// overwrites an earlier one until both cameras are set, and partial results stay in
			// the fields.
			foreach (var cam in cams)
			{
				if ((cam.cullingMask & foleloweeLayerMask) > 0)
				{
					followeeCamera = cam;
				}
				else if ((cam.cullingMask & myLayerMask) > 0)
				{
					followerCamera = cam;
				}

				if (followerCamera != null && followeeCamera != null)
				{
					found = true;
					break;
				}
			}

			return found;
		}

		public void DoFollow()
		{
			if (SearchCamera() == false)
			{
				return;
			}

			// With TRS the offset is in the followee's local space, for example offset (0,1,0) at
			// scale 2 lands 2 units along its up axis.
			Matrix4x4 mat = Matrix4x4.TRS(followee.transform.position, followee.transform.rotation, followee.transform.lossyScale);

			Vector3 pos = followeeCamera.WorldToScreenPoint(mat.MultiplyPoint(followeeOffsetPosition));
			// The screen z is the depth from the followee camera, and the follower camera uses it
			// as the distance for the unprojection.
			Vector3 mscr = followerCamera.ScreenToWorldPoint(pos);

			gameObject.transform.position = new Vector3(mscr.x, mscr.y, gameObject.transform.position.z);
		}

		void Awake()
		{
			if (doOnAwake)
			{
				DoFollow();
			}
		}

		void Start()
		{
			if (doOnStart)
			{
				DoFollow();
			}
		}

		void Update()
		{
			if (doOnUpate)
			{
				DoFollow();
			}
		}

	}
}
