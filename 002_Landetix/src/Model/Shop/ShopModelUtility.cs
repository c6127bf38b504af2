/*
 * Static helpers for the shop model. They read numbers out of product names, reading full-width
 * digits as ASCII, and mark the "(+N)" bonus part of a name. They map ShopProductType values to
 * category names, icons, unit strings and product classes. They also check sale and discount
 * periods against the current Unix time in seconds. Display names and the composite flag come from
 * ShopProductTypeDisplayMaster before any switch is consulted. GetShopProduct is the factory that
 * product classes call back into, including ShopProductCompositeProduct when it builds its
 * sub-products.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Model.Inventory;
using Landetix.TransactionObject;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using UnityEngine;

namespace Landetix.Model.Shop
{
	public class ShopModelUtility
	{
		/// <summary>
		/// Sentinel for "no purchase limit"; being int.MaxValue, any real ticket or slot count
		/// compares below it.
		/// </summary>
		public const int NO_PURCHASE_LIMITATION_NUM = int.MaxValue;
		
		#region 数値文字列を扱う
		
		/// <summary>
		/// ASCII digits in order, so index i holds digit i; numericMultiByte uses the same order,
		/// which lets a full-width digit found at index i be written out as numeric[i].
		/// </summary>
		static readonly string[] numeric = new string[]{ "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
		
		static readonly string[] numericMultiByte = new string[]{ "０", "１", "２", "３", "４", "５", "６", "７", "８", "９" };
		
		/// <summary>
		/// 文字列から先頭の数値を抜き出して整数値に変換する.
		/// フェスで使用するかもしれないので取っておく.
		/// </summary>
		/// <returns>The first numeric.</returns>
		/// <param name="inStr">In string.</param>
		/// <param name="out_number">Out number.</param>
		public static bool GetFirstNumeric( string inStr, ref int out_number )
		{
			// Returns false when no digit exists, and then out_number keeps whatever the caller
			// passed in, because it is ref rather than out.
			string numeric = GetFirstNumericString( inStr );
			if( string.IsNullOrEmpty(numeric) )
			{
				return false;
			}

			// The digit string is pure ASCII here, but a run longer than int can hold, such as
			// "12345678901", makes int.Parse throw.
			out_number = int.Parse(numeric);
			
			return true;	
		}
		
		/// <summary>
		/// 文字列から先頭の数値文字列を抜き出す.
		/// </summary>
		public static string GetFirstNumericString( string inStr )
		{
			// Consumes the string one character at a time from the front. Leading non-digits are
			// dropped and digits, ASCII or full-width, are appended. The first non-digit after at
			// least one digit stops the loop. Example: "ab１２3c45" skips "ab", collects "123",
			// stops at "c" and returns "123". A string with no digits returns an empty string, and
			// null fails at remaining.Length.
			string remaining = inStr;

			string digits = string.Empty;
			while( remaining.Length > 0 )
			{
				string inputNum = remaining.Substring( 0, 1 );
				int indexNum = -1;
				indexNum = Array.IndexOf( numeric, inputNum );
				if( indexNum < 0 )
				{
					indexNum = Array.IndexOf( numericMultiByte, inputNum );
				}

				if( indexNum >= 0 )
				{
					// Full-width digits are appended in their ASCII form, so the result can be
					// parsed by int.Parse and found inside ToHalfWidth output.
					digits += numeric[ indexNum ];
					remaining = remaining.Remove(0, 1);
				}
				else
				{
					if( string.IsNullOrEmpty(digits) == false )
					{
						break;
					}
					remaining = remaining.Remove( 0, 1 );
				}
			}
			
			return digits;
		}
		
		/// <summary>
		/// The name with full-width digits, "（", "＋" and "）" replaced one for one by ASCII, so
		/// indexes found in it match the original name.
		/// </summary>
		static string ToHalfWidth( string productName )
		{
			// Every replacement swaps one UTF-16 character for exactly one, so the length and all
			// indexes stay identical to productName.
			string name = productName.Replace( "（", "(" ).Replace( "＋", "+" ).Replace( "）", ")" );
			for( int i = 0; i < numericMultiByte.Length; i++ )
			{
				name = name.Replace( numericMultiByte[ i ], numeric[ i ] );
			}
			return name;
		}
		
		
		/// <summary>
		/// ジェム数の取得.
		/// 
		/// 入力は「ジェム100」「ジェム２００(＋５００)」など.
		/// 
		/// </summary>
		public static bool GetGemCount( string productName, out int originalCount, out int additionalCount, out bool isDiscount )
		{
			// All outputs are reset first so every return leaves them defined; the method returns
			// false only when the name contains no digit at all.
			isDiscount = false;
			originalCount = 0;
			additionalCount = 0;
			
			string numberStr = GetFirstNumericString( productName );
			
			if( string.IsNullOrEmpty(numberStr) )
			{
				return false;
			}
			originalCount = int.Parse( numberStr );
			
			// The name is searched in its half-width copy, whose indexes match the original name.
			string normalizedName = ToHalfWidth( productName );
			// numberStr is ASCII, while the name may spell the same number in full-width digits,
			// so the search must run on the half-width copy to find it.
			int number_index = normalizedName.IndexOf( numberStr );
			
			// Example: "Gem２００(＋５００)" gives numberStr "200". The half-width copy "Gem200(+500)"
			// contains "(+", and "200" sits at index 3, so the bonus search starts at index 6. It
			// reads "500", so additionalCount is 500 and isDiscount is true. A name without "(+"
			// keeps additionalCount at 0.
			if( normalizedName.IndexOf( "(+" ) >= 0 && number_index >= 0 )
			{
				int additional_beginIndex = number_index + numberStr.Length;
				
				if( 0 <= additional_beginIndex && additional_beginIndex < productName.Length )
				{
					// Cut from the original name at the shared index; GetFirstNumericString then
					// skips the "(＋" or "(+" prefix and returns the first digit run after the base
					// number.
					string subStr = productName.Substring( (number_index + numberStr.Length) );
					string additionalStr = GetFirstNumericString( subStr );

					if( string.IsNullOrEmpty(additionalStr) == false )
					{
						additionalCount = int.Parse( additionalStr );
						isDiscount = true;
					}
				}
			}
			

			return true;
		}
		
		/// <summary>
		/// 商品名の 「(+" から  ")」で囲まれた分の色を変えてonColorTextに適用したものを返す.
		/// 
		/// 入力は「ジェム100」「ジェム２００(＋５００)」など.
		/// 
		/// </summary>
		public static string GetDiscountAdditionalText( string productName, string preText, string postText )
		{
			// Both markers are found in the half-width copy, so "（＋" and "）" are recognised too.
			// The pieces returned are cut from productName at the same indexes, so its original
			// characters are kept. Example with preText "[" and postText "]": "Gem200(+500) pack"
			// becomes "Gem200[(+500)] pack". A name without "(+", or without a ")" after it, is
			// returned unchanged.
			string normalizedName = ToHalfWidth( productName );
			int find_begin_index = normalizedName.IndexOf( "(+" );
			if( find_begin_index < 0 )
			{
				return productName;
			}
			
			string subStr = productName.Substring( find_begin_index );
			// Index of ")" relative to find_begin_index, so it can be used directly on subStr.
			int find_end_index = normalizedName.Substring( find_begin_index ).IndexOf( ")" );
			if( find_end_index < 0 )
			{
				return productName;
			}
			// Moves the end past ")" so the closing parenthesis falls inside the wrapped part.
			find_end_index += ")".Length;
			
			return productName.Substring( 0, find_begin_index ) + preText + subStr.Substring( 0, find_end_index ) + postText + subStr.Substring( find_end_index );
		}
		#endregion
		
		
		#region for SHOP

		/// <summary>
		/// タブUIで表示するカテゴリ名を返す.
		/// 半角３文字以内で.
		/// </summary>
		public static string GetCategoryName( ShopProductType type )
		{
			//product_type_displayにDBに登録されていれば、そちらの名前を優先させる
			ShopProductTypeDisplayMaster type_displays = TeldaRel.Transaction.Dao.GetInstance<ShopProductTypeDisplayMaster>();
			// A matching display-master entry's Name wins over the built-in text keys whenever
			// both the master and an entry for this type exist.
			if( type_displays != null )
			{
				ShopProductTypeDisplayMasterEntry type_display = type_displays.GetFirstMatchedEntry(
					(ShopProductTypeDisplayMasterEntry entry ) => {
						return entry.ShopProductType == (int)type;
				});
				if( type_display != null )
				{
					return type_display.Name;
				}
			}
			
			string result = string.Empty;
			string textId = null;
			// Types with no case here and no master entry leave textId null, and the method then
			// returns an empty string instead of calling Text.Get.
			switch( type )
			{
			case ShopProductType.Gem:
			{
				textId = "shop.category_name_gem";
				break;
			}
			case ShopProductType.SoldierCapacity:
			{
				textId = "shop.category_name_soldier_capacity";
				break;
			}
			case ShopProductType.EquipmentItemCapacity:
			{
				textId = "shop.category_name_equipment_item_capacity";
				break;
			}
			case ShopProductType.StaminaRecovery:
			{
				textId = "shop.category_name_stamina_recovery";
				break;
			}
			case ShopProductType.Takumi_01:
			case ShopProductType.Takumi_02:
			case ShopProductType.Takumi_03:
			case ShopProductType.Takumi_04:
			case ShopProductType.Takumi_05:
			{
				textId = "shop.category_name_takumi";
				break;
			}
			case ShopProductType.CompleteConstruction:
			{
				textId = "shop.category_name_complete_construction";
				break;
			}
			case ShopProductType.RecoverEmptyLife:
			{
				textId = "shop.category_name_recover_empty_life";
				break;
			}
			case ShopProductType.ExtendRound:
			{
				textId = "shop.category_name_extend_round";
				break;
			}
			case ShopProductType.RecoverBattlePower:
			{
				textId = "shop.category_recover_battle_power";
				break;
			}
			case ShopProductType.WarFieldTicket:
			{
				textId = "shop.category_war_field_ticket";
				break;
			}
			case ShopProductType.GachaTicket3:
			case ShopProductType.GachaTicket4:
			case ShopProductType.GachaTicket5:
			case ShopProductType.GachaTicket6:
			case ShopProductType.GachaTicket7:
			{
				textId = "shop.category_war_field_ticket";
				break;
			}
			case ShopProductType.EnterChallengeWarField:
			{
				textId = "shop.category_enter_challenge_war_field";
				break;
			}
			}
			
			if( textId != null )
			{
				result = Text.Get( textId );
			}
			
			return result;
		}
		
		/// <summary>
		/// タブUIで表示するカテゴリのアイコンのパスを返す.
		/// </summary>
		public static string GetCategoryThumbnailPath( ShopProductType type )
		{
			// Types that match no case, and are not composite, get an empty path.
			string path = string.Empty;
			
			switch( type )
			{
			case ShopProductType.Gem:
			{
				path = Library.Resource.Path.Shop.GemIconPath( Library.Resource.Path.Shop.IconType.Mid );
				break;
			}
			case ShopProductType.SoldierCapacity:
			{
				path = Library.Resource.Path.Shop.CharacterCapacityIconPath( Library.Resource.Path.Shop.IconType.Mid );
				break;
			}
			case ShopProductType.RecoverBattlePower:
			{
				path = Library.Resource.Path.Shop.BattlePowerRecoverItemIconPath( Library.Resource.Path.Shop.IconType.Mid );
				break;
			}
			case ShopProductType.WarFieldTicket:
			{
				path = Library.Resource.Path.Shop.WarFieldTicketIconPath( Library.Resource.Path.Shop.IconType.Mid );
				break;
			}
			case ShopProductType.GachaTicket3:
			case ShopProductType.GachaTicket4:
			case ShopProductType.GachaTicket5:
			case ShopProductType.GachaTicket6:
			case ShopProductType.GachaTicket7:
			{
				// The rarity is the offset from GachaTicket3 plus 3; GachaTicket3 gives 3. With
				// the five enum values consecutive, GachaTicket5 gives 5, the inverse of
				// GetGachaTicketProductType.
				uint rarity = (uint)type - (uint)ShopProductType.GachaTicket3 + 3;
				path = Library.Resource.Path.Shop.GachaTicketIconPath( rarity, Library.Resource.Path.Shop.IconType.Mid );
				break;
			}
			}
			
			// Runs after the switch and replaces any path the switch chose, because the composite
			// flag comes from master data and can apply to any type value.
			if( IsCompositeProduct(type) )
			{
				path = Library.Resource.Path.Shop.CompositeProductIconPath( (uint)type, Library.Resource.Path.Shop.IconType.Mid );
			}

			return path;
		}
		
		/// <summary>
		/// Finds the type's ShopProductTypeMaster row and converts its related item master name and
		/// element ID into an InventoryItemType. It returns the first inventory item for that type
		/// and ID. The result is null when the master, the row or the conversion is missing.
		/// </summary>
		public static IInventoryItem GetRelatedInventoryItem( ShopProductType inType )
		{
			IInventoryItem item = null;
			ShopProductTypeMaster types = TeldaRel.Transaction.Dao.GetInstance<ShopProductTypeMaster>();
			if( types != null )
			{
				ShopProductTypeMasterEntry type = types.GetFirstMatchedEntry( 
					(ShopProductTypeMasterEntry n) => {
						return n.ShopProductType == (int)inType;
				});
				if( type != null )
				{
					InventoryItemType relatedItem = InventoryItemType.Convert( type.RelatedItemMasterDataName, type.RelatedItemElementID );
					uint relatedID = type.RelatedItemElementID;
					if( relatedItem != null )
					{
						item = InventoryModel.GetInventoryItems( relatedItem, relatedID )[ 0 ];
					}
				}
			}
			
			return item;

		}
		#endregion
		/// <returns>入手回数制限のある商品の場合、入手できるまで購入しても問題ない回数を返す. 限度がない場合は<code>ShopModelUtility.NO_PURCHASE_LIMITATION_NUM</code>を返す</returns>
		public static int GetPurchaseRestNumToLimitation( ShopProductType type )
		{
			//制限回数
			int limit_num = NO_PURCHASE_LIMITATION_NUM;
			
			// Only SoldierCapacity, RecoverBattlePower and WarFieldTicket are limited; every other
			// type returns NO_PURCHASE_LIMITATION_NUM.
			switch( type )
			{
			case ShopProductType.SoldierCapacity:
			{
				SoldierCapacityItemData soldierCapacityData = InventoryDataModel.GetItemData(InventoryItemType.SoldierCapacity) as SoldierCapacityItemData;
				var user = ModelFacade.Get< UserModel >();
				// Limit minus slots already bought, floored at 0: with a limit of 10, 7 purchased
				// gives 3 and 12 purchased gives 0.
				limit_num = ( int )Mathf.Max( soldierCapacityData.Data.PurchaseCountLimit - user.PurchasedCharacterCapacityCount, 0);
				break;
			}
			case ShopProductType.RecoverBattlePower:
			{
				BattlePowerRecoverItemData data = InventoryDataModel.GetItemData( InventoryItemType.BattlePowerRecoverItem3 ) as BattlePowerRecoverItemData;
				InventoryItemBattlePowerRecoverItem item = InventoryModel.BattleRecoverItem();
				// Headroom is the purchase limit minus the count already held, subtracted as long,
				// floored at 0 through Mathf.Max and cast back to int. With a limit of 5 and 5
				// held the result is 0.
				limit_num = ( int )Mathf.Max( data.PurchaseLimit - (long)item.Count, 0);
				break;
			}
			case ShopProductType.WarFieldTicket:
			{
				WarFieldTicketItemData data = InventoryDataModel.GetItemData( InventoryItemType.WarFieldTicket ) as WarFieldTicketItemData;
				InventoryItemWarFieldTicket item = InventoryModel.WarFieldTicket();
				limit_num = ( int )Mathf.Max( data.PurchaseLimit - (long)item.Count, 0);
				break;
			}
			}
			return limit_num;
		}
		
		/// <summary>
		/// 商品ごとにつけている数字の単位の文字列を返す.
		/// </summary>
		public static string GetNumStringWithUnit( ShopProductType type, int num )
		{
			string numString = string.Empty;
			
			// num is passed to Text.Get with the key; only SoldierCapacity and WarFieldTicket have
			// their own unit key, and all other types share "number.with_unit".
			switch( type )
			{
			case ShopProductType.SoldierCapacity:
			{
				numString = Text.Get("number.with_slot", num);
				break;
			}
			case ShopProductType.WarFieldTicket:
			{
				numString = Text.Get("number.with_paper", num);
				break;
			}
			default:
			{
				numString = Text.Get("number.with_unit", num);
				break;
			}
			}
			return numString;
		}
		
		/// <summary>
		/// ガチャチケット商品のタイプをレアリティ別のガチャタイプに変換する
		/// </summary>
		public static ShopProductType GetGachaTicketProductType( uint rarity )
		{
			// Rarities 3 to 7 map to their own type; any other value, including 0, falls through
			// to GachaTicket3.
			switch( rarity )
			{
			case 3:
				return ShopProductType.GachaTicket3;
			case 4:
				return ShopProductType.GachaTicket4;
			case 5:
				return ShopProductType.GachaTicket5;
			case 6:
				return ShopProductType.GachaTicket6;
			case 7:
				return ShopProductType.GachaTicket7;
			}
			return ShopProductType.GachaTicket3;
		}
		
		/// <summary>
		/// shop_productsマスターのデータから、Model.Shop.ShopProductクラスを生成する.
		/// </summary>
		/// <param name="entry">shop_productsマスターのエントリ.</param>
		/// <returns>エントリをパースしたModel.Shop.ShopProductクラス</returns>
		public static IShopProduct GetShopProduct( ShopProductsDaoEntry entry )
		{
			// entry.ProductType is a uint, so each enum case is cast to uint for the comparison.
			// The five Takumi types share one class that is told which one it is. Unknown types
			// that the display master does not mark composite make the method return null, so
			// callers must handle null.
			switch( entry.ProductType )
			{
			case (uint)ShopProductType.Gem:
			{
				return new ShopProductGem( entry );
			}
			case (uint)ShopProductType.SoldierCapacity:
			{
				return new ShopProductSoldierCapacity( entry );
			}
			case (uint)ShopProductType.EquipmentItemCapacity:
			{
				return new ShopProductEquipmentItemCapacity( entry );
			}
			case (uint)ShopProductType.StaminaRecovery:
			{
				return new ShopProductStaminaRecovery( entry );
			}
			case (uint)ShopProductType.Takumi_01:
			case (uint)ShopProductType.Takumi_02:
			case (uint)ShopProductType.Takumi_03:
			case (uint)ShopProductType.Takumi_04:
			case (uint)ShopProductType.Takumi_05:
			{
				return new ShopProductTakumi( entry, (ShopProductType)entry.ProductType );
			}
			case (uint)ShopProductType.CompleteConstruction:
			{
				return new ShopProductCompleteConstruction( entry );
			}
			case (uint)ShopProductType.RecoverEmptyLife:
			{
				return new ShopProductRecoverEmptyLife( entry );
			}
			case (uint)ShopProductType.ExtendRound:
			{
				return new ShopProductExtendRound( entry );
			}
			case (uint)ShopProductType.RecoverBattlePower:
			{
				return new ShopProductRecoverBattlePower( entry );
			}
			case (uint)ShopProductType.WarFieldTicket:
			{
				return new ShopProductWarFieldTicket( entry );
			}

			case (uint)ShopProductType.GachaTicket3:
			case (uint)ShopProductType.GachaTicket4:
			case (uint)ShopProductType.GachaTicket5:
			case (uint)ShopProductType.GachaTicket6:
			case (uint)ShopProductType.GachaTicket7:
			{
				return new ShopProductGachaTicket( entry );
			}

			case (uint)ShopProductType.EnterChallengeWarField:
			{
				return new ShopProductEnterChallengeWarField( entry );
			}
			default:
				if( IsCompositeProduct( (ShopProductType)entry.ProductType ) )
				{
					return new ShopProductCompositeProduct( entry );
				}
				break;
			}
		
			return null;
		}
		
		/// <summary>
		/// 指定した商品タイプが複合商品かどうか.
		/// </summary>
		public static bool IsCompositeProduct( ShopProductType type )
		{
			// Returns false when the display master is not loaded or holds no entry for the type.
			ShopProductTypeDisplayMaster type_displays = TeldaRel.Transaction.Dao.GetInstance<ShopProductTypeDisplayMaster>();
			if( type_displays != null )
			{
				ShopProductTypeDisplayMasterEntry type_display = type_displays.GetFirstMatchedEntry(
					(ShopProductTypeDisplayMasterEntry entry ) => {
						return entry.ShopProductType == (int)type;
				});
				if( type_display != null )
				{
					return type_display.IsComposite;
				}
			}

			return false;		
		}

		/// <summary>
		/// unixtimeで指定した期間のチェック
		/// </summary>
		public static bool IsEnablePeriod( long openedTime, long closedTime )
		{
			// Both ends are inclusive and in Unix seconds; a window where openedTime is greater
			// than closedTime is never enabled.
			long now = DateUtil.UnixTimeAsSecs();
			if( openedTime <= now && now <= closedTime )
			{
				return true;;
			}
			return false;
		}
		
		/// <summary>
		/// ジェム商品内で表示するプロダクトのタイプで決められた所定の期間内かどうか
		/// </summary>
		public static bool IsEnablePeriod( ShopProductTypeDisplayMasterEntry entry )
		{
			// Non-composite types have no period restriction; only composite ones are checked
			// against the entry's OpenedAt and ClosedAt.
			if( IsCompositeProduct( (ShopProductType)entry.ShopProductType ) == false )
			{
				return true;
			}
			else 
			{
				return IsEnablePeriod( entry.OpenedAt, entry.ClosedAt );
			}
		}
		
		public static bool IsEnablePeriod( ShopProductDiscountMasterEntry entry )
		{
			// Discounts on any product type other than Gem are never active.
			if( entry.ShopProductType != (int)ShopProductType.Gem )
			{
				//ジェムしか対応していない
				return false;
			}
			// NoDiscount, and any discount type value not listed, count as inactive.
			switch( (ShopDiscountType)entry.ShopDiscountType )
			{
			case ShopDiscountType.NoDiscount:
				return false;
			case ShopDiscountType.LimitedPeriod:
				return IsEnablePeriod( entry.OpenedAt, entry.ClosedAt );
			case ShopDiscountType.LimitedBeginner:
				return IsBeginner( entry );
			}
			return false;
		}
		
		public static bool IsEnablePeriodByDiscountID( uint discountID )
		{
			ShopProductDiscountMaster discounts = TeldaRel.Transaction.Dao.GetInstance<ShopProductDiscountMaster>();
			if( discounts != null )
			{
				ShopProductDiscountMasterEntry discount = discounts.GetFirstMatchedEntry(
					(ShopProductDiscountMasterEntry e) => {
					return e.ID == discountID;
				});
				if( discount != null )
				{
					return IsEnablePeriod( discount );
				}
			}
			return false;
		}
		
		public static bool IsBeginner( ShopProductDiscountMasterEntry entry )
		{
			// The entry is not read; the result comes only from IdentificationModel.IsBeginner.
			var model = ModelFacade.Get< Landetix.Model.Identification.IdentificationModel >();
			return model.IsBeginner;
		}
		
		public static long GetClosedAt( ShopProductDiscountMasterEntry entry )
		{
			// LimitedPeriod uses the master's ClosedAt, and LimitedBeginner converts the user's
			// beginner period to Unix time. Any other discount type returns 0.
			switch( (ShopDiscountType)entry.ShopDiscountType )
			{
			case ShopDiscountType.LimitedPeriod:
				return entry.ClosedAt;
				
			case ShopDiscountType.LimitedBeginner:
				var model = ModelFacade.Get< Landetix.Model.Identification.IdentificationModel >();
				return DateUtil.DateTimeToUnixTime( model.BeginnerPeriod );
			}
			return 0L;
		}
		
		
		public static int GetDiscountGemTimeLeft()
		{
			// Builds the discount models for the current gem products and returns the seconds
			// until the earliest closing time among them, or 0 when there are none.
			List<IShopProduct> shopProducts = ShopModel.GetProducts( ShopProductType.Gem );
			
			List<ShopProductDiscountModel> shopProductDiscountList = 
				ShopProductDiscountModelBuilder.BuildByGemProducts( shopProducts );
				
			if( shopProductDiscountList.Count == 0 )
			{
				return 0;
			}
			
			List<long> closedTimeList = new List<long>();
			foreach( ShopProductDiscountModel discountModel in shopProductDiscountList )
			{
				closedTimeList.Add( GetClosedAt( discountModel.MasterEntry ) );
			}

			closedTimeList.Sort( (long a, long b) => {
				return a.CompareTo( b );
			});

			long currentTime  = DateUtil.UnixTimeAsSecs();
			// Sorted ascending, so index 0 is the earliest close. Example: close times 1000 and
			// 500 with now at 400 give 100.
			return (int)closedTimeList[ 0 ] - (int)currentTime;
		}
	}
}
