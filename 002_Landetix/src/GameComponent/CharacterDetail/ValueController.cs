/*
 * Holds one serialized blend value, shown as a 0-to-1 slider in the inspector, that the layout
 * controllers read and write.
 */
using System;
using UnityEngine;


namespace Landetix.GameComponent.CharacterDetail
{
	public class ValueController : GameBehaviour
	{	
		[SerializeField]
		[Range(0, 1)]
		public float value = 0;
	}
}
