/*
 * A serializable bundle of camera shake settings with defaults; Clone returns a field-by-field
 * copy, so edits to the copy leave the source intact.
 */
using System;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	[Serializable]
	public class CameraShakeParam
	{
	    public bool isShake;
	    public float magHorizontal = 0.05f;
	    public float magVertical = 0.05f;
	    public float freq = 10f;
	    public float time = 0.3f;
	    public float inAttenuationRate = 1f;
		
		public CameraShakeParam(bool isShake){
			this.isShake = isShake;
		}
		
		public CameraShakeParam Clone() {
			// The constructor argument is overwritten by the initializer, which copies isShake
			// across.
			return new CameraShakeParam(false) {
				isShake = isShake,
				magHorizontal = magHorizontal,
				magVertical = magVertical,
				freq = freq,
				time = time,
				inAttenuationRate = inAttenuationRate
			};
		}
	}	
}
