/*
 * Hosts an inventory window that shows one child dialog at a time (item list, gacha tickets,
 * evolution materials or shop) and moves between them through an InventoryStateMachine whose
 * states are the nested DisplayState_ classes. Each child dialog is built from a Resources prefab
 * on first access, placed under this window, moved to its layer and shifted by SortingOrderOffset.
 * Opening the window enters InitialState. Taps in the child dialogs, the footer switch button or
 * the shop's BackAction then call ChangeState by name, which runs the old state's exit coroutine
 * before the new state's enter coroutine. Closing exits the current state without entering
 * another, and BackAction runs after the close animation.
 */
using System;
using System.Collections;

using Landetix.GameComponent.Common.UI;
using Landetix.Model.Shop;
using Landetix.GameComponent.Common.Sound;

using UnityEngine;

using TeldaRel.Localize;

namespace Landetix.GameComponent.Inventory {
	public class InventoryWindow : UICloseDialog {
		public enum DisplayState {
			Item,
			GachaTicket,
			EvolutionMaterial,
			Shop
		}

		/// <summary>
		/// Clip names played on switchButtonRoot's Animation component by the Item and
		/// EvolutionMaterial states.
		/// </summary>
		private const string InventorySwitchButtonInAnimationName = "InventorySwitchButtonIn";
		private const string InventorySwitchButtonOutAnimationName = "InventorySwitchButtonOut";

		/// <summary>
		/// Read only when the window initializes and when each child dialog is first created, so it
		/// must be set before those moments; for example, an offset of 10 turns a panel
		/// sortingOrder of 3 into 13.
		/// </summary>
		private int sortingOrderOffset = 0;
		public int SortingOrderOffset {
			get {
				return this.sortingOrderOffset;
			}
			set {
				this.sortingOrderOffset = value;
			}
		}
		
		/// <summary>
		/// Read only in OnDialogOpen, so a change made while the window is open takes effect at the
		/// next open.
		/// </summary>
		private DisplayState initialState = DisplayState.Item;
		public DisplayState InitialState {
			get {
				return this.initialState;
			}
			set {
				this.initialState = value;
			}
		}

		/// <summary>
		/// Called from OnDialogCloseAnimationFinish once the window's close animation has ended;
		/// null means nothing runs.
		/// </summary>
		public Action BackAction = null;

		/// <summary>
		/// The Item and EvolutionMaterial states play this root's in and out clips, and the
		/// GachaTicket state hides it.
		/// </summary>
		[SerializeField]
		private UIWidget switchButtonRoot = null;
		[SerializeField]
		private UILabel switchButtonLabel = null;
		
		private bool shouldShowFooterSwitchButton = true;
		public bool ShouldShowFooterSwitchButton {
			get {
				return this.shouldShowFooterSwitchButton;
			}
			set {
				this.shouldShowFooterSwitchButton = value;
			}
		}
		
		private Utility.InventoryStateMachine stateMachine = new Utility.InventoryStateMachine ();
		
		private InventoryItemDialog __itemDialog = null;
		/// <summary>
		/// Built on first access: the prefab is loaded, instantiated under this window by
		/// GameDialogFactory, moved to this window's layer, shifted in sorting order and
		/// deactivated. If the prefab is missing, it logs a warning and returns null, and the next
		/// access tries again because the field is still null.
		/// </summary>
		private InventoryItemDialog ItemDialog {
			get {
				if (this.__itemDialog == null) {
					GameObject itemDialogPrefab = Resources.Load ("Prefabs/Inventory/InventoryItemDialog") as GameObject;
					if (itemDialogPrefab == null) {
						Debug.LogWarning ("failed to load InventoryItemDialog prefab");
						return null;
					}
					
					this.__itemDialog = GameDialogFactory.CreateDialog<InventoryItemDialog> (this.gameObject, itemDialogPrefab);
					if (this.__itemDialog != null) {
						NGUITools.SetLayer (this.__itemDialog.gameObject, this.gameObject.layer);
						// オフセットがある場合はオフセット分スライスオーダーを固定で変更.
						if (this.sortingOrderOffset != 0) {
							// Shifts every UIPanel in the dialog, the root's own included, by the
							// same offset that OnInitialize adds to the window's panel.
							Array.ForEach (this.__itemDialog.GetComponentsInChildren<UIPanel> (), panel => {
								panel.sortingOrder += this.sortingOrderOffset;
							});
						}
						this.__itemDialog.gameObject.SetActive (false);
					}
				}
				return this.__itemDialog;
			}
		}

		private InventoryGachaTicketDialog __gachaTicketDialog = null;
		/// <summary>
		/// Built lazily in the same way as ItemDialog, from the gacha ticket prefab.
		/// </summary>
		private InventoryGachaTicketDialog GachaTicketDialog {
			get {
				if (this.__gachaTicketDialog == null) {
					GameObject gachaTicketDialogPrefab = Resources.Load ("Prefabs/Inventory/InventoryGachaTicketDialog") as GameObject;
					if (gachaTicketDialogPrefab == null) {
						Debug.LogWarning ("failed to load InventoryGachaTicketDialog prefab");
						return null;
					}
					
					this.__gachaTicketDialog = GameDialogFactory.CreateDialog<InventoryGachaTicketDialog> (this.gameObject, gachaTicketDialogPrefab);
					if (this.__gachaTicketDialog != null) {
						NGUITools.SetLayer (this.__gachaTicketDialog.gameObject, this.gameObject.layer);
						// オフセットがある場合はオフセット分スライスオーダーを固定で変更.
						if (this.sortingOrderOffset != 0) {
							Array.ForEach (this.__gachaTicketDialog.GetComponentsInChildren<UIPanel> (), panel => {
								panel.sortingOrder += this.sortingOrderOffset;
							});
						}
						this.__gachaTicketDialog.gameObject.SetActive (false);
					}
				}
				return this.__gachaTicketDialog;
			}
		}
		
		private City.InventoryEvolutionMaterialDialog __evolutionMaterialDialog = null;
		/// <summary>
		/// Built lazily in the same way as ItemDialog, from the evolution material prefab.
		/// </summary>
		private City.InventoryEvolutionMaterialDialog EvolutionMaterialDialog {
			get {
				if (this.__evolutionMaterialDialog == null) {
					GameObject evolutionMaterialDialogPrefab = Resources.Load ("Prefabs/Inventory/InventoryEvolutionMaterialDialog") as GameObject;
					if (evolutionMaterialDialogPrefab == null) {
						Debug.LogWarning ("failed to load InventoryEvolutionMaterialDialog prefab");
						return null;
					}
					
					this.__evolutionMaterialDialog = GameDialogFactory.CreateDialog<City.InventoryEvolutionMaterialDialog> (this.gameObject, evolutionMaterialDialogPrefab);
					if (this.__evolutionMaterialDialog != null) {
						NGUITools.SetLayer (this.__evolutionMaterialDialog.gameObject, this.gameObject.layer);
						// オフセットがある場合はオフセット分スライスオーダーを固定で変更.
						if (this.sortingOrderOffset != 0) {
							Array.ForEach (this.__evolutionMaterialDialog.GetComponentsInChildren<UIPanel> (), panel => {
								panel.sortingOrder += this.sortingOrderOffset;
							});
						}
						this.__evolutionMaterialDialog.gameObject.SetActive (false);
					}
				}
				return this.__evolutionMaterialDialog;
			}
		}
		
		private Shop.ShopWindow __shopDialog = null;
		/// <summary>
		/// Built lazily in the same way as ItemDialog, from the shop window prefab.
		/// </summary>
		private Shop.ShopWindow ShopDialog {
			get {
				if (this.__shopDialog == null) {
					GameObject shopDialogPrefab = Resources.Load ("Prefabs/Shop/ShopWindow") as GameObject;
					if (shopDialogPrefab == null) {
						Debug.LogWarning ("failed to load ShopWindow prefab");
						return null;
					}
					
					this.__shopDialog = GameDialogFactory.CreateDialog<Shop.ShopWindow> (this.gameObject, shopDialogPrefab);
					if (this.__shopDialog != null) {
						NGUITools.SetLayer (this.__shopDialog.gameObject, this.gameObject.layer);
						// オフセットがある場合はオフセット分スライスオーダーを固定で変更.
						if (this.sortingOrderOffset != 0) {
							Array.ForEach (this.__shopDialog.GetComponentsInChildren<UIPanel> (), panel => {
								panel.sortingOrder += this.sortingOrderOffset;
							});
						}
						this.__shopDialog.gameObject.SetActive (false);
					}
				}
				return this.__shopDialog;
			}
		}
		
		/// <summary>
		/// Written by the Item state when a product banner is tapped, before it switches to Shop;
		/// the Shop state passes it on as the shop's initial product type.
		/// </summary>
		private ShopProductType selectedProductType;
		
		public override void Open () {
			base.Open ();
		}

		/// <summary>
		/// Initialize clears the state list first, so running this again does not register states
		/// twice. None of the four states is added as the default, so an empty state name leaves
		/// the machine with no current state.
		/// </summary>
		protected override void OnInitialize () {
			UIPanel uiPanel = this.GetComponent <UIPanel> ();
			
			// オフセットがある場合はオフセット分スライスオーダーを固定で変更.
			if (this.sortingOrderOffset != 0) {
				uiPanel.sortingOrder += this.sortingOrderOffset;
			}
			
			uiPanel.ResetAnchors ();
			uiPanel.UpdateAnchors ();
			
			stateMachine.Initialize ();
			stateMachine.AddState (new DisplayState_InventoryItemDialog (this), false);
			stateMachine.AddState (new DisplayState_InventoryGachaTicketDialog (this), false);
			stateMachine.AddState (new DisplayState_EvolutionMaterialDialog (this), false);
			stateMachine.AddState (new DisplayState_ShopWindowDialog (this), false);
		}

		protected override void OnDialogOpen () {
			// For example, DisplayState.Shop gives the name "Shop", which matches
			// DisplayState_ShopWindowDialog.
			this.stateMachine.ChangeState (this, StateName (initialState));
		}
		
		// ダイアログのクローズアニメーションが実行された.
		protected override void OnDialogCloseAnimationFinish () {
			if (this.BackAction != null) {
				this.BackAction ();
			}
		}
		
		// DnDialogの閉じる処理が実行される前に呼び出される.
		protected override void OnPreDialogClose () {
			// An empty name selects the default state, and none was set, so this only runs the
			// current state's exit transition, which closes its child dialog.
			this.stateMachine.ChangeState (this, string.Empty);
		}
		
		// 状態切り替え中はtrueを返し、Animation処理中と判断される.
		protected override bool CheckOtherFinishAnimationPlaying () {
			return this.stateMachine.IsStateSwitching ();
		}
		
		/// <summary>
		/// These helpers play or query the footer clips so that transition coroutines can wait for
		/// them to finish.
		/// </summary>
		private void PlaySwitchInAnimation () {
			this.switchButtonRoot.GetComponent<Animation> ().Play (InventorySwitchButtonInAnimationName);
		}
		private bool IsPlayingSwitchInAnimation () {
			return this.switchButtonRoot.GetComponent<Animation> ().IsPlaying (InventorySwitchButtonInAnimationName);
		}
		private void PlaySwitchOutAnimation () {
			this.switchButtonRoot.GetComponent<Animation> ().Play (InventorySwitchButtonOutAnimationName);			
		}
		private bool IsPlayingSwitchOutAnimation () {
			return this.switchButtonRoot.GetComponent<Animation> ().IsPlaying (InventorySwitchButtonOutAnimationName);			
		}
		
		private Action onSwitchCallback = null;
		/// <summary>
		/// Replaces the previous state's label text, horizontal spacing, line limit and click
		/// action on the shared footer button.
		/// </summary>
		private void SetupSwitchButton (string labelString, int labelSpacingX, int lines, Action switchCallback) {
			this.switchButtonLabel.text = labelString;
			this.switchButtonLabel.spacingX = labelSpacingX;
			this.switchButtonLabel.maxLineCount = lines;
			this.onSwitchCallback = switchCallback;
		}
		
		public void OnClickSwitchButton () {
			if (this.onSwitchCallback != null) {
				this.onSwitchCallback ();
			}
		}
		
		public void OnReturnClick () {
			TeldaRel.Singleton<DeALAudio>.Instance.Play ("CommonUISE", "Back", null);
			this.Close ();
		}
		
		private string StateName (InventoryWindow.DisplayState state) {
			// Maps a member to its name, e.g. GachaTicket to "GachaTicket"; the state machine
			// matches states by this string.
			return System.Enum.GetName (typeof (InventoryWindow.DisplayState), state);
		}
		
		public static void SetActiveIfDifferent (GameObject obj, bool bNewState) {
			if (obj != null && obj.activeSelf != bNewState) {
				obj.SetActive (bNewState);
			}
		}
		
		#region Private Class
		/// <summary>
		/// Opens the item dialog and routes its input: a product banner stores its type and
		/// switches to Shop, a category banner switches to GachaTicket, and the footer button
		/// switches to EvolutionMaterial.
		/// </summary>
		private class DisplayState_InventoryItemDialog : Utility.InventoryStateBase {
			
			private InventoryWindow parentObject = null;
			
			public DisplayState_InventoryItemDialog (InventoryWindow obj) {
				this.parentObject = obj;
			}
			
			public override string StateName {
				get {
					return this.parentObject.StateName (DisplayState.Item);
				}
			}

			public override IEnumerator OnEnterTransition () {
				this.parentObject.SetupSwitchButton (TeldaRel.Localize.Text.Get ("evolution_material_multi_line"), 0, 2, 
					switchCallback: () => {
						this.parentObject.stateMachine.ChangeState (this.parentObject, this.parentObject.StateName (DisplayState.EvolutionMaterial));
					}
				);
				
				// The dialog stays alive between switches and has no close button or back-key
				// entry of its own, because this state's exit transition closes it.
				this.parentObject.ItemDialog.DestroyOnClose = false;
				this.parentObject.ItemDialog.ShowCloseButton = false;
				this.parentObject.ItemDialog.IsStackOnBackKeyHistory = false;

				// Banners of any other type are ignored.
				this.parentObject.ItemDialog.onTapBannerCallback = (n) => {
					if (n is InventoryProductBanner) {
						InventoryProductBanner tapedBanner = (InventoryProductBanner) n;
						this.parentObject.selectedProductType = tapedBanner.Type;
						this.parentObject.stateMachine.ChangeState (this.parentObject, this.parentObject.StateName (DisplayState.Shop));
					} else if (n is InventoryCategoryBanner) {
						this.parentObject.stateMachine.ChangeState (this.parentObject, this.parentObject.StateName (DisplayState.GachaTicket));
					}
				};

				this.parentObject.ItemDialog.Open ();
				
				// Waits frame by frame until the dialog's open clip is no longer playing on this
				// window's Animation component and the switch-in clip has ended.
				this.parentObject.PlaySwitchInAnimation ();
				while (this.parentObject.GetComponent<Animation> ().IsPlaying (this.parentObject.ItemDialog.OpenAnimationName) ||
					this.parentObject.IsPlayingSwitchInAnimation ()) {
					yield return null;
				}

				yield break;
			}
			
			public override IEnumerator OnExitTransition () {
				if (this.parentObject.ItemDialog != null && this.parentObject.ItemDialog.IsOpen) {
					this.parentObject.ItemDialog.Close ();
				}
				
				this.parentObject.PlaySwitchOutAnimation ();
				// && binds tighter than ||, so this waits while the dialog exists and plays its
				// close clip, or while the switch-out clip plays.
				while (this.parentObject.ItemDialog != null && this.parentObject.ItemDialog.GetComponent<Animation> ().IsPlaying (this.parentObject.ItemDialog.CloseAnimationName) ||
					this.parentObject.IsPlayingSwitchOutAnimation ()) {
					yield return null;
				}
				
				yield break;
			}
		}
		
		/// <summary>
		/// Keeps the footer switch button hidden for the whole state; the dialog's inventory button
		/// shows it again and returns to Item.
		/// </summary>
		private class DisplayState_InventoryGachaTicketDialog : Utility.InventoryStateBase {
			
			private InventoryWindow parentObject = null;
			
			public DisplayState_InventoryGachaTicketDialog (InventoryWindow obj) {
				this.parentObject = obj;
			}
			
			public override string StateName {
				get {
					return this.parentObject.StateName (DisplayState.GachaTicket);
				}
			}
			
			public override IEnumerator OnEnterTransition () {
				InventoryWindow.SetActiveIfDifferent (this.parentObject.switchButtonRoot.gameObject, false);
				this.parentObject.GachaTicketDialog.DestroyOnClose = false;
				this.parentObject.GachaTicketDialog.ShowCloseButton = false;
				this.parentObject.GachaTicketDialog.IsStackOnBackKeyHistory = false;
				
				this.parentObject.GachaTicketDialog.onTapInventoryButonCallback = () => {
					InventoryWindow.SetActiveIfDifferent (this.parentObject.switchButtonRoot.gameObject, true);
					this.parentObject.stateMachine.ChangeState (this.parentObject, this.parentObject.StateName (DisplayState.Item));
				};
				
				this.parentObject.GachaTicketDialog.Open ();
				
				while (this.parentObject.GetComponent<Animation> ().IsPlaying (this.parentObject.GachaTicketDialog.OpenAnimationName) ||
					this.parentObject.IsPlayingSwitchInAnimation ()) {
					yield return null;
				}
				
				yield break;
			}
			
			public override IEnumerator OnExitTransition () {
				if (this.parentObject.GachaTicketDialog != null && this.parentObject.GachaTicketDialog.IsOpen) {
					this.parentObject.GachaTicketDialog.Close ();
				}
				
				// Closes the dialog if it is open, then waits for its close clip and for any
				// switch-out clip still playing.
				while (this.parentObject.GachaTicketDialog != null && this.parentObject.GachaTicketDialog.GetComponent<Animation> ().IsPlaying (this.parentObject.GachaTicketDialog.CloseAnimationName) ||
					this.parentObject.IsPlayingSwitchOutAnimation ()) {
					yield return null;
				}

				yield break;
			}
		}
		
		/// <summary>
		/// Works like the Item state but has no banner routing; the footer button, relabeled to one
		/// line with -6 spacing, switches back to Item.
		/// </summary>
		private class DisplayState_EvolutionMaterialDialog : Utility.InventoryStateBase {
			
			private InventoryWindow parentObject = null;
			
			public DisplayState_EvolutionMaterialDialog (InventoryWindow parent) {
				this.parentObject = parent;
			}
			
			public override string StateName {
				get {
					return this.parentObject.StateName (DisplayState.EvolutionMaterial);
				}
			}

			public override IEnumerator OnEnterTransition () {
				
				this.parentObject.SetupSwitchButton (TeldaRel.Localize.Text.Get ("item"), -6, 1, 
					switchCallback: () => {
						this.parentObject.stateMachine.ChangeState (this.parentObject, this.parentObject.StateName (DisplayState.Item));
					}
				);

				this.parentObject.EvolutionMaterialDialog.DestroyOnClose = false;
				this.parentObject.EvolutionMaterialDialog.ShowCloseButton = false;
				this.parentObject.EvolutionMaterialDialog.IsStackOnBackKeyHistory = false;
				
				this.parentObject.EvolutionMaterialDialog.Open ();
				
				this.parentObject.PlaySwitchInAnimation ();
				while (this.parentObject.GetComponent<Animation> ().IsPlaying (this.parentObject.EvolutionMaterialDialog.OpenAnimationName) ||
					this.parentObject.IsPlayingSwitchInAnimation ()) {
					yield return null;
				}
				
				yield break;
			}
			
			public override IEnumerator OnExitTransition () {
				if (this.parentObject.EvolutionMaterialDialog != null && this.parentObject.EvolutionMaterialDialog.IsOpen) {
					this.parentObject.EvolutionMaterialDialog.Close ();
				}
				
				while (this.parentObject.EvolutionMaterialDialog != null && this.parentObject.EvolutionMaterialDialog.GetComponent<Animation> ().IsPlaying (this.parentObject.EvolutionMaterialDialog.CloseAnimationName) ||
					this.parentObject.IsPlayingSwitchOutAnimation ()) {
					yield return null;
				}

				yield break;
			}
		}
		
		/// <summary>
		/// Opens the ShopWindow inside this window, preset to its item shop product list for
		/// selectedProductType. When the shop runs its BackAction, this window switches back to
		/// Item.
		/// </summary>
		private class DisplayState_ShopWindowDialog : Utility.InventoryStateBase {
			
			private InventoryWindow parentObject = null;
			
			public DisplayState_ShopWindowDialog (InventoryWindow parent) {
				this.parentObject = parent;
			}
			
			public override string StateName {
				get {
					return this.parentObject.StateName (DisplayState.Shop);
				}
			}

			public override IEnumerator OnEnterTransition () {
				this.parentObject.ShopDialog.DestroyOnClose = false;
				this.parentObject.ShopDialog.ShouldShowGemInfoBanner = true;
				this.parentObject.ShopDialog.ShouldShowFooterSwitchButton = true;
				this.parentObject.ShopDialog.InitialState = Shop.ShopWindow.DisplayState.ItemShop;
				this.parentObject.ShopDialog.InitialItemShopDialogDisplayState = Shop.ItemShopDialog.DisplayState.Products;
				this.parentObject.ShopDialog.InitialItemShopProductType = this.parentObject.selectedProductType;
				this.parentObject.ShopDialog.BackAction = () => {
					this.parentObject.stateMachine.ChangeState (this.parentObject, this.parentObject.StateName (DisplayState.Item));
				};
				
				this.parentObject.ShopDialog.Open ();
				
				while (this.parentObject.GetComponent<Animation> ().IsPlaying (this.parentObject.ShopDialog.OpenAnimationName) ||
					this.parentObject.IsPlayingSwitchInAnimation ()) {
					yield return null;
				}
				
				yield break;
			}
			
			public override IEnumerator OnExitTransition () {
				if (this.parentObject.ShopDialog != null && this.parentObject.ShopDialog.IsOpen) {
					this.parentObject.ShopDialog.Close ();
				}
				
				while (this.parentObject.ShopDialog != null && this.parentObject.ShopDialog.GetComponent<Animation> ().IsPlaying (this.parentObject.ShopDialog.CloseAnimationName) ||
					this.parentObject.IsPlayingSwitchOutAnimation ()) {
					yield return null;
				}
				
				yield break;
			}
		}
		#endregion
	}
}
