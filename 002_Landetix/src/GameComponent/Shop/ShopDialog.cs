using UnityEngine;

using Landetix.Model;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;

namespace Landetix.GameComponent.Shop
{
	/// <summary>
	/// ショップ共通Dialog
	/// </summary>
	public class ShopDialog : UICloseDialog
	{
		/// <summary>
		/// 背景のフィルター設定
		/// </summary>
		public enum BgFilterType
		{
			CITY,
			WARFIELD,
		}

		[SerializeField]
		private UISprite	bgColorFilter;
		[SerializeField]
		private BgFilterType bgColorFilterType = BgFilterType.CITY;

		[SerializeField]
		private bool 	bgColorFilterActive	= true;

		/// <summary>
		/// Offset already added to the child panels' sortingOrder.
		/// </summary>
		private int appliedSortingOrderOffset;

		/// <summary>
		/// true if background filter is enabled.
		/// </summary>
		public bool BgColorFilterActive
		{
			// Reports false whenever no filter sprite is assigned, whatever the serialized flag
			// says.
			get { return this.bgColorFilter != null && this.bgColorFilterActive; }
			set 
			{
				if(this.bgColorFilter != null)
				{
					this.bgColorFilterActive = value;
					this.bgColorFilter.gameObject.SetActive(value);
				}
				else
				{
					// Without a sprite the flag is forced to false, so the getter and the stored
					// value agree.
					this.bgColorFilterActive = false;
				}
			}
		}

		/// <summary>
		/// 背景のフィルタ設定
		/// </summary>
		public BgFilterType BgColorFilterType
		{
			get
			{
				return this.bgColorFilterType;
			}
			set
			{
				// The type is stored even without a sprite, but the sprite name changes only when
				// one exists.
				this.bgColorFilterType = value;
				if(this.bgColorFilter != null)
				{
					switch(this.bgColorFilterType)
					{
					case BgFilterType.CITY:
						/// 街用のぼかし背景
						this.bgColorFilter.spriteName = "DomesticBlurredBG";
						break;
					case BgFilterType.WARFIELD:
						/// 戦場用のぼかし背景
						this.bgColorFilter.spriteName = "blurredBG";
						break;
					}
				}
			}
		}

		/// <summary>
		/// Moves every descendant panel, inactive ones included, but not the dialog's own panel, up
		/// by the offset so the dialog draws over other UI. Only the difference from the offset
		/// already applied is added, so repeated rebuilds do not shift the panels further.
		/// </summary>
		protected void ApplySortingOrderOffset(int sortingOrderOffset)
		{
			int offsetDelta = sortingOrderOffset - this.appliedSortingOrderOffset;
			this.appliedSortingOrderOffset = sortingOrderOffset;
			if (offsetDelta != 0)
			{
				UIPanel shopPanel = this.GetComponent<UIPanel>();
				System.Array.ForEach(this.GetComponentsInChildren<UIPanel>(true), (UIPanel panel) =>
				{
					if (panel != shopPanel)
					{
						panel.sortingOrder += offsetDelta;
					}
				});
			}
		}
	}
}
