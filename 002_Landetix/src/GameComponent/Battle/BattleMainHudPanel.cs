/*
 * A battle HUD panel that adds the concrete widgets: the player grid, the enemy grid, loot, the
 * third-enemy progress, the match graph, the attack share, the helper icon and replay controls. It
 * sets them up after the base Initialize, using data from BattleGameInfo. Both grids are
 * registered with the base class's status dispatcher. Battle type decides whether loot or the
 * third-enemy progress stays active. Each override forwards to its widget when the widget is
 * present, and some run the callback at once otherwise.
 */
using System;
using UnityEngine;
using Landetix;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
  public class BattleMainHudPanel : BattleHUDPanelBase
  {
    [SerializeField]
    private BattleCharaSelector charaSelector;
    [SerializeField]
    private BattleCharaPvpGrid enemyCharaGrid;
    [SerializeField]
    private BattleLoot loot;
    [SerializeField]
    private BattleProgressNpc3 progressNpc3;
    [SerializeField]
    private BattleUIAttributeMatchGraph matchGraph;
    [SerializeField]
    private BattlUIAttackRate attackRate;
    [SerializeField]
    private BattleHelperIcon helperIcon;
    [SerializeField]
    private PvpBattleSkipButton skipButton;
    [SerializeField]
    private PvpBattlePlayMode playMode;
    
    [SerializeField]
    private GameObject replayFilter; // リプレイのタップを受け付けないように前に挟むオブジェクト
    
    public override void Initialize()
    {
      // Base setup runs first, so the panel and its dispatcher exist before the grids register
      // with it.
      base.Initialize();
      InitializeWidgets();
    }
    
    private void InitializeWidgets()
    {
      // キャラセレクタ
      if (charaSelector != null)
      {
        // Side A is the player's unit, shown in the character selector.
        var playerUnit = BattleGameInfo.Instance.battle.GetUnitIF(Side.A);
        charaSelector.Initialize(playerUnit);
        // Registering the selector makes its statuses part of the dispatcher's list, which
        // BattleHUD searches by character id.
        CharaStatusCommandDispather.AddGrid(charaSelector);
      }

      // 敵キャラグリッド
      if (enemyCharaGrid != null)
      {
        var enemyUnit = BattleGameInfo.Instance.battle.GetUnitIF(Side.B);

        enemyCharaGrid.Initialize(enemyUnit);
        enemyCharaGrid.gameObject.SetActive(true);
        // The enemy grid is set to keep its characters when a turn ends.
        enemyCharaGrid.DisableUnstageAllAtTurnEnd = true;
        CharaStatusCommandDispather.AddGrid(enemyCharaGrid);
      }

      // 戦利品
      if (BattleGameInfo.Instance.battle.currentBattleType == BattleType.NPCEvent)
      {
        // In NPCEvent battles loot is hidden and the third-enemy progress is used; other battle
        // types do the opposite. The activeSelf checks in ShowDropCountUp and ProgressNpc3 rely on
        // this choice.
        if (loot != null)
        {
          loot.gameObject.SetActive(false);
        }
        if (progressNpc3 != null)
        {
          progressNpc3.Initialize();
        }
      }
      else
      {
        if (loot != null)
        {
          loot.Initialize();
        }
        if (progressNpc3 != null)
        {
          progressNpc3.gameObject.SetActive(false);
        }
      }

      // 攻撃シェアUI
      if (attackRate != null)
      {
        attackRate.Initialize();
      }

      // ヘルパーアイコン
      if (helperIcon != null)
      {
        var helper = BattleGameInfo.Instance.battle.HelperCharacterData;
        if(helper == null)
        {
          // With no helper, the icon is destroyed. Once it is gone, the null checks in the helper
          // overrides skip it.
          Destroy(helperIcon.gameObject);
        }else
        {
          helperIcon.Initialize(helper.CharacterID);
        }
      }
      
      // リプレイ初期化
      if(BattleGameInfo.Instance.initParam.IsReplay)
      {
        // In a replay, playback controls open, the filter object covers the screen to take taps,
        // and touch is turned off on both grids.
        playMode.Initialize();
        playMode.Open();
        skipButton.Initialize();
        skipButton.Open();
        replayFilter.SetActive(true);
        charaSelector.ForceDisableTouchInput(true); // バトル中でも自陣側はタップ不可
        enemyCharaGrid.ForceDisableTouchInput(true); // 敵側もタップ不可
      }
      else
      {
        // Outside a replay, the replay controls and filter are turned off and both grids accept
        // touch.
        playMode.gameObject.SetActive(false);
        skipButton.gameObject.SetActive(false);
        replayFilter.SetActive(false);
        charaSelector.ForceDisableTouchInput(false); // 自陣側はタップ可
        enemyCharaGrid.ForceDisableTouchInput(false); // 敵側もタップ可
      }
    }
    
    public override void ReInitializeCharaStatusInfo(IBattleUnit unit, Action onFinish)
    {
      BattleCharaGrid grid = null;
      Side side = unit.GetSide();

      // Side A rebuilds the player selector and side B the enemy grid. Any other side logs an
      // error, and onFinish is then not called.
      if (side == Side.A)
      {
        grid = charaSelector;
      }
      else if (side == Side.B)
      {
        grid = enemyCharaGrid;
      }
      else
      {
        Debug.LogError(string.Format("unhandled Side [{0}]", side.GetIndex()));
      }

      if (grid != null)
      {
        grid.ReInitialize(unit);
        // onFinish is handed to ReOpen, so it runs when the grid's reopen finishes.
        grid.ReOpen(onFinish);
      }
    }
    
    /// <summary>
    /// 戦利品Count表示
    /// </summary>
    public override void ShowDropCountUp(int dropCount, int maxDropCount, Action finishCallback)
    {
      // When loot is missing or inactive, the callback runs at once so the result sequence
      // continues.
      if (loot != null && loot.gameObject.activeSelf)
      {
        loot.ShowCountUp(dropCount, maxDropCount, finishCallback);
      }
      else if (finishCallback != null)
      {
        finishCallback();
      }
    }

    /// <summary>
    /// 戦利品Count表示中かどうか
    /// </summary>
    public override bool IsShowingDropCountUp()
    {
      // Inactive loot, as in NPCEvent battles, counts as not counting up.
      if (loot != null && loot.gameObject.activeSelf)
      {
        return loot.IsShowingCountUp;
      }
      return false;
    }
    
    /// <summary>
    /// 敵3体目出現アニメーション
    /// </summary>
    /// <param name="finishCallback">終了時callback</param>
    public override void ProgressNpc3(Action finishCallback)
    {
      // Plays the third-enemy progress only when that widget was left active, which happens in
      // NPCEvent battles; otherwise the callback finishes at once.
      if (progressNpc3 != null && progressNpc3.gameObject.activeSelf)
      {
        progressNpc3.Progress(finishCallback);
      }
      else if (finishCallback != null)
      {
        finishCallback();
      }
    }
    
    /// <summary>
    /// 両軍の武将のレーダーグラフ概念図を表示するメソッド
    /// </summary>
    public override void ShowMatchGraph(float duration = DefaultTweenDuration)
    {
      if (matchGraph != null)
      {
        matchGraph.Show(duration);
      }
    }

    /// <summary>
    /// 両軍の武将のレーダーグラフ概念図を隠すメソッド
    /// </summary>
    /// <param name="duration">Duration.</param>
    public override void HideMatchGraph(float duration = DefaultTweenDuration)
    {
      if (matchGraph != null)
      {
        matchGraph.Hide(duration);
      }
    }
    
    /// <summary>
    /// 攻撃シェアを表示する
    /// </summary>
    public override void ShowAttackRate()
    {
      if (attackRate != null)
      {
        attackRate.Show();
      }
    }
    
    /// <summary>
    /// 攻撃シェアを隠す
    /// </summary>
    public override void HideAttackRate(float duration = DefaultTweenDuration)
    {
      if (attackRate != null)
      {
        attackRate.Hide(duration);
      }
    }
    
    /// <summary>
    /// 攻撃シェア表示可能判定
    /// </summary>
    public override bool CanShowAttackRate()
    {
      bool ret = false;
      // True only when the widget exists and reports CanShow.
      if (attackRate != null && attackRate.CanShow)
      {
        ret = true;
      }
      return ret;
    }
    
    /// <summary>
    /// ヘルパーアイコンを表示する
    /// </summary>
    public override void ShowHelperIcon()
    {
      if (helperIcon != null)
      {
        // The helper icon uses the default tween duration both to show and to hide.
        helperIcon.Show(DefaultTweenDuration);
      }
    }
    
    /// <summary>
    /// ヘルパーアイコンを隠す
    /// </summary>
    public override void HideHelperIcon()
    {
      if (helperIcon != null)
      {
        helperIcon.Hide(DefaultTweenDuration);
      }
    }
    
    /// <summary>
    /// ヘルパー加入アニメーション再生
    /// </summary>
    public override void PlayHelperIconJoinAnimation(Action onFinish)
    {
      if (helperIcon != null)
      {
        helperIcon.PlayJoinAnimation(onFinish);
      }
    }
    
    /// <summary>
    /// ヘルパー撤退アニメーション再生
    /// </summary>
    public override void PlayHelperIconRecoveryAnimation(Action onFinish)
    {
      if (helperIcon != null)
      {
        helperIcon.PlayRevertAnimation(onFinish);
      }
    }
  }
}
