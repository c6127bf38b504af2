/*
 * Keeps at most one selected candidate in a fixed list. A tap on a selectable candidate, or a call
 * to SelectFirstSelectable, deselects the previous candidate, selects the new one and announces it
 * through SelectedCandidateUpdated.
 */
using System;
using System.Collections.Generic;

namespace Landetix.Model.Character.TraitTransmission
{
	public class TraitCandidatesViewModel
	{
		public event Action<ITraitCandidateViewModel> SelectedCandidateUpdated = (ITraitCandidateViewModel a) => {};

		private IList<ITraitCandidateViewModel> candidates;

		private ITraitCandidateViewModel selectedCandidate;

		public TraitCandidatesViewModel (IList<ITraitCandidateViewModel> candidates)
		{
			this.candidates = candidates;

			// Each candidate's Tapped event is routed to CandidateTapped.
			foreach (var candidate in candidates) {
				candidate.Tapped += CandidateTapped;
			}
		}

		public ITraitCandidateViewModel SelectedCandidate {
			get {
				return selectedCandidate;
			}
			private set {
				if (selectedCandidate != null) {
					selectedCandidate.IsSelected = false;
				}

				selectedCandidate = value;
				if (selectedCandidate != null) {
					selectedCandidate.IsSelected = true;
				}
				// Fires even when the same candidate is chosen again.
				SelectedCandidateUpdated (selectedCandidate);
			}
		}

		/// <summary>
		/// Picks the first selectable candidate in list order. If none is selectable, the current
		/// selection stays as it was.
		/// </summary>
		public void SelectFirstSelectable ()
		{
			foreach (var candidate in candidates) {
				if (candidate.IsSelectable) {
					SelectedCandidate = candidate;
					break;
				}
			}
		}

		private void CandidateTapped (ITraitCandidateViewModel viewModel)
		{
			if (!viewModel.IsSelectable) {
				return;
			}
			SelectedCandidate = viewModel;
		}
	}
}
