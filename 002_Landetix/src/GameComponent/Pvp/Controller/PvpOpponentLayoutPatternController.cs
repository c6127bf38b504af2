/*
 * Shows one arrangement of opponent icons and tracks which opponent the player has picked.
 * Initialize prepares every icon with the resource cache and hides the layout, Setup hands
 * opponents to icons by index, and Activate or Inactivate show or hide the whole group. The
 * selection is stored as an opponent, and the icon showing it is found on demand by matching each
 * icon's CurrentOpponent.
 */
using System;
using System.Collections.Generic;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpOpponentLayoutPatternController : GameBehaviour
	{
		[SerializeField]
		private int pattern;

		[SerializeField]
		private PvpOpponentUnitIconController[] opponentUnitIconControllers;

		public int Pattern {
			get { return pattern; }
		}

		public IPvpOpponent SelectedOpponent { get; private set; }

		public PvpOpponentUnitIconController[] OpponentUnitIconControllers {
			get { return opponentUnitIconControllers; }
		}

		/// <summary>
		/// Yields null when nothing is selected, or when no icon currently shows the selected
		/// opponent.
		/// </summary>
		public PvpOpponentUnitIconController SelectedOpponentUnitIconController {
			get {
				if (SelectedOpponent == null) {
					return null;
				}
				return Array.Find(opponentUnitIconControllers, (opponentUnitIconController) => {
					return (opponentUnitIconController.CurrentOpponent == SelectedOpponent);
				});
			}
		}

		public void Initialize(IResourceCache resourceCache)
		{
			SelectedOpponent = null;

			Array.ForEach(opponentUnitIconControllers, (opponentUnitIconController) => {
				opponentUnitIconController.Initialize(resourceCache);
			});

			gameObject.SetActive(false);
		}

		public void Setup(List<IPvpOpponent> opponents)
		{
			SelectedOpponent = null;

			// j runs from 0 to Count - 1 (3 opponents give 0, 1, 2; an empty list gives no pass),
			// so opponents must not outnumber the icons, and each must be a Component from which
			// its user rating is fetched.
			for (int i = opponents.Count - 1, j = 0; j <= i; j++) {
				IPvpOpponentUserRating opponentUserRating = (opponents[j] as Component).GetComponent(typeof(IPvpOpponentUserRating)) as IPvpOpponentUserRating;
				opponentUnitIconControllers[j].Setup(opponents[j], opponentUserRating);
			}
		}

		public PvpOpponentUnitIconController FindOpponentUnitIconControllerByOpponent(IPvpOpponent opponent)
		{
			return Array.Find(opponentUnitIconControllers, (opponentUnitIconController) => {
				return (opponentUnitIconController.CurrentOpponent == opponent);
			});
		}

		public void SelectOpponent(IPvpOpponent selectedOpponent)
		{
			SelectedOpponent = selectedOpponent;
		}

		public void CancelOpponent()
		{
			SelectedOpponent = null;
		}

		public void Activate()
		{
			gameObject.SetActive(true);

			Array.ForEach(opponentUnitIconControllers, (opponentUnitIconController) => {
				opponentUnitIconController.Activate();
			});

			GetComponent<UIWidget>().alpha = 1;
		}

		public void Inactivate()
		{
			Array.ForEach(opponentUnitIconControllers, (opponentUnitIconController) => {
				opponentUnitIconController.Inactivate();
			});

			GetComponent<UIWidget>().alpha = 0;

			gameObject.SetActive(false);
		}
	}
}
