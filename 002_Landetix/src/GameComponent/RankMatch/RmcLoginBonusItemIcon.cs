using UnityEngine;

using Landetix.Dao.MasterData;
using Landetix.Library.Resource;
using Landetix.Model.Item;
using Landetix.Model.Inventory;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Localize;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// ランクマッチのログインボーナス受け取りダイアログで使用される1つのアイテムを描画するためのコンポーネント.
	/// </summary>
	public class RmcLoginBonusItemIcon : GameBehaviour
	{
		/// <summary>
		/// The group of all widget.
		/// </summary>
		[SerializeField]
		protected SimpleItemIcon itemIcons;
		[SerializeField]
		protected UIWidget itemIconEffect;
		[SerializeField]
		protected UILabel itemNameLabels;
		[SerializeField]
		protected UILabel itemNumLabels;

		/// <summary>
		/// Get/Set the item.
		/// </summary>
		public IItem Item { get; set; }

		/// <summary>
		/// Get/Set the item num.
		/// </summary>
		public int Num { get; set; }

		/// <summary>
		/// Rebuild this view data.
		/// </summary>
		public void Rebuild()
		{
			if (this.itemIcons != null)
			{
				this.itemIcons.Item = this.Item;
				this.itemIcons.Rebuild();
			}
			if (this.itemNameLabels != null)
			{
				// Item must be set before Rebuild, or this line throws a NullReferenceException.
				this.itemNameLabels.text = this.Item.ItemName;
			}
			if (this.itemNumLabels != null)
			{
				// The amount is shown in full-width digits inside the localized text, for example
				// 12 becomes "１２".
				this.itemNumLabels.text = Text.Get("rankmatch.decide_rank_item_num", RmcUtilityAPI.ConvertHalfSizeNumericToFullSize(this.Num.ToString()));
			}
		}

		/// <summary>
		/// Play the effect animation.
		/// </summary>
		public void PlayEffect()
		{
			// Plays the default clip on the effect widget, and does nothing when the widget or its
			// Animation is missing.
			if (this.itemIconEffect != null && this.itemIconEffect.GetComponent<Animation>() != null)
			{
				this.itemIconEffect.GetComponent<Animation>().Play();
			}
		}

		/// <summary>
		/// Stop the effect animation.
		/// </summary>
		public void StopEffect()
		{
			if (this.itemIconEffect != null && this.itemIconEffect.GetComponent<Animation>() != null)
			{
				this.itemIconEffect.GetComponent<Animation>().Stop();
			}
		}
	}
}
