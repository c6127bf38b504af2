/*
 * Shop window that switches between a gem shop and an item shop inside one dialog, using a
 * two-state StateMachine. Entering a state opens its sub-dialog, points the shared footer switch
 * button at the other state, plays the button's slide-in animation and waits for the animations to
 * finish. Leaving a state closes its sub-dialog and plays the slide-out. OnInitialize registers
 * the states, OnDialogOpen enters InitialState, OnPreDialogClose moves to no state, and the base
 * dialog waits while a switch is running. Sub-dialogs are created lazily from Resources prefabs
 * and kept for reuse.
 */
using TeldaRel;
using TeldaRel.Localize;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.Model.Shop;
using Landetix.GameComponent.Shop.Utility;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Shop
{
	public class ShopWindow : ShopDialog
	{
		public enum DisplayState
		{
			GemShop,
			ItemShop
		}

		[SerializeField]
		private bool shouldShowGemInfoBanner;

		[SerializeField]
		private bool shouldShowFooterSwitchButton = true;

		[SerializeField]
		private int sortingOrderOffset;

		[SerializeField]
		private ShopWindow.DisplayState initialState;

		[SerializeField]
		private ItemShopDialog.DisplayState initialItemShopDialogDisplayState;

		[SerializeField]
		private ShopProductType initialItemShopProductType = ShopProductType.SoldierCapacity;

		/// <summary>
		/// Called after the close animation finishes.
		/// </summary>
		public Action BackAction;

		[SerializeField]
		private Landetix.GameComponent.Other.GemInfoBanner gemInfoBanner;

		[SerializeField]
		private UIWidget switchButtonRoot;

		[SerializeField]
		private UILabel switchButtonLabel;

		[SerializeField]
		private UISprite switchButtonIcon;

		/// <summary>
		/// No default state is registered, so a ChangeState call with no name leaves the window in
		/// no state.
		/// </summary>
		private StateMachine stateMachine = new StateMachine();

		/// <summary>
		/// Set by the active state to switch to the other state; OnClickSwitchButton invokes it.
		/// </summary>
		private Action onSwitchCallback;

		public bool ShouldShowGemInfoBanner
		{
			get
			{
				return this.shouldShowGemInfoBanner;
			}

			set
			{
				this.shouldShowGemInfoBanner = value;				
			}
		}
		
		public bool ShouldShowFooterSwitchButton
		{
			get
			{
				return this.shouldShowFooterSwitchButton;
			}

			set
			{
				this.shouldShowFooterSwitchButton = value;
			}
		}

		public int SortingOrderOffset
		{
			get
			{
				return this.sortingOrderOffset;
			}

			set
			{
				this.sortingOrderOffset = value;
			}
		}

		public ShopWindow.DisplayState InitialState
		{
			get
			{
				return this.initialState;
			}

			set
			{
				this.initialState = value;
			}
		}

		public ItemShopDialog.DisplayState InitialItemShopDialogDisplayState
		{
			get
			{
				return this.initialItemShopDialogDisplayState;
			}

			set
			{
				this.initialItemShopDialogDisplayState = value;
			}
		}

		public ShopProductType InitialItemShopProductType
		{
			get
			{
				return this.initialItemShopProductType;
			}

			set
			{
				this.initialItemShopProductType = value;
			}
		}
				
		private class DisplayState_GemShopDialog : StateBase
		{
			private ShopWindow parentObject;

			public DisplayState_GemShopDialog(ShopWindow obj)
			{
				parentObject = obj;
			}

			public override string StateName
			{
				// Names come from the enum through StateName, so they are "GemShop" and "ItemShop"
				// and must match the names passed to ChangeState.
				get { return parentObject.StateName(ShopWindow.DisplayState.GemShop); }
			}

			public override IEnumerator OnEnterTransition()
			{							
				// The first access of gemShopDialog creates the dialog, so it exists before the
				// animation check below.
				parentObject.gemShopDialog.Open();

				// Setup
				
				parentObject.SetupSwitchButton("btn_shop_icon01",
				                               Text.Get("item"),
				                               -6,
				                               ()=>{
					parentObject.stateMachine.ChangeState(parentObject, parentObject.StateName(ShopWindow.DisplayState.ItemShop));
				});
				
				parentObject.PlaySwitchInAnimation();
				
				// Wait
				
				while (parentObject.GetComponent<Animation>().IsPlaying(parentObject.gemShopDialog.OpenAnimationName) ||
				       parentObject.IsPlayingSwitchInAnimation())
				{
					yield return null;
				}
				yield break;
			}

			public override IEnumerator OnExitTransition()
			{				
				if (parentObject.gemShopDialog != null && parentObject.gemShopDialog.IsOpen)
				{
					parentObject.gemShopDialog.Close();
				}

				parentObject.PlaySwitchOutAnimation();
				
				// && binds before ||, so this waits while the sub-dialog's close animation plays
				// or while the switch-out animation plays.
				while (parentObject.gemShopDialog != null &&
				       parentObject.gemShopDialog.GetComponent<Animation>().IsPlaying(parentObject.gemShopDialog.CloseAnimationName) ||
				       parentObject.IsPlayingSwitchOutAnimation())
				{
					yield return null;
				}

				yield break;
			}
		}

		private class DisplayState_ItemShopDialog : StateBase
		{
			private ShopWindow parentObject;
			
			public DisplayState_ItemShopDialog(ShopWindow parent)
			{
				this.parentObject = parent;
			}
			
			public override string StateName
			{
				get { return this.parentObject.StateName(ShopWindow.DisplayState.ItemShop); }
			}
			
			public override IEnumerator OnEnterTransition()
			{
				// PrevState is null when the machine had no state before this one, as on the first
				// entry after OnInitialize or after OnPreDialogClose; only then do the configured
				// initial display state and product type apply.
				if (this.parentObject.stateMachine.PrevState == null)
				{
					this.parentObject.itemShopDialog.InitialState = this.parentObject.initialItemShopDialogDisplayState;
					this.parentObject.itemShopDialog.InitialProductType = this.parentObject.initialItemShopProductType;
				}
				else
				{
					// Coming from the gem shop always starts the item shop at its product type
					// list.
					this.parentObject.itemShopDialog.InitialState = ItemShopDialog.DisplayState.ProductTypes;
				}

				this.parentObject.itemShopDialog.Open();

				// Setup
				this.parentObject.SetupSwitchButton("shop_gem01_tama",
				                                    Text.Get("gem"),
				                                    0,
				                                    ()=>{
					this.parentObject.stateMachine.ChangeState(this.parentObject, this.parentObject.StateName(ShopWindow.DisplayState.GemShop));
				});
				
				this.parentObject.PlaySwitchInAnimation();

				// Wait
				
				while (this.parentObject.itemShopDialog.GetComponent<Animation>().IsPlaying(this.parentObject.itemShopDialog.OpenAnimationName) ||
				       this.parentObject.IsPlayingSwitchInAnimation())
				{
					yield return null;
				}

				yield break;
			}
			
			public override IEnumerator OnExitTransition()
			{
				if (this.parentObject.itemShopDialog != null && this.parentObject.itemShopDialog.IsOpen)
				{
					this.parentObject.itemShopDialog.Close();
				}

				this.parentObject.PlaySwitchOutAnimation();
				
				while (this.parentObject.itemShopDialog != null &&
				       this.parentObject.itemShopDialog.GetComponent<Animation>().IsPlaying(this.parentObject.itemShopDialog.CloseAnimationName) ||
				       this.parentObject.IsPlayingSwitchOutAnimation())
				{
					yield return null;
				}

				yield break;
			}
		}

		private GemShopDialog __gemShopDialog;
		private GemShopDialog gemShopDialog
		{
			get
			{
				// Built once and cached; with DestroyOnClose false, closing the dialog keeps it
				// for the next switch.
				if (this.__gemShopDialog == null)
				{
					GameObject prefab = Resources.Load("Prefabs/Shop/GemShopDialog") as GameObject;
					
					if (prefab == null)
					{
						Debug.LogWarning("failed to load GemShopDialog prefab");
						return null;
					}
					
					this.__gemShopDialog = GameDialogFactory.CreateDialog<GemShopDialog>(this.gameObject, prefab.gameObject);
					
					if (this.__gemShopDialog != null)
					{
						this.__gemShopDialog.DestroyOnClose = false;
						this.__gemShopDialog.ShowCloseButton = false;
						this.__gemShopDialog.BgColorFilterActive = false;
						this.__gemShopDialog.BlockInput = false;
						this.__gemShopDialog.IsStackOnBackKeyHistory = false;						
												
						// The sub-dialog takes the window's layer and, when the offset is
						// non-zero, its sorting order offset, then stays inactive until it is
						// opened.
						NGUITools.SetLayer(this.__gemShopDialog.gameObject, this.gameObject.layer);
						
						if (this.sortingOrderOffset != 0)
						{
							this.__gemShopDialog.SortingOrderOffset = this.sortingOrderOffset;
						}
						
						this.__gemShopDialog.gameObject.SetActive(false);
					}
				}
				
				return this.__gemShopDialog;
			}
		}

		private ItemShopDialog __itemShopDialog;
		private ItemShopDialog itemShopDialog
		{
			get
			{
				if (this.__itemShopDialog == null)
				{
					GameObject prefab = Resources.Load("Prefabs/Shop/ItemShopDialog") as GameObject;
					
					if (prefab == null)
					{
						Debug.LogWarning("failed to load ItemShopDialog prefab");
						return null;
					}
					
					this.__itemShopDialog = GameDialogFactory.CreateDialog<ItemShopDialog>(this.gameObject, prefab.gameObject);
					
					if (this.__itemShopDialog != null)
					{
						// Same setup as the gem shop dialog, except IsStackOnBackKeyHistory is
						// left as the prefab has it.
						this.__itemShopDialog.DestroyOnClose = false;
						this.__itemShopDialog.ShowCloseButton = false;
						this.__itemShopDialog.BgColorFilterActive = false;
						this.__itemShopDialog.BlockInput = false;
						
						NGUITools.SetLayer(this.__itemShopDialog.gameObject, this.gameObject.layer);
						
						if (this.sortingOrderOffset != 0)
						{
							this.__itemShopDialog.SortingOrderOffset = this.sortingOrderOffset;
						}
						
						this.__itemShopDialog.gameObject.SetActive(false);
					}
				}
				
				return this.__itemShopDialog;
			}
		}
		

		public override void Open()
		{
			base.Open();
		}

		protected override void OnInitialize()
		{
			this.gemInfoBanner.gameObject.SetActive(this.shouldShowGemInfoBanner);

			if (this.gemInfoBanner != null)
			{
				this.gemInfoBanner.Rebuild();
			}

			UIPanel panel = GetComponent<UIPanel>();
			panel.ResetAnchors();
			panel.UpdateAnchors();
			
			// Initialize clears any earlier states, so running this again does not register
			// duplicates.
			this.stateMachine.Initialize();
			this.stateMachine.AddState(new DisplayState_GemShopDialog(this));
			this.stateMachine.AddState(new DisplayState_ItemShopDialog(this));
		}
		
		protected override void OnDialogOpen()
		{
			// Starts the enter transition as a coroutine on this window; the method returns before
			// the transition finishes.
			this.stateMachine.ChangeState(this, this.StateName(this.initialState));
		}

		protected override void OnDialogCloseAnimationFinish()
		{
			if (this.BackAction != null)
			{
				BackAction();
			}
		}

		protected override void OnPreDialogClose()
		{
			// An empty name selects the default state, which is null here, so only the current
			// state's exit runs and the window ends with no state.
			this.stateMachine.ChangeState(this);
		}
		
		protected override bool CheckOtherFinishAnimationPlaying()
		{
			// Keeps the base dialog waiting while a state's exit or enter transition is still
			// running.
			return this.stateMachine.IsStateSwitching();
		}
		
		private void PlaySwitchInAnimation()
		{
			this.switchButtonRoot.GetComponent<Animation>().Play("SwitchButtonIn");
		}
		
		private bool IsPlayingSwitchInAnimation()
		{
			return this.switchButtonRoot.GetComponent<Animation>().IsPlaying("SwitchButtonIn");
		}
		
		private void PlaySwitchOutAnimation()
		{
			this.switchButtonRoot.GetComponent<Animation>().Play("SwitchButtonOut");
		}
		
		private bool IsPlayingSwitchOutAnimation()
		{
			return this.switchButtonRoot.GetComponent<Animation>().IsPlaying("SwitchButtonOut");
		}
		
		/// <summary>
		/// Each state passes its own label spacing: -6 for the item label and 0 for the gem label.
		/// </summary>
		private void SetupSwitchButton(string spriteName, string labelString, int labelSpacingX, Action switchCallback)
		{
			this.switchButtonIcon.spriteName = spriteName; 
			this.switchButtonLabel.text = labelString;
			this.switchButtonLabel.spacingX = labelSpacingX;
			this.onSwitchCallback = switchCallback;
		}
		
		/// <summary>
		/// Does nothing until a state has set a callback through SetupSwitchButton.
		/// </summary>
		public void OnClickSwitchButton()
		{
			if (this.onSwitchCallback != null)
			{
				this.onSwitchCallback();
			}
		}
		
		public void OnReturnClick()
		{
			DeALAudio.Instance.Play("CommonUISE", "Back");
			Close();
		}
		
		private string StateName(DisplayState state)
		{
			// Returns the enum member's name; for example, DisplayState.ItemShop gives "ItemShop".
			return Enum.GetName(typeof(DisplayState), state);
		}
	}
}
