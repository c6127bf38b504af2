/*
 * Shows the shop window with the header and footer hidden, and hides them again when the scene
 * starts unloading.
 */
using UnityEngine;
using Landetix.GameComponent.Shop;

namespace Landetix.SceneRoot {

    //Otherルート
    public class OtherRoot : SceneRoot {
        
        [SerializeField]
        private ShopWindow window;

        //初期化
        protected override void Initialize() {
            base.Initialize();
            
            //ヘッダー・フッターを非表示
            GameComponent.Hud.HudManager.HideHeader();
            GameComponent.Hud.HudManager.HideFooter();
            
            // With no ShopWindow assigned, the scene only hides the HUD; otherwise the window is
            // activated before Open is called.
            if (window != null) {
                window.gameObject.SetActive(true);
                window.Open();
            }
        }

        protected override void OnSceneUnloadStarted() {
            GameComponent.Hud.HudManager.HideHeader();
            GameComponent.Hud.HudManager.HideFooter();
        }
    }
}
