/*
 * Serializable radial blur settings with defaults; Clone copies all five fields into a new,
 * separate instance.
 */
using System;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	[Serializable]
	public class RadialBlurParam
	{
	    public bool isShotBlur;
	    public Vector3 worldPos;
	    public float time = 1f;
	    public float strength = 2.2f;
	    public float width = 1f;
		
		public RadialBlurParam Clone()
		{
			return new RadialBlurParam() {
				worldPos = worldPos,
				isShotBlur = isShotBlur,
				time = time,
				strength = strength,
				width = width
			};
		}
	}
}
