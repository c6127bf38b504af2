/*
 * Snapshots and restores lightmap parameters for every renderer under this object, inactive ones
 * included, through a PvpLightmapParamBuffer on each renderer's object. Dump adds a buffer where
 * none exists. Restore skips renderers without one, and runs at Start when restoreOnStart is set.
 */
namespace Landetix.GameComponent.Pvp.FlagField
{
	using UnityEngine;
	public class PvpLightmapParamDumpRestorer : MonoBehaviour
	{
		[SerializeField]
		public bool restoreOnStart = false;

		private void Start()
		{
			if(restoreOnStart)
			{
				this.Restore();
			}
		}

		public void Dump()
		{
			var rendererList = this.GetComponentsInChildren<Renderer>(true);
			foreach(var renderer in rendererList)
			{
				var lightmapParamBuffer = renderer.gameObject.GetComponent<PvpLightmapParamBuffer>();
				if(lightmapParamBuffer == null)
				{
					lightmapParamBuffer = renderer.gameObject.AddComponent<PvpLightmapParamBuffer>();
				}
				lightmapParamBuffer.Dump();
			}
		}

		public void Restore()
		{
			var rendererList = this.GetComponentsInChildren<Renderer>(true);
			foreach(var renderer in rendererList)
			{
				var lightmapParamBuffer = renderer.gameObject.GetComponent<PvpLightmapParamBuffer>();
				if(lightmapParamBuffer == null)
				{
					continue;
				}
				lightmapParamBuffer.Restore();
			}
		}
	}
}
