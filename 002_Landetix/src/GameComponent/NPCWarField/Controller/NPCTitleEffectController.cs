/*
 * Shows a scenario title texture with a particle effect and removes itself after EndAnimation.
 * Initialize loads the texture by scenario ID from the war field's resource cache. PlayEffect
 * starts the particles unless the animation has ended, and Update destroys the object on the first
 * frame after EndAnimation.
 */
using UnityEngine;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Unit;
using Landetix.Dao;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class NPCTitleEffectController : GameBehaviour
	{
		[SerializeField]
		private UITexture titleTexture;
		[SerializeField]
		private Landetix.GameComponent.Battle.BattleUIParticlePlayer battleUIParticlePlayer;
		public void Initialize(WarFieldController warFieldController)
		{
			// A null controller leaves the texture set in the inspector unchanged, as does a
			// texture that was not found below.
			if(warFieldController == null) return;
			Texture2D tex = warFieldController.ResourceCache.GetResource<Texture2D>(GetTitleTexturePath(warFieldController.WarField.Scenario.ID));
			if(tex != null)
			{
				titleTexture.mainTexture = tex;
			}
		}

		private string GetTitleTexturePath(uint scenarioID)
		{
			// Scenario 12, for example, maps to "Textures/NPCWarField/Title/title12.png".
			return string.Format("Textures/NPCWarField/Title/title{0}.png",scenarioID);
		}

		private void Update()
		{
			if(isEnded)
			{
				Destroy(this.gameObject);
			}
		}

		public void PlayEffect()
		{
			// After EndAnimation the object is about to be destroyed, so the effect is not started
			// again.
			if(isEnded) return;
			this.battleUIParticlePlayer.Show(false);
		}

		private bool isEnded;
		public void EndAnimation()
		{
			isEnded = true;
		}

	}
}
