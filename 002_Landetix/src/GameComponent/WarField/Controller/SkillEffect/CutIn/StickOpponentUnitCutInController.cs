/*
 * Cut-in for the stick-opponent-unit skill: it names its sound event and fills three serialized
 * textures once the base has set up the character and back handling.
 */
using Landetix.Library.Resource;
using TeldaRel.DeAL;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.CutIn
{
	public class StickOpponentUnitCutInController : SkillEffectCutInControllerBase
	{
		[SerializeField]
		private UITexture ashiLusterTexture;
		
		[SerializeField]
		private UITexture doLusterTexture;
		
		[SerializeField]
		private UITexture meLusterTexture;

		protected override string SEEventName
		{
			get
			{
				return "StopCutin";
			}
		}
		
		public override void Initialize(uint characterID, IResourceCache resourceCache)
		{
			base.Initialize(characterID, resourceCache);
			// Textures come from the CachedResourceManager cache, not the resourceCache argument;
			// the pairing of each field with its file is set only here.
			ashiLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/asi_g.png"
			);
			doLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/tome_g.png"
			);
			meLusterTexture.mainTexture = TeldaRel.Singleton<Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(
				"Textures/WarField/WarFieldSkillAdditive/me_g.png"
			);
		}
	}
}
