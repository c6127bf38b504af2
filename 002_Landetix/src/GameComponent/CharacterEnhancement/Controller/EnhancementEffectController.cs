/*
 * GetAnimator fills the result view in one pass and then returns the enumerator from PlayTake for
 * the "Start" take. The thumbnails come through SetThumbnail with the given resource cache. The
 * labels are plain text, set before any animation starts, and each shows its value before and
 * after.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.CharacterReinforce.Controller;
using Landetix.Library.Resource;
using Landetix.Model.Character.Enhancement;

namespace Landetix.GameComponent.CharacterEnhancement.Controller
{
	/// <summary>
	/// Plays the enhancement result: the materials' thumbnails go into the base character, then
	/// the exp, luck, opened trait slots and maturity show their values before and after.
	/// </summary>
	public class EnhancementEffectController : ReinforceEffectControllerBase
	{
		[SerializeField]
		private UITexture baseCharacterTexture;

		[SerializeField]
		private List<UITexture> materialCharacterTextures;

		[SerializeField]
		private UILabel expLabel;

		[SerializeField]
		private UILabel luckLabel;

		[SerializeField]
		private UILabel inheritedTraitSlotsLabel;

		[SerializeField]
		private UILabel maturityLabel;

		public IEnumerator GetAnimator(IResourceCache resourceCache, uint baseCharacterID, IList<uint> materialCharacterIDs, uint beforeCharacterExp, uint afterCharacterExp, uint beforeCharacterLuck, uint afterCharacterLuck, uint characterMaxLevel, uint beforeOpenedInheritedTraitSlotsNum, uint afterOpenedInheritedTraitSlotsNum, uint beforeCharacterTypeMaturity, uint afterCharacterTypeMaturity, uint maturityMax, EnhancementEfficiency efficiency)
		{
			SetThumbnail(resourceCache, this.baseCharacterTexture, baseCharacterID);
			// Loops over the slots, not the ids, so slots beyond the materials are hidden and ids
			// beyond the slots are not shown. With 5 slots and 3 ids, slots 0 to 2 show thumbnails
			// and slots 3 and 4 are hidden.
			for (int i = 0; i < this.materialCharacterTextures.Count; i++)
			{
				this.materialCharacterTextures[i].gameObject.SetActive(i < materialCharacterIDs.Count);
				if (i < materialCharacterIDs.Count)
				{
					SetThumbnail(resourceCache, this.materialCharacterTextures[i], materialCharacterIDs[i]);
				}
			}
			this.expLabel.text = string.Format("{0} → {1}", beforeCharacterExp, afterCharacterExp);
			this.luckLabel.text = string.Format("{0} → {1}", beforeCharacterLuck, afterCharacterLuck);
			this.inheritedTraitSlotsLabel.text = string.Format("{0} → {1}", beforeOpenedInheritedTraitSlotsNum, afterOpenedInheritedTraitSlotsNum);
			// The maximum appears on both sides; with 3, 5 and 10 the label reads 3/10 → 5/10.
			this.maturityLabel.text = string.Format("{0}/{2} → {1}/{2}", beforeCharacterTypeMaturity, afterCharacterTypeMaturity, maturityMax);
			// The enumerator is returned rather than run, so nothing animates until the caller
			// iterates it.
			return this.PlayTake("Start");
		}
	}
}
