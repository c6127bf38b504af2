/*
 * Controls the trophy list header: four count labels by evaluation, a title that follows the
 * list's view, a sort-order button, and the header's in and out clips. Initialize hooks
 * OnListModeChanging and OnListModeChanged to the list's mode events. As a result, the title fades
 * out when a switch begins and fades back in with the new title when it ends, and the sort button
 * shows only in the categorized view. UpdateTotalLabel recounts owned trophies whenever the caller
 * passes the inventory list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Events;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Trophy.UI;

namespace Landetix.GameComponent.Trophy.Controller
{
  /// <summary>
  /// トロフィーリスト : ヘッダー部分 : コントローラ
  /// </summary>
  public class TrophyListHeaderController : GameBehaviour
  {
    #region Private Class Fields

#pragma warning disable 0169, 0414, 0649

    /// <summary>
    /// トロフィーリスト並び替えボタン
    /// </summary>
    [SerializeField]
    private TrophyListChangeSortOrderButtonController changeSortOrderButtonController;

    /// <summary>
    /// タイトルコンテナ
    /// </summary>
    [SerializeField]
    private GameObject titleContainer;

    /// <summary>
    /// トロフィーリストのタイトルラベル（月別表示）
    /// </summary>
    [SerializeField]
    private UILabel groupedByMonthModeTitleLabel;

    /// <summary>
    /// トロフィーリストのタイトルラベル（種別表示）
    /// </summary>
    [SerializeField]
    private UILabel categorizedModeTitleLabel;

    /// <summary>
    /// ★３ラベル
    /// </summary>
    [SerializeField]
    private UILabel totalLabel1;

    /// <summary>
    /// ★２ラベル
    /// </summary>
    [SerializeField]
    private UILabel totalLabel2;

    /// <summary>
    /// ★１ラベル
    /// </summary>
    [SerializeField]
    private UILabel totalLabel3;

    /// <summary>
    /// ★０ラベル
    /// </summary>
    [SerializeField]
    private UILabel totalLabel4;

    /// <summary>
    /// ヘッダーアニメーション
    /// </summary>
    [SerializeField]
    private Animation headerAnimation;

#pragma warning restore 0169, 0414, 0649
    #endregion

    #region Public Methods

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Initialize(TrophyUIList trophyUIList)
    {
      changeSortOrderButtonController.Initialize(trophyUIList);

      // All four counts start at 0. UpdateTotalLabel overwrites only the labels whose evaluation
      // it finds, so the rest keep this value.
      totalLabel1.text = "0";
      totalLabel2.text = "0";
      totalLabel3.text = "0";
      totalLabel4.text = "0";

      // From here on, every mode change of the list also drives this header's title and sort
      // button.
      trophyUIList.ModeChanging += OnListModeChanging;
      trophyUIList.ModeChanged += OnListModeChanged;

      // Matches the title to the list's starting mode; at most one of the two labels is enabled.
      groupedByMonthModeTitleLabel.enabled = (trophyUIList.CurrentMode == TrophyUIList.Mode.GroupedByMonth);
      categorizedModeTitleLabel.enabled = (trophyUIList.CurrentMode == TrophyUIList.Mode.Categorized);
    }

    /// <summary>
    /// トータル表示を更新する
    /// </summary>
    /// <param name="inventoryItemTrophyList">トロフィーインベントリリスト</param>
    public void UpdateTotalLabel(List<IInventoryItemTrophy> inventoryItemTrophyList)
    {
      var countByEveluation = new Dictionary<int, int>();

      inventoryItemTrophyList.ForEach((inventoryItemTrophy) =>
      {
        var trophyItemData = inventoryItemTrophy.TrophyItemData;

        // A trophy is counted only if it is owned (Count above 0) and has an event scheme type
        // that is not RankMatch. For example, two owned evaluation-2 trophies plus one owned
        // RankMatch trophy give a count of 2 under key 2.
        if (inventoryItemTrophy.Count > 0 && trophyItemData.EventSchemeType != null && trophyItemData.EventSchemeType != EventSchemeType.RankMatch)
        {
          if (!countByEveluation.ContainsKey(trophyItemData.Evaluation))
          {
            countByEveluation.Add(trophyItemData.Evaluation, 0);
          }

          countByEveluation[trophyItemData.Evaluation]++;
        }
      });

      // Evaluations 1 to 4 go to totalLabel1 to totalLabel4 in that order; counts for any other
      // evaluation value are gathered but never shown.
      if (countByEveluation.ContainsKey(1))
      {
        totalLabel1.text = countByEveluation[1].ToString();
      }

      if (countByEveluation.ContainsKey(2))
      {
        totalLabel2.text = countByEveluation[2].ToString();
      }

      if (countByEveluation.ContainsKey(3))
      {
        totalLabel3.text = countByEveluation[3].ToString();
      }

      if (countByEveluation.ContainsKey(4))
      {
        totalLabel4.text = countByEveluation[4].ToString();
      }
    }

    /// <summary>
    /// 表示
    /// </summary>
    public void Show(Action callback = null)
    {
      StartCoroutine(ShowRoutine(callback));
    }

    /// <summary>
    /// 非表示
    /// </summary>
    public void Hide(Action callback = null)
    {
      StartCoroutine(HideRoutine(callback));
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// 表示
    /// </summary>
    /// <returns>コルーチン用Enumerator</returns>
    private IEnumerator ShowRoutine(Action callback)
    {
      var clipName = "TitleIN";
      headerAnimation.Play(clipName);

      // Waits for TitleIN to end, or stops at once if the Animation is disabled, then runs the
      // optional callback.
      while (headerAnimation.enabled && headerAnimation.IsPlaying(clipName))
      {
        yield return null;
      }

      if (callback != null)
      {
        callback();
      }

      yield break;
    }

    /// <summary>
    /// 非表示
    /// </summary>
    /// <returns>コルーチン用Enumerator</returns>
    private IEnumerator HideRoutine(Action callback)
    {
      var clipName = "TitleOUT";
      headerAnimation.Play(clipName);

      // Same wait as ShowRoutine, for the TitleOUT clip.
      while (headerAnimation.enabled && headerAnimation.IsPlaying(clipName))
      {
        yield return null;
      }

      if (callback != null)
      {
        callback();
      }

      yield break;
    }

    /// <summary>
    /// トロフィーリストの表示モードが、変更される時
    /// </summary>
    /// <param name="mode">変更後の表示モード</param>
    public void OnListModeChanging(TrophyUIList.Mode mode)
    {
      // The sort button is hidden as soon as the list heads to any mode other than Categorized.
      // The title then fades linearly to alpha 0 over 0.2 seconds.
      if (mode != TrophyUIList.Mode.Categorized)
      {
        changeSortOrderButtonController.Hide();
      }

      var tween = TweenAlpha.Begin(titleContainer, 0.2f, 0.0f);
      tween.method = UITweener.Method.Linear;
    }

    /// <summary>
    /// トロフィーリストの表示モードが、変更された時
    /// </summary>
    /// <param name="mode">変更後の表示モード</param>
    public void OnListModeChanged(TrophyUIList.Mode mode)
    {
      // The sort button comes back only for Categorized. The title labels are switched while the
      // container is faded out, and then it fades back to alpha 1 over 0.2 seconds.
      if (mode == TrophyUIList.Mode.Categorized)
      {
        changeSortOrderButtonController.Show();
      }

      groupedByMonthModeTitleLabel.enabled = (mode == TrophyUIList.Mode.GroupedByMonth);
      categorizedModeTitleLabel.enabled = (mode == TrophyUIList.Mode.Categorized);

      var tween = TweenAlpha.Begin(titleContainer, 0.2f, 1.0f);
      tween.method = UITweener.Method.Linear;
    }

    #endregion
  }
}
