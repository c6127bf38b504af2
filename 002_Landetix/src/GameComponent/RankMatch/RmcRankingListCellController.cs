using Landetix.Model.RankMatch;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// One card of the ranking list. The card is a child of the cell, so it can be shifted by whole
	/// slots while the grid keeps the cell itself in place, and slid back to the cell later.
	/// </summary>
	public class RmcRankingListCellController : GameBehaviour
	{
		/// <summary>
		/// Height of one slot of the list, the same card height the ranking view works with.
		/// </summary>
		private const float CardHeight = 122f;

		[SerializeField]
		private Transform cardTransform = null;

		[SerializeField]
		private GameObject cardContentGO = null;

		[SerializeField]
		private UILabel positionLabel = null;

		[SerializeField]
		private UILabel nameLabel = null;

		[SerializeField]
		private UILabel pointLabel = null;

		[SerializeField]
		private UISprite bgSprite = null;

		[SerializeField]
		private UIPanel cardPanel = null;

		private int defaultDepth;

		public uint Position { get; private set; }

		public uint Point { get; private set; }

		public int DiffGrade { get; private set; }

		/// <summary>
		/// World position of the card, where it is drawn now.
		/// </summary>
		public Vector3 CardPos
		{
			get { return cardTransform.position; }
		}

		public void Initialize()
		{
			cardTransform.localPosition = Vector3.zero;
			if (cardPanel != null)
			{
				defaultDepth = cardPanel.depth;
			}
		}

		/// <summary>
		/// With isPositionHidden the position is shown as unknown.
		/// </summary>
		public void Setup(RmcRankingUserModel rankingUserModel, long currentTime, bool isPositionHidden)
		{
			Position = rankingUserModel.Position;
			Point = rankingUserModel.Point;
			DiffGrade = rankingUserModel.DiffGrade;

			cardContentGO.SetActive(true);
			positionLabel.text = isPositionHidden ? "?" : rankingUserModel.Position.ToString();
			nameLabel.text = rankingUserModel.Name;
			pointLabel.text = rankingUserModel.Point.ToString();
			bgSprite.spriteName = rankingUserModel.IsMyself ? "RMRankingListMyBG" : "RMRankingListBG";
		}

		/// <summary>
		/// An empty filler card that only takes up a slot.
		/// </summary>
		public void SetupAsDummy()
		{
			cardContentGO.SetActive(false);
		}

		public void DisableCollider()
		{
			foreach (Collider col in GetComponentsInChildren<Collider>(true))
			{
				col.enabled = false;
			}
		}

		/// <summary>
		/// Shifts the card by slots places down the list (up for a negative count) at once.
		/// </summary>
		public void MoveCardImmediately(int slots)
		{
			cardTransform.localPosition = new Vector3(0f, -CardHeight * slots, 0f);
		}

		/// <summary>
		/// Slides the card back to its own cell over duration; bringToFront draws it above the
		/// other cards while it moves.
		/// </summary>
		public void MoveCardBack(float duration, bool bringToFront)
		{
			if (cardPanel != null)
			{
				cardPanel.depth = bringToFront ? defaultDepth + 1 : defaultDepth;
			}
			TweenPosition.Begin(cardTransform.gameObject, duration, Vector3.zero);
		}
	}
}
