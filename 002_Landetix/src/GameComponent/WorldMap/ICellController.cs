/*
 * A world map cell controller. It shows and hides the cell and its sub item either with a callback
 * or at once. It raises Tap with a GameObject and can compare itself to a view model.
 */
using System;
using Landetix.Model.WorldMap;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap
{
	public interface ICellController
	{
		event Action<GameObject> Tap;
	 
		void Display(Action callback);
		void DisplayImmediately();
		void DisplaySubItem(Action callback = null);
		void DisplaySubItemImmediately();
		void Hide(Action callback);
		void HideImmediately();
		void OnCellClick();
		GameObject GetCell();
		bool IsEqual(AbstractWarFieldViewModel viewModel);
	}
}
