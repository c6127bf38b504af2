/*
 * Keeps a Pager and a scroll view snapper in step. A page change from the pager snaps to page - 1,
 * because pages count from 1 and snap indices from 0, and each finished snap sets the pager's
 * current page to index + 1.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	[RequireComponent(typeof(Pager))]
	public class UIScrollViewSnapperPager : GameBehaviour
	{
		Pager pager;

		[SerializeField]
		UIScrollViewSnapper uiScrollViewSnapper;

		void Awake()
		{
			pager = GetComponent<Pager>();
			pager.ChangePage +=  OnChangePages;
			uiScrollViewSnapper.Snapped += CurrentPageUpdated;
		}

		void Update()
		{

		}

		void OnDestroy()
		{
			pager.ChangePage -=  OnChangePages;
			uiScrollViewSnapper.SnapTargetUpdated -= CurrentPageUpdated;
			uiScrollViewSnapper.Snapped -= CurrentPageUpdated;
		}

		public void Initialize(int pages, int current)
		{
			pager.Initialize((uint)pages, (uint)current);
		}

		void CurrentPageUpdated(int pages, int index)
		{
			pager.UpdateCurrentPage(index + 1);
		}

		void OnChangePages(uint page)
		{
			uiScrollViewSnapper.SnapTo(page - 1, immediately: false);
		}
	}
}
