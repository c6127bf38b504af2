/*
 * Keeps a serialized snapshot of its renderer's lightmapIndex and lightmapScaleOffset. Unity uses
 * these to pick an entry of LightmapSettings.lightmaps and the area within it. Dump takes the
 * snapshot and clears any old one first. Restore writes the snapshot back and does nothing until a
 * Dump has stored one.
 */
namespace Landetix.GameComponent.Pvp.FlagField
{
	using UnityEngine;
	[RequireComponent(typeof(UnityEngine.Renderer))]
	public class PvpLightmapParamBuffer : MonoBehaviour
	{
		[System.Serializable]
		private class _lightmapdata
		{
			public int	lightmapIndex;
			public Vector4	lightmapScaleOffset;
		}

		[SerializeField]
		private _lightmapdata data = null;

		public void Dump()
		{
			data = null;

			var rendererComponent = this.GetComponent<Renderer>();
			if(rendererComponent == null){ return; }

			var lightmapdata = new _lightmapdata();
			lightmapdata.lightmapIndex = rendererComponent.lightmapIndex;
			lightmapdata.lightmapScaleOffset = rendererComponent.lightmapScaleOffset;
			data = lightmapdata;
		}

		public void Restore()
		{
			var rendererComponent = this.GetComponent<Renderer>();
			if(rendererComponent == null){ return; }
			if(data == null){ return; }

			rendererComponent.lightmapIndex = data.lightmapIndex;
			rendererComponent.lightmapScaleOffset = data.lightmapScaleOffset;
		}
	}
}
