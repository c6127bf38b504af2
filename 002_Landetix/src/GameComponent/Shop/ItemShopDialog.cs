/*
 * Runs the item shop dialog as a state machine over three displays: a list of product types, a
 * product list and a composite product list. OnInitialize registers one state per DisplayState
 * value, and OnDialogOpen rebuilds every display and then enters the state named by initialState.
 * Choosing a type moves to the product state or the composite product state, depending on whether
 * the type is composite, and the back button of either list returns to the type list. On entry a
 * state rebuilds and opens its display and, one frame later, hides the other two; on exit it
 * closes its display and waits until it is no longer open.
 */
using UnityEngine;
using System;
using System.Collections;
using Landetix.Model.Shop;
using Landetix.GameComponent.Shop.Utility;

namespace Landetix.GameComponent.Shop {
    public class ItemShopDialog : ShopDialog {
        #region Variables
        
        /// <summary>
        /// The member names double as state names, since StateName turns a value into its enum
        /// name.
        /// </summary>
        public enum DisplayState {
            ProductTypes,
            Products,
            CompositeProducts,
        }
        
        #region Serialize
        
        /// <summary>
        /// Decides whether the dialog's back button is shown in each state.
        /// </summary>
        public bool ShowCloseButton {
            get {
                return showCloseButton;
            }
            set {
                showCloseButton = value;
            }
        }
        
        /// <summary>
        /// State entered when the dialog opens.
        /// </summary>
        [SerializeField]
        private ItemShopDialog.DisplayState initialState = DisplayState.ProductTypes;
        
        #endregion
        
        /// <summary>
        /// Added to the child panels' sorting order in Rebuild; 0 leaves it unchanged.
        /// </summary>
        private int sortingOrderOffset = 0;

        /// <summary>
        /// Invoked after the base close handling finishes, when set.
        /// </summary>
        public Action callbackOnClose = null;
        
        [SerializeField]
        private ItemShopProductTypeDisplay productTypeDisplay = null;
        
        [SerializeField]
        private ItemShopProductDisplay productDisplay = null;

        [SerializeField]
        private ItemShopProductDisplay compositeProductDisplay = null;

        [SerializeField]
        private bool showCloseButton = true;

        public DisplayState InitialState {
            get {
                return initialState;
            }
            set {
                initialState = value;
            }
        }

        /// <summary>
        /// Product type shown when a product state is entered with no type banner selected, for
        /// example when the dialog opens straight into Products.
        /// </summary>
        [SerializeField]
        private ShopProductType initialProductType = ShopProductType.SoldierCapacity;

        public ShopProductType InitialProductType {
            get {
                return initialProductType;
            }
            set {
                initialProductType = value;
            }
        }
        
        #endregion
        
        #region Members : Tasks / Constants
        
        /// <summary>
        /// Holds the three states; ChangeState takes a state's name string.
        /// </summary>
        private StateMachine stateMachine = new StateMachine();
        
        #endregion
        
        #region Members : Tasks / Properties

        public int SortingOrderOffset {
            get {
                return sortingOrderOffset;
            }
            set {
                sortingOrderOffset = value;
            }
        }

        #endregion
        
        #region Private
        
        /// <summary>
        /// Rebuilds each display that is assigned and skips the null ones.
        /// </summary>
        public void Rebuild() {
            if(this.productTypeDisplay != null) {
                this.productTypeDisplay.Rebuild();
            }

            if(this.productDisplay != null) {
                this.productDisplay.Rebuild();
            }

            if(this.compositeProductDisplay != null) {
                // The composite display is built for CompositeProduct1 here; entering the
                // composite state sets the type again from the selection.
                this.compositeProductDisplay.ProductTypeToDisplay = ShopProductType.CompositeProduct1;
                this.compositeProductDisplay.Rebuild();
            }

            // Moves every child panel, but not the dialog's own panel, up by the offset so the
            // dialog draws over other UI; a later Rebuild does not shift the panels again.
            this.ApplySortingOrderOffset(this.sortingOrderOffset);
        }
        
        /// <summary>
        /// Gives the enum member's name, such as "Products" for DisplayState.Products; each state
        /// class returns the same string as its StateName so ChangeState can find it.
        /// </summary>
        private string StateName(ItemShopDialog.DisplayState state) {
            return System.Enum.GetName(typeof(DisplayState), state);
        }
        
        #endregion
        
        #region Override : ShopDialog
        
        /// <summary>
        /// Back closes the whole dialog instead of moving to the previous state.
        /// </summary>
        public override void Back() {
            this.Close();
        }
        
        protected override void OnInitialize() {
            // States are added after Initialize, so ChangeState in OnDialogOpen can find them by
            // name.
            stateMachine.Initialize();
            
            stateMachine.states.Add(new DisplayState_ProductTypes(this));
            stateMachine.states.Add(new DisplayState_Products(this));

            stateMachine.states.Add(new DisplayState_CompositeProducts(this));
        }
        
        /// <summary>
        /// Displays are rebuilt before the first state is entered, so that state opens with current
        /// data.
        /// </summary>
        protected override void OnDialogOpen() {
            this.Rebuild();
            
            stateMachine.ChangeState(this, StateName(this.initialState));
        }
        
        protected override void OnPreDialogClose() {
            base.OnPreDialogClose();
            
            // Passes an empty name, which no registered state uses, before the dialog closes.
            stateMachine.ChangeState(this, string.Empty);
        }

        protected override void OnDialogClose()
        {
            base.OnDialogClose();

            if (this.callbackOnClose != null)
            {
                this.callbackOnClose();
            }
        }
        
        /// <summary>
        /// Calls SetActive only when the active state would change; a null object is ignored.
        /// </summary>
        public static void SetActiveIfDifferent(GameObject obj, bool bNewState){
            if(obj != null && obj.activeSelf != bNewState) {
                obj.SetActive(bNewState);
            }
        }

        #endregion
        
        #region Statemachine
        
        /// <summary>
        /// Shows the product type list and sends a type selection to the matching product state.
        /// </summary>
        private class DisplayState_ProductTypes : StateBase {
            #region Members : Components
            
            private ItemShopDialog parentDlg = null;
            
            #endregion
            
            #region Members : Tasks / Properties
            
            public override string StateName {
                get {
                    return parentDlg.StateName(DisplayState.ProductTypes);
                }
            }

            #endregion
            
            #region Constructors
            public DisplayState_ProductTypes(ItemShopDialog dlg) {
                parentDlg = dlg;
            }
            #endregion

            #region Members : Coroutine

            #region State
            
            public override IEnumerator OnEnterTransition() {
                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.BackButton.gameObject, parentDlg.showCloseButton);

                // Set on each entry: composite types go to the composite list and all other types
                // go to the normal product list.
                this.parentDlg.productTypeDisplay.OnSelectShopProductType = (ItemShopProductTypeBanner banner) => {
                    if(!ShopModelUtility.IsCompositeProduct(banner.ProductType)) {
                        this.parentDlg.stateMachine.ChangeState(this.parentDlg, this.parentDlg.StateName(DisplayState.Products));
                    } else {
                        this.parentDlg.stateMachine.ChangeState(this.parentDlg, this.parentDlg.StateName(DisplayState.CompositeProducts));
                    }
                };


                // Rebuilt before it is activated and opened, so the list reflects current data.
                this.parentDlg.productTypeDisplay.Rebuild();
                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.productTypeDisplay.gameObject, true);
                this.parentDlg.productTypeDisplay.ResetScrollPosition();
                this.parentDlg.productTypeDisplay.Open();

                // The other two displays are hidden one frame after this display is opened.
                yield return null;
                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.productDisplay.gameObject, false);
                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.compositeProductDisplay.gameObject, false);
            }
            
            /// <summary>
            /// The exit finishes only once the type list reports it is no longer open, so the next
            /// state starts after the close has ended.
            /// </summary>
            public override IEnumerator OnExitTransition() {
                this.parentDlg.productTypeDisplay.Close();

                while (this.parentDlg.productTypeDisplay.IsOpen) {
                    yield return null;
                }
            }

            #endregion
            
            #endregion
        }
        
        /// <summary>
        /// Shows the products of the selected type, or of initialProductType when no type banner is
        /// selected.
        /// </summary>
        private class DisplayState_Products : StateBase {
            #region Members : Components
            
            private ItemShopDialog parentDlg = null;
            
            #endregion
            
            #region Members : Tasks / Properties
            
            public override string StateName {
                get {
                    return parentDlg.StateName(DisplayState.Products);
                }
            }

            #endregion
            
            #region Constructors
            public DisplayState_Products(ItemShopDialog dlg) {
                parentDlg = dlg;
            }
            #endregion
            
            #region Members : Coroutine
            
            #region State
            
            public override IEnumerator OnEnterTransition() {
                if(this.parentDlg.productTypeDisplay.SelectedTypeBanner != null) {
                    // The selected banner's world position and type are read here, before
                    // ClearSelection runs at the end of the entry.
                    this.parentDlg.productDisplay.SelectedBannerPosition = this.parentDlg.productTypeDisplay.SelectedTypeBanner.transform.position;
                    this.parentDlg.productDisplay.ProductTypeToDisplay = this.parentDlg.productTypeDisplay.SelectedTypeBanner.ProductType;
                } else {
                    this.parentDlg.productDisplay.SetSelectedBannerPositionToDefault();
                    this.parentDlg.productDisplay.ProductTypeToDisplay = parentDlg.initialProductType;
                }

                // The product list's back button returns to the type list rather than closing the
                // dialog.
                this.parentDlg.productDisplay.OnTapBackButtonCallback = () => {
                    this.parentDlg.stateMachine.ChangeState(this.parentDlg, this.parentDlg.StateName(DisplayState.ProductTypes));
                };

                this.parentDlg.productDisplay.Rebuild();
                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.productDisplay.gameObject, true);
                this.parentDlg.productDisplay.ResetScrollPosition();
                this.parentDlg.productDisplay.Open();

                yield return null;
                
                // The back button's visibility is set after the one-frame wait, while the type
                // state sets it first.
                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.BackButton.gameObject, parentDlg.showCloseButton);

                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.productTypeDisplay.gameObject, false);
                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.compositeProductDisplay.gameObject, false);

                // Clears the type list's selection after its position and type were read at the
                // start of the entry.
                this.parentDlg.productTypeDisplay.ClearSelection();
            }
            
            public override IEnumerator OnExitTransition() {
                this.parentDlg.productDisplay.Close();

                // Polls once per frame until the product list has closed.
                while (this.parentDlg.productDisplay.IsOpen) {
                    yield return null;
                }
            }
            #endregion
            
            #endregion
        }
        /// <summary>
        /// Same flow as the product state, using the composite product display.
        /// </summary>
        private class DisplayState_CompositeProducts : StateBase {
            #region Members : Components
            
            private ItemShopDialog parentDlg = null;
            
            #endregion
            
            #region Members : Tasks / Properties
            
            public override string StateName {
                get {
                    return parentDlg.StateName(DisplayState.CompositeProducts);
                }
            }

            #endregion
            
            #region Constructors
            public DisplayState_CompositeProducts(ItemShopDialog dlg) {
                parentDlg = dlg;
            }
            #endregion
            
            #region Members : Coroutine
            
            #region State
            
            public override IEnumerator OnEnterTransition() {
                if(this.parentDlg.productTypeDisplay.SelectedTypeBanner != null) {
                    // The selected composite type replaces the CompositeProduct1 set in Rebuild.
                    this.parentDlg.compositeProductDisplay.SelectedBannerPosition = this.parentDlg.productTypeDisplay.SelectedTypeBanner.transform.position;
                    this.parentDlg.compositeProductDisplay.ProductTypeToDisplay = this.parentDlg.productTypeDisplay.SelectedTypeBanner.ProductType;
                } else {
                    this.parentDlg.compositeProductDisplay.SetSelectedBannerPositionToDefault();
                    this.parentDlg.compositeProductDisplay.ProductTypeToDisplay = parentDlg.initialProductType;
                }

                this.parentDlg.compositeProductDisplay.OnTapBackButtonCallback = () => {
                    this.parentDlg.stateMachine.ChangeState(this.parentDlg, this.parentDlg.StateName(DisplayState.ProductTypes));
                };

                this.parentDlg.compositeProductDisplay.Rebuild();
                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.compositeProductDisplay.gameObject, true);
                this.parentDlg.compositeProductDisplay.ResetScrollPosition();
                this.parentDlg.compositeProductDisplay.Open();

                yield return null;
                
                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.BackButton.gameObject, parentDlg.showCloseButton);
                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.productTypeDisplay.gameObject, false);
                ItemShopDialog.SetActiveIfDifferent(this.parentDlg.productDisplay.gameObject, false);

                // Clears the type list's selection after its position and type were read at the
                // start of the entry.
                this.parentDlg.productTypeDisplay.ClearSelection();
            }
            
            public override IEnumerator OnExitTransition() {
                this.parentDlg.compositeProductDisplay.Close();

                // Polls once per frame until the composite list has closed.
                while (this.parentDlg.compositeProductDisplay.IsOpen) {
                    yield return null;
                }
            }
            #endregion
            
            #endregion
        }
        #endregion
    }
}
