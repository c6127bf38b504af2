/*
 * A per-scene singleton that owns one free camera and a list of fixed cameras, and switches
 * between them by deactivating the other cameras' game objects. It can also glide the free camera
 * to a fixed camera's position, rotation and field of view through BattleCamera's interpolation
 * methods.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Landetix.GameComponent.Battle {
	public class BattleCameraDirector : BattleSceneSingletonBase<BattleCameraDirector> {
		
	#region PRIVATE_MEMBER
		[SerializeField]
		private BattleCamera freeCamera = null;
		[SerializeField]
		private List<BattleCamera> fixedCameras = null;
		
		private BattleCamera activeCamera = null;
	#endregion PRIVATE_MEMBER
		
		
	#region PROPERTIES
		public BattleCamera FreeCamera {
			get { return freeCamera; }
		}
		
		public List<BattleCamera> FixedCameras {
			get { return fixedCameras; }
		}
		
		/// <summary>
		/// Reads the field through the singleton instance rather than through this object.
		/// </summary>
		public BattleCamera ActiveCamera {
			get {
				return BattleCameraDirector.Instance.activeCamera;
			}
		}

		private void Start() {
			ActivateFreeCamera();
		}
	#endregion PROPERTIES
		
		
		protected override void Initialize() {
			base.Initialize();
			ActivateFreeCamera();
		}
		
		/// <summary>
		/// Acts only while no camera is active yet, so the calls from Initialize and Start together
		/// set up the free camera once. After that it leaves the current camera as it is.
		/// </summary>
		public void ActivateFreeCamera() {
			if(activeCamera == null) {
				foreach(var c in fixedCameras) {
					if(c != null) { c.gameObject.SetActive(false); }
				}
				freeCamera.gameObject.SetActive(true);
				activeCamera = freeCamera;
			}
		}

		/// <param name="index">Index.</param>
		public void ActivateCamera(int index) {
			// Out-of-range indices and null slots are ignored and leave the current camera active.
			if(!IsValidFixedCameraIndex(index) || fixedCameras[index] == null) { return; }
			
			freeCamera.gameObject.SetActive(false);
			foreach(var c in fixedCameras) {
				// Like ActivateFreeCamera, this skips null entries in the list.
				if(c != null) { c.gameObject.SetActive(false); }
			}
			
			fixedCameras[index].gameObject.SetActive(true);
			activeCamera = fixedCameras[index];
		}

		/// <param name="index">Index.</param>
		/// <param name="deltaTime">Delta time.</param>
		public void InterpFreeCamera(int index, float deltaTime) {
			// Takes the fixed camera's pose only as a target. The free camera stays the active
			// camera and reaches that pose after deltaTime seconds.
			if(!IsValidFixedCameraIndex(index)) { return; }
			
			var activeCamera = fixedCameras[index];
			freeCamera.InterpPosition(activeCamera.gameObject.transform.position, deltaTime);
			freeCamera.InterpRotation(activeCamera.gameObject.transform.rotation, deltaTime);
			freeCamera.InterpFOV(activeCamera.gameObject.GetComponent<Camera>().fieldOfView, deltaTime);
		}
		
		private bool IsValidFixedCameraIndex(int inIndex) {
			return ((0 <= inIndex) && (inIndex < fixedCameras.Count));
		}
	}
}
