/*
 * Drives a storm lightning effect and ties the background color and main light to it. Create
 * builds a GameObject that carries this component under the color setting's object, loads the
 * lightning prefab and stores the color setting, so it must run before Play or Stop. Play starts
 * the lightning and restarts a per-frame coroutine that maps light intensity onto background color
 * slot 1. It also dims base color slot 100 and the main light. Stop ends both and restores the
 * saved values.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent.RankMatch;

namespace Landetix.GameComponent.Battle
{
	public class BattleStormLightning : GameBehaviour
	{
		private static readonly string PrefabPath = "Prefabs/RankMatch/Rmc3D/InBattleLightning";

		private static readonly Color minColor = new Color( 0.5f, 0.5f, 0.5f, 0.5f );
		private static readonly Color maxColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		
		private const float maxIntensity = 8.0f;
		private const float minIntensity = 0.0f;

		private const int bgColorIndex = 1;
		private const int bgBaseColorIndex = 100;
		private const float defaultLightIntensityScale = 0.6f;
		
		private Rmc3DLightning lightning = null;
		
		private BattleBackgroundColorSetting bgColorSetting = null;
		private IEnumerator lightningAnimation = null;
		/// <summary>
		/// -1 marks that Play has not saved an intensity yet, so Stop then skips restoring the main
		/// light.
		/// </summary>
		private float defaultMainLightIntensity = -1f;
		private Color defaultBGBaseColor = new Color( 0.5f, 0.5f, 0.5f, 0.5f );
		
		public void Play()
		{
			lightning.Play();
			
			// Stopping the previous coroutine first keeps a single loop writing slot 1 when Play
			// is called again.
			if( lightningAnimation != null ) {
				StopCoroutine( lightningAnimation );
				lightningAnimation = null;
			}
			
			lightningAnimation = LightiningBody();
			StartCoroutine( lightningAnimation );
			// Saved before dimming so Stop can restore it; a 0.5 grey base becomes 0.3 in every
			// channel with the 0.6 scale.
			defaultBGBaseColor = bgColorSetting.GetColorRGB( bgBaseColorIndex );
			bgColorSetting.SetColorRGB( defaultBGBaseColor * defaultLightIntensityScale, bgBaseColorIndex );
			defaultMainLightIntensity = BattleLightDirector.Instance.GetMainIntensity();
			BattleLightDirector.Instance.SetMainIntensity( defaultMainLightIntensity * defaultLightIntensityScale );
			
		}
		
		public void Stop()
		{
			lightning.Stop();
			
			if( lightningAnimation != null ) {
				StopCoroutine( lightningAnimation );
				lightningAnimation = null;
			}
			bgColorSetting.SetColorRGB( minColor, bgColorIndex );
			bgColorSetting.SetColorRGB( defaultBGBaseColor, bgBaseColorIndex );
			if( defaultMainLightIntensity >= 0f ) {
				BattleLightDirector.Instance.SetMainIntensity( defaultMainLightIntensity );
			}
		}
		
	    private IEnumerator LightiningBody()
	    {
	    	for( ; ; ) {
				float intensity = lightning._light.intensity;
				// Intensity 4 gives factor 0.5, so the color lands halfway between 0.5 and 1, at
				// 0.75 in every channel including alpha; 8 or more clamps to full white.
				float lerpFactor = Mathf.Clamp01( intensity / maxIntensity );
				Color bgColor = Color.Lerp( minColor, maxColor, lerpFactor );
				bgColorSetting.SetColorRGB( bgColor, bgColorIndex );
				// Yields once per frame; the loop only ends when Stop or a later Play stops the
				// coroutine.
				yield return null;
			}
	    }
		
		//---------------------------------------------------------
		public static BattleStormLightning Create( BattleBackgroundColorSetting colorSetting )
		{
			// The GameObject constructor already adds the component, so it is fetched back below
			// rather than added.
			GameObject lightningObject = new GameObject( "StormLightning", new System.Type[] { typeof( BattleStormLightning ) } );
			lightningObject.transform.parent = colorSetting.gameObject.transform;
			
			var instance = lightningObject.GetComponent< BattleStormLightning >();
			instance.lightning = Rmc3DLightning.CreateLightning( PrefabPath, lightningObject );
			instance.bgColorSetting = colorSetting;
			
			return instance;
		}
	}
}
