/*
 * Shows one enemy point spot in the header. Setup writes the point and makes the spot opaque or
 * transparent. The showPoint flag, set there or by PlayGainAnim, decides whether ShowLightEffect
 * may turn the opening light on. The light particle is created on first use and only toggled
 * active afterwards.
 */
using Landetix.GameComponent.Common.Particle;
using Landetix.Library;


using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcHeaderEnemyPointController : GameBehaviour
	{
		#region Serialize
		
		[SerializeField]
		private UILabel pointLabel;
		
		[SerializeField]
		private AnimatedAlpha baseAnimatedAlpha;
		
		[SerializeField]
		private string gainSparkEffectPrefabName;
		
		[SerializeField]
		private string openLightEffectPrefabName;
		#endregion
		#region Inner Variable
		
		private GameObject openLightEffectGO;
		
		/// <summary>
		/// Gates ShowLightEffect, so a hidden spot never gets the opening light.
		/// </summary>
		private bool showPoint;
		#endregion
		#region Public Function
		
		public void Setup(uint point, bool showPoint)
		{
			this.showPoint = showPoint;
			pointLabel.text = point.ToString();
			
			if (this.showPoint)
			{
				baseAnimatedAlpha.alpha = 1.0f;
			}
			else
			{
				baseAnimatedAlpha.alpha = 0.0f;
				HideOpenLightEffect();
			}
		}
		
		public void ShowLightEffect()
		{
			if (showPoint)
				ShowOpenLightEffect();
		}
		
		public void HideLightEffect()
		{
			HideOpenLightEffect();
		}
		
		public void PlayGainAnim()
		{
			// Set before the clip plays, so a later ShowLightEffect lights this spot too. When the
			// clip ends, a new spark particle is added as a child and the light turns on.
			showPoint = true;
			
			var animation = GetComponent<Animation>();
			StartCoroutine(animation.PlayWithCallback("EnemyPointGain", delegate
			{
				ParticlePrefabManager.AddChild(gameObject, "Prefabs/V6.0/Effects/" + gainSparkEffectPrefabName);
				ShowOpenLightEffect();
			}));
		}
		
		private void ShowOpenLightEffect()
		{
			if (openLightEffectGO == null)
			{
				openLightEffectGO = ParticlePrefabManager.AddChild(gameObject, "Prefabs/V6.0/Effects/" + openLightEffectPrefabName);
			}
			else
			{
				openLightEffectGO.SetActive(true);
			}
		}
		
		private void HideOpenLightEffect()
		{
			if (openLightEffectGO != null)
			{
				openLightEffectGO.SetActive(false);
			}
		}
		#endregion
	}
}
