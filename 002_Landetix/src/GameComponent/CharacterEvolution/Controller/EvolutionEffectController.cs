using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.CharacterReinforce.Controller;
using Landetix.Library.Resource;
using Landetix.Model.Character.Evolution;

namespace Landetix.GameComponent.CharacterEvolution.Controller
{
	/// <summary>
	/// Plays the evolution (or limit break) result: the used items are listed, the character
	/// before turns into the character after, whose level, status and skill are shown.
	/// </summary>
	public class EvolutionEffectController : ReinforceEffectControllerBase
	{
		[SerializeField]
		private UITexture beforeCharacterTexture;

		[SerializeField]
		private UITexture afterCharacterTexture;

		[SerializeField]
		private List<UILabel> materialItemLabels;

		[SerializeField]
		private UILabel levelLabel;

		[SerializeField]
		private UILabel statusLabel;

		[SerializeField]
		private UILabel activeSkillLabel;

		public event Action BackgroundBrightenRequested = delegate {};

		public IEnumerator GetAnimator(IResourceCache resourceCache, uint beforeCharacterID, IEvolutionEffectCharacterViewModel afterCharacter, IList<IRequiredItem> materialItems, bool isLimitBreakEffect)
		{
			SetThumbnail(resourceCache, this.beforeCharacterTexture, beforeCharacterID);
			SetThumbnail(resourceCache, this.afterCharacterTexture, afterCharacter.CharacterID);
			for (int i = 0; i < this.materialItemLabels.Count; i++)
			{
				this.materialItemLabels[i].gameObject.SetActive(i < materialItems.Count);
				if (i < materialItems.Count)
				{
					this.materialItemLabels[i].text = string.Format("{0} x{1}", materialItems[i].Name, materialItems[i].Num);
				}
			}
			this.levelLabel.text = string.Format("Lv.{0}/{1}", afterCharacter.CharacterLevel, afterCharacter.CharacterMaxLevel);
			this.statusLabel.text = string.Format("{0} / {1} / {2} / {3}", afterCharacter.Life, afterCharacter.Atk, afterCharacter.Defense, afterCharacter.Wisdom);
			this.activeSkillLabel.text = afterCharacter.ActiveSkillName;
			return this.PlayTake(isLimitBreakEffect ? "LimitBreak" : "Evolution");
		}

		/// <summary> The background brightens as the new character appears, then zooms out. </summary>
		public override void OnResultShown()
		{
			this.BackgroundBrightenRequested();
			base.OnResultShown();
		}
	}
}
