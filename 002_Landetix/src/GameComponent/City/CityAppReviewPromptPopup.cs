/*
 * Handles the app-review prompt: skipping records a postponed state, and reviewing grants the
 * achievement reward, marks the review done and opens the store page. Both paths build the review
 * state fresh and save changes through HeapManager.UpdateDirtyDao. The reward comes from the prize
 * entry named by achievementKey, and an already received entry grants nothing.
 */
using System.Collections.Generic;
using BridaFen.WebViewPlus.Ui;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Common;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Item;
using UnityEngine;

namespace Landetix.GameComponent.City
{
	public class CityAppReviewPromptPopup :
      CityDialogBase
  {
    [SerializeField] private CityAppReviewPromptContents contentsWithoutInvitationCode;
    [SerializeField] private CityAppReviewPromptContents contentsWithInvitationCode;
    [SerializeField] private string achievementKey = "AppReviewReward001";

    private void OnEnable()
    {
      // Every time the popup opens it starts on the contents without the invitation code.
      contentsWithoutInvitationCode.gameObject.SetActive(true);
      contentsWithInvitationCode.gameObject.SetActive(false);
    }

    // [スキップ]ボタンが押された
    public void OnClickPostponeButton()
    {
      var userAppReview = new UserAppReviewBuilder().Build();
      // The state is postponed only while prompting is still due; otherwise the popup just closes.
      if (AppReview.ShouldPromptForRating(userAppReview))
      {
        userAppReview.ToPostponeStatus();
        HeapManager.UpdateDirtyDao();
      }

      this.Close();
    }

    // [レビュー]ボタンが押された
    public void OnClickReviewButton()
    {
      var userAppReview = new UserAppReviewBuilder().Build();
      // The reward is granted when the review is not yet done, or when it is done but prompting is
      // still due.
      if ( ! userAppReview.IsInDoneStatus || AppReview.ShouldPromptForRating(userAppReview))
      {
        GiveAppReviewReward();
        userAppReview.ToDoneStatus();
        HeapManager.UpdateDirtyDao();
      }

      this.Close();

      // No store page is opened when no URL is available.
      var url = AppStoreSetting.GetStoreUrl();
      if (url != null)
      {
        Application.OpenURL(url);
      }

      Debug.Log("Open App Store!");
    }

    private void GiveAppReviewReward()
    {
      var userPrizeDao =
          TeldaRel.Transaction.Dao.GetInstance<UserAchievementPrizeDao>();
      var entry = (UserAchievementPrizeDaoEntry)userPrizeDao.GetEntry(achievementKey);
      // A missing entry throws, rather than silently granting nothing.
      if (entry == null)
        throw new KeyNotFoundException("no achievement key found:" + achievementKey);
      if (entry.IsReceived)
      {
        Debug.Log("Achievement prize has benn received.");
        return;
      }

      List<AchievementPrizeGiftModel> achievementPrizeGiftModelList =
          new List<AchievementPrizeGiftModel>();
      entry.Items.ForEach((AchievementItem item) =>
      {
        // Each prize item becomes one gift model, always built with 0 as its second argument.
        achievementPrizeGiftModelList.Add(
            new AchievementPrizeGiftModel(item, 0));
      });
      // Note: Temporarily it doesn't check whether the prize
      //       has been conplete or not.
      //       In that case The user can receive the prize after passing a day.
      var achievementPrizesModel =
          new AchievementPrizesModel(achievementPrizeGiftModelList, achievementKey);

      var giftBundleListModel = new GiftBundleListModel();
      giftBundleListModel.Add(achievementPrizesModel);
      giftBundleListModel.Give();
    }

    public void OnClickReportButton()
    {
      // The same key is passed to Unguard in the dialog's callback; the two strings must match, or
      // the guard stays in place.
      TouchGuardManager.Guard("OtherTopView.InquiryDialog");

      TeldaRel.Singleton<WebViewManager>.Instance.OpenInquiryDialog((WebViewDialog webView) =>
      {
        TouchGuardManager.Unguard("OtherTopView.InquiryDialog");
      });
    }
  }
}
