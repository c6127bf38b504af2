/*
 * Runs the flow for a shortage of war field tickets under a host object. Initialize loads the shop
 * window prefab from Resources and opens the ticket dialog. Choosing yes opens the shop window on
 * its item shop page under the nearest UIRoot, and choosing no ends the flow. Both the dialog and
 * the shop guard touches with the same key and lift the guard once they report being open. Leaving
 * the shop through its back action ends the flow with TerminateSelf.
 */
using System;
using TeldaRel.Localize;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Shop;
using UnityEngine;


namespace Landetix.GameComponent.Common.UI
{
    public class RecoverWarFieldTicket : MultiFlowDialogBase
    {
        [SerializeField]
        private GameObject prefabRecoverWarFieldTicketDialog;

        [SerializeField]
        private GameObject prefabRecoverWarFieldTicketDialogWithHeader;

        private GameObject shopPrefab;

        /// <summary>
        /// One shared key, so each Guard is matched by the Unguard in the opened dialog's callback.
        /// </summary>
        private static readonly string TouchGuardKey = "RecoverWarFieldTicket.Guard";

        public void Initialize (
            Transform anchorTarget,
            Action onOveredAction = null,
            bool withHeader = false
            )
        {
            base.Initialize (anchorTarget, onOveredAction);

            // Loaded here once per flow and used by GoToItemShopIter.
            this.shopPrefab = Resources.Load<GameObject>("Prefabs/Shop/ShopWindow");

            this.OpenDialog (withHeader);
        }

        protected void GoToItemShop()
        {
            StartCoroutine(this.GoToItemShopIter());
        }

        public System.Collections.IEnumerator GoToItemShopIter()
        {
            Landetix.GameComponent.Common.TouchGuardManager.Guard(TouchGuardKey);
            
            // GetComponentInParent searches this object and its parents for the UIRoot that the
            // shop window is added under.
            GameObject shopGo = NGUITools.AddChild(base.GetComponentInParent<UIRoot>().gameObject, this.shopPrefab);
            ShopWindow shopWindow = shopGo.GetComponent<ShopWindow>();
            shopWindow.ShouldShowGemInfoBanner = true;
            shopWindow.InitialState = ShopWindow.DisplayState.ItemShop;
            shopWindow.DestroyOnClose = true;
            // Backing out of the shop ends the whole flow and runs the optional completion action.
            shopWindow.BackAction += delegate (){
                this.TerminateSelf ();
            };
            shopWindow.OnDialogOpened = delegate()
            {
                Landetix.GameComponent.Common.TouchGuardManager.Unguard(TouchGuardKey);
            };
            
            shopWindow.Open();
            // All the work happens before this single yield, so it runs at once when
            // StartCoroutine is called.
            yield return null;
            
        }

        protected void OpenDialog (bool withHeader = false)
        {
            Landetix.GameComponent.Common.TouchGuardManager.Guard(TouchGuardKey);
            var prefab = withHeader ? this.prefabRecoverWarFieldTicketDialogWithHeader : this.prefabRecoverWarFieldTicketDialog;
            var recoverWarFieldDialogGo = this.SpawnPrefab (prefab);
            var recoverWarFieldTicketDialog = recoverWarFieldDialogGo.GetComponent<RecoverWarFieldTicketDialog>();
            recoverWarFieldTicketDialog.SetAnchor (this.anchorTarget);
            // Initialize sets the dialog's message before it opens.
            recoverWarFieldTicketDialog.Initialize();
            recoverWarFieldTicketDialog.OnButtonClickAction = delegate (bool isToItemShop)
            {
                if (isToItemShop)
                {
                    this.GoToItemShop ();
                }
                else
                {
                    this.TerminateSelf ();
                }
            };
            recoverWarFieldTicketDialog.OnDialogOpened = delegate()
            {
                Landetix.GameComponent.Common.TouchGuardManager.Unguard(TouchGuardKey);
            };
            recoverWarFieldTicketDialog.Open();

        }
    }
}
