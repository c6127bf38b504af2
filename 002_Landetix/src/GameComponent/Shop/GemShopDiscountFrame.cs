/*
 * Discount frame that shows a badge for the discount type and a live countdown to the end of the
 * discount. Rebuild stores the discount master entry and turns on the badge for its type. Rebuild
 * must run before the first Update, because GetLeftTime reads that entry. Each frame, Update
 * computes the remaining seconds, from ClosedAt for period-limited sales or from the player's
 * beginner period end for beginner sales. It rewrites the label only when that value has changed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.Model;
using Landetix.Model.Shop;
using Landetix.Model.Identification;

namespace Landetix.GameComponent.Shop
{
/// <summary>
/// 期間限定ジェム商品割引の演出表示用のコンポーネント
/// このコンポーネントをArtistが調整してください。
/// </summary>
public class GemShopDiscountFrame:GameBehaviour
{
  #region serialized
  /// <summary>
  /// 期間限定セールの表示
  /// </summary>
  [SerializeField]
  GameObject limitedPeriodBadgeObject;

  /// <summary>
  /// ビギナー向けセールの表示
  /// </summary>
  [SerializeField]
  GameObject limitedBeginnerBadgeObject;

  /// <summary>
  /// 残り時間の表示
  /// </summary>
  [SerializeField]
  UILabel leftTermTextLabel;

  /// <summary>
  /// 商品バナーのプレハブ
  /// </summary>
  [SerializeField]
  GemShopProductBanner bannerPrefab;

  /// <summary>
  /// 割引アイテムが表示される場所の定義
  /// </summary>
  [SerializeField]
  List<GameObject> bannerOffsets;
  #endregion serialized

  /// <summary>
  /// ジェムショップ割引変数
  /// </summary>
  Landetix.Dao.MasterData.ShopProductDiscountMasterEntry discountMasterEntry;

  /// <summary>
  /// 前回計算した残り時間
  /// </summary>
  private int leftTimeCache = -1;

  /// <summary>
  /// バナーのリストを返す、
  /// </summary>
  public List<GameObject> BannerOffsetList
  {
    get { return this.bannerOffsets; }
  }

  #region methods

  /// <summary>
  /// 割引情報を見て再構築する
  /// </summary>
  public void Rebuild(ShopProductDiscountMasterEntry discountMasterEntry)
  {
    this.discountMasterEntry = discountMasterEntry;
    // Only LimitedPeriod and LimitedBeginner are accepted; any other type makes RebuildBadge
    // throw.
    this.RebuildBadge((ShopDiscountType)discountMasterEntry.ShopDiscountType);
  }

  /// <summary>
  /// 表示するバッジを切り替える
  /// </summary>
  private void RebuildBadge(ShopDiscountType discountType)
  {
    switch (discountType)
    {
      case ShopDiscountType.LimitedPeriod:
        this.limitedPeriodBadgeObject.SetActive(true);
        this.limitedBeginnerBadgeObject.SetActive(false);
        break;
      case ShopDiscountType.LimitedBeginner:
        this.limitedPeriodBadgeObject.SetActive(false);
        this.limitedBeginnerBadgeObject.SetActive(true);
        break;
      default:
        throw new Exception("No Discount");
    }
  }

  /// <summary>
  /// 毎フレーム呼ばれる処理
  /// </summary>
  public void Update()
  {
    // 残り時間は変化があった時だけ処理する
    int leftTime = this.GetLeftTime();
    // The cache starts at -1, so the label is written on the first frame whose remaining time is
    // not -1. After that it is written only when the second count changes.
    if(this.leftTimeCache != leftTime)
    {
      this.leftTimeCache = leftTime;
      // An expired discount gives a negative value, which is shown as zero and so uses the seconds
      // format.
      if(leftTime >= 0)
      {
        this.leftTermTextLabel.text = this.GetLeftTimeText(leftTime);
      }
      else
      {
        // マイナス値なら強制的に0なので無条件に0を設定する
        this.leftTermTextLabel.text = this.GetLeftTimeText(0);
      }
    }
  }

  /// <summary>
  /// 現在の残り時間をint型で返す
  /// </summary>
  private int GetLeftTime()
  {
    ShopDiscountType discountType = (ShopDiscountType)this.discountMasterEntry.ShopDiscountType;
    switch (discountType)
    {
      case ShopDiscountType.LimitedPeriod:
        // 期間限定
        int currentUnixTime = DateUtil.UnixTimeAsSecs();
        int closedAt = (int)discountMasterEntry.ClosedAt;
        // The remaining seconds are an epoch difference: with ClosedAt at 1000 and the current
        // time at 900, the result is 100.
        int ret1 = closedAt - currentUnixTime;
        return ret1;
      case ShopDiscountType.LimitedBeginner:
        // ビギナー期間

        IdentificationModel identificationModel = ModelFacade.Get<IdentificationModel>();
        DateTime beginnerPeriodDateTime = identificationModel.BeginnerPeriod;
        DateTime currentDateTime = DateUtil.UnixDateTime();
        
        // Both times convert to Unix seconds before subtracting. This gives the seconds left in
        // the beginner period, which turns negative once the period has ended.
        int ret2 = (int)(DateUtil.DateTimeToUnixTime(beginnerPeriodDateTime) - DateUtil.DateTimeToUnixTime(currentDateTime));
        return ret2;
      default:
        throw new Exception("No Discount");
    }
  }

  /// <summary>
  /// 経過時間に対応する文字列を生成して返す
  /// </summary>
  private string GetLeftTimeText(int leftTime)
  {
    TimeSpan span = TimeSpan.FromSeconds(leftTime);

    int day     = span.Days;
    int hour    = span.Hours;
    int minutes = span.Minutes;
    int seconds = span.Seconds;

    // At 60 seconds or more, the text shows days, hours and minutes and drops the seconds, so
    // 90061 gives 1 day, 1 hour, 1 minute. Below 60, only seconds are shown, so 45 gives 45.
    if(leftTime >= 60)
    {
      return Text.Get("shop.discount.left_term",day,hour,minutes);
    }
    else
    {
      return Text.Get("shop.discount.left_term_seconds",seconds);
    }
  }
  #endregion methods
}
}
