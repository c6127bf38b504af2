/*
 * Shows how much of the current banner's currency the player holds, as a panel that animates in,
 * out, or swaps between banners. Launch, SwitchSceneType and Close each move a four-state machine
 * (In, Wait, Switch, Out). In builds either the normal or the box layout from PortalBannerEntry,
 * subscribes to inventory changes and fills the count. Switch and Out unsubscribe and animate out.
 * Switch then re-enters In with the new entry, while Out marks the component closed. The count
 * label is refreshed by UpdatePossessionNum, both on In and whenever gem, gold or box gacha ticket
 * inventory changes.
 */
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Hud;

namespace Landetix.GameComponent.Gacha {
	/**
	 * ガチャの保有数表示のコンポーネント
	 */
	public class GachaTopPossession : GachaStateMachineObjectBase<GachaTopPossession, GachaTopPossession.State>, IGachaTopObject {

		#region Configurations

		/// <summary>
		/// Its alpha is set to 0 to hide the whole panel for limited banners and back to 1
		/// otherwise; Initialize(Transform) anchors it.
		/// </summary>
		[SerializeField] UIWidget anchorWidget;
		[SerializeField] AnimationObject animationObject;
		[SerializeField] GameObject purchaseButtonObj;

		[SerializeField] GameObject normalGachaObj;
	    [SerializeField] UILabel possessionNumLabel;
	    [SerializeField] UISprite currencyIcon;
		[SerializeField] Transform possessionPartsTrans;
	    /// <summary>
	    /// Indexed by the integer value of the banner's CurrencyType, so it needs an element for
	    /// every currency value that reaches the normal layout.
	    /// </summary>
	    [SerializeField] Vector3[] possessionPartsPos;

		[SerializeField] GameObject boxGachaObj;
		[SerializeField] UILabel boxGachaPossessionNumLabel;
		[SerializeField] UISprite boxGachaCurrencyIconSprite;
		[SerializeField] UITexture boxGachaCurrencyIconTexture;
		[SerializeField] UILabel boxGachaCurrencyTitle;
		[SerializeField] Transform boxGachaPossessionPartsTrans;
	    /// <summary>
	    /// Same indexing by CurrencyType integer value as possessionPartsPos, but for the box
	    /// layout; boxGachaBgSpriteWidth below follows the same rule.
	    /// </summary>
	    [SerializeField] Vector3[] boxGachaPossessionPartsPos;
		[SerializeField] UISprite boxGachaBgSprite;
	    [SerializeField] int[] boxGachaBgSpriteWidth;
		#endregion

		#region IGachaTopObject
		public GachaTopController GachaTopCtrl { get; set; }
		public GachaPortalBannerMasterEntry PortalBannerEntry { get; set; }
		/// <summary>
		/// Only cleared here, on entering Wait; nothing in this component sets it to true.
		/// </summary>
		public bool IsSwitching { get; set; }
		#endregion


		#region Main routine
		/// <summary>
		/// Registers the four state objects, then creates the state machine bound to this
		/// component.
		/// </summary>
		public override void Initialize() {
			base.Initialize();

			stateList.Add(new StateIn());
			stateList.Add(new StateWait());
			stateList.Add(new StateSwitch());
			stateList.Add(new StateOut());

			stateMachine = new StateMachine<GachaTopPossession>(this);
		}
		#endregion

		#region Life cycle
		/// <summary>
		/// Anchors the panel and prepares its animation before the state setup runs.
		/// </summary>
		public void Initialize(Transform anchorTransform) {
			anchorWidget.SetAnchor(anchorTransform);
		    animationObject.Initialize();
			Initialize();			
		}
		#endregion

		#region Inventory update event
		/// <summary>
		/// All three inventory events rerun UpdatePossessionNum. StateIn adds these handlers and
		/// both StateSwitch and StateOut remove them, so an In, Switch, In cycle subscribes only
		/// once at a time.
		/// </summary>
		void AddInventoryModifiedEvent()
		{
			InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.GemUpdated, UpdatePossessionNum);
			InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.GoldUpdated, UpdatePossessionNum);
			InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.BoxGachaTicketUpdated, UpdatePossessionNum);
		}

		void RemoveInventoryModifiedEvent()
		{
			InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.GemUpdated, UpdatePossessionNum);
			InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.GoldUpdated, UpdatePossessionNum);
			InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.BoxGachaTicketUpdated, UpdatePossessionNum);
		}
		#endregion

		#region State transition fanction

		override public void Close() {
			ChangeState(State.Out);
		}

		/// <summary>
		/// The entry is stored before the Switch transition, because StateSwitch ends by
		/// re-entering In, which reads PortalBannerEntry.
		/// </summary>
		public void SwitchSceneType(GachaPortalBannerMasterEntry nextPortalBannerEntry) {
			this.PortalBannerEntry = nextPortalBannerEntry;
			ChangeState(State.Switch);

		}

		public void Launch() {
			ChangeState(State.In);
		}
		#endregion

		#region UI Callback
		/// <summary>
		/// Taps outside Wait, for example during the in or out animation, are ignored.
		/// </summary>
		public void OnPurchaseButtonClick() {
			if (!IsCurrentState(State.Wait)) {
				return;
			}

			var character = GachaTopCtrl.GetFeatureCharacter();

			// The featured character is stopped right after the shop is opened, and the callback
			// handed to OpenGemShop calls Wait on that same captured character. A null character
			// skips both calls.
			HudManager.Header.OpenGemShop(null, true, () => {
				if (character != null) {
					character.Wait();
				}
			});

			if (character != null) {
				character.Stop();
			}
		}
		#endregion


		#region Function for GachaPosessionNum Objects
		/// <summary>
		/// Picks the held amount by currency. Any other currency leaves the amount at 0 with the
		/// "quantity" key. Only the label for the current product type is written, so a product
		/// type other than Normal or Box changes nothing.
		/// </summary>
		public void UpdatePossessionNum() {
			
			uint posessionNum = 0;
			var currencyText = "quantity";

			if (PortalBannerEntry.CurrencyType == CurrencyType.Gold) {
				posessionNum = InventoryModel.Gold().Count;

			} else if (PortalBannerEntry.CurrencyType == CurrencyType.Gem) {
				posessionNum = InventoryModel.Gem().Count;
				
			} else if (PortalBannerEntry.CurrencyType == CurrencyType.BoxGachaTicket) {
				posessionNum = InventoryModel.BoxGachaTicket().Count;
				// Box gacha tickets are formatted with their own localization key instead of
				// "quantity".
				currencyText = "number.with_paper";
				
			}
			
			if (PortalBannerEntry.ProductType == ProductType.Normal) {
				possessionNumLabel.text = TeldaRel.Localize.Text.Get(currencyText, posessionNum);
				
			} else if (PortalBannerEntry.ProductType == ProductType.Box) {
				boxGachaPossessionNumLabel.text = TeldaRel.Localize.Text.Get(currencyText, posessionNum);
				
			}
		}
		#endregion


		public enum State {
			In,
			Wait,
			Switch,
			Out,
		}

		#region State
		class StateIn : State<GachaTopPossession> {

			public override void Enter(GachaTopPossession owner) {

				// Limit Gacha -> hide
				if (owner.PortalBannerEntry.ProductType == ProductType.Normal) {
					// Normal banners paid with ConvertedPaidGem or Ticket become invisible and go
					// straight to Wait. They skip the subscriptions, layout, count and animations
					// below.
					if (owner.PortalBannerEntry.CurrencyType == CurrencyType.ConvertedPaidGem || owner.PortalBannerEntry.CurrencyType == CurrencyType.Ticket) {
						owner.anchorWidget.alpha = 0f;
						owner.ChangeState(State.Wait);
						return;
					}
				}
				

				owner.anchorWidget.alpha = 1f;
				
				// Subscribes before the first refresh, so later inventory changes keep the label
				// current.
				owner.AddInventoryModifiedEvent();
				owner.EnableAllButton(true);


				if (owner.PortalBannerEntry.ProductType == ProductType.Normal) {
					SetNormalGachaContent(owner);

				} else if (owner.PortalBannerEntry.ProductType == ProductType.Box) {
					SetBoxGachaContent(owner);
				}

				owner.UpdatePossessionNum();

				// The purchase button is shown only for Gem banners.
				owner.purchaseButtonObj.SetActive(owner.PortalBannerEntry.CurrencyType == CurrencyType.Gem);
				

				// The spring and alpha animations start together, but only the alpha tween's
				// completion moves the machine to Wait.
				owner.animationObject.SpringPosition(null, true, 15f);

				owner.animationObject.TweenAlpha(() =>
				{
					owner.ChangeState(State.Wait);
				},
				true, 0.25f);
			}


			public override void Execute(GachaTopPossession owner) {
			}

			public override void Exit(GachaTopPossession owner) {
			}


			/// <summary>
			/// Shows only the normal layout. For example, a currency whose integer value is 1
			/// places the parts at possessionPartsPos[1].
			/// </summary>
			void SetNormalGachaContent (GachaTopPossession owner) {

				owner.normalGachaObj.SetActive(true);
				owner.boxGachaObj.SetActive(false);

				owner.currencyIcon.spriteName = GachaUITools.CurrencySpriteName(owner.PortalBannerEntry.CurrencyType);
				owner.possessionPartsTrans.localPosition = owner.possessionPartsPos[(int)owner.PortalBannerEntry.CurrencyType];
			}


			void SetBoxGachaContent (GachaTopPossession owner) {

				// Both icon kinds are hidden first, so exactly one is shown after the branch
				// below.
				owner.boxGachaCurrencyIconSprite.gameObject.SetActive(false);
				owner.boxGachaCurrencyIconTexture.gameObject.SetActive(false);
				owner.normalGachaObj.SetActive (false);
				owner.boxGachaObj.SetActive (true);
				
				//共通通貨以外
				if (owner.PortalBannerEntry.CurrencyType != CurrencyType.BoxGachaTicket) {
					owner.boxGachaCurrencyIconSprite.gameObject.SetActive(true);
					owner.boxGachaCurrencyIconSprite.spriteName = GachaUITools.CurrencySpriteName(owner.PortalBannerEntry.CurrencyType);
				} else {
					//共通通貨
					owner.boxGachaCurrencyIconTexture.gameObject.SetActive(true);
					// The box ticket icon is a texture plus a mask, both loaded through the
					// resource cache from the ticket item's thumbnail paths.
					InventoryItemBoxGachaTicket boxGachaData = InventoryModel.BoxGachaTicket();
					owner.boxGachaCurrencyIconTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(boxGachaData.SmallThumbnailImagePath);
					owner.boxGachaCurrencyIconTexture.material.SetTexture("_MaskTex", CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(boxGachaData.SmallThumbnailImageMaskPath));
				}
				
				
				// Stays empty for currencies other than gold, gem and box gacha ticket.
				string currencyTitle = string.Empty;
				
				if (owner.PortalBannerEntry.CurrencyType == CurrencyType.Gold) {
					currencyTitle = TeldaRel.Localize.Text.Get("gold");
					
				} else if (owner.PortalBannerEntry.CurrencyType == CurrencyType.Gem) {
					currencyTitle = TeldaRel.Localize.Text.Get("gem");
					
				} else if (owner.PortalBannerEntry.CurrencyType == CurrencyType.BoxGachaTicket) {
					InventoryItemBoxGachaTicket boxGachaData = InventoryModel.BoxGachaTicket();
					
					//マスタデータの名前表示
					currencyTitle = boxGachaData.ItemData.ItemName;
				}
				
				owner.boxGachaCurrencyTitle.text = currencyTitle;

				owner.boxGachaBgSprite.width = owner.boxGachaBgSpriteWidth[(int)owner.PortalBannerEntry.CurrencyType];
				owner.boxGachaPossessionPartsTrans.localPosition = owner.boxGachaPossessionPartsPos[(int)owner.PortalBannerEntry.CurrencyType];
			}
		}


		class StateWait : State<GachaTopPossession> {
			public override void Enter(GachaTopPossession owner) {
				// Wait does nothing else; taps are accepted only in this state.
				owner.IsSwitching = false;
			}

			public override void Execute(GachaTopPossession owner) {
			}

			public override void Exit(GachaTopPossession owner) {
			}
		}

		class StateSwitch : State<GachaTopPossession> {
			/// <summary>
			/// Buttons are disabled and handlers removed before the out animation. The alpha
			/// tween's completion re-enters In, which rebuilds the panel for the entry set by
			/// SwitchSceneType.
			/// </summary>
			public override void Enter(GachaTopPossession owner) {
				owner.EnableAllButton(false);
				owner.RemoveInventoryModifiedEvent();

				owner.animationObject.SpringPosition(null, false, 15f);

				owner.animationObject.TweenAlpha(() => {
					owner.ChangeState(State.In);
				},
				false, 0.25f);

			}

			public override void Execute(GachaTopPossession owner) {
			}

			public override void Exit(GachaTopPossession owner) {
			}
		}

		class StateOut : State<GachaTopPossession> {
			/// <summary>
			/// Same exit as Switch, but on completion it sets isClosed instead of re-entering In.
			/// </summary>
			public override void Enter(GachaTopPossession owner) {
				owner.EnableAllButton(false);
				owner.RemoveInventoryModifiedEvent();

				owner.animationObject.SpringPosition(null, false, 15f);

				owner.animationObject.TweenAlpha(() =>
				{
					owner.isClosed = true;
				},
				false, 0.25f);
				
			}

			public override void Execute(GachaTopPossession owner) {}
			public override void Exit(GachaTopPossession owner) {}
		}
		#endregion
	}
}
