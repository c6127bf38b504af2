/*
 * Gem shop dialog that chooses between a normal and a discount product display each time it opens.
 * OnDialogOpen runs Rebuild, which sorts the Gem products into regular and discounted lists.
 * Rebuild activates the discount display when any discount models come out and the normal one
 * otherwise, then wires the tap and reopen callbacks into that display and rebuilds it.
 * OnDialogOpen then starts the OpenTransition coroutine, which waits for the display's own
 * transition and redraws. currentProductDisplay is the state shared by Rebuild, Redraw and
 * OpenTransition, and the display's reopen callback reruns the whole open sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.Shop;
using Landetix.Model.Tutorial;
using Landetix.Library;

namespace Landetix.GameComponent.Shop
{
/// <summary>
/// ジェムショップ用ダイアログクラス。
/// GemShopProductBannerを設定。
/// </summary>
public class GemShopDialog : ShopDialog {
  /// <summary>
  /// バツボタンを表示するかどうか
  /// </summary>
  [SerializeField]
  private bool showCloseButton;

  /// <summary>
  /// ダイアログに属するパネルのSortingOrderの値をこの値の分だけ加算する
  /// </summary>
  private int sortingOrderOffset;

  /// <summary>
  /// ダイアログが閉じる瞬間に実行するコールバックメソッド
  /// </summary>
  private System.Action callbackOnClose;

  /// <summary>
  /// バナータップ時に実行するコールバックメソッド
  /// </summary>
  public System.Action<GemShopProductBanner> onTapBannerCallback;

  #region serialize
  [SerializeField]
  UIPanel rootPanel;

  /// <summary>
  /// ジェムショップオープンボタン
  /// </summary>
  [SerializeField]
  private UIButton CBTButton;

  /// <summary>
  /// 通常状態の陳列コンポーネント
  /// </summary>
  [SerializeField]
  private GemShopProductDisplay productDisplayNormal;

  /// <summary>
  /// 割引陳列コンポーネント
  /// </summary>
  [SerializeField]
  private GemShopProductDisplay productDisplayDiscount;
  #endregion serialize

  /// <summary>
  /// 現在の陳列コンポ－ネント
  /// </summary>
  private GemShopProductDisplay currentProductDisplay;

  /// <summary>
  /// バツボタンを表示するかどうか
  /// </summary>
  public bool ShowCloseButton{
    get{ return showCloseButton; }
    set{ showCloseButton = value; }
  }

  /// <summary>
  /// ダイアログに属するパネルのSortingOrderの値をこの値の分だけ加算する
  /// </summary>
  public int SortingOrderOffset{
    get{ return this.sortingOrderOffset; }
    set{ sortingOrderOffset = value; }
  }

  /// <summary>
  /// 初期化
  /// </summary>
  protected override void OnInitialize() {
    // Defaults to the normal display so that the current display is set even before the first
    // Rebuild.
    this.currentProductDisplay = this.productDisplayNormal;
  }

  /// <summary>
  /// ダイアログ表示時の処理
  /// </summary>
  protected override void OnDialogOpen()
  {
    base.OnDialogOpen();

    this.Rebuild();

    // The coroutine is started by name, so the method must keep the name OpenTransition.
    this.StartCoroutine("OpenTransition");
  }

  /// <summary>
  /// ダイアログ閉じた時の処理
  /// </summary>
  protected override void OnDialogClose()
  {
    // Only one close callback is held, and SetOnCloseCallBack replaces any earlier one.
    if (this.callbackOnClose != null) {
      this.callbackOnClose();
    }
  }

  #region methods
  /// <summary>
  /// 再構築する
  /// </summary>
  public void Rebuild()
  {
    List<IShopProduct> products = ShopModel.GetProducts (ShopProductType.Gem);

    var productsInNormalTabList = new List<IShopProduct> ();
    var productsInDiscountTabList = new List<IShopProduct> ();

    foreach(IShopProduct product in products)
    {
      // Products that are not ShopProductGem are skipped and appear in neither list.
      var gemProduct = product as ShopProductGem;
      if (gemProduct == null) {
        continue;
      }

      if (!gemProduct.IsDiscount)
      {
        productsInNormalTabList.Add (product);
      }
      else
      {
        productsInDiscountTabList.Add (product);
      }
    }

    // 割引情報リストへ
    var discountModelList = ShopProductDiscountModelBuilder.BuildByGemProducts (productsInDiscountTabList);

    // タブの表示切替
    if (discountModelList.Count == 0)
    {
      // 割引なしの場合は通常タブ固定で表示する
      this.productDisplayNormal.gameObject.SetActive (true);
      this.productDisplayDiscount.gameObject.SetActive (false);
      // Setting currentProductDisplay here decides which display Redraw and OpenTransition act on.
      this.currentProductDisplay = this.productDisplayNormal;
    }
    else
    {
      // Any discount model switches to the discount display. It still receives the regular list in
      // the Rebuild call below, so it gets both lists.
      this.productDisplayNormal.gameObject.SetActive (false);
      this.productDisplayDiscount.gameObject.SetActive (true);
      this.currentProductDisplay = this.productDisplayDiscount;
    }

    // 再構築
    var productDisplay = this.GetCurrentProductDisplay ();
    // The display's banner taps are forwarded through OnTapBannerCallback to whatever handler is
    // registered, and its reopen request reruns OnDialogOpen.
    productDisplay.onTapBannerCallback = this.OnTapBannerCallback;
    productDisplay.OnReopenCallback = this.OnReOpenCallback;
    productDisplay.Rebuild (productsInNormalTabList, discountModelList);


    // The back button follows the serialized showCloseButton flag, and the CBT button shows only
    // when GlobalConfig.IsCBT is set.
    SetActiveIfDifferent (BackButton.gameObject, showCloseButton);
    SetActiveIfDifferent (CBTButton.gameObject, GlobalConfig.IsCBT);

    // Repeated rebuilds, including each reopen through OnReOpenCallback, do not shift the child
    // panels further.
    ApplySortingOrderOffset (sortingOrderOffset);
  }

  /// <summary>
  /// 現在の陳列コンポーネントとルートパネルを再描画する。
  /// UIPanel の Invalidateメソッドを使用する。
  /// </summary>
  public void Redraw ()
  {
    GemShopProductDisplay current = GetCurrentProductDisplay ();
    current.Redraw ();

    // Passing true also invalidates the root panel's child panels.
    this.rootPanel.Invalidate (true);
  }


  /// <summary>
  /// 開く演出中
  /// このタブの開いた瞬間の演出or特殊処理
  /// </summary>
  private IEnumerator OpenTransition ()
  {
    GemShopProductDisplay productDisplay = this.GetCurrentProductDisplay ();

    // Waits until the display's transition coroutine finishes before redrawing.
    yield return StartCoroutine( productDisplay.OpenTransition () );

    Redraw();
  }

  /// <summary>
  /// 現在の陳列コンポーネントを返す
  /// </summary>
  /// <returns>The current product display.</returns>
  private GemShopProductDisplay GetCurrentProductDisplay ()
  {
    return this.currentProductDisplay;
  }

  /// <summary>
  /// 特定商取引法に基づく表示を押下時に呼ばれるメソッド
  /// </summary>
  public void OnTransactionNoticeClick ()
  {
    TouchGuardManager.Guard ("GemShopDialog.SpecialLawDialog");
    // The guard key is released in the web view callback, so touches stay blocked until the
    // special-law page reports back.
    Singleton<WebViewManager>.Instance.OpenSpecialLawDialog ((webView) => {
      TouchGuardManager.Unguard ("GemShopDialog.SpecialLawDialog");
    });
  }

  /// <summary>
  /// 資金決済法に基づく表示を押下時に呼ばれるメソッド
  /// OnTransactionNoticeClickのクローン見たいなもの
  /// </summary>
  public void OnSettlementNoticeClick ()
  {
    TouchGuardManager.Guard ("GemShopDialog.ActOnSettlementOfFunds");
    // This uses the same guard pattern with its own key, so the two notices' guards do not release
    // each other.
    Singleton<WebViewManager>.Instance.OpenActOnSettlementOfFunds ((webView) => {
      TouchGuardManager.Unguard ("GemShopDialog.ActOnSettlementOfFunds");
    });
  }

  /// <summary>
  /// CBT用の警告メッセージを表示する
  /// </summary>
  public void OnCBTWarningClick ()
  {
    // The check is repeated here so the warning opens only in a CBT configuration, under the
    // dialog's parent panel.
    if (GlobalConfig.IsCBT)
    {
      UIPanel panel = UIMisc.GetParentPanel (this.gameObject);
      AlertDialog.OpenOk (
        panel.transform,
        Text.Get ("shop.purchase_CBT_warning_title"),
        Text.Get ("shop.purchase_CBT_warning"));
    }
  }

  /// <summary>
  /// バナータップ時の処理
  /// </summary>
  public void OnTapBannerCallback (GemShopProductBanner banner)
  {
    // The tap is forwarded only when a handler is set; with no handler registered it does nothing
    // here.
    if (this.onTapBannerCallback != null) {
      this.onTapBannerCallback (banner);
    }
  }

  /// <summary>
  /// Shopダイアログ再表示時に呼び出される処理
  /// </summary>
  public void OnReOpenCallback ()
  {
    // Reopening reruns Rebuild and the open transition.
    this.OnDialogOpen ();
  }

  /// <summary>
  /// ダイアログが閉じる瞬間に実行するコールバックを登録する
  /// </summary>
  /// <param name="callback">ダイアログが閉じる瞬間に実行するコールバックメソッド</param>
  public void SetOnCloseCallBack (System.Action callback)
  {
    this.callbackOnClose = callback;
  }

  /// <summary>
  /// バナータップ時に実行するコールバックを登録する
  /// </summary>
  /// <param name="callback">バナータップ時に実行するコールバックメソッド</param>
  public void SetOnTapBannerCallBack (System.Action<GemShopProductBanner> callback)
  {
    this.onTapBannerCallback = callback;
  }

  /// <summary>
  /// ダイアログの背面コライダーを有効化する。
  /// これがある状態じゃないとイベントが起こらないバグが存在する。
  /// </summary>
  public void EnableFullScreenCollider ()
  {
    // Reads the BoxCollider on the dialog's own object, so that object must carry one.
    this.gameObject.GetComponent<BoxCollider>().enabled = true;
  }

  /// <summary>
  /// バックボタンのコールバックを設定
  /// </summary>
  public void SetCloseButtonOnClickCallBack (EventDelegate.Callback callback)
  {
    this.BackButton.gameObject.GetComponent<UIButton>().onClick.Add(new EventDelegate (callback));
  }
  #endregion methods

  /// <summary>
  /// Null objects are ignored, and SetActive is called only when activeSelf differs from the
  /// requested state.
  /// </summary>
  public static void SetActiveIfDifferent (GameObject obj, bool bNewState)
  {
    if(obj != null)
      if(obj.activeSelf != bNewState)
        obj.SetActive (bNewState);
  }
}
}
