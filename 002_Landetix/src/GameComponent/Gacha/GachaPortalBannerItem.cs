/*
 * Fills one gacha portal banner from its master entry and runs its in and out animations.
 * Initialize stores the entry and list index and calls SetContents. SetContents picks base and
 * title art by currency and product type, and sets the purchasable-count badge, a period or
 * message line, a discount mark and a featured-content button. PlayAnimation starts the in or out
 * clip plus a coroutine that waits for the clip to stop. The in path enables the tap button and,
 * after a random delay, spawns a scanning-line effect; the out path removes the effect, disables
 * the button and sets isClosed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.FeaturedContent;
using Landetix.Model.Gacha;
using Landetix.Model.Inventory;
using Landetix.Model.SceneParameter;
using UnityEngine;
using Localize = TeldaRel.Localize;

namespace Landetix.GameComponent.Gacha
{
	public class GachaPortalBannerItem : GachaObjectBase
	{
		enum ScanningLineEffectType
		{
			NoBadge,
			HasBadge
		}

		/// <summary>
		/// Tracks the animation phase; SpawnScanningLineEffect spawns its effect only while the
		/// banner is Opened.
		/// </summary>
		enum State
		{
			Opening,
			Opened,
			Closing,
			Closed
		}

		[SerializeField] Animation bannerAnimation;
		[SerializeField] string bannerInAnimationName;
		[SerializeField] string bannerOutAnimationName;
		[SerializeField] UIButton bannerButton;
		[SerializeField] UISprite bannerBaseSprite;
		[SerializeField] UISprite titleSprite;
		[SerializeField] UISprite titleIconSprite;
		[SerializeField] UITexture titleIconTexture;
		[SerializeField] UITexture bannerTexture;
		[SerializeField] GameObject badgeObj;
		[SerializeField] UILabel badgeNumLabel;
		[SerializeField] UILabel messageLabel;
		[SerializeField] GameObject discountObj;
		[SerializeField] GameObject featuredContentButtonObj;
		[SerializeField] GameObject[] prefabScanningLineEffect;
		[SerializeField] Transform parentEffect;

		State state = State.Closed;
		/// <summary>
		/// Set in SetContents and used as the index into prefabScanningLineEffect.
		/// </summary>
		ScanningLineEffectType effectType;
		GameObject scanningLineEffectObj;
		GachaPortalBannerMasterEntry bannerMasterEntry;
		int index;
		
		private List<FeaturedGachaContentMasterEntry> validFeaturedContentEntries;
		public event Action<GachaPortalBannerMasterEntry, int> OnBannerButtonClickAction = (GachaPortalBannerMasterEntry a, int b) => {};
		

		/// <summary>
		/// Indexed by the integer value of CurrencyType, so that value must fall within these five
		/// entries.
		/// </summary>
		readonly string[] bannerBaseSpriteName = new string[]
		{
			"GachaPortalBunBGGold",
			"GachaPortalBunBGGem",
			"GachaPortalBunBGGem",
			"GachaPortalBunBGGem",
			"GachaPortalBunBGGem"
		};

		/// <summary>
		/// Also indexed by CurrencyType, but read only for time-limited gacha products.
		/// </summary>
		readonly string[] titleSpriteName = new string[]
		{
			"GachaPortalMarkGold",
			"GachaPortalMarkGem",
			"GachaPortalMarkTicket",
			"GachaPortalMarkBox",
			"GachaPortalMarkTimeLimitedTicket"
		};
		
		readonly string boxGachaTitleSpriteName = "GachaPortalMarkBox";

		public GameObject BannerBaseObj { get {return bannerBaseSprite.gameObject;} }

		public void Initialize(GachaPortalBannerMasterEntry bannerMasterEntry, int index)
		{
			this.bannerMasterEntry = bannerMasterEntry;
			this.index = index;
			SetContents();
		}

		private void SetContents()
		{
			// The button starts disabled and is enabled only once the in-animation finishes.
			EnableBannerButton(false);
			titleIconSprite.gameObject.SetActive(false);
			titleIconTexture.gameObject.SetActive(false);
			GachaModel gachaModel = ModelFacade.Get<GachaModel>();
			bannerBaseSprite.spriteName = bannerBaseSpriteName[(int)bannerMasterEntry.CurrencyType];
			// Sizes the widget to the native atlas size of the chosen sprite.
			bannerBaseSprite.width = bannerBaseSprite.GetAtlasSprite().width;
			bannerBaseSprite.height = bannerBaseSprite.GetAtlasSprite().height;

			//タイトル
			switch( bannerMasterEntry.ProductType )
			{
			case ProductType.Box:
				titleSprite.spriteName = boxGachaTitleSpriteName;
				// Box gachas paid with another currency show that currency's icon sprite; those
				// paid with box tickets show the ticket thumbnail texture instead.
				if (bannerMasterEntry.CurrencyType != CurrencyType.BoxGachaTicket) {
					titleIconSprite.gameObject.SetActive(true);
					titleIconSprite.spriteName = GachaUITools.CurrencySpriteName(bannerMasterEntry.CurrencyType);
				}
				else{
					titleIconTexture.gameObject.SetActive(true);
					InventoryItemBoxGachaTicket boxticket = InventoryModel.BoxGachaTicket();
					titleIconTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>( boxticket.SmallThumbnailImagePath );
					// The material is copied before _MaskTex is set, so the mask applies to this
					// icon alone and not to a material shared with other widgets.
					titleIconTexture.material = new Material(titleIconTexture.material);
					titleIconTexture.material.SetTexture("_MaskTex", CachedResourceManager.Instance.ResourceCache.GetResource<Texture>( boxticket.SmallThumbnailImageMaskPath ));
				}
				break;
				
				
			case ProductType.TimeLimitedGacha://ピックアップガチャ
                {
                    if (bannerMasterEntry.CurrencyType == CurrencyType.Ticket )
                    {
                        titleIconTexture.gameObject.SetActive(true);
                        // The ticket is chosen by the ticket group together with the highest unit
                        // rarity among this time-limited gacha's products.
                        UInt32 pickupHighestUnitRarity = gachaModel.GetHighestRarityOfTimeLimitedTickcetGachaProduct(bannerMasterEntry);
                        InventoryItemTimeLimitedGachaTicket itemTimeLimitedGachaTicket = InventoryModel.TimeLimitedGachaTicket(bannerMasterEntry.TicketGroupID, pickupHighestUnitRarity);
                        titleIconTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(itemTimeLimitedGachaTicket.SmallThumbnailImagePath );
                        titleIconTexture.material = new Material(titleIconTexture.material);
                        titleIconTexture.material.SetTexture("_MaskTex", CachedResourceManager.Instance.ResourceCache.GetResource<Texture>( itemTimeLimitedGachaTicket.SmallThumbnailImageMaskPath));
                    }

                    titleSprite.spriteName = titleSpriteName[(int)bannerMasterEntry.CurrencyType];
                }
				break;
				
			// Other product types keep whatever sprite titleSprite already has.
			default:
				break;
			}
			titleSprite.width = titleSprite.GetAtlasSprite().width;
			titleSprite.height = titleSprite.GetAtlasSprite().height;

			bannerTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>( Path.Gacha.PortalBanner(bannerMasterEntry.ImageID) );
			// Clamp wrap mode keeps the banner image from repeating at its edges.
			bannerTexture.mainTexture.wrapMode = TextureWrapMode.Clamp;

			// Gold banners never show a badge; others show one only when at least one badge-valid
			// purchase is available.
			if (bannerMasterEntry.CurrencyType == CurrencyType.Gold)
			{
				badgeObj.SetActive(false);
				effectType = ScanningLineEffectType.NoBadge;
			}
			else
			{
				uint purchasableGachaCount = gachaModel.GetCanPurchaseGachaTimes(bannerMasterEntry.Class, ProductLabel.BadgeValid);
				if (purchasableGachaCount == 0)
				{
					badgeObj.SetActive(false);
					effectType = ScanningLineEffectType.NoBadge;
				}
				else
				{
					badgeObj.SetActive(true);
					effectType = ScanningLineEffectType.HasBadge;
					badgeNumLabel.text = purchasableGachaCount.ToString();
				}
			}

			// NoDisplay banners show the master message; all others show the gacha period time
			// through the localized template.
			if (bannerMasterEntry.Identification == Identification.NoDisplay)
			{
				messageLabel.text = bannerMasterEntry.Message;
			}
			else
			{
				// Month and day are unpadded while hour and minute use D2, so 9 hours 5 minutes
				// shows as 09:05 after the weekday in parentheses.
				var unixTime = gachaModel.GetGachaPeriod( bannerMasterEntry );
				System.DateTime localDateTime = DateUtil.UnixTimeToLocalDateTime(unixTime);
				messageLabel.text = Localize.Text.Get("gacha.portal_banner_period",
				                                      localDateTime.Month + "/" +
				                                      localDateTime.Day + "(" +
				                                      DateUtil.GetDayOfWeekInJapanese(localDateTime.DayOfWeek) + ") " +
				                                      localDateTime.Hour.ToString("D2") + ":" +
				                                      localDateTime.Minute.ToString("D2"));
			}

			// Only gold banners can show the discount mark. The single-draw label is checked
			// first, and the threefold label is used when the single one is invalid or not a
			// discount.
			if (bannerMasterEntry.CurrencyType == CurrencyType.Gold)
			{
				ProductLabel productLabel = gachaModel.GetProductLabel(bannerMasterEntry.Class, GachaType.SingleDiscount);
				if (productLabel == ProductLabel.Invalid || !GachaModel.IsDiscountGacha(productLabel))
				{
					productLabel = gachaModel.GetProductLabel(bannerMasterEntry.Class, GachaType.ThreefoldDiscount);
				}
				
				discountObj.SetActive(productLabel != ProductLabel.Invalid ? GachaModel.IsDiscountGacha(productLabel) : false);
			}
			else
			{
				discountObj.SetActive(false);
			}
			
			//featuredContent
			this.validFeaturedContentEntries = ModelFacade.Get<FeaturedContentModel>().GetGachaContentByID( this.bannerMasterEntry.ParsedFeaturedContentIDs );
			// Shown only when the raw ID string is not "0" and at least one entry came back for
			// the parsed IDs.
			this.featuredContentButtonObj.SetActive( this.bannerMasterEntry.FeaturedContentIDs != "0" && validFeaturedContentEntries.Count > 0 );
		}

		public void OnBannerButtonClick()
		{
			if (OnBannerButtonClickAction != null)
			{
				OnBannerButtonClickAction(bannerMasterEntry, index);
			}
		}
		
		public void OnFeaturedContentButtonClick()
		{
			// Returns early with no featured entries, so a tap cannot switch scenes with an empty
			// list.
			if( this.validFeaturedContentEntries == null || this.validFeaturedContentEntries.Count == 0 ) return;
			
			FeatureContentSceneParameter parameter = new FeatureContentSceneParameter( FeatureContentSceneParameter.PlayMode.Custom,
			                                                                          FeaturedContentType.Gacha,
			                                                                          this.validFeaturedContentEntries,
			                                                                          Scenes.Gacha);
			
			// Leaves for the featured-content scene in Custom mode with this banner's entries,
			// passing Scenes.Gacha in the parameter.
			SceneSwitcher.SwitchScene( Scenes.FeaturedContent, parameter );
		}

		private IEnumerator SpawnScanningLineEffect()
		{
			float timer = 0f;
			// A random 0 to 0.5 s wait gives each banner its own effect start time.
			float waitTime = UnityEngine.Random.Range(0f, 0.5f);
			while (timer < waitTime)
			{
				timer += Time.deltaTime;
				yield return null;
			}

			// If the out-animation started during the wait, the state is no longer Opened and no
			// effect is spawned.
			if (state == State.Opened)
			{
				scanningLineEffectObj = GachaUITools.SpawnPrefab(prefabScanningLineEffect[(int)effectType], parentEffect);
			}
		}

		/// <summary>
		/// True plays the in clip; false plays the out clip, which is how GachaPortalBanner's Out
		/// state uses it.
		/// </summary>
		public void PlayAnimation(bool isForward = true)
		{
			if (isForward)
			{
				bannerAnimation.Play(bannerInAnimationName);
				state = State.Opening;
				StartCoroutine(ObserveInAnimation());
			}
			else
			{
				bannerAnimation.Play(bannerOutAnimationName);
				state = State.Closing;
				StartCoroutine(ObserveOutAnimation());
			}
		}
		
		private IEnumerator ObserveInAnimation()
		{
			while (bannerAnimation.isPlaying)
			{
				yield return null;
			}

			state = State.Opened;
			EnableBannerButton(true);
			StartCoroutine(SpawnScanningLineEffect());
		}
		
		private IEnumerator ObserveOutAnimation()
		{
			// isClosed stays false until the out clip stops; GachaPortalBanner's Out state waits
			// on each item's IsClosed.
			isClosed = false;
			if (scanningLineEffectObj != null)
			{
					// Removed before the wait, so the effect is gone while the banner is closing.
					Destroy(scanningLineEffectObj);
			}
			
			while (bannerAnimation.isPlaying)
			{
				yield return null;
			}

			state = State.Closed;
			EnableBannerButton(false);
			isClosed = true;
		}
		
		public void EnableBannerButton(bool isEnable)
		{
			this.bannerButton.isEnabled = isEnable;
		}
	}
}
