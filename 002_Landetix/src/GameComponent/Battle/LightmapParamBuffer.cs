/*
 * Stores one renderer's lightmap index and scale-offset in a serialized field so they can be
 * applied again later: Dump takes a snapshot and Restore writes it back.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	[RequireComponent( typeof( Renderer ) )]
	public class LightmapParamBuffer : MonoBehaviour
	{
		[System.Serializable]
		private class _lightmapdata {
			public int lightmapIndex;
			public Vector4 lightmapScaleOffset;
		}
		
		[SerializeField]
		private _lightmapdata data;
		
		public LightmapParamBuffer () {}
		
		public void Dump()
		{
			// Cleared first, so a capture without a renderer leaves no stale snapshot for Restore
			// to apply.
			data = null;
			
			Renderer renderer = GetComponent< Renderer >();
			if( renderer == null ) {
				return;
			}
			
			_lightmapdata _data = new _lightmapdata();
			_data.lightmapIndex = renderer.lightmapIndex;
			_data.lightmapScaleOffset = renderer.lightmapScaleOffset;
			
			data = _data;
		}
		
		public void Restore()
		{
			Renderer renderer = GetComponent< Renderer >();
			if( renderer == null ) {
				return;
			}
			
			// Calling Restore before any successful Dump changes nothing.
			if( data == null ) {
				return;
			}
			
			renderer.lightmapIndex = data.lightmapIndex;
			renderer.lightmapScaleOffset = data.lightmapScaleOffset;
		}
	}
}
