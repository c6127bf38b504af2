/*
 * Pushes the ambient colour and fog settings held in its fields into RenderSettings every frame,
 * in play and edit mode, so editing the fields changes the scene at once. Disabling the component
 * sets ambient to black and turns fog off. RenderSettingStore holds a snapshot of these fields
 * plus the light's colour, intensity and transform. StoreRenderSetting fills that snapshot and
 * LoadRenderSetting reads it back.
 */
namespace Landetix.GameComponent.Pvp.FlagField
{
	using UnityEngine;
	[RequireComponent(typeof(UnityEngine.Light))]
	[ExecuteInEditMode]
	public class PvpLightSetting : MonoBehaviour
	{
		[SerializeField]
		private UnityEngine.Light mlight;

		[SerializeField]
		public Color ambientLight = new Color(0.45f, 0.55f, 0.65f);

		[SerializeField]
		public bool fog = true;

		/// <summary>
		/// The exponential fog modes use fogDensity, and linear fog uses the start and end
		/// distances, as Unity defines them.
		/// </summary>
		[SerializeField]
		public FogMode fogMode = UnityEngine.FogMode.ExponentialSquared;

		[SerializeField]
		public float fogDensity = 0.001f;

		[SerializeField]
		public Color fogColor = new Color(0.45f, 0.55f, 0.65f);

		[SerializeField]
		public float fogStartDistance = 1.0f;

		[SerializeField]
		public float fogEndDistance = 200.0f;

		public void Initialize()
		{
			// The light is looked up when mlight is unassigned, and shadows are always turned off.
			if(mlight == null)
			{
				this.mlight = GetComponent<Light>();
			}
			this.mlight.shadows = LightShadows.None;
		}

		private void Update()
		{
			RenderSettings.ambientLight = ambientLight;
			RenderSettings.fog = fog;
			RenderSettings.fogMode = fogMode;
			RenderSettings.fogColor = fogColor;
			RenderSettings.fogStartDistance = fogStartDistance;
			RenderSettings.fogEndDistance = fogEndDistance;
			RenderSettings.fogDensity = fogDensity;
		}

		private void OnEnable()
		{
			if(mlight != null)
			{
				this.mlight = GetComponent<Light>();
			}
		}

		private void OnDisable()
		{
			RenderSettings.ambientLight = new Color(0.0f, 0.0f, 0.0f);
			RenderSettings.fog = false;
		}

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

		private void StoreRenderSetting( RenderSettingStore store )
		{
			store.ambientLight = this.ambientLight;
			store.fog = this.fog;
			store.fogMode = this.fogMode;
			store.fogColor = this.fogColor;
			store.fogDensity = this.fogDensity;
			store.fogStartDistance = this.fogStartDistance;
			store.fogEndDistance = this.fogEndDistance;
			// Colour and intensity are read from the Light found by GetComponent, which
			// RequireComponent guarantees exists.
			store.lightColor = this.GetComponent<Light>().color;
			store.lightIntensity = this.GetComponent<Light>().intensity;
			store.lightPosition = this.transform.position;
			store.lightRotation = this.transform.rotation;
		}

		private void LoadRenderSetting( RenderSettingStore store )
		{
			// Writing back goes through mlight, so mlight must be set, either in the inspector or
			// by Initialize, before this runs.
			this.ambientLight = store.ambientLight;
			this.fog = store.fog;
			this.fogMode = store.fogMode;
			this.fogDensity = store.fogDensity;
			this.fogColor = store.fogColor;
			this.fogStartDistance = store.fogStartDistance;
			this.fogEndDistance = store.fogEndDistance;
			this.mlight.color = store.lightColor;
			this.mlight.intensity = store.lightIntensity;
			this.transform.position = store.lightPosition;
			this.transform.rotation = store.lightRotation;
		}
	}
}
