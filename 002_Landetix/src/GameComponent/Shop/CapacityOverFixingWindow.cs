/*
 * Dialog shown when the character count is over capacity or over the possession limit. It lists
 * the soldier-capacity products through the display rack, shows or hides the gem banner, and picks
 * its title and description from WindowType. Callers should set WindowType and
 * ShouldShowGemInfoBanner before initialization, since OnInitialize reads both through
 * SetTitleAndDescription and Rebuild. After a purchase, VerifyFixedAfterPurchase asks
 * InventoryModel whether the count is still above capacity, and only sets IsFixed and closes when
 * it is not. The enhancement and banishment buttons instead close the dialog, run
 * OnButtonClickAction and switch scenes.
 */
using UnityEngine;
using TeldaRel;
using TeldaRel.Localize;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Shop;
using Landetix.Model.Identification;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.UI;

namespace Landetix.GameComponent.Shop
{
/// <summary>
/// 上限超え確認ダイアログ
/// </summary>
public class CapacityOverFixingWindow : ShopDialog
{
  /// <summary>
  /// 確認ウィンドウの状態
  /// </summary>
  public enum Type
  {
    CapacityOver,
    PossessionLimitOver
  }

  #region serialized
  /// <summary>
  /// 購入可能なプロダクトの画面への描画を行う
  /// </summary>
  [SerializeField]
  private ShopProductDisplayRack displayRack;

  /// <summary>
  /// ジェム情報枠
  /// </summary>
  [SerializeField]
  private Landetix.GameComponent.Other.GemInfoBanner gemInfo;

  /// <summary>
  /// タイトルラベル
  /// </summary>
  [SerializeField]
  private UILabel title;

  /// <summary>
  /// 説明文ラベル
  /// </summary>
  [SerializeField]
  private UILabel description;
  #endregion

  /// <summary>
  /// ウィンドウの種類
  /// </summary>
  private CapacityOverFixingWindow.Type windowType;

  /// <summary>
  /// ジェム情報枠を表示するかどうか
  /// </summary>
  private bool shouldShowGemInfoBanner = true;

  /// <summary>
  /// 上限超え修正後に実行するコールバック
  /// </summary>
  public System.Action OnButtonClickAction;

  /// <summary>
  /// ウィンドウの種類
  /// </summary>
  public CapacityOverFixingWindow.Type WindowType
  {
    get
    {
      return this.windowType;
    }
    set
    {
      this.windowType = value;
    }
  }

  /// <summary>
  /// 修正を完了したか
  /// </summary>
  /// <value>The is fixed.</value>
  public bool IsFixed
  {
    get;
    private set;
  }

  /// <summary>
  /// ジェム情報枠を表示するかどうか
  /// </summary>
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

  /// <summary>
  /// 初期化
  /// </summary>
  protected override void OnInitialize ()
  {
    this.SetTitleAndDescription ();
    this.Rebuild();
  }

  /// <summary>
  /// 終了処理
  /// </summary>
  protected override void OnFinalize ()
  {
  }

  /// <summary>
  /// ショップを再構築する
  /// </summary>
  public void Rebuild ()
  {
    // Besides refreshing the rack and the gem banner, Rebuild clears IsFixed, so a fix recorded
    // before a rebuild does not carry over.
    if (displayRack != null) {
      displayRack.Rebuild (ShopProductType.SoldierCapacity);
    }
    
    // 修正完了フラグを初期化
    IsFixed = false;
    
    // ジェム情報枠再構築
    this.RebuildGemInfo();
  }

  /// <summary>
  /// ジェム情報枠を再構築する
  /// </summary>
  public void RebuildGemInfo ()
  {
    if (gemInfo != null) {
      // When the banner is turned off, its object is deactivated rather than left showing old
      // data. A change to ShouldShowGemInfoBanner takes effect only on the next RebuildGemInfo.
      if (ShouldShowGemInfoBanner) {
        gemInfo.gameObject.SetActive (true);
        gemInfo.Rebuild ();
      } else {
        gemInfo.gameObject.SetActive (false);
      }
    }
  }

  /// <summary>
  /// とりあえず育成シーンに飛ばすやつ
  /// </summary>
  public void OnReinforceButtonClick ()
  {
    // The dialog closes and OnButtonClickAction runs before SwitchScene is called.
    Close();
    
    if (OnButtonClickAction != null) {
      OnButtonClickAction ();
    }
    
    SceneSwitcher.SwitchScene (Scenes.CharacterEnhancement);
  }

  /// <summary>
  /// とりあえず追放シーンに飛ばすやつ
  /// </summary>
  public void OnBanishmentButtonClick ()
  {
    Close();
    
    if (OnButtonClickAction != null) {
      OnButtonClickAction ();
    }
    
    SceneSwitcher.SwitchScene (Scenes.CharacterBanishment);
  }
  
  /// <summary>
  /// 購入後に上限が超えていないかどうかチェックし、
  /// 枠を閉じるかどうかを判断する
  /// </summary>
  public void VerifyFixedAfterPurchase ()
  {
    // 上限を超えている場合は閉じない
    if(InventoryModel.IsCharacterCountAboveCapacity ()){
        // The count is still over capacity, so the dialog stays open and IsFixed stays false,
        // leaving the player free to buy more or pick another route.
        return;
    }

    // 正常なので閉じる
    IsFixed = true;
    Close();
  }

  /// <summary>
  /// 特定商取引法に基づく表示を押下時に呼ばれるメソッド
  /// </summary>
  public void OnTransactionNoticeClick ()
  {
    // The same key is released in the web view callback, so touch input stays guarded until that
    // callback runs.
    TouchGuardManager.Guard ("GemShopDialog.SpecialLawDialog");
    Singleton<WebViewManager>.Instance.OpenSpecialLawDialog ((webView) => {
      TouchGuardManager.Unguard ("GemShopDialog.SpecialLawDialog");
    });
  }
  /// <summary>
  /// 文面をセットする。
  /// </summary>
  public void SetTitleAndDescription()
  {
    // CapacityOver selects the capacity keys, and PossessionLimitOver, the only other value,
    // selects the possession-limit keys.
    string strTitleTextKey = (this.windowType == Type.CapacityOver) ? "shop.character_capacity_over_title" : "shop.character_possession_limit_over_title";
    string strDescriptionTextKey = (this.windowType == Type.CapacityOver) ? "shop.character_capacity_over" : "shop.character_possession_limit_over";
    title.text = Text.Get (strTitleTextKey);
    description.text = Text.Get (strDescriptionTextKey);
  }
}
}
