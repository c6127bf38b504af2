/*
 * Zooms a list of orthographic cameras while the "CameraZoom" clip of this object's Animation
 * component plays. Initialize must run first, because it stores the cameras, both sizes and that
 * component. PrepareZoom snaps the cameras to the start size. Zoom starts the routine, which sets
 * every camera's size each frame while the clip plays and then calls the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class IntroductionCameraAnimationController : GameBehaviour
	{
		[SerializeField] public float ZoomRate;
		
		private Animation cameraAnimation; 
		private List<Camera> targetCameras;
		private float sourceSize;
		private float targetSize;
		
		
		
		public void Initialize(List<Camera> targetCameras, float sourceSize, float targetSize) 
		{
			this.targetCameras = targetCameras;
			cameraAnimation = GetComponent<Animation>();
			this.sourceSize = sourceSize;
			this.targetSize = targetSize;
		}
		
		
		public void PrepareZoom()
		{
			targetCameras.ForEach((Camera camera) => {
				camera.orthographicSize = sourceSize;
			});
		}
		
		public void Zoom(Action callback) 
		{
			StartCoroutine(ZoomRoutine(callback));
		}
		
		public IEnumerator ZoomRoutine(Action callback)
		{
			cameraAnimation.Play("CameraZoom");
			targetCameras.ForEach((Camera camera) => {
				camera.orthographicSize = sourceSize;
			});
			
			while(cameraAnimation.isPlaying) {
				// Mathf.Lerp clamps ZoomRate to the range 0 to 1. For example, with sizes 5 and 3
				// and a rate of 0.5, every camera gets size 4.
				float size = Mathf.Lerp(sourceSize, targetSize, ZoomRate);
				targetCameras.ForEach((Camera camera) => {
					camera.orthographicSize = size;
				});
				yield return null;
			}
			
			if(callback != null)
				callback();
		}
		
	}
}
