/*
 * Runs the three-tab trait panel of innate traits, inherited traits and resistances. It builds
 * view models for each tab, lays out the tab buttons, and selects one tab and its button at a
 * time. Awake records the buttons' original positions; Initialize uses them to close the gap when
 * a character has no inherited slots, fills the tabs, and shows the starting tab without
 * animation. Later tab taps switch tabs with animation. The inherited tab and its button are
 * optional, and each show method checks for them before use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.CharacterDetail
{
	public class CharacterTraitTabsController : GameBehaviour
	{
		[SerializeField]
		private CharacterTraitTabButtonController innateTraitTabButtonCtrl;
		
		[SerializeField]
		private CharacterTraitTabButtonController inheritedTraitTabButtonCtrl;
		
		[SerializeField]
		private CharacterTraitTabButtonController resistanceTabButtonCtrl;

		[SerializeField]
		private CharacterTraitTabController innateTraitTabCtrl;
		
		[SerializeField]
		private CharacterTraitTabController inheritedTraitTabCtrl;
		
		[SerializeField]
		private CharacterTraitTabController resistanceTabCtrl;

		/// <summary>
		/// Filled only in Awake, and only when the inherited tab button exists. Indices 0, 1 and 2
		/// hold the innate, inherited and resistance button positions.
		/// </summary>
		private List<Vector3> buttonPositions = new List<Vector3>();
		
		public void Initialize(TraitModel traitModel, IResistance resistanceModel, IList<IInheritedTraitSlot> slots, int initShowTab = 0)
		{
			List<ITraitViewModel> innateTraitViewModels = TraitViewModelBuilder.BuildInnateTraitsByTraitModel(traitModel);
			innateTraitTabCtrl.InitWithInnateTraitViewModels(innateTraitViewModels);
			if (inheritedTraitTabCtrl != null)
			{
				if (slots != null)
				{
					inheritedTraitTabButtonCtrl.gameObject.SetActive(true);
					// The count check skips repositioning when Awake recorded no positions.
					if (buttonPositions.Count >= 3)
					{
						// Restoring both positions undoes an earlier shift when the panel is
						// reused for a character that has inherited slots.
						inheritedTraitTabButtonCtrl.transform.localPosition = buttonPositions[1];
						resistanceTabButtonCtrl.transform.localPosition = buttonPositions[2];
					}
					List<ITraitViewModel> inheritedTraitViewModels = TraitViewModelBuilder.BuildInheritedTraitsByTraitModel(slots);
					inheritedTraitTabCtrl.InitWithInheritedTraitViewModels(inheritedTraitViewModels);
				}
				else
				{
					// With no slots, the inherited button is hidden and the resistance button
					// takes its position at index 1, leaving no gap. Example: recorded positions
					// A, B, C put the resistance button at B.
					inheritedTraitTabButtonCtrl.gameObject.SetActive(false);
					if (buttonPositions.Count >= 3)
					{
						resistanceTabButtonCtrl.transform.localPosition = buttonPositions[1];
					}
				}
			}
			List<IResistanceViewModel> resistanceViewModels = ResistanceViewModelBuilder.BuildByResistanceModel(resistanceModel);
			resistanceTabCtrl.InitWithResitanceViewModels(resistanceViewModels);
			
			// The starting tab is shown without animation: 0 innate, 1 inherited, 2 resistance,
			// and any other value falls back to innate. With no inherited tab controller, 1 leaves
			// every tab faded out.
			switch( initShowTab )
			{
				case 0: // innateTab
					ShowInnateTrait(true);
					break;
				case 1: // inheritedTab
					ShowInheritedTrait(true);
					break;
				case 2: // resistanceTab
					ShowResistance(true);
					break;
				default:	// innateTab
					ShowInnateTrait(true);	
					break;
			}
		}

		/// <summary>
		/// Runs before Initialize when the object is active first, so the recorded positions are
		/// the original layout. Otherwise buttonPositions stays empty and Initialize leaves the
		/// positions unchanged.
		/// </summary>
		private void Awake()
		{
			if (inheritedTraitTabButtonCtrl != null)
			{
				buttonPositions.Add(innateTraitTabButtonCtrl.transform.localPosition);
				buttonPositions.Add(inheritedTraitTabButtonCtrl.transform.localPosition);
				buttonPositions.Add(resistanceTabButtonCtrl.transform.localPosition);
			}
		}
		
		public void OnTapInnateTraitButton()
		{
			ShowInnateTrait();
		}
		
		public void OnTapInheritedTraitButton()
		{
			ShowInheritedTrait();
		}
		
		public void OnTapResistanceButton()
		{
			ShowResistance();
		}

		/// <summary>
		/// Hides the other tabs and unselects their buttons in the same call, so only the innate
		/// tab and button end up selected.
		/// </summary>
		private void ShowInnateTrait(bool immediately = false)
		{
			innateTraitTabCtrl.Show(immediately);
			if (inheritedTraitTabCtrl != null)
			{
				inheritedTraitTabCtrl.Hide(immediately);
			}
			resistanceTabCtrl.Hide(immediately);
			
			innateTraitTabButtonCtrl.BecomeSelected(immediately);
			if (inheritedTraitTabButtonCtrl != null)
			{
				inheritedTraitTabButtonCtrl.BecomeUnselected(immediately);
			}
			resistanceTabButtonCtrl.BecomeUnselected(immediately);
		}
		
		private void ShowInheritedTrait(bool immediately = false)
		{
			innateTraitTabCtrl.Hide(immediately);
			if (inheritedTraitTabCtrl != null)
			{
				inheritedTraitTabCtrl.Show(immediately);
			}
			resistanceTabCtrl.Hide(immediately);
			
			innateTraitTabButtonCtrl.BecomeUnselected(immediately);
			if (inheritedTraitTabButtonCtrl != null)
			{
				inheritedTraitTabButtonCtrl.BecomeSelected(immediately);
			}
			resistanceTabButtonCtrl.BecomeUnselected(immediately);
		}
		
		private void ShowResistance(bool immediately = false)
		{
			innateTraitTabCtrl.Hide(immediately);
			if (inheritedTraitTabCtrl != null)
			{
				inheritedTraitTabCtrl.Hide(immediately);
			}
			resistanceTabCtrl.Show(immediately);
			
			innateTraitTabButtonCtrl.BecomeUnselected(immediately);
			if (inheritedTraitTabButtonCtrl != null)
			{
				inheritedTraitTabButtonCtrl.BecomeUnselected(immediately);
			}
			resistanceTabButtonCtrl.BecomeSelected(immediately);
		}
	}
}
