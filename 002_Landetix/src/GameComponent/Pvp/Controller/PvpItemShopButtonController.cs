/*
 * Opens the item shop window from a PvP screen. Initialize stores the before-open and after-close
 * callbacks, loads the ShopWindow prefab from Resources and builds a touch guard key; it must run
 * before any click. A click blocks touches, calls the before-open callback and adds the shop under
 * the nearest UIRoot ancestor with PvP settings. The guard is lifted once the window reports it
 * has opened, and the after-close callback runs when the shop closes.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Shop;
using Landetix.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpItemShopButtonController : GameBehaviour
    {
        [SerializeField]
        private int shopPanelSortingOrderOffset = 5;

        GameObject shopPrefab;

        System.Action onBeforeOpen;
        System.Action onAfterClose;
        string touchGuardKey;

        public void Initialize( System.Action onBeforeOpen, System.Action onAfterClose )
        {
            this.onBeforeOpen = onBeforeOpen;
            this.onAfterClose = onAfterClose;

            this.shopPrefab = UnityEngine.Resources.Load<GameObject>( "Prefabs/Shop/ShopWindow" );
            // Adding the instance ID to the key keeps the guards of different instances of this
            // button apart.
            this.touchGuardKey = string.Format( "PvpDecideOpponentButtonController.OnClick.{0}", this.GetInstanceID() );
        }

        public void OnClickButton()
        {
            StartCoroutine( this.OnClickButtonRoutine() );
        }

        IEnumerator OnClickButtonRoutine()
        {
            TouchGuardManager.Guard( this.touchGuardKey );

            // Either callback may be null; each one is checked before it is called.
            if ( this.onBeforeOpen != null )
            {
                this.onBeforeOpen();
            }

            GameObject shopGO = NGUITools.AddChild( this.GetComponentInParent<UIRoot>().gameObject, this.shopPrefab );
            ShopWindow shopWindow = shopGO.GetComponent<ShopWindow>();
            shopWindow.ShouldShowGemInfoBanner = true;
            shopWindow.InitialState = ShopWindow.DisplayState.ItemShop;
            shopWindow.BgColorFilterActive = true;
            shopWindow.BgColorFilterType = ShopDialog.BgFilterType.WARFIELD;
            shopWindow.OnDialogCloseAction = () =>
            {
                Debug.Log( "ItemShop closed." );

                if ( this.onAfterClose != null )
                {
                    this.onAfterClose();
                }
            };
            shopWindow.OnDialogOpened = () =>
            {
                TouchGuardManager.Unguard( this.touchGuardKey );
            };
            // The offset defaults to 5 and can be changed in the inspector.
            shopWindow.SortingOrderOffset = this.shopPanelSortingOrderOffset;

            yield return null;
        }
    }
}
