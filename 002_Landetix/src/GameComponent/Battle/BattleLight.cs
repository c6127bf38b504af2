/*
 * Holds the battle scene's ambient and fog values on a Light object and copies them into the
 * global RenderSettings every frame, in edit mode as well as in play mode, so other code changes
 * fog by writing these public fields. Disabling the component turns fog off and sets ambient light
 * to black in RenderSettings.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(Light))]
	public class BattleLight : MonoBehaviour
	{
		#region RenderSettingStore
		/// <summary>
		/// A snapshot of the fog and ambient fields plus the light's color, intensity and
		/// transform; StoreRenderSetting fills it and LoadRenderSetting applies it.
		/// </summary>
		public class RenderSettingStore
		{
			public Color ambientLight;
			public bool fog;
			public FogMode fogMode;
			public float fogDensity;
			public Color fogColor;
			public float fogStartDistance;
			public float fogEndDistance;
			
			public Vector3 lightPosition;
			public Quaternion lightRotation;

			public Color lightColor;
			public float lightIntensity;
		}
		#endregion RenderSettingStore

		#region Field
		[SerializeField]
		private Light mlight;

		[SerializeField]
		public Color ambientLight = new Color(0.45f, 0.55f, 0.65f);
		[SerializeField]
		public bool fog = true;
		[SerializeField]
		public FogMode fogMode = FogMode.ExponentialSquared;
		[SerializeField]
		public float fogDensity = 0.001f;
		[SerializeField]
		public Color fogColor = new Color(0.45f, 0.55f, 0.65f);
		/// <summary>
		/// BattleLightDirector's fog fades write fogStartDistance, fogEndDistance and fogDensity
		/// directly, and the change reaches the scene through Update.
		/// </summary>
		[SerializeField]
		public float fogStartDistance = 1.0f;
		[SerializeField]
		public float fogEndDistance = 200.0f;
		#endregion Field

		public void Initialize() {
			// The Light is fetched when the field is unassigned, and shadows are always turned off.
			if (mlight == null) {
				mlight = GetComponent<Light>();
			}
			mlight.shadows = LightShadows.None;
		}

		private void Update()
		{
			// A field change reaches RenderSettings at the next Update; the start and end
			// distances are used by Linear fog, and the density by the exponential modes.
			RenderSettings.ambientLight = ambientLight;
			RenderSettings.fog = fog;
			RenderSettings.fogMode = fogMode;
			RenderSettings.fogColor = fogColor;
			RenderSettings.fogStartDistance = fogStartDistance;
			RenderSettings.fogEndDistance = fogEndDistance;
			RenderSettings.fogDensity = fogDensity;
		}
		
		void OnEnable()
		{
			if (mlight != null) {
				mlight = GetComponent<Light>();
			}
		}
		
		void OnDisable()
		{
			// The earlier RenderSettings values are not restored, so the scene keeps black ambient
			// light and no fog until Update writes them again.
			RenderSettings.ambientLight = new Color(0, 0, 0);
			RenderSettings.fog = false;
		}
		
		private void StoreRenderSetting( RenderSettingStore store ) {
			store.ambientLight = this.ambientLight;
			store.fog = this.fog;
			store.fogMode = this.fogMode;
			store.fogColor = this.fogColor;
			store.fogDensity = this.fogDensity;
			store.fogStartDistance = this.fogStartDistance;
			store.fogEndDistance = this.fogEndDistance;
			
			store.lightColor = GetComponent<Light>().color;
			store.lightIntensity = GetComponent<Light>().intensity;
			store.lightPosition = transform.position;
			store.lightRotation = transform.rotation;
		}
		
		private void LoadRenderSetting( RenderSettingStore store ) {
			this.ambientLight = store.ambientLight;
			this.fog = store.fog;
			this.fogMode = store.fogMode;
			this.fogDensity = store.fogDensity;
			this.fogColor = store.fogColor;
			this.fogStartDistance = store.fogStartDistance;
			this.fogEndDistance = store.fogEndDistance;
			
			// Writes go to the cached mlight, while StoreRenderSetting reads through
			// GetComponent<Light>().
			this.mlight.color = store.lightColor;
			this.mlight.intensity = store.lightIntensity;
			this.transform.position = store.lightPosition;
			this.transform.rotation = store.lightRotation;
		}
		
	}
}
