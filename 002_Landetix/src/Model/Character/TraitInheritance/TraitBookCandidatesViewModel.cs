/*
 * Holds the trait book candidates for one screen, with a category filter and single selection. It
 * subscribes to each candidate's Tapped, and the private SelectedCandidate setter moves IsSelected
 * and raises SelectedCandidateUpdated. The filter only affects GetFilteredCandidateList and
 * SelectFirstSelectable, while RemoveCandidate drops entries from the underlying list.
 */
using System;
using System.Collections.Generic;

namespace Landetix.Model.Character.TraitInheritance
{
	public class TraitBookCandidatesViewModel
	{
		/// <summary>
		/// Values other than None are compared by number with TraitBookCategoryID: Attack is 1,
		/// Defense 2, AbnormalState 3, Cure 4 and Special 5. None shows every candidate.
		/// </summary>
		public enum FilterType : uint
		{
			None,
			Attack,
			Defense,
			AbnormalState,
			Cure,
			Special
		}

		public event Action<ITraitBookCandidateViewModel> SelectedCandidateUpdated = viewModel => {};
		public event Action FilteredByUpdated = () => {};

		private IList<ITraitBookCandidateViewModel> candidates;
		private ITraitBookCandidateViewModel selectedCandidate;
		private FilterType filteredBy;

		public TraitBookCandidatesViewModel(IList<ITraitBookCandidateViewModel> candidates)
		{
			this.candidates = candidates;

			foreach(var c in candidates) {
				c.Tapped += CandidateTapped;
			}
		}

		public ITraitBookCandidateViewModel SelectedCandidate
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

				this.SelectedCandidateUpdated(selectedCandidate);
			}
		}

		public bool IsCandidateSelected
		{
			get
			{
				return (SelectedCandidate != null);
			}
		}

		public FilterType FilteredBy
		{
			get
			{
				return filteredBy;
			}

			// Changing the filter keeps the current selection, which may then lie outside the
			// filtered list.
			set
			{
				filteredBy = value;
				FilteredByUpdated();
			}
		}

		public bool HasCandidate
		{
			get
			{
				// Counts every candidate and ignores the filter.
				return (1 <= candidates.Count);
			}
		}

		// 最初に見つかったIsSelectableがtrueな候補を選ぶ. なければnull値.
		public void SelectFirstSelectable()
		{
			bool isHit = false;

			foreach(var candidate in GetFilteredCandidateList())
			{
				if(candidate.IsSelectable)
				{
					SelectedCandidate = candidate;
					isHit = true;
					break;
				}
			}

			if(!isHit)
			{
				SelectedCandidate = null;
			}
		}

		// 候補の配列から指定した要素を取り除く. SelectedCandidateと一致していればnull値になる
		public void RemoveCandidate(ITraitBookCandidateViewModel viewModel)
		{
			// Writes the field directly instead of going through the setter, so the removed
			// candidate keeps IsSelected true.
			if(SelectedCandidate == viewModel)
			{
				selectedCandidate = null;
				SelectedCandidateUpdated((ITraitBookCandidateViewModel)null);
			}

			// The Tapped handler stays attached; tapping the removed candidate still selects it
			// while it is selectable.
			candidates.Remove(viewModel);
		}

		// 現在のList
		public IList<ITraitBookCandidateViewModel> GetFilteredCandidateList()
		{
			// A new list is built on each call, so changing it does not change the candidates.
			IList<ITraitBookCandidateViewModel> filteredCandidates = new List<ITraitBookCandidateViewModel>();

			foreach(var c in candidates)
			{
				// Example: FilteredBy = Cure keeps only candidates whose TraitBookCategoryID is 4.
				if(this.filteredBy == FilterType.None || c.TraitBookCategoryID == (uint)this.filteredBy)
				{
					filteredCandidates.Add(c);
				}
			}

			return filteredCandidates;
		}

		private void CandidateTapped(ITraitBookCandidateViewModel viewModel)
		{
			if(!viewModel.IsSelectable) {
				return;
			}
			SelectedCandidate = viewModel;
		}
	}
}
