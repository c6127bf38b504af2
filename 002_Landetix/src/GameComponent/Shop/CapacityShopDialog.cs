/*
 * Shop dialog for soldier-capacity products. Rebuild takes the SoldierCapacity products from
 * ShopModel and assigns them by index to the serialized banners. It then refreshes the capacity
 * info and switches between the no-products notice and the purchase-limit banner. The back
 * button's visibility and click handlers are set from outside through ShowCloseButton and
 * SetCloseButtonOnClickCallBack.
 */
using UnityEngine;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Shop;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Shop
{
/// <summary>
/// SoldierCapacity用ダイアログクラス。
/// ProductBannerを設定。
/// </summary>
public class CapacityShopDialog : ShopDialog
{
  #region serialized
  /// <summary>
  /// 兵士もしくチケットの拡張代を操作するバナー
  /// </summary>
  [SerializeField]
  private System.Collections.Generic.List<ShopProductBanner> soldierCapProductBanners;
  
  /// <summary>
  /// 定員の情報を表示するバナー
  /// </summary>
  [SerializeField]
  private UICapacityInfoBanner soldierCapInfo;
  [SerializeField]
  private UIWidget noAvailableNotice;
  [SerializeField]
  private ShopPurchaseLimitationBanner availableCount;
  #endregion
  /// <summary>
  /// バツボタンを表示するかどうか
  /// </summary>
  [SerializeField]
  private bool isShowCloseButton;

  /// <summary>
  /// ダイアログが開く瞬間に実行するコールバックメソッド
  /// </summary>
  public System.Action OnGemShopOpenAction;

  /// <summary>
  /// 初期化
  /// </summary>
  protected override void OnInitialize()
  {
    this.Rebuild ();
  }

  /// <summary>
  /// ショップを再構築する
  /// </summary>
  public void Rebuild ()
  {
    List<IShopProduct> products = ShopModel.GetProducts (ShopProductType.SoldierCapacity);

    if (soldierCapProductBanners != null) {
      for (int i = 0; i < soldierCapProductBanners.Count; i++) {
        ShopProductBanner banner = soldierCapProductBanners [i];
        // Products pair with banners by index. With 3 banners and 2 products, banners 0 and 1 get
        // products and banner 2 is hidden; products beyond the banner count are not shown.
        if (i < products.Count) {
          banner.gameObject.SetActive (true);
          IShopProduct product = products [i];
          banner.Product = product;
        } else {
          banner.gameObject.SetActive (false);
        }
      }

      // The capacity info is refreshed only inside this block, that is, only when the banner list
      // is set.
      if (soldierCapInfo != null) {
        soldierCapInfo.Rebuild ();
      }
    }

    // is_show is true when no banner reports IsVisible. It turns the no-products notice on and the
    // purchase-limit banner off; otherwise the limit banner is shown.
    bool is_show = soldierCapProductBanners.Find (n => n.IsVisible) == null;

    if (is_show && noAvailableNotice != null)
    {
      noAvailableNotice.gameObject.SetActive (is_show);
    }

    if (availableCount != null)
    {
      availableCount.gameObject.SetActive (! is_show);
      availableCount.Rebuild();
    }
  }

  /// <summary>
  /// 特定商取引法に基づく表示を押下時に呼ばれるメソッド
  /// </summary>
  public void OnTransactionNoticeClick ()
  {
    TouchGuardManager.Guard ("CapacityShopDialog.SpecialLawDialog");
    Singleton<WebViewManager>.Instance.OpenSpecialLawDialog ((webView) => {
      TouchGuardManager.Unguard ("CapacityShopDialog.SpecialLawDialog");
    });
  }

  /// <summary>
  /// バックボタンの表示制御
  /// </summary>
  public void ShowCloseButton(bool isShow)
  {
    isShowCloseButton = isShow;
    this.BackButton.gameObject.SetActive (isShowCloseButton);
  }

  /// <summary>
  /// バックボタンのコールバックを設定
  /// </summary>
  public void SetCloseButtonOnClickCallBack (EventDelegate.Callback callback)
  {
    // This appends to the button's onClick list, so earlier handlers, including ones added by
    // previous calls, stay registered.
    this.BackButton.gameObject.GetComponent<UIButton>().onClick.Add(new EventDelegate (callback));
  }

}
}
