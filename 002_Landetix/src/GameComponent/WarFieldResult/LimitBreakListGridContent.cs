/*
 * Adapts one limit-break result entry to a scrollable grid. The constructor stores the resource
 * cache and view model. Initialize later binds them to the LimitBreakListCell on whichever
 * GameObject the grid supplies. The adapter offers no content of its own and does nothing on
 * detach.
 */
using TeldaRel;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarFieldResult;
using Landetix.Library.Resource;
using Landetix.Model.WarFieldResult;
using UnityEngine;

namespace Landetix.GameComponent.WarFieldResult
{
	public class LimitBreakListGridContent : IScrollableGridContent
	{
		private IResourceCache resourceCache;

		private LimitBreakListCell limitBreakListCell;

		private LimitBreakResultUserCharacterViewModel limitBreakResultViewModel;

		public bool HasOriginalContent
		{
			get
			{
				return false;
			}
		}

		public GameObject OriginalContent
		{
			get
			{
				return null;
			}
		}

		public LimitBreakListGridContent(IResourceCache resourceCache, LimitBreakResultUserCharacterViewModel viewModel)
		{
			this.resourceCache = resourceCache;
			limitBreakResultViewModel = viewModel;
		}

		public void Initialize(GameObject gameObject)
		{
			// The supplied object must carry a LimitBreakListCell; each Initialize call rebinds
			// this adapter to that object's cell.
			limitBreakListCell = gameObject.GetComponent<LimitBreakListCell>();
			limitBreakListCell.Initialize(resourceCache, limitBreakResultViewModel);
		}

		public void BeforeDetach(GameObject gameObject)
		{
		}
	}
}
