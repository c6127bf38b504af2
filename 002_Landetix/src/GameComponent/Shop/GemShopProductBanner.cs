using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Shop;

namespace Landetix.GameComponent.Shop
{

/// <summary>
/// ガシャ用のプロダクト陳列
/// </summary>
[RequireComponent(typeof(UIWidget))]
public class GemShopProductBanner : GameBehaviour {

  #region material
  /// <summary>
  /// このバナーが担当する商品
  /// </summary>
  private IShopProduct product;

  /// <summary>
  /// 遅延時間
  /// </summary>
  private float openDelay;

  /// <summary>
  /// オープン演出の開始が強制された
  /// </summary>
  private bool openImmediately;

  /// <summary>
  /// 開く演出が終わるまで入力を入れたくないので
  /// バナー自体にコライダーをもたせているが、
  /// handleColliderに開く演出中であることを伝える
  /// </summary>
  private bool isInTransition;

  /// <summary>
  /// バナータップ時に呼ばれるコールバック
  /// </summary>
  public System.Action<GemShopProductBanner> OnTapBannerCallback;

  /// <summary>
  /// 購入失敗時に呼ばれるコールバック
  /// </summary>
  public System.Action<GemShopProductBanner> OnPurchaseFailedCallback;

  /// <summary>
  /// 購入完了時に呼ばれるコールバック
  /// </summary>
  public System.Action<GemShopProductBanner> OnPurchaseCompletedCallback;

  /// <summary>
  /// 商品購入演出の外部描画委譲(FXが使用する)
  /// </summary>
  private GameObject shopPurchaseTransactionDisplayParent;

  #endregion material

  #region serialized
  /// <summary>
  /// サムネイル
  /// </summary>
  [SerializeField]
  private UIThumbnail thumbnail;

  /// <summary>
  /// 個数
  /// </summary>
  [SerializeField]
  private UILabel unitSalesNumberLabel;

  /// <summary>
  /// 商品名
  /// </summary>
  [SerializeField]
  private UILabel itemNameLabel;

  /// <summary>
  /// 金額
  /// </summary>
  [SerializeField]
  private UINumber priceNumber;

  /// <summary>
  /// 購入処理
  /// </summary>
  [SerializeField]
  private ShopPurchaseProduct purchaseTransaction;

  /// <summary>
  /// ドラッグ入力可処理をdelegeateするオブジェクトのコライダ
  /// </summary>
  [SerializeField]
  private UnityEngine.Collider dragInputHandleCollision;

  /// <summary>
  /// 残りの数量が表示されます
  /// </summary>
  [SerializeField]
  private GameObject restBadge;

  /// <summary>
  /// 残りの個数
  /// </summary>
  [SerializeField]
  private UILabel restLabel;

  /// <summary>
  /// 在庫切れ
  /// </summary>
  [SerializeField]
  private UISprite soldOutSprite;
  #endregion serialized

  /// <summary>
  /// 内部で保持しているプロダクト
  /// </summary>
  public IShopProduct Product
  {
    get{ return product; }
    set{ product = value; }
  }

  /// <summary>
  /// ドラッグ入力可処理をdelegeateするオブジェクトのスクロールビュー を返します
  /// </summary>
  /// <value>The drag input handle scroll view.</value>
  public UIScrollView ScrollViewForDragging
  {
    get {
      // Unlike the setter, this getter does not check dragInputHandleCollision for null.
      UIDragScrollView comp = this.dragInputHandleCollision.GetComponent<UIDragScrollView> ();
      if (comp != null) {
        return comp.scrollView;
      } else {
        return null;
      }
    }

    set {
      if (this.dragInputHandleCollision != null) {
        UIDragScrollView comp = this.dragInputHandleCollision.GetComponent<UIDragScrollView> ();
        if (comp == null) {
          // A UIDragScrollView is added on demand so that drags on the banner scroll the list.
          comp = this.dragInputHandleCollision.gameObject.AddComponent<UIDragScrollView> ();
        }

        comp.scrollView = value;
      }
    }
  }

  /// <summary>
  /// オープン遅延時間
  /// </summary>
  public float OpenDelay
  {
    get { return openDelay; }
    // Negative delays are clamped to zero.
    set { openDelay = Mathf.Max (0.0f, value); }
  }

  /// <summary>
  /// オープン演出を強制的に開始する
  /// </summary>
  /// <value><c>true</c> if open immediately; otherwise, <c>false</c>.</value>
  public bool OpenImmediately
  {
    get { return openImmediately; }
    set { openImmediately = value; }
  }

  /// <summary>
  /// 開く演出が終わるまで入力を入れたくないので
  /// バナー自体にコライダーをもたせているが、
  /// handleColliderに開く演出中であることを伝える
  /// </summary>
  /// <value><c>true</c> if this instance is in transition; otherwise, <c>false</c>.</value>
  public bool IsInTransition
  {
    get { return this.isInTransition; }
    set { this.isInTransition = value; }
  }

  /// <summary>
  /// 商品購入演出の外部描画委譲(FXが使用する)
  /// </summary>
  public GameObject ShopPurchaseTransactionDisplayParent
  {
    get { return this.shopPurchaseTransactionDisplayParent; }
    set { this.shopPurchaseTransactionDisplayParent = value; }
  }

  /// <summary>
  /// バナーが開く
  /// </summary>
  public void Open()
  {
    if (this.gameObject.activeSelf)
    {
      this.StartCoroutine("OpenTransition");
    }
  }

  /// <summary>
  /// このオブジェクトの再構築
  /// </summary>
  public virtual void Rebuild()
  {
    // 在庫
    ShopProductAvailability availability = this.product.Availability;
    // Only Available and LimitedInEditor count as purchasable; every other availability shows as
    // sold out with the button disabled.
    bool isSale = availability == ShopProductAvailability.Available ||
                  availability == ShopProductAvailability.LimitedInEditor;

    // サムネイル
    if (this.thumbnail != null)
    {
      this.thumbnail.ThumbnailPath = this.product.ThumbnailPath;
    }

    // アイテム名
    if (this.itemNameLabel != null)
    {
      this.itemNameLabel.text = this.GetDiscountAdditionalText (this.product.ItemName);
    }
  
    // 数量
    if (this.unitSalesNumberLabel != null)
    {
      this.unitSalesNumberLabel.text =
        StringUtility.ConvertHalfSizeNumericToFullSize (this.product.Count.ToString());
    }

    // 値段
    if(this.priceNumber != null)
    {
      // The price is truncated to int for display.
      this.priceNumber.Number = (int)this.product.Price;
    }

    // 残個数バッジ
    if (this.restBadge != null) {
      ShopProductGem gemProduct = this.product as ShopProductGem;
      // This assumes the product is a ShopProductGem; any other type throws here when restBadge is
      // assigned.
      this.restBadge.SetActive (gemProduct.IsDiscount);
    }

    // 残個数
    if (this.restLabel != null) {
      string restText = this.GetRestCountText (this.product.Rest);
      if (!string.IsNullOrEmpty (restText)) {
        this.restLabel.text = restText;
      } else {
        // When there is no rest text, the badge is hidden even for discounted products, so this
        // must run after the badge activation above.
        this.restBadge.SetActive (false);
      }
    }

    // 在庫切れ
    if (this.soldOutSprite != null) {
      this.soldOutSprite.gameObject.SetActive (!isSale);
    }

    // ボタン在庫処理
    UIButton button = this.dragInputHandleCollision.GetComponent<UIButton> () ;
    // dragInputHandleCollision must have a UIButton; the button is the tap target that gets
    // disabled when the product is sold out.
    button.isEnabled = isSale;

    // 購入処理
    this.purchaseTransaction.Product = this.product;
    this.purchaseTransaction.DialogParentGameObject = this.shopPurchaseTransactionDisplayParent;
  }

  /// <summary>
  /// banner表示前に呼びます、
  /// </summary>
  public void SetupUIVisibilityBeforeOpen()
  {
    // 0フレでアニメを止めた状態にし、アニメを準備する。
    this.GetComponent<Animation>().SampleBegin("GemShopProductBannerIn");
  }

  /// <summary>
  /// 残個数テキストを取得する
  /// </summary>
  private string GetRestCountText (uint rest)
  {
    // 0 も表示する
    if (rest != 2147483647u) {
      return TeldaRel.Localize.Text.Get ("shop.discount.rest_count",
                           rest);
    } else {
      return string.Empty;
    }
  }

  /// <summary>
  /// 割引情報の付与テキストを返す
  /// 割引品でないならば、引数のテキストをそのまま返す
  /// </summary>
  private string GetDiscountAdditionalText (string strText)
  {
    // The red colour markup is NGUI's inline colour syntax, and "[-]" restores the previous
    // colour.
    return ShopModelUtility.GetDiscountAdditionalText (strText, "[ff0000]", "[-]");
  }

  /// <summary>
  /// 開く演出
  /// </summary>
  private IEnumerator OpenTransition()
  {
    // isInTransition stays true until the animation finishes, so the drag and tap handling can
    // ignore input during the open effect.
    this.isInTransition = true;

    if (!this.openImmediately)
    {
      // Sampling the first frame first keeps the banner in its pre-open pose during the delay.
      this.GetComponent<Animation>().SampleBegin("GemShopProductBannerIn");
      yield return new WaitForSeconds(this.openDelay);
      this.GetComponent<Animation>().Play("GemShopProductBannerIn");
      
      while (this.GetComponent<Animation>().IsPlaying("GemShopProductBannerIn")){
        yield return null;
      } 
    } else {
      // 即時オープンで最終状態に飛ばす
      this.GetComponent<Animation>().SampleEnd("GemShopProductBannerIn");
    }

    this.isInTransition = false;
  }

  /// <summary>
  /// 購入に失敗した時に呼ばれます
  /// </summary>
  public void OnPurchaseFailed()
  {
    if (this.OnPurchaseFailedCallback != null) {
      this.OnPurchaseFailedCallback (this);
    }
  }

  /// <summary>
  /// 購入完了時に呼ばれます
  /// </summary>
  public void OnPurchaseCompleted()
  {
    if (this.OnPurchaseCompletedCallback != null) {
      this.OnPurchaseCompletedCallback (this);
    }
  }

  /// <summary>
  /// バナーをタップした時の挙動
  /// </summary>
  public virtual void OnTap()
  {
    // Taps are ignored before a product is assigned.
    if(this.product == null)
    {
      return;
    }

    // コールバック等々
    if (this.OnTapBannerCallback != null) {
      this.OnTapBannerCallback (this);
    }

    if (this.purchaseTransaction != null) {
      this.purchaseTransaction.Run ();
    }
  }
}

}
