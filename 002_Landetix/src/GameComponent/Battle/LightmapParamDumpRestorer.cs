/*
 * Snapshots and restores lightmap settings for every renderer under this object, inactive ones
 * included, through a LightmapParamBuffer on each renderer's object.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class LightmapParamDumpRestorer : MonoBehaviour
	{
		public LightmapParamDumpRestorer () {}
		
		public void Dump()
		{
			Renderer[] renderers = GetComponentsInChildren< Renderer >( true );

			foreach( var renderer in renderers ) {
				LightmapParamBuffer DumpedData = renderer.gameObject.GetComponent< LightmapParamBuffer >( );
				if( DumpedData == null ) {
					// Dump adds a buffer wherever one is missing; Restore below instead skips
					// renderers that never got one.
					DumpedData = renderer.gameObject.AddComponent< LightmapParamBuffer >();
				}
				DumpedData.Dump();
			}
		}
		
		public void Restore()
		{
			Renderer[] renderers = GetComponentsInChildren< Renderer >( true );

			foreach( var renderer in renderers ) {
				LightmapParamBuffer DumpedData = renderer.gameObject.GetComponent< LightmapParamBuffer >( );
				if( DumpedData == null ) {
					continue;
				}
				DumpedData.Restore();
			}
		}
	}
}
