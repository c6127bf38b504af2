/*
 * Sets up the scenario-ending map from a ScenarioEndingModel. It assigns the shared map and name
 * background materials, loads a mask material for the scenario ID, and places and sizes the mask
 * from the model's map area. All three materials have their shader set to the same masking shader.
 */
using UnityEngine;
using Landetix.Library.Resource;
using Landetix.Model.ScenarioEnding;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.ScenarioEnding
{
	public class MapController : MonoBehaviour
	{
		[SerializeField] UITexture mapTexture;
		[SerializeField] UITexture maskTexture;

		[SerializeField] UITexture nameTexture;

		public void Initialize( ScenarioEndingModel model )
		{
			uint scenarioID = model.ID;

			// These materials come from the resource cache, and their shader is replaced on each
			// call.
			Material bg		= TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Material>( "Textures/WorldMap/BG/ScenarioMapBG.mat" );
			Material nameBg = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Material>( "Textures/WorldMap/BG/ScenarioMapNameBG.mat" );

			bg.shader = Shader.Find( "Custom/Unlit/Transparent Colored With Mask" );
			nameBg.shader = Shader.Find( "Custom/Unlit/Transparent Colored With Mask" );
			mapTexture.material = bg;
			nameTexture.material = nameBg;

			// The ID is zero-padded to five digits, so ID 12 gives "ScenarioEndingMask_00012.mat".
			string path = string.Format( "Textures/ScenarioEnding/Mask/ScenarioEndingMask_{0:D5}.mat", scenarioID );
			Material mask = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Material>( path );

			// With no mask material, the mask texture keeps its previous material, but its
			// position and size are still set below.
			if( mask != null )
			{
				mask.shader = Shader.Find( "Custom/Unlit/Transparent Colored With Mask" );
				maskTexture.material = mask;
			}

			maskTexture.transform.localPosition = new Vector3( model.MapAreaX, model.MapAreaY, 0 );
			maskTexture.width = (int)model.MapAreaWidth;
			// The model's map area width and height are cast to int.
			maskTexture.height = (int)model.MapAreaHeight;
		}
	}
}
