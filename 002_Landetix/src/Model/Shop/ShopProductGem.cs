/*
 * Represents an in-app gem pack, built either from a shop DAO entry or from explicit values in the
 * second constructor, which leaves the entry null. Both constructors cut the display name at its
 * last "(" and pass the result to ShopModelUtility.GetGemCount. That call yields the base and
 * bonus gem counts and the discount flag, and either constructor throws if it fails. Rest is held
 * locally, so OnCompletePurchase lowers it without touching the entry. Availability first checks
 * the remaining stock and then, for discounted packs, the discount period.
 */
using System;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.TransactionObject;
using Landetix.Dao.MutableDao;
using UnityEngine;

namespace Landetix.Model.Shop
{
	public class ShopProductGem : IShopProduct
	{
		/// <summary>
		/// These values back ProductID, GroupKey and Price when there is no DAO entry.
		/// </summary>
		readonly uint _debug_ProductID = 0;
		readonly uint _debug_GroupKey = 0;
		readonly uint _debug_Price = 10;
	
		readonly ShopProductsDaoEntry entry;
		readonly string itemName = string.Empty;
		readonly string description = string.Empty;

		public uint ProductID{ get { return entry != null? entry.ID : _debug_ProductID; } }
		public string ItemName{ get { return itemName; } }
		public string Description{ get { return description; } }
		public ShopProductType ItemType{ get { return ShopProductType.Gem; } }
		public string ItemTypeName{ get { return ShopModelUtility.GetCategoryName( ShopProductType.Gem ); } }
		public string ThumbnailPath{ get { return Landetix.Library.Resource.Path.Shop.GemIconPath( Landetix.Library.Resource.Path.Shop.IconType.Normal ); } }
		public string SmallThumbnailPath{ get { return Landetix.Library.Resource.Path.Shop.GemIconPath( Landetix.Library.Resource.Path.Shop.IconType.Small ); } }
		public uint Rest{ get ; private set; }
		public uint Price{ get { return entry != null? entry.Price : _debug_Price; } }
		public CurrencyID Currency{ get { return CurrencyID.In_App; } }
		public uint Count{ get { return TotalCount; } }
		/// <summary>
		/// Falls back to JPY when there is no entry or its CurrencyCode is null or empty.
		/// </summary>
		public string CurrencyCode{ get { return entry != null && !string.IsNullOrEmpty(entry.CurrencyCode) ? entry.CurrencyCode : ShopModel.JapanCurrencyCode; } }
		readonly uint originalCount;
		public uint OriginalCount { get { return originalCount; } }
		readonly uint additionalCount;
		public uint AdditionalCount { get { return additionalCount; } }
		readonly uint totalCount;
		public uint TotalCount { get { return totalCount; } }
		public bool IsDiscount{ get; private set; }
		/// <summary>
		/// Discount lookups use the group key as the discount ID.
		/// </summary>
		public uint ShopProductDiscountID{ get { return GroupKey; } }
		public long OpenedAt{ get; private set; }
		public long ClosedAt{ get; private set; }
		public uint LimitCount{ get { return entry.LimitCount; } }
		public uint GroupKey{ get { return entry != null? entry.GroupKey : _debug_GroupKey; } }
		
		public ShopProductAvailability Availability
		{
			get
			{
				// アイテムが売り切れている場合
				if( Rest <= 0 ) return ShopProductAvailability.PurchasingCountLimit;

				// 割引き商品の提供一開始日時を過ぎている場合
				if( IsDiscount && !ShopModelUtility.IsEnablePeriodByDiscountID( ShopProductDiscountID ) ) return ShopProductAvailability.OutOfPeriod;

				return ShopProductAvailability.Available;
			}
		}

		public ShopProductGem(ShopProductsDaoEntry inEntry)
		{
			entry = inEntry;

			// Rest is copied from the entry here, so later changes to entry.Rest are not seen.
			Rest = inEntry.Rest;
			itemName = StripItemName( inEntry.Name );
			description = entry.Description;
			OpenedAt = entry.OpenedAt;
			ClosedAt = entry.ClosedAt;
			int shotCount = 0;
			int originalCount = 0;
			int additionalCount = 0;
			bool isDiscount = false;

			// Parses the stripped name, so text from the last "(" onwards never affects the
			// counts.
			if( !ShopModelUtility.GetGemCount( itemName, out originalCount, out additionalCount, out isDiscount ) )
			{
				throw new Exception( "Invalid Discount Gems." );
			}

			// The total is the sum of base and bonus gems. For example, 100 base and 20 bonus make
			// a Count of 120.
			shotCount = originalCount + additionalCount;
			totalCount = (uint)shotCount;
			IsDiscount = isDiscount;
		}
		
		/// <summary>
		/// Builds a pack without a DAO entry. The given ID, price and group key are stored in the
		/// fallback fields.
		/// </summary>
		public ShopProductGem(uint inProductID, string inName, string inDescription, uint inPrice, uint inRest, uint inGroupKey = 0)
		{
			_debug_ProductID = inProductID;
			_debug_Price = inPrice;
			_debug_GroupKey = inGroupKey;

			Rest = inRest;
			itemName = StripItemName( inName );
			description = inDescription;
			int shotCount = 0;
			int originalCount = 0;
			int additionalCount = 0;
			bool isDiscount = false;
			
			if( !ShopModelUtility.GetGemCount( itemName, out originalCount, out additionalCount, out isDiscount ) )
			{
				throw new Exception( "Invalid Discount Gems." );
			}
			
			shotCount = originalCount + additionalCount;
			totalCount = (uint)shotCount;
			IsDiscount = isDiscount;
		}
		
		public void OnCompletePurchase()
		{
			// A Rest of uint.MaxValue is left as it is. Otherwise it drops by one and stops at 0,
			// so 5 becomes 4 and 0 stays 0.
			if( Rest != uint.MaxValue ) Rest = (uint)Mathf.Max( 0, (int)Rest - 1 );
		}
		
		/// <summary>
		/// Returns everything before the last "(", so "Gems 100(bonus)" becomes "Gems 100". A name
		/// without "(" is returned unchanged.
		/// </summary>
		private string StripItemName(string originalName)
		{
			string strippedName = originalName;
			int bracket = strippedName.LastIndexOf("(");
			if( bracket >= 0 )
			{
				string subName = strippedName.Substring(0, bracket);
				return subName;
			}
			return strippedName;
		}
	}
}
