/*
 * Drives the banner-toggle control on the gacha top screen: a page counter, a button showing the
 * next banner's currency, and a back button. Each In pass rebuilds the banner list, tutorial or
 * valid-period, from GachaModel. SetContents then works out which entry follows the current one
 * and draws its icon. A toggle tap raises OnToggleModeButtonClickAction with that next entry, and
 * a back tap advances the tutorial before raising OnBackButtonClickAction. The first animation
 * object's completion drives each state change: In to Wait, Switch to a one-frame-delayed In, and
 * Out to closed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Localize;
using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.Model.Inventory;
using Landetix.Dao.MasterData;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Hud;

using Object = UnityEngine.Object;

namespace Landetix.GameComponent.Gacha {
	/**
	 * ガチャのモード切り替えコンポーネント
	 */
	public class GachaTopToggleMode : GachaStateMachineObjectBase<GachaTopToggleMode, GachaTopToggleMode.State>, IGachaTopObject {
		#region Public Event
		/// <summary>
		/// Both events start with empty handlers.
		/// </summary>
		public event Action<GachaPortalBannerMasterEntry> OnToggleModeButtonClickAction = (a) => { };
		public event Action OnBackButtonClickAction = () => { };
		#endregion

		#region Configurations
		[SerializeField] UIWidget[] anchorWidget;
		[SerializeField] UISprite modeSprite;
		[SerializeField] UITexture modeTexture;
		[SerializeField] UILabel pageNum;
		[SerializeField] AnimationObject[] animationObject;
		[SerializeField] GameObject backButton;
		#endregion

		/// <summary>
		/// Rebuilt on every In pass, so a banner that leaves its valid period drops out on the next
		/// switch.
		/// </summary>
		List<GachaPortalBannerMasterEntry> allPortalBannerEntries;
		/// <summary>
		/// The entry after the current one in allPortalBannerEntries, wrapping to the first; it is
		/// null until the first SetContents.
		/// </summary>
		GachaPortalBannerMasterEntry nextPortalBannerEntry;
		GachaModel gachaModel;


		/// <summary>
		/// Indexed by the integer value of CurrencyType, so only currencies whose value is below 3
		/// have a sprite name here.
		/// </summary>
		string[] toggleButtonSpriteName = new string[] { "gacha_pagebtn_gold", "gacha_pagebtn_gem", "gacha_pagebtn_ticket" };


		#region IGachaTopObject
		public GachaTopController GachaTopCtrl { get; set; }
		public GachaPortalBannerMasterEntry PortalBannerEntry { get; set; }
		public bool IsSwitching { get; set; }
		#endregion


		#region Main routine
		public override void Initialize() {
			base.Initialize();

			stateList.Add(new StateIn());
			stateList.Add(new StateWait());
			stateList.Add(new StateSwitch());
			stateList.Add(new StateOut());

			stateMachine = new StateMachine<GachaTopToggleMode>(this);
		}
		#endregion

		#region Life cycle
		/// <summary>
		/// A null anchorTransform skips anchoring but still initializes the animations, the model
		/// and the tutorial mask for the back button.
		/// </summary>
		public void Initialize(Transform anchorTransform) {
			if (anchorTransform != null) {
				foreach (var widget in anchorWidget) {
					widget.SetAnchor(anchorTransform);
				}
			}

			foreach (var animObj in animationObject) {
				animObj.Initialize();
			}

			gachaModel = ModelFacade.Get<GachaModel>();

			TutorialDirector.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.GachaTopBackButtonSelection, backButton);
	
			Initialize();
		}
		#endregion

		#region Construct Entries
		/// <summary>
		/// Needs GachaTopCtrl set before the first In, since it chooses the tutorial list from it.
		/// </summary>
		void ConstructEntries() {
			if (GachaTopCtrl.IsGachaTutorial) {
				allPortalBannerEntries = gachaModel.GetPortalBannerForTutorial();
			} else {
				allPortalBannerEntries = gachaModel.GetValidPeriodPortalBanner();
			}
		}
		#endregion

		#region Set Content
		/// <summary>
		/// Worked example: with 3 entries and the current one at index 2, currentIndex is 3, so the
		/// page text gets 3 and 3, and the next index wraps from 3 to 0. If PortalBannerEntry is
		/// not in the list, IndexOf gives -1, the page shows 0, and the next entry is the first
		/// one. An empty list throws on the index lookup.
		/// </summary>
		void SetContents() {
			var portalBannerNum = allPortalBannerEntries.Count;
			var currentIndex = allPortalBannerEntries.IndexOf(PortalBannerEntry) + 1;

			pageNum.text = Text.Get("fraction", currentIndex, portalBannerNum);

			var nextPortalIndex = currentIndex;
			if (nextPortalIndex >= portalBannerNum) {
				nextPortalIndex = 0;
			}

			var nextPortalEntry = allPortalBannerEntries[nextPortalIndex];


			// Both icon kinds are hidden first, so only the branch below decides which one is
			// visible.
			modeSprite.gameObject.SetActive(false);
			modeTexture.gameObject.SetActive(false);

			
			// 回数限定ならtextureで表示
			if (nextPortalEntry.ProductType == ProductType.Normal) {
				
				if (nextPortalEntry.CurrencyType != CurrencyType.Ticket) {
					modeSprite.gameObject.SetActive(true);

					modeSprite.spriteName = toggleButtonSpriteName[(int)nextPortalEntry.CurrencyType];
					modeSprite.width = (int)modeSprite.GetAtlasSprite().width;
					modeSprite.height = (int)modeSprite.GetAtlasSprite().height;

				} else {
					modeTexture.gameObject.SetActive(true);

					// Time-limited ticket banners show the icon of the ticket for their group at
					// the highest rarity among its products.
					var gachaRarityNumData = gachaModel.GetHighestRarityOfTimeLimitedTickcetGachaProduct (nextPortalEntry);
					var tlTicketData = InventoryModel.TimeLimitedGachaTicket(nextPortalEntry.TicketGroupID, gachaRarityNumData);

					modeTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(tlTicketData.IconImagePath);
					modeTexture.material.SetTexture("_MaskTex", CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(tlTicketData.IconImageMaskPath));
				}
				
			} else if (nextPortalEntry.ProductType == ProductType.Box) {

				if (nextPortalEntry.CurrencyType != CurrencyType.BoxGachaTicket) {
					modeSprite.gameObject.SetActive(true);
					
					modeSprite.spriteName = toggleButtonSpriteName[(int)nextPortalEntry.CurrencyType];
					modeSprite.width = (int)modeSprite.GetAtlasSprite().width;
					modeSprite.height = (int)modeSprite.GetAtlasSprite().height;
					
				} else {
					modeTexture.gameObject.SetActive(true);

					// Box gacha ticket banners show the box ticket's icon texture and mask.
					var boxGachaData = InventoryModel.BoxGachaTicket();

					modeTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(boxGachaData.IconImagePath);
					modeTexture.material.SetTexture("_MaskTex", CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(boxGachaData.IconImageMaskPath));		
				}
			}
			
			nextPortalBannerEntry = allPortalBannerEntries[nextPortalIndex];

			// ガチャ切り替えボタンのチュートリアル設定
			TutorialDirector director = TutorialDirector.Instance;
			// The sprite object is registered as the tutorial mask target even when the texture is
			// the visible icon.
			director.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.GoldGachaButtonSelection, modeSprite.gameObject);
		}
		#endregion

		#region State transition fanction

		override public void Close() {
			ChangeState(State.Out);
		}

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
		/// Passes the entry computed by the last SetContents, or null before the first In.
		/// </summary>
		public void OnToggleModeButtonClick() {

			if (OnToggleModeButtonClickAction != null) {
				OnToggleModeButtonClickAction(nextPortalBannerEntry);
			}
		}

		/// <summary>
		/// The tutorial trigger fires before the listeners run.
		/// </summary>
		public void OnBackButtonClick() {
			TutorialDirector director = TutorialDirector.Instance;
		    director.TryProgress(TutorialFlowTrigger.GachaTopBackButton, null);
			
			if (OnBackButtonClickAction != null) {
				OnBackButtonClickAction();
			}
		}

		/// <summary>
		/// Started by StateSwitch after its out animation.
		/// </summary>
		IEnumerator In() {
			//何かフレーム待たせないとエラー発生するのでしばしお待ちを
			yield return null;
			ChangeState(State.In);
		}
		#endregion


		public enum State {
			In,
			Wait,
			Switch,
			Out,
		}

		#region State
		class StateIn : State<GachaTopToggleMode> {

			public override void Enter(GachaTopToggleMode owner) {
				// The list must be rebuilt before SetContents indexes into it.
				owner.ConstructEntries();
				owner.SetContents();

				owner.EnableAllButton(true);

				// Only element 0 gets a completion callback, so its animation alone moves the
				// machine to Wait. With an empty array the machine stays in In.
				for (int i = 0; i < owner.animationObject.Length; i++) {
					if (i == 0) {
		
						owner.animationObject[i].SpringPosition(() =>
						{
							owner.ChangeState(State.Wait);
						},
						true, 20f);

					} else {
						owner.animationObject[i].SpringPosition(null, true, 20f);
					}
				}

			}

			public override void Execute(GachaTopToggleMode owner) {
			}

			public override void Exit(GachaTopToggleMode owner) {
				
			}
		}


		class StateWait : State<GachaTopToggleMode> {

			public override void Enter(GachaTopToggleMode owner) {
				owner.IsSwitching = false;
			}

			public override void Execute(GachaTopToggleMode owner) {
			}

			public override void Exit(GachaTopToggleMode owner) {
			}
		}

		class StateSwitch : State<GachaTopToggleMode> {
			/// <summary>
			/// Only element 0's completion restarts In, through the coroutine that waits one frame;
			/// the other elements just animate out.
			/// </summary>
			public override void Enter(GachaTopToggleMode owner) {
				owner.EnableAllButton(false);

				for (int i = 0; i < owner.animationObject.Length; i++) {
					if (i == 0) {
						
						owner.animationObject[i].SpringPosition(() =>
						{
							owner.StartCoroutine(owner.In());
						},
						false, 20f);
					} else {
						owner.animationObject[i].SpringPosition(null, false, 20f);
					}
				}
			}

			public override void Execute(GachaTopToggleMode owner) {
			}

			public override void Exit(GachaTopToggleMode owner) {
			}
		}

		class StateOut : State<GachaTopToggleMode> {
			/// <summary>
			/// Like Switch, but element 0's completion marks the component closed instead of
			/// restarting In.
			/// </summary>
			public override void Enter(GachaTopToggleMode owner) {
				owner.EnableAllButton(false);
				for (int i = 0; i < owner.animationObject.Length; i++) {

					if (i == 0) {

						owner.animationObject[i].SpringPosition(() =>
						{
							owner.isClosed = true;
						},
						false, 20f);
					} else {
						owner.animationObject[i].SpringPosition(null, false, 20f);
					}
				}
			}

			public override void Execute(GachaTopToggleMode owner) {
			}

			public override void Exit(GachaTopToggleMode owner) {
			}
		}
		#endregion
	}
}
