/*
 * Shows one page icon per snap target of the snapper on another GameObject, inside this object's
 * grid. Whenever the snapper's target list changes, every child is detached and destroyed, a fresh
 * set numbered from 1 is created, and the grid is told to reposition. On SnapTargetUpdated and
 * Snapped, only the icon at the reported index shows as current. Subscriptions are made in Start
 * and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Landetix.Library;

namespace Landetix.GameComponent.Common.UI
{
	[RequireComponent(typeof(UIGrid))]
	public class UIScrollViewSnapperStatus : GameBehaviour
    {
		[SerializeField]
		GameObject uiScrollViewGameObject;

		[SerializeField]
		GameObject statusIconPrefab;

		UIGrid uiGrid;
		UIScrollViewSnapper uiScrollViewSnapper;

		IList<UIScrollViewSnapperStatusIcon> statusIcons = new List<UIScrollViewSnapperStatusIcon>();

		void Awake()
		{
			Validator.HasComponent<UIGrid>(gameObject);
			Validator.HasComponent<UIScrollView>(uiScrollViewGameObject);
			Validator.HasComponent<UIScrollViewSnapper>(uiScrollViewGameObject);
			Validator.HasComponentInItsOwnChildren<UIGrid>(uiScrollViewGameObject);
		}


		void Start()
		{
			uiGrid = gameObject.GetComponent<UIGrid>();
			uiScrollViewSnapper = uiScrollViewGameObject.GetComponent<UIScrollViewSnapper>();

			uiScrollViewSnapper.SnapTargetUpdated += SnapTargetUpdated;
			uiScrollViewSnapper.Snapped += SnapTargetUpdated;
			uiScrollViewSnapper.GriddedComponentUpdated += GriddedComponentUpdated;
		}

		void OnDestroy()
		{
			uiScrollViewSnapper.SnapTargetUpdated -= SnapTargetUpdated;
			uiScrollViewSnapper.Snapped -= SnapTargetUpdated;
			uiScrollViewSnapper.GriddedComponentUpdated -= GriddedComponentUpdated;
		}

		void GriddedComponentUpdated(IList<UIRect> components)
		{
			ClearMarks();
			GenerateMarks((uint)components.Count);
			uiGrid.repositionNow = true;
		}

		void GenerateMarks(uint markCount)
		{
			for (var i = 0; i < markCount; i++)
			{
				var newObj = NGUITools.AddChild(uiGrid.gameObject, statusIconPrefab);
				var target = newObj.GetComponent<UIScrollViewSnapperStatusIcon>();

				target.SetPage(i + 1);
				target.SetActive(false);

				statusIcons.Add(target);
			}
		}

		void SnapTargetUpdated(int pages, int snapped)
		{
			for(var i = 0; i < statusIcons.Count; i++)
			{
				// An index of -1 leaves every icon inactive.
				statusIcons[i].SetActive(i == snapped);
			}
		}

		void ClearMarks()
		{
			// The children are copied into a list first so that detaching them does not disturb
			// the loop.
			foreach(Transform child in transform.Cast<Transform>().ToList())
			{
				// Destroy is deferred to the end of the frame. Detaching first removes the old
				// icons from the grid before it repositions.
				child.parent = null;
				Destroy(child.gameObject);
			}

			statusIcons.Clear();
		}
	}
}
