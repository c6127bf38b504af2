/*
 * Cut-in for the extra-move-count skill: after the base loads the character bust-up and registers
 * back handling, it fills two serialized textures and names the sound event.
 */
using Landetix.Library.Resource;
using TeldaRel.DeAL;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.CutIn
{
	public class AddUnitExtraMoveCountCutInController : SkillEffectCutInControllerBase
	{
		[SerializeField]
		private UITexture shinLusterTexture;
		
		[SerializeField]
		private UITexture sokuLusterTexture;

		protected override string SEEventName
		{
			get
			{
				return "QuickMoveCutin";
			}
		}
		
		public override void Initialize(uint characterID, IResourceCache resourceCache)
		{
			base.Initialize(characterID, resourceCache);
			// Textures come from the CachedResourceManager singleton's cache; the resourceCache
			// argument is only used by the base.
			shinLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/sin_g.png"
			);
			sokuLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/soku_g.png"
			);
		}
	}
}
