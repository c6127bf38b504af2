using UnityEngine;

namespace Landetix.GameComponent.Trophy.UI
{
	/// <summary>
	/// One row cell of the trophy list: its trophy slots, left to right, and its month label.
	/// </summary>
	public class TrophyUIListGridItem : GameBehaviour
	{
		[SerializeField]
		private TrophyUIListGridItemTrophy[] trophies;

		[SerializeField]
		private UILabel monthLabel;

		public TrophyUIListGridItemTrophy[] Trophies { get { return this.trophies; } }

		public UILabel MonthLabel { get { return this.monthLabel; } }

		/// <summary>
		/// Fades the row in.
		/// </summary>
		public void Show()
		{
			var widget = this.GetComponent<UIWidget>();
			if (widget != null) {
				widget.alpha = 0.0f;
			}
			TweenAlpha.Begin(this.gameObject, 0.2f, 1.0f);
		}
	}
}
