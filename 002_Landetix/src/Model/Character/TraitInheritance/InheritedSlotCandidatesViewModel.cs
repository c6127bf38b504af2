/*
 * Manages single selection among inherited-slot candidates. It subscribes to each candidate's
 * Tapped, and the private SelectedCandidate setter clears IsSelected on the old candidate, sets it
 * on the new one and raises SelectedCandidateUpdated.
 */
using Landetix.Model.Character.Trait;
using System;
using System.Collections.Generic;

namespace Landetix.Model.Character.TraitInheritance
{
	public class InheritedSlotCandidatesViewModel
	{
		/// <summary>
		/// The empty default handler lets the event be raised when nothing has subscribed.
		/// </summary>
		public event Action<IInheritedTraitSlotCandidateViewModel> SelectedCandidateUpdated = candidate => {};

		private IList<IInheritedTraitSlotCandidateViewModel> candidates;
		private IInheritedTraitSlotCandidateViewModel selectedCandidate;

		public InheritedSlotCandidatesViewModel(IList<IInheritedTraitSlotCandidateViewModel> candidates)
		{
			this.candidates = candidates;

			foreach(var c in candidates) {
				c.Tapped += CandidateTapped;
			}
		}

		public IInheritedTraitSlotCandidateViewModel SelectedCandidate
		{
			get
			{
				return selectedCandidate;
			}
			private set
			{
				if(selectedCandidate != null) {
					selectedCandidate.IsSelected = false;
				}

				selectedCandidate = value;

				if(selectedCandidate != null) {
					selectedCandidate.IsSelected = true;
				}

				SelectedCandidateUpdated(selectedCandidate);
			}
		}

		public bool IsCandidateSelected
		{
			get
			{
				return (SelectedCandidate != null);
			}
		}

		public void SelectFirstSelectable()
		{
			// IsSelectableであるかつTraitIDがnull(未装着の)Slotが優先。
			foreach(var candidate in candidates)
			{
				if(candidate.IsSelectable && candidate.TraitID == null)
				{
					SelectedCandidate = candidate;
					return;
				}
			}

			// 未装着がない場合、ここに
			foreach(var candidate in candidates)
			{
				// If no candidate is selectable, both passes fall through and the current
				// selection stays as it was.
				if(candidate.IsSelectable)
				{
					SelectedCandidate = candidate;
					return;
				}
			}
		}

		private void CandidateTapped(IInheritedTraitSlotCandidateViewModel viewModel)
		{
			// Taps on slots that are not open are ignored. Tapping the candidate that is already
			// selected still raises SelectedCandidateUpdated.
			if(!viewModel.IsSelectable) {
				return;
			}
			SelectedCandidate = viewModel;
		}

	}
}
