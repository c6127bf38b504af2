/*
 * Shows a scrollable column of shop product type banners and animates it in and out. Rebuild reads
 * enabled, in-period master entries, sorts them by DisplayOrder, grows a pool of banners to match,
 * gives each banner its type and tap callback, and hides the banners left over. Open resets the
 * banners, then a coroutine opens them one after another with a growing delay, waits for all of
 * them, and then plays the panel's intro clip. Close plays the outro and closes every banner
 * except the selected one. Both transitions block touches while they run. A tapped banner becomes
 * the selection and is passed to OnSelectShopProductType.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Landetix.Model;
using Landetix.Model.Shop;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.Shop
{
	public class ItemShopProductTypeDisplay : GameBehaviour
	{
		// 商品種類バナー表示間隔[s]
		[SerializeField]
		private float productTypeBannerInDuration = 0.05f;

		[SerializeField]
		private UIPanel rootPanel;

		[SerializeField]
		private UIGrid productTypeBannerGrid;

		[SerializeField]
		private UIScrollView productTypeBannerScrollView;

		// Events
		public Action<ItemShopProductTypeBanner> OnSelectShopProductType = null;

		/// <summary>
		/// Banner pool: Rebuild only ever adds to it and deactivates the entries it does not need,
		/// so banners are reused across rebuilds.
		/// </summary>
		private List<ItemShopProductTypeBanner> typeBanners = new List<ItemShopProductTypeBanner>();
		/// <summary>
		/// Set by OnTapBanner and cleared by ClearSelection; CloseTransition skips this banner, so
		/// it stays open while the others close.
		/// </summary>
		private ItemShopProductTypeBanner selectedTypeBanner = null;
		/// <summary>
		/// Becomes true when OpenTransition starts and false only after CloseTransition has
		/// finished waiting for every animation.
		/// </summary>
		private bool isOpen = false;

		public ItemShopProductTypeBanner SelectedTypeBanner
		{
			get { return this.selectedTypeBanner; }
		}

		public bool IsOpen
		{
			get { return this.isOpen; }
		}

		public void Open()
		{
			this.GetComponent<Animation>().SampleBegin("ItemShopProductTypeDisplayIn");
			// The banners are prepared before the coroutine starts, because the coroutine's first
			// frame already opens them.
			this.typeBanners.ForEach(banner => banner.SetupUIVisibilityBeforeOpen());

			// Started by name, so the coroutine can also be stopped by the name string.
			StartCoroutine("OpenTransition");
		}

		public void Close()
		{
			StartCoroutine("CloseTransition");
		}

		/// <summary>
		/// Must run before Open for the banners to have types; a missing master leaves the list
		/// empty, so every pooled banner is deactivated.
		/// </summary>
		public void Rebuild()
		{
			List<ShopProductTypeDisplayMasterEntry> masters = new List<ShopProductTypeDisplayMasterEntry>();
			List<ShopProductType> productTypeToDisplay = new List<ShopProductType>();
			ShopProductTypeDisplayMaster master = TeldaRel.Transaction.Dao.GetInstance<ShopProductTypeDisplayMaster>();
			if (master != null)
			{
				foreach (ShopProductTypeDisplayMasterEntry entry in master.Entries<ShopProductTypeDisplayMasterEntry>())
				{
					if (!entry.IsEnable)
						continue;
					if (!ShopModelUtility.IsEnablePeriod(entry))
						continue;
					masters.Add(entry);
				}
			}
			// Ascending DisplayOrder; List.Sort is not stable, so entries with equal DisplayOrder
			// may come out in either order.
			masters.Sort((ShopProductTypeDisplayMasterEntry a, ShopProductTypeDisplayMasterEntry b) => a.DisplayOrder.CompareTo(b.DisplayOrder));
			masters.ForEach(delegate(ShopProductTypeDisplayMasterEntry e) {
				productTypeToDisplay.Add((ShopProductType)e.ShopProductType);
			});

			// Example: 3 pooled banners and 5 types to show instantiate 2 new banners from the
			// prefab; with 5 banners and 3 types none are created.
			if (typeBanners.Count < productTypeToDisplay.Count)
			{
				for (int i = 0, length = productTypeToDisplay.Count - typeBanners.Count; i < length; ++i)
				{
					ItemShopProductTypeBanner typeBanner = UIMisc.AddChildWithResourceLoadAndGetComponent(productTypeBannerGrid.gameObject, "Prefabs/Shop/ItemShopProductTypeBanner", typeof(ItemShopProductTypeBanner)) as ItemShopProductTypeBanner;
					// Lets a drag that starts on a banner scroll the surrounding list.
					typeBanner.ScrollViewForDragging = productTypeBannerScrollView;
					typeBanners.Add(typeBanner);
				}
			}

			// Only the first productTypeToDisplay.Count banners are touched; the tap callback is
			// assigned again each time, not added, so it never stacks.
			for (int i = 0, length = productTypeToDisplay.Count; i < length; ++i)
			{
				ShopProductType type     = productTypeToDisplay[i];
				ItemShopProductTypeBanner    banner   = typeBanners[i];

				banner.ProductType = type;
				banner.OnTapBannerCallback = OnTapBanner;
				banner.Rebuild();
			}

			for (int i = 0, length = typeBanners.Count; i < length; ++i)
			{
				ItemShopProductTypeBanner typeBanner = typeBanners[i];
				// Example: with 5 pooled banners and 3 types, indices 3 and 4 are deactivated and
				// stay in the pool.
				typeBanner.gameObject.SetActive(i < productTypeToDisplay.Count);
			}

			// The grid lays out the changed set of active children on its next update.
			productTypeBannerGrid.repositionNow = true;
		}

		public void ResetScrollPosition()
		{
			productTypeBannerScrollView.ResetPosition();
		}

		public void Redraw()
		{
			productTypeBannerScrollView.InvalidateBounds();
			rootPanel.Invalidate(true);
		}

		public void ClearSelection()
		{
			this.selectedTypeBanner = null;
		}

		protected virtual string OpenTouchGuardKey
		{
			// The instance ID keeps guards of separate displays apart, and Open and Close use
			// different keys, so each Unguard releases only its own guard.
			get { return this.GetType().Name + "." + GetInstanceID() + ".Open"; }
		}

		protected virtual string CloseTouchGuardKey
		{
			get { return this.GetType().Name + "." + GetInstanceID() + ".Close"; }
		}
		
		private IEnumerator OpenTransition()
		{
			this.isOpen = true;
			TouchGuardManager.Guard(OpenTouchGuardKey);

			int i = 0;
			while (i < this.typeBanners.Count)
			{
				ItemShopProductTypeBanner banner = this.typeBanners[i];
				// Staggered start: with the default 0.05 s, banner 0 starts at once and banner 3
				// after 0.15 s.
				banner.OpenDelay = productTypeBannerInDuration * i;
				banner.Open();
				++i;
			}
			// Polls once per frame and only moves on when no banner reports IsInTransition.
			while (true)
			{
				bool bPlaying = false;
				foreach (ItemShopProductTypeBanner banner in this.typeBanners)
				{
					bPlaying |= banner.IsInTransition;
				}
				if (!bPlaying)
					break;
				yield return null;
			}
		
			// Bounds and scrollbars are refreshed only after the banners have settled, so they
			// match the final layout.
			productTypeBannerScrollView.InvalidateBounds();
			productTypeBannerScrollView.UpdateScrollbars();

			this.GetComponent<Animation>().Play("ItemShopProductTypeDisplayIn");
			while (true)
			{
				bool bPlaying = false;
				bPlaying |= this.GetComponent<Animation>().IsPlaying("ItemShopProductTypeDisplayIn");
				if (!bPlaying)
					break;
				yield return null;
			}
			Redraw();
			
			// Touches are released only after both waits and the redraw are done.
			TouchGuardManager.Unguard(OpenTouchGuardKey);
			yield break;
		}

		private IEnumerator CloseTransition()
		{
			TouchGuardManager.Guard(CloseTouchGuardKey);
			this.GetComponent<Animation>().Play("ItemShopProductTypeDisplayOut");
			
			// Closes banners at the same time as the outro clip plays; the loop below waits for
			// the clip and every banner together.
			foreach (ItemShopProductTypeBanner banner in this.typeBanners)
			{
				if (banner != this.selectedTypeBanner)
				{
					banner.Close();
				}
			}
			while (true)
			{
				bool bPlaying = false;
				bPlaying |= this.GetComponent<Animation>().IsPlaying("ItemShopProductTypeDisplayOut");
				foreach (ItemShopProductTypeBanner banner in this.typeBanners)
				{
					bPlaying |= banner.IsInTransition;
				}
				if (!bPlaying)
					break;
				yield return null;
			}
			
			TouchGuardManager.Unguard(CloseTouchGuardKey);
			// isOpen is cleared only after the guard is released and all animations have ended.
			this.isOpen = false;
			yield break;
		}

		/// <summary>
		/// Records the selection before the event fires, so handlers can already read
		/// SelectedTypeBanner.
		/// </summary>
		private void OnTapBanner(ItemShopProductTypeBanner banner)
		{
			this.selectedTypeBanner = banner;
			if (OnSelectShopProductType != null)
			{
				OnSelectShopProductType(banner);
			}
		}
	}
}
