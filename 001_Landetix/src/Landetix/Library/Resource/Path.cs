/*
 * Builds resource path strings for textures, movies and one prefab by joining a fixed folder for
 * each kind of art with an ID, a name or an enum value. Nested static classes group the paths by
 * feature, each with its own Root folder where it has one, and share the outer class's Id
 * formatter and Mask suffix. Main IDs are zero-padded by Id, while secondary numbers such as
 * states, rarities and types are appended as plain integers. The methods only build strings; none
 * loads or checks a resource.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Library.Resource
{
	/// <summary>
	/// The resource paths of the game's art, by kind. A mask path names the alpha texture that goes
	/// with the colour texture of the same name.
	/// </summary>
	public static class Path
	{
		/// <summary>
		/// Appended to the finished colour path, so Character.Thumbnail(12) gives
		/// Textures/Character/Thumbnail/0012 and its mask gives
		/// Textures/Character/Thumbnail/0012_mask.
		/// </summary>
		private const string Mask = "_mask";

		/// <summary>
		/// Pads to at least four digits with the D4 format: 7 becomes 0007, 1234 stays 1234, 12345
		/// keeps all five digits and -7 becomes -0007.
		/// </summary>
		private static string Id(long id)
		{
			return id.ToString("D4");
		}

		/// <summary>
		/// Most campaign images come as a colour and mask pair built from the same padded ID; the
		/// map is keyed by its background texture ID and has no mask path.
		/// </summary>
		public static class AdventCalendar
		{
			private const string Root = "Textures/AdventCalendar/";

			public static string CharacterTexturePath(long characterID) { return Root + "Character/" + Id(characterID); }
			public static string CharacterMaskTexturePath(long characterID) { return CharacterTexturePath(characterID) + Mask; }
			public static string HelpTexturePath(long campaignID) { return Root + "Help/" + Id(campaignID); }
			public static string HelpMaskTexturePath(long campaignID) { return HelpTexturePath(campaignID) + Mask; }
			public static string HudIconTexturePath(long campaignID) { return Root + "HudIcon/" + Id(campaignID); }
			public static string HudIconMaskTexturePath(long campaignID) { return HudIconTexturePath(campaignID) + Mask; }
			/// <summary>
			/// The state follows the padded box ID unpadded: box 5 in state 2 gives
			/// Textures/AdventCalendar/ItemBox/0005_2.
			/// </summary>
			public static string ItemBoxTexturePath(long itemBoxID, long stateID) { return Root + "ItemBox/" + Id(itemBoxID) + "_" + stateID; }
			public static string ItemBoxMaskTexturePath(long itemBoxID, long stateID) { return ItemBoxTexturePath(itemBoxID, stateID) + Mask; }
			public static string MapTexturePath(long bgTextureID) { return Root + "Map/" + Id(bgTextureID); }
			/// <summary>
			/// Opened and closed notices are separate files: campaign 3 opened gives
			/// Textures/AdventCalendar/Notice/0003_opened, otherwise 0003_closed.
			/// </summary>
			public static string NoticeTexturePath(long campaignID, bool isOpened) { return Root + "Notice/" + Id(campaignID) + (isOpened ? "_opened" : "_closed"); }
			public static string NoticeMaskTexturePath(long campaignID, bool isOpened) { return NoticeTexturePath(campaignID, isOpened) + Mask; }
			public static string PopupTexturePath(long campaignID) { return Root + "Popup/" + Id(campaignID); }
			public static string PopupMaskTexturePath(long campaignID) { return PopupTexturePath(campaignID) + Mask; }
			public static string TitleTexturePath(long campaignID) { return Root + "Title/" + Id(campaignID); }
			public static string TitleMaskTexturePath(long campaignID) { return TitleTexturePath(campaignID) + Mask; }
		}

		public static class Character
		{
			private const string Root = "Textures/Character/";

			public static string Thumbnail(long characterID) { return Root + "Thumbnail/" + Id(characterID); }
			public static string ThumbnailMask(long characterID) { return Thumbnail(characterID) + Mask; }
			public static string BustUpStill(long characterID) { return Root + "BustUp/" + Id(characterID); }
			public static string BustUpStillMask(long characterID) { return BustUpStill(characterID) + Mask; }
			public static string FullBodyStill(long characterID) { return Root + "FullBody/" + Id(characterID); }
			public static string FullBodyStillMask(long characterID) { return FullBodyStill(characterID) + Mask; }
			public static string DeckMain(long characterID) { return Root + "DeckMain/" + Id(characterID); }
			public static string DeckMainMask(long characterID) { return DeckMain(characterID) + Mask; }
			/// <summary>
			/// Each clan has its own base and luster texture, while the alpha and gold textures
			/// below take no ID and are shared by every clan.
			/// </summary>
			public static string ClanMarkBaseTexture(long clanID) { return Root + "ClanMark/base_" + Id(clanID); }
			public static string ClanMarkLusterTexture(long clanID) { return Root + "ClanMark/luster_" + Id(clanID); }
			public static string ClanMarkAlphaTexturePath() { return Root + "ClanMark/alpha"; }
			public static string ClanMarkGoldTexturePath() { return Root + "ClanMark/gold"; }
			/// <summary>
			/// Names a prefab, not a texture, so it sits outside this class's Root folder.
			/// </summary>
			public static string ClanMarkPrefab() { return "Prefabs/Character/ClanMark"; }

			public static class CharacterType
			{
				/// <summary>
				/// Uses the enclosing Character Root, lower-cases both parts with the current
				/// culture and joins them with an underscore: (Attack, Icon) gives
				/// Textures/Character/CharacterType/attack_icon; a null argument throws.
				/// </summary>
				public static string CharacterTypeButtonPath(string category, string viewType)
				{
					return Root + "CharacterType/" + category.ToLower() + "_" + viewType.ToLower();
				}
			}
		}

		public static class City
		{
			private const string Root = "Textures/City/";

			/// <summary>
			/// The name is used as given, with no padding and no mask counterpart.
			/// </summary>
			public static string BannerPath(string imageName) { return Root + "Banner/" + imageName; }
			public static string TrueColorPath(string name) { return Root + "TrueColor/" + name; }
			public static string UIBackground() { return Root + "ui_background"; }
			public static string UIBackgroundMask() { return UIBackground() + Mask; }
		}

		public static class Common
		{
			/// <summary>
			/// A member's name, case included, is the file name, so COMMON and Common name
			/// different files.
			/// </summary>
			public enum EPopupBG
			{
				COMMON,
				Common,
				Black,
				CastleLevelUpFacility,
				EventPopup,
				Facility,
				FacilityUnlock,
				InventoryItemList,
				Medium,
				Medium1,
				PopupBG_Normal,
				Gold,
				LoginBonus,
				Wood,
				Store,
				StoreFacility,
				TywSmallLayout0
			}

			/// <summary>
			/// EPopupBG.Gold gives Textures/Common/PopupBG/Gold.
			/// </summary>
			public static string PopupBGPath(EPopupBG popupBG) { return "Textures/Common/PopupBG/" + popupBG; }
		}

		public static class EvolutionMaterial
		{
			public static string ThumbnailPath(long elementID) { return "Textures/EvolutionMaterial/Thumbnail/" + Id(elementID); }
		}

		/// <summary>
		/// Keyed by a texture ID rather than a character ID; each of these textures has a mask
		/// counterpart.
		/// </summary>
		public static class FeaturedContent
		{
			private const string Root = "Textures/FeaturedContent/";

			public static string CharacterTexturePath(long textureID) { return Root + "Character/" + Id(textureID); }
			public static string CharacterTextureMaskPath(long textureID) { return CharacterTexturePath(textureID) + Mask; }
			public static string EvolutionCharacterTexturePath(long textureID) { return Root + "EvolutionCharacter/" + Id(textureID); }
			public static string EvolutionCharacterMaskTexturePath(long textureID) { return EvolutionCharacterTexturePath(textureID) + Mask; }
			public static string GachaContentTitleTexturePath(long textureID) { return Root + "GachaContentTitle/" + Id(textureID); }
			public static string GachaContentTitleMaskTexturePath(long textureID) { return GachaContentTitleTexturePath(textureID) + Mask; }
		}

		public static class Gacha
		{
			private const string Root = "Textures/Gacha/";

			public static string PortalBanner(long imageID) { return Root + "PortalBanner/" + Id(imageID); }
			public static string ResultBackground() { return Root + "result_background"; }
			/// <summary>
			/// Lives under Movies rather than the Gacha Root, with the result type unpadded: type 2
			/// gives Movies/Gacha/result_2.
			/// </summary>
			public static string ResultMovie(long resultType) { return "Movies/Gacha/result_" + resultType; }
			/// <summary>
			/// Appends the currency type's ToString text, so the folder holds one background per
			/// currency value.
			/// </summary>
			public static string TopBackground(CurrencyType currencyType) { return Root + "TopBackground/" + currencyType; }
			/// <summary>
			/// Pads the character ID but not the image type: character 45 with image type 1 gives
			/// Textures/Gacha/TopCharacterFeature/0045_1.
			/// </summary>
			public static string TopCharacterFeature(long characterID, long imageTypeID) { return Root + "TopCharacterFeature/" + Id(characterID) + "_" + imageTypeID; }
			public static string TopCharacterFeatureMask(long characterID, long imageTypeID) { return TopCharacterFeature(characterID, imageTypeID) + Mask; }
		}

		public static class Grade
		{
			public static string IconPath(long gradeID) { return "Textures/Grade/Icon/" + Id(gradeID); }
			public static string IconMaskPath(long gradeID) { return IconPath(gradeID) + Mask; }
		}

		public static class Item
		{
			private const string Root = "Textures/Item/";

			/// <summary>
			/// As in EPopupBG, the member name is the suffix, so Thumbnail, ThumbNail and THUMBNAIL
			/// give three different file names.
			/// </summary>
			public enum IconType
			{
				Normal,
				Icon,
				ICON,
				Thumbnail,
				ThumbNail,
				THUMBNAIL,
				Thumb100,
				SmallThumbNail,
				SMALL_THUMBNAIL,
				BoxAcceptedLine,
				WHITELINE,
				ITEM_LIST
			}

			/// <summary>
			/// Item 3 as Icon gives Textures/Item/BattlePowerRecover/0003_Icon.
			/// </summary>
			public static string BattlePowerRecoverItemIconPath(long itemID, IconType iconType) { return Root + "BattlePowerRecover/" + Id(itemID) + "_" + iconType; }
			public static string CharacterCapacityIconPath(IconType iconType) { return Root + "CharacterCapacity_" + iconType; }
			/// <summary>
			/// The rarity is unpadded: rarity 4 as Thumbnail gives
			/// Textures/Item/GachaTicket/4_Thumbnail.
			/// </summary>
			public static string GachaTicketIconPath(long rarity, IconType iconType) { return Root + "GachaTicket/" + rarity + "_" + iconType; }
			public static string TimeLimitedGachaTicketIconPath(long imageID, IconType iconType) { return Root + "TimeLimitedGachaTicket/" + Id(imageID) + "_" + iconType; }
			public static string TimeLimitedGachaTicketIconMaskPath(long imageID, IconType iconType) { return TimeLimitedGachaTicketIconPath(imageID, iconType) + Mask; }
			/// <summary>
			/// Single-kind items such as this ticket take no ID, only the icon type after an
			/// underscore.
			/// </summary>
			public static string WarFieldTicketIconPath(IconType iconType) { return Root + "WarFieldTicket_" + iconType; }
		}

		public static class ItemCategory
		{
			public static string GachaTicket() { return "Textures/ItemCategory/GachaTicket"; }
		}

		public static class LimitBreakMaterial
		{
			public static string ThumbnailPath(long imageID) { return "Textures/LimitBreakMaterial/Thumbnail/" + Id(imageID); }
		}

		public static class LimitedScenario
		{
			public static string BannerPath(long scenarioID) { return "Textures/LimitedScenario/Banner/" + Id(scenarioID); }
			/// <summary>
			/// Takes its own banner sub texture ID, apart from the scenario ID that BannerPath
			/// uses.
			/// </summary>
			public static string BannerSubPath(long bannerSubTextureID) { return "Textures/LimitedScenario/BannerSub/" + Id(bannerSubTextureID); }
		}

		public static class Scenario
		{
			public static string AreaPath(long scenarioID) { return "Textures/Scenario/Area/" + Id(scenarioID); }
			/// <summary>
			/// Scenario 9 gives Textures/Scenario/Area/0009_blink, the area texture's name plus the
			/// blink suffix.
			/// </summary>
			public static string AreaBlinkPath(long scenarioID) { return AreaPath(scenarioID) + "_blink"; }
		}

		public static class ScenarioOpening
		{
			public static string BackGroundPath(long contentID) { return "Textures/ScenarioOpening/BackGround/" + Id(contentID); }
		}

		/// <summary>
		/// Keyed by world ID as World is, but none of these paths has a mask counterpart.
		/// </summary>
		public static class ScenarioEnding
		{
			private const string Root = "Textures/ScenarioEnding/";

			public static string NoticeFamilyIconPath(long worldID) { return Root + "NoticeFamilyIcon/" + Id(worldID); }
			public static string NoticeTextPath(long worldID) { return Root + "NoticeText/" + Id(worldID); }
			public static string UnlockTextPath(long worldID) { return Root + "UnlockText/" + Id(worldID); }
		}

		public static class Shop
		{
			private const string Root = "Textures/Shop/";

			/// <summary>
			/// An enum apart from Item.IconType, so Shop paths take only these four sizes.
			/// </summary>
			public enum IconType
			{
				Normal,
				Small,
				Mid,
				Large
			}

			public static string BattlePowerRecoverItemIconPath(IconType iconType) { return Root + "BattlePowerRecover_" + iconType; }
			public static string CharacterCapacityIconPath(IconType iconType) { return Root + "CharacterCapacity_" + iconType; }
			/// <summary>
			/// The product type is unpadded: type 2 at Large gives
			/// Textures/Shop/CompositeProduct/2_Large.
			/// </summary>
			public static string CompositeProductIconPath(long productType, IconType iconType) { return Root + "CompositeProduct/" + productType + "_" + iconType; }
			public static string GachaTicketIconPath(long rarity, IconType iconType) { return Root + "GachaTicket/" + rarity + "_" + iconType; }
			public static string GemIconPath(IconType iconType) { return Root + "Gem_" + iconType; }
			public static string WarFieldTicketIconPath(IconType iconType) { return Root + "WarFieldTicket_" + iconType; }
		}

		public static class TraitBook
		{
			public static string ThumbnailPath(long elementID) { return "Textures/TraitBook/Thumbnail/" + Id(elementID); }
		}

		public static class World
		{
			private const string Root = "Textures/World/";

			public static string IconPath(long worldID) { return Root + "Icon/" + Id(worldID); }
			public static string TitlePath(long worldID) { return Root + "Title/" + Id(worldID); }
			public static string UnlockFamilyIconPath(long worldID) { return Root + "UnlockFamilyIcon/" + Id(worldID); }
			public static string UnlockFamilyIconMaskPath(long worldID) { return UnlockFamilyIconPath(worldID) + Mask; }
			public static string UnlockNamePath(long worldID) { return Root + "UnlockName/" + Id(worldID); }
			public static string UnlockNameMaskPath(long worldID) { return UnlockNamePath(worldID) + Mask; }
			/// <summary>
			/// The den name is a fixed file, not a padded world ID, with its own mask.
			/// </summary>
			public static string UnlockNameDenPath() { return Root + "UnlockName/den"; }
			public static string UnlockNameDenMaskPath() { return UnlockNameDenPath() + Mask; }
		}
	}
}
