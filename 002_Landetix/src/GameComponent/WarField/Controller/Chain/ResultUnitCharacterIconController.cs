/*
 * Displays one character on the result screen with a numeric life readout and a recovery particle.
 * The readout can be recoloured, counted to a new value or set at once. Setup records the shown
 * life so ChangeLife can skip unchanged values. A hidden life label marks an empty slot, which
 * ChangeLife leaves alone.
 */
using System.Collections;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Controller.UnitDetail;
using Landetix.GameComponent.WarField.Model;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	public class ResultUnitCharacterIconController : GameBehaviour
	{
		[SerializeField]
		private UnitDetail.CharacterIconController characterIconController;
		[SerializeField]
		private UINumber lifeNumber;
		[SerializeField]
		private ParticlePlayer recoveryParticlePlayer;
		
		private ICharacter character;
		private uint currentLife;
		
		public void Initialize(IResourceCache resourceCache)
		{
			characterIconController.Initialize(resourceCache, false, false);
			// The recovery particle stays hidden until PlayRecoveryEffect.
			recoveryParticlePlayer.Hide(0f);
		}
		
		public void Setup(ICharacter character)
		{
			characterIconController.Setup(character);
			
			// Empty slot: the label is hidden and the stored life reset, which turns later
			// ChangeLife calls into no-ops.
			if(character == null)
			{
				lifeNumber.CountLabel.enabled = false;
				currentLife = 0;
			}
			else
			{
				lifeNumber.CountLabel.enabled = true;
				lifeNumber.SetNumber((int)character.CurrentLife, true, true, null);
				currentLife = character.CurrentLife;
			}
		}
		
		public void PlayRecoveryEffect()
		{
			recoveryParticlePlayer.Show(false, 0f);
		}
		
		public void ChangeLifeColor(Color color, float duration, UITweener.Method tweenMethod, System.Action callback)
		{
			// The callback fires when the colour tween finishes.
			var tweenColor = TweenColor.Begin(lifeNumber.CountLabel.gameObject, duration, color);
			tweenColor.SetOnFinished(() => {
				if(callback != null)
				{
					callback();
				}
			});
		}
		
		public void ChangeLife(uint life, bool immediately, System.Action callback)
		{
			StartCoroutine(ChangeLifeRoutine(life, immediately, callback));
		}
		private IEnumerator ChangeLifeRoutine(uint life, bool immediately, System.Action callback)
		{
			// Nothing to change, but the callback still runs so the caller's sequence continues.
			if(life == currentLife || lifeNumber.CountLabel.enabled == false)
			{
				if(callback != null)
				{
					callback();
				}
				yield break;
			}
			// Stored before animating, so a repeat request for the same value during the count is
			// skipped.
			currentLife = life;
			
			if(immediately)
			{
				lifeNumber.SetNumber((int)life, true, true, null);
				if(callback != null)
				{
					callback();
				}
				yield break;
			}
			
			var waitCount = 1;
			// Animated count: the completion action drops waitCount to zero. That ends the loop,
			// and the callback runs after the number settles.
			lifeNumber.SetNumber((int)life, false, false, () => waitCount--);
			while(waitCount > 0)
			{
				yield return null;
			}
			
			if(callback != null)
			{
				callback();
			}
		}
	}
}
