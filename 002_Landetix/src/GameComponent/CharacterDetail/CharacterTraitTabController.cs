/*
 * Fills one tab's fixed set of trait slots from a list of view models, and fades the tab in and
 * out. Each Init method walks the slot controllers in order, giving slot i the model at index i.
 * Once the list runs out, slots get null and draw as empty; models beyond the slot count are not
 * shown. A null list leaves every slot as it was.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.CharacterDetail
{
	public class CharacterTraitTabController : GameBehaviour
	{
		[SerializeField]
		private CharacterTraitController[] charaTraitControllers;
		
		public void InitWithInnateTraitViewModels(List<ITraitViewModel> innateTraitViewModels)
		{
			if (innateTraitViewModels != null)
			{
				for (int i = 0; i < charaTraitControllers.Length; i++)
				{
					// Example: three slots and two innate models give models 0 and 1 to slots 0
					// and 1, and null to slot 2, which draws greyed with the "none" label.
					ITraitViewModel traitViewModel = i < innateTraitViewModels.Count ? innateTraitViewModels[i] : null;
					charaTraitControllers[i].InitWithTraitViewModel(traitViewModel, false);
				}
			}
		}

		public void InitWithInheritedTraitViewModels(List<ITraitViewModel> inheritedTraitViewModels)
		{
			if (inheritedTraitViewModels != null)
			{
				for (int i = 0; i < charaTraitControllers.Length; i++)
				{
					ITraitViewModel traitViewModel = i < inheritedTraitViewModels.Count ? inheritedTraitViewModels[i] : null;
					charaTraitControllers[i].InitWithTraitViewModel(traitViewModel, true);
				}
			}
		}

		public void InitWithResitanceViewModels(List<IResistanceViewModel> resistanceViewModels)
		{
			if (resistanceViewModels != null)
			{
				for (int i = 0; i < charaTraitControllers.Length; i++)
				{
					IResistanceViewModel resistanceViewModel = i < resistanceViewModels.Count ? resistanceViewModels[i] : null;
					charaTraitControllers[i].InitWithResistanceViewModel(resistanceViewModel);
				}
			}
		}

		/// <summary>
		/// Fades this whole tab's alpha, over 0.1 s or at once. The tab object is never deactivated
		/// here.
		/// </summary>
		public void Show(bool immediately = false)
		{
			float duration = immediately ? 0f : 0.1f;
			TweenAlpha.Begin(gameObject, duration, 1f);
		}
		
		public void Hide(bool immediately = false)
		{
			float duration = immediately ? 0f : 0.1f;
			TweenAlpha.Begin(gameObject, duration, 0f);
		}
	}
}
