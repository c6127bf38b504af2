/*
 * Cut-in for the unit-life recovery skill: it names the sound event used during play and, after
 * the base loads the character bust-up and registers back handling, fills four serialized
 * textures.
 */
using Landetix.Library.Resource;
using TeldaRel.DeAL;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.CutIn
{
	public class RecoverUnitLifeCutInController : SkillEffectCutInControllerBase
	{
		[SerializeField]
		private UITexture heiLusterTexture;
		
		[SerializeField]
		private UITexture ryokuLusterTexture;
		
		[SerializeField]
		private UITexture kaiLusterTexture;
		
		[SerializeField]
		private UITexture fukuLusterTexture;

		protected override string SEEventName
		{
			get
			{
				return "RecoverUnitLifeCutin";
			}
		}
		
		public override void Initialize(uint characterID, IResourceCache resourceCache)
		{
			base.Initialize(characterID, resourceCache);
			// All four come from the CachedResourceManager singleton's cache, not the
			// resourceCache argument, which only the base uses for the character sprite; every
			// field must be assigned in the prefab.
			heiLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/hei02.png"
			);
			ryokuLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/ryoku02.png"
			);
			kaiLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/kai_g.png"
			);
			fukuLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/fuku_g.png"
			);
		}
	}
}
