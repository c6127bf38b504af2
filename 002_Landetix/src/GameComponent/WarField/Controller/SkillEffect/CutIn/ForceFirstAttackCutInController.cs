/*
 * Cut-in for the force-first-attack skill: it names the sound event used during play and, once the
 * base has loaded the character and registered for back handling, fills four serialized textures.
 */
using Landetix.Library.Resource;
using TeldaRel.DeAL;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.CutIn
{
	public class ForceFirstAttackCutInController : SkillEffectCutInControllerBase
	{
		[SerializeField]
		private UITexture geiLusterTexture;
		
		[SerializeField]
		private UITexture gekiLusterTexture;
		
		[SerializeField]
		private UITexture taiLusterTexture;
		
		[SerializeField]
		private UITexture seiLusterTexture;

		protected override string SEEventName
		{
			get
			{
				return "FirstAttackCutin";
			}
		}
		
		public override void Initialize(uint characterID, IResourceCache resourceCache)
		{
			base.Initialize(characterID, resourceCache);
			// Each field must be assigned in the prefab, and each is filled from the
			// CachedResourceManager cache, not the resourceCache argument, which only the base
			// uses for the character sprite.
			geiLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/gei_g.png"
			);
			gekiLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/geki_g.png"
			);
			taiLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/tai_g.png"
			);
			seiLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/sei_g.png"
			);
		}
	}
}
