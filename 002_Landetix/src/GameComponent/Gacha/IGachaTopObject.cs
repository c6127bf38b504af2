using UnityEngine;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.Gacha
{
    /// <summary>
    /// くじを引く前に表示される Prefab が実装すべきインターフェース.
    /// </summary>
    interface IGachaTopObject
    {
        /// <summary>
        /// Prefab のセットアップ.
        /// </summary>
        /// <param name="anchorTransform">Prefabのアンカーの Transform</param>
        void Initialize(Transform anchorTransform);
        
        /// <summary>
        /// 切り替えが実行されたときに呼ばれる.
        /// </summary>
        /// <param name="nextPortalBannerEntry">次のガチャバナーPortal</param>
        void SwitchSceneType(GachaPortalBannerMasterEntry nextPortalBannerEntry);

        /// <summary>
        /// Prefab に設定されているパフォーマンスを実行する.
        /// </summary>
        void Launch();

        /// <summary>
        /// ガチャトップ画面のコントローラ.
        /// </summary>
        GachaTopController GachaTopCtrl { get; set; }
        
        /// <summary>
        /// 自分をバインドしているPortal.
        /// </summary>
        GachaPortalBannerMasterEntry PortalBannerEntry { get; set; }
        
        /// <summary>
        /// 切り替え中か否か.
        /// </summary>
        bool IsSwitching { get; set; }
    }
}
