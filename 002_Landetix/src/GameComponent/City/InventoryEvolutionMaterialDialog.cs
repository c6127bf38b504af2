/*
 * Dialog that hosts the evolution material grid. The grid controller is initialized and released
 * together with the dialog's own OnInitialize and OnFinalize. Every open calls Rebuild, which
 * applies the back button visibility and refreshes the grid content. The close callback stored by
 * SetOnCloseCallBack runs from OnDialogClose and also from OnInventoryEvolutionMaterialClose right
 * after Close().
 */
using System;
using Debug = UnityEngine.Debug;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    public class InventoryEvolutionMaterialDialog : UICloseDialog
    {
        [SerializeField]
        private InventoryMaterialGridPanelController gridPanelController;

        [SerializeField]
        private bool showCloseButton;
        public bool ShowCloseButton
        {
            get { return showCloseButton; }
            set { showCloseButton = value; }
        }

        private Action callbackOnClose;

        protected override void OnInitialize()
        {
            // The grid controller is set up once per dialog lifetime and released in OnFinalize.
            gridPanelController.Initialize();
        }

        protected override void OnFinalize()
        {
            gridPanelController.Release();
        }

        protected override void OnDialogOpen()
        {
            base.OnDialogOpen();

            // Content is refreshed on every open, so changes made while the dialog was closed show
            // up.
            Rebuild();
        }

        protected override void OnDialogClose()
        {
            base.OnDialogClose();

            if (callbackOnClose != null)
            {
                callbackOnClose();
            }
        }

        public void Rebuild()
        {

            // ShowCloseButton is read only here, so set it before opening or call Rebuild again
            // afterwards.
            SetActiveIfDifferent(BackButton.gameObject, showCloseButton);
            
            gridPanelController.UpdateContent();
        }

        /// <summary>
        /// Footerの[CLOSE]ボタンタップ時
        /// </summary>
        public void OnInventoryEvolutionMaterialClose()
        {
            // Close() runs first, and the callback is then invoked directly from this method as
            // well.
            Close();

            if (callbackOnClose != null)
            {
                callbackOnClose();
            }
        }
        
        public void SetOnCloseCallBack(Action callback)
        {
            // Replaces any earlier callback; passing null clears it.
            callbackOnClose = callback;
        }

        /// <summary>
        /// 戻るボタンタップ処理
        /// </summary>
        public override void Back()
        {
            // The back action goes through the same path as the footer CLOSE button.
            this.OnInventoryEvolutionMaterialClose();
        }


        /// <summary>
        /// BackButtonのUISpriteにクリック動作を登録
        /// </summary>
        /// <param name="callback"></param>
        public void SetCloseButtonOnClickCallBack(EventDelegate.Callback callback)
        {
            // Adds a handler to the UIButton on BackButton, so repeated calls stack handlers
            // rather than replacing them.
            this.BackButton.gameObject.GetComponent<UIButton>().onClick.Add(new EventDelegate(callback));
        }

        public static void SetActiveIfDifferent(GameObject obj, bool bNewState)
        {
            // A null object is ignored, and SetActive is skipped when the state already matches.
            if (obj != null && obj.activeSelf != bNewState)
            {
                obj.SetActive(bNewState);
            }
        }
    }
}
