/*
 * Acts as a scene singleton that picks one of two HUD panels in Init, depending on whether the
 * battle is against another player, and forwards most HUD requests to that panel. It also runs a
 * small particle state machine. Hide, Show and the character detail window ask for Suspend or
 * Normal, with an optional delay that LateUpdate counts down before the panel's status dispatcher
 * suspends or resumes particles. BattleHUDPanelBase fades the panel through lazily cached NGUI
 * TweenAlpha and TweenScale components on panelFix's object. It remembers which way the last tween
 * went, so a reversal restarts the tween factor. It also spawns damage and recover numbers from a
 * prefab, and its virtual widget hooks either do nothing or complete their callbacks at once until
 * a subclass overrides them. Init has to run before the forwarding members, because most of them
 * read currentHudPanel directly.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix;
using Landetix;
using Landetix.Model.Battle;

//HUD(戦闘中のUI全般)関連のUI管理
namespace Landetix.GameComponent.Battle
{
  /// <summary>
  /// HUD(戦闘中のUI全般)関連のUI管理
  /// </summary>
  public class BattleHUD : BattleSceneSingletonBase<BattleHUD>
  {
    //Panel-UIをまとめて持つ
    [SerializeField]
    private UIRoot uiRoot;		
    /// <summary>
    /// Panel used for every battle type where IsAnotherPlayerBattleType is false.
    /// </summary>
    [SerializeField]
    private BattleHUDPanelBase defaultHudPanel;		
    /// <summary>
    /// Panel used when IsAnotherPlayerBattleType is true; only the chosen panel gets Initialize
    /// called.
    /// </summary>
    [SerializeField]
    private BattleHUDPanelBase pvpHudPanel;
    
    //カレントパネル
    private BattleHUDPanelBase currentHudPanel;
    //シーン上のUIRootがタッチする画面全体サイズ
   	public float Width {get{return currentHudPanel.Width;}}
   	 /// <summary>
   	 /// Width above and Height both read the current panel's panelFix, so both need Init to have
   	 /// chosen a panel first.
   	 /// </summary>
   	 public float Height {get{return currentHudPanel.Height;}}
    
    [SerializeField]
    private BattleScreenTapDetection screenTapDetection;		

    /// <summary>
    /// 現在のHUDパネル
    /// </summary>
    public BattleHUDPanelBase MainHudPanel
    {
      get
      {
        // The error is only logged; null is still returned to the caller.
        if (currentHudPanel == null)
        {
          Debug.LogError(string.Format("currentHudPanel is null"));
        }
        return currentHudPanel;
      }
    }

    /// <summary>
    /// バトルで使用する, キャラステータス変更の命令を発行するディスパッチャ
    /// </summary>
    public BattleCharaStatusCommandDispatcher CharaStatus
    {
      get
      {
        // Before Init, a fresh dispatcher is made on every call so callers never get null. Nothing
        // done to it is kept, so particle commands sent this early have no lasting effect.
        if (currentHudPanel == null)
        {
          return new BattleCharaStatusCommandDispatcher();
        }
        return currentHudPanel.CharaStatusCommandDispather;
      }
    }

    protected override void Initialize()
    {
      base.Initialize();
    }

    /// <summary>
    /// Chooses and initializes exactly one panel, then clears the particle state machine to Normal
    /// with nothing pending.
    /// </summary>
    public void Init()
    {
      // Done first so that touch handling is single-touch before any panel widgets are set up.
      DisableMultiTouch();
      
      //バトルタイプ別にパネルを初期化する
      if (BattleGameInfo.Instance.battle.IsAnotherPlayerBattleType)
      {
        pvpHudPanel.Initialize();
        currentHudPanel = pvpHudPanel;
      }
      else
      {
        defaultHudPanel.Initialize();
        currentHudPanel = defaultHudPanel;
      }
      
      // Resetting current, next and the remaining time together means a pending Suspend from an
      // earlier battle cannot fire after Init.
      currentParticleState = ParticleState.Normal;
      nextParticleState = ParticleState.Normal;
      particleStateShiftTimeRest = 0f;
    }

    /// <summary>
    /// Looks for a UICamera anywhere under uiRoot; if uiRoot or the camera is missing, multi-touch
    /// is left as it was.
    /// </summary>
    private void DisableMultiTouch()
    {
      if (uiRoot != null)
      {
        UICamera uiCamera = uiRoot.GetComponentInChildren<UICamera>();
        if (uiCamera != null)
        {
          uiCamera.allowMultiTouch = false;
        }
      }
    }

    /// <summary>
    /// Normal means HUD particles play, and Suspend means they are paused through the dispatcher.
    /// </summary>
    private enum ParticleState
    {
      Normal,
      Suspend,
    }
    private ParticleState currentParticleState;  //現在のパーティクルステート
    private ParticleState nextParticleState;  //次のパーティクルステート
    /// <summary>
    /// Seconds still to wait before nextParticleState is applied. It is counted down only while
    /// next differs from current.
    /// </summary>
    private float particleStateShiftTimeRest;  //振る舞いを変えるまでの残り時間

    /// <summary>
    /// Records the target and delay; a later call overwrites any pending one. With delay 0 or less
    /// the change happens now. Otherwise LateUpdate applies it, for example Hide(0.2f, 0.5f)
    /// suspends particles once about 0.5 s of deltaTime has built up.
    /// </summary>
    private void SetParticleState(ParticleState particleState, float delay)
    {
      nextParticleState = particleState;
      particleStateShiftTimeRest = delay;
      
      // 0秒の場合は即座に切り替え
      if (delay <= 0)
      {
        ChangeParticleState(particleState);
      }
    }

    private void ChangeParticleState(ParticleState particleState)
    {
      // Commands go out only on a real change, so asking twice for Suspend pauses the particles
      // once. Asking for the current state also cancels a pending change, because next then equals
      // current and UpdateParticleStateChange stops counting.
      if (currentParticleState != particleState)
      {
        switch (particleState)
        {
          case ParticleState.Normal:
            CharaStatus.ResumeParticles();
            break;
          case ParticleState.Suspend:
            CharaStatus.SuspendParticles();
            break;
        }
        
        currentParticleState = particleState;
      }
    }

    private void UpdateParticleStateChange()
    {
      if (currentParticleState != nextParticleState)
      {
        // Uses scaled Time.deltaTime, so a timeScale of 0 holds the pending change until time runs
        // again.
        particleStateShiftTimeRest -= Time.deltaTime;
        if (particleStateShiftTimeRest <= 0)
        {
          ChangeParticleState(nextParticleState);
        }
      }
    }

    /// <summary>
    /// Builds a bare GameObject carrying a BattleUIParticlePlayer under uiRoot. It returns null
    /// when uiRoot is not set.
    /// </summary>
    public BattleUIParticlePlayer CreateParticlePlayer(string name)
    {
      if (uiRoot != null)
      {
        GameObject go = new GameObject();
        if (go != null)
        {
          go.name = name;
          BattleUIParticlePlayer particlePlayer = go.AddComponent<BattleUIParticlePlayer>();
          if (particlePlayer != null)
          {
            // Assigning transform.parent keeps the world pose, so the local position, rotation and
            // scale are reset afterwards to sit exactly on uiRoot.
            go.transform.parent = uiRoot.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            return particlePlayer;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Runs after every Update in the frame, so a Hide or Show called during Update is counted down
    /// from the same frame.
    /// </summary>
    void LateUpdate()
    {
      UpdateParticleStateChange();
    }
    
    /// <summary>
    /// AutoModeUIを取得する.
    /// </summary>
    public BattleAutoModeUI GetAutoModeUI()
    {
      // Used by OpenSimpleCharaDetailWindow to check and toggle auto mode. It needs Init to have
      // set currentHudPanel.
      return currentHudPanel.AutoModeUI;
    }

    /// <summary>
    /// 画面のタップを検出するコンポーネントを返します.
    /// </summary>
    public BattleScreenTapDetection ScreenTapDetection
    {
      get { return screenTapDetection; }
    }

    /// <summary>
    /// キャラクターステータスを一括で取得する。
    /// </summary>
    /// <returns>BattleCharaStatusBaseのリスト</returns>
    public List<BattleCharaStatusBase> GetAllStatusBase()
    {
      return currentHudPanel.GetAllStatusBase();
    }

    /// <summary>
    /// キャラクターステータスを取得する. キャラクターが見つからない場合はnull
    /// </summary>
    /// <param name="battleCharaId">キャラクターID</param>
    public BattleCharaStatusBase GetCharacterStatusBase(int battleCharaId)
    {
      // A linear search over the dispatcher's list. List.Find gives the first match, or null when
      // no status has that id.
      var statuses = currentHudPanel.GetAllStatusBase();
      var matched = statuses.Find(x => x.GetBattleChara().GetId() == battleCharaId);
      return matched;
    }

    /// <summary>
    /// 全体消し
    /// </summary>
    public void Hide(float duration = BattleHUDPanelBase.DefaultTweenDuration, float delay = 0f)
    {
      if (currentHudPanel != null)
      {
        // The panel fades over duration after delay. The same delay is passed on to the particle
        // switch below, so particles pause about when the fade starts.
        currentHudPanel.Hide(duration, delay);
      }
      // Runs even without a panel, so the particle state still follows Hide.
      SetParticleState(ParticleState.Suspend, delay);
    }

    /// <summary>
    /// 全体表示
    /// </summary>
    public void Show(float duration = BattleHUDPanelBase.DefaultTweenDuration, float delay = 0f)
    {
      if (currentHudPanel != null)
      {
        currentHudPanel.Show(duration, delay);
      }
      // Mirrors Hide: particles resume after the same delay the panel fade waits.
      SetParticleState(ParticleState.Normal, delay);
    }

    /// <summary>
    /// 戦利品Count表示
    /// </summary>
    public void ShowDropCountUp(int dropCount, int maxDropCount, Action finishCallback)
    {
      currentHudPanel.ShowDropCountUp(dropCount, maxDropCount, finishCallback);
    }

    /// <summary>
    /// 戦利品Count表示中かどうか
    /// </summary>
    public bool IsShowingDropCountUp()
    {
      return currentHudPanel.IsShowingDropCountUp();
    }

    /// <summary>
    /// ユニットダメージ UI表示
    /// </summary>
    /// <param name="victim">ダメージを受けた部隊</param>
    /// <param name="damage">ダメージ値</param>
    /// <param name="damageIndex">同じ部隊でのダメージ番号</param>
    /// <param name="isCameraFight">カメラ操作中かどうか</param>
    /// <param name="weakness">属性相性</param>
    public void ShowUnitDamageUI(BattleSquad victim, int damage, int damageIndex,
      bool isCameraFight, PawnAttributeMatchType weakness = PawnAttributeMatchType.Even)
    {
      float scale;
      // Damage and recover numbers share one placement, so both appear at the same point over a
      // squad.
      Vector3 position = CalcDamageNumberPosition(victim, damageIndex, isCameraFight, out scale);
      if (currentHudPanel != null)
      {
        currentHudPanel.ShowUnitDamageUI(position, damage, weakness, scale);
      }
    }
    
    /// <summary>
    /// ユニットHPリカバー UI表示
    /// </summary>
    /// <param name="victim">回復した部隊</param>
    /// <param name="recoverPoint">リカバー値</param>
    /// <param name="recoverIndex">同じ部隊でのリカバー番号</param>
    /// <param name="isCameraFight">カメラ操作中かどうか</param>
    public void ShowUnitRecoverUI(BattleSquad victim, int recoverPoint, int recoverIndex, bool isCameraFight)
    {
      float scale;
      Vector3 position = CalcDamageNumberPosition(victim, recoverIndex, isCameraFight, out scale);
      if (currentHudPanel != null)
      {
        currentHudPanel.ShowUnitRecoverUI(position, recoverPoint, scale);
      }
    }

    private Vector3 CalcDamageNumberPosition(BattleSquad victim, int damageIndex,
      bool isCameraFight, out float scale)
    {
      // The number starts at the squad's general spawn point. The offset depends on whether the
      // camera is in a fight view, and friendly squads get 1.15 times larger text.
      Vector3 position = victim.SpawnPointForGeneral.transform.position;
      position += isCameraFight ? victim.HudPositionOffsetOnBattle : victim.HudPositionOffsetOnDeploy;
      scale = victim.IsFriend ? 1.15f : 1f;
      return position;
    }

    /// <summary>
    /// 特性ログ表示＆演出
    /// </summary>
    /// <param name="logParameter">特性ログパラメータ</param>
    public void ShowTraitLogAndEffect(TraitLogParameter logParameter)
    {
      // Without the invoking character there is neither a side for the log nor an id for the
      // effect, so nothing is shown.
      if (logParameter == null || logParameter.invokeChara == null) return;

      foreach (var traitParam in logParameter.traitParams)
      {
        // Entries with an empty message add no log line, but they still count when picking the
        // last entry below.
        if (!string.IsNullOrEmpty(traitParam.message))
        {
          MainHudPanel.LogWindow.ShowText(traitParam.message, logParameter.invokeChara.GetSide());
        }
      }

      //最後に発動した特性IDの演出処理を呼び出し
      if (logParameter.traitParams.Count > 0)
      {
        // Only the last trait in the list plays an invoke effect. For three traits, the entry at
        // index 2 supplies diretionId.
        TraitLogParameter.OneTraitParam oneTraitParam = logParameter.traitParams[logParameter.traitParams.Count - 1];
        ShowTraitInvokeEffect(logParameter.invokeChara.GetId(), oneTraitParam.diretionId);
      }
    }
    
    /// <summary>
    /// 特性発動演出を開始する.
    /// </summary>
    /// <param name="battleCharaId"> 発動元キャラクターID</param>
    /// <param name="directionId"> 演出ID</param>
    private void ShowTraitInvokeEffect(int battleCharaId, int directionId)
    {
      // Finds the character's status by id; a missing status is logged rather than thrown.
      BattleCharaStatusBase status = GetCharacterStatusBase(battleCharaId);
      if (status != null)
      {
        status.ShowTraitInvokeEffect(directionId);
      }
      else 
      {
        Debug.LogError(string.Format("failed to Get BattleCharaStatusBase of battleCharaId [{0}]", battleCharaId));
      }
    }

    /// <summary>
    /// 両軍の武将のレーダーグラフ概念図を表示するメソッド
    /// </summary>
    public void ShowMatchGraph(float duration = BattleHUDPanelBase.DefaultTweenDuration)
    {
      currentHudPanel.ShowMatchGraph(duration);
    }

    /// <summary>
    /// 両軍の武将のレーダーグラフ概念図を隠すメソッド
    /// </summary>
    public void HideMatchGraph(float duration = BattleHUDPanelBase.DefaultTweenDuration)
    {
      currentHudPanel.HideMatchGraph(duration);
    }

    /// <summary>
    /// 攻撃シェアを表示する
    /// </summary>
    public void ShowAttackRate()
    {
      currentHudPanel.ShowAttackRate();
    }

    /// <summary>
    /// 攻撃シェアを隠す
    /// </summary>
    public void HideAttackRate(float duration = BattleHUDPanelBase.DefaultTweenDuration)
    {
      currentHudPanel.HideAttackRate(duration);
    }
    
    /// <summary>
    /// 攻撃シェア表示可能判定
    /// </summary>
    public bool CanShowAttackRate()
    {
      return currentHudPanel.CanShowAttackRate();
    }
    
    /// <summary>
    /// ヘルパーアイコンを表示する
    /// </summary>
    public void ShowHelperIcon()
    {
      currentHudPanel.ShowHelperIcon();
    }
    
    /// <summary>
    /// ヘルパーアイコンを隠す
    /// </summary>
    public void HideHelperIcon()
    {
      currentHudPanel.HideHelperIcon();
    }
    
    /// <summary>
    /// ヘルパー加入アニメーション再生
    /// </summary>
    public void PlayHelperIconJoinAnimation(Action onFinish)
    {
      currentHudPanel.PlayHelperIconJoinAnimation(onFinish);
    }
    
    /// <summary>
    /// ヘルパー撤退アニメーション再生
    /// </summary>
    public void PlayHelperIconRecoveryAnimation(Action onFinish)
    {
      currentHudPanel.PlayHelperIconRecoveryAnimation(onFinish);
    }
    
    /// <summary>
    /// 武将簡易ステータス画面の表示
    /// </summary>
    /// <param name="chara">武将本体</param>
    public void OpenSimpleCharaDetailWindow(IBattleChara chara)
    {
      // While auto mode UI is enabled, or before the first battle tutorial is cleared, the call
      // returns early. Particles and the auto mode UI are then left untouched.
      if(GetAutoModeUI().IsEnabled) return;
      if(!Tutorial.TutorialDirector.Instance.IsCleared(Tutorial.TutorialID.FirstBattle)) return; // チュートリアル未クリアなら終了
      currentHudPanel.OpenSimpleCharaDetailWindow(chara);
      // Particles pause at once, with no delay, while the detail window is up.
      SetParticleState(ParticleState.Suspend, 0f);
      
      // オートモードUIを隠す
      GetAutoModeUI().HideAutoModeUI(false);
    }
    
    /// <summary>
    /// 武将簡易ステータス画面の非表示
    /// </summary>
    public void CloseSimpleCharaDetailWindow()
    {
      currentHudPanel.CloseSimpleCharaDetailWindow();
      // Reverses the open step: particles resume at once and the auto mode UI is shown again.
      SetParticleState(ParticleState.Normal, 0f);
     
      // オートモードを再表示
      GetAutoModeUI().ShowAutoModeUI(false, false);
    }
    
    /// <summary>
    /// 武将簡易ステータス画面が表示中かどうか
    /// </summary>
    public bool IsSimpleCharaDetailWindowOpen
    {
      get
      {
        return currentHudPanel.IsSimpleCharaDetailWindowOpen;
      }
    }
    
    /// <summary>
    /// 武将簡易ステータス画面に表示しているキャラクターのID
    /// </summary>
    public int CurrentSimpleCharaDetailBattleCharaId
    {
      get
      {
        return currentHudPanel.CurrentSimpleCharaDetailBattleCharaID;
      }
    }
  }
}

namespace Landetix.GameComponent.Battle
{
  /// <summary>
  /// NGUI needs a UIPanel on this object for its widgets to be drawn.
  /// </summary>
  [RequireComponent(typeof(UIPanel))]
  public class BattleHUDPanelBase : GameBehaviour
  {
    /// <summary>
    /// ウインドウのTween方向を表します。
    /// </summary>
    private enum TweenDirection
    {
      /// <summary>
      /// 開く方向
      /// </summary>
      Open,
      /// <summary>
      /// 閉じる方向
      /// </summary>
      Close,
    }

    /// <summary>
    /// Stored while no character is shown in the simple detail window; character ids are compared
    /// against it.
    /// </summary>
    private const int InvalidSimpleCharaDetailCharaID = -1;

    ///クローズの大きさ
    private static readonly Vector3 closeScale = new Vector3(0.95f, 0.95f, 1f);

    /// <summary>
    /// Panelを調整するクラス
    /// </summary>
    [SerializeField]
    private BattleUIPanelFix panelFix;
    [SerializeField]
    private UIButton debugButton;
    [SerializeField]
    private BattleDamageNumber UnitDamageUIPrefab;
    [SerializeField]
    private BattleAutoModeUI autoModeUI;

    [SerializeField]
    private BattleLogWindow logWindow;

    /// <summary>
    /// 武将簡易詳細のウィンドウ
    /// </summary>
    [SerializeField]
    protected BattleSimpleCharaDetailRoot simpleCharaDetail;

    /// <summary>
    /// サブパネルのAutoModeUI取得
    /// </summary>
    public BattleAutoModeUI AutoModeUI
    {
      get {return autoModeUI;}
    }

    /// <summary>
    /// サブパネルのLogWindow取得
    /// </summary>
    public BattleLogWindow LogWindow
    {
      get {return logWindow;}
    }

    /// <summary>
    /// 画面の幅/高さ
    /// </summary>
    public float Width
    {
      get { return panelFix.Width; }
    }
    public float Height
    {
      get { return panelFix.Height; }
    }

    /// <summary>
    /// Filled on first use from panelFix's GameObject, not this one, adding a TweenAlpha there if
    /// none exists.
    /// </summary>
    private TweenAlpha tweenAlphaCache;
    /// <summary>
    /// <see cref="tweenAlphaCache"/>
    /// をゲット
    /// </summary>
    private TweenAlpha tweenAlpha
    {
      get
      {
        // Unity's null check also treats a destroyed component as null, so a destroyed tweener is
        // fetched or added again.
        if (tweenAlphaCache == null)
        {
          TweenAlpha alpha = panelFix.gameObject.GetComponent<TweenAlpha>();
          if (alpha == null)
          {
            alpha = panelFix.gameObject.AddComponent<TweenAlpha>();
          }
          tweenAlphaCache = alpha;
        }
        return tweenAlphaCache;
      }
    }
    private TweenScale tweenScaleCache;
    /// <summary>
    /// <see cref="tweenScaleCache"/>
    /// をゲット
    /// </summary>
    private TweenScale tweenScale
    {
      get
      {
        if (tweenScaleCache == null)
        {
          TweenScale scale = panelFix.gameObject.GetComponent<TweenScale>();
          if (scale == null)
          {
            scale = panelFix.gameObject.AddComponent<TweenScale>();
          }
          tweenScaleCache = scale;
        }
        return tweenScaleCache;
      }
    }

    
    
    /// <summary>
    /// A new two-item list is built on each read. Reading it also triggers the lazy creation of
    /// both tweeners.
    /// </summary>
    private List<UITweener> tweeners
    {
      get
      {
        return new List<UITweener>()
        {
          tweenAlpha,
          tweenScale,
        };
      }
    }
    /// <summary>
    /// BattleHUDPanelが、UITweenの
    /// どっちに向かってるのかを表す、トグルスイッチ
    /// </summary>
    private TweenDirection tweenDirection;

    /// <summary>
    /// CharaStatus情報更新依頼, 情報リスナーを受け付けるDispatcher
    /// </summary>
    private BattleCharaStatusCommandDispatcher charaStatusCommnadDispatcher;

    /// <summary>
    /// キャラステータスに対しての命令を行うディスパッチャを返す. 
    /// </summary>
    public BattleCharaStatusCommandDispatcher CharaStatusCommandDispather
    {
      get
      {
        if (charaStatusCommnadDispatcher == null)
        {
          charaStatusCommnadDispatcher = new BattleCharaStatusCommandDispatcher();
        }
        return charaStatusCommnadDispatcher;
      }
    }

    /// <summary>
    /// キャラクターステータスを一括で取得する。
    /// </summary>
    /// <returns>BattleCharaStatusBaseのリスト</returns>
    public List<BattleCharaStatusBase> GetAllStatusBase()
    {
      return CharaStatusCommandDispather.GetAllStatusBase();
    }

	/// <summary>
	/// Set only at the very end of Initialize, after every widget has been set up.
	/// </summary>
	private bool isInitialized;
    public bool IsInitialized
    {
      get { return isInitialized; }
    }
    /// <summary>
    /// Like IsInitialized, but it logs an error when read before Initialize has finished.
    /// </summary>
    public bool ExpectedInitialized
    {
      get
      {
        if (!isInitialized)
        {
          Debug.LogError("BattleHUDPanelBase is not Initialized");
        }
        return isInitialized;
      }
    }
    
    /// <summary>
    /// Order matters here. Tweeners are configured, then alpha snaps to 1, then the direction is
    /// set to Open so the immediate CloseInternal can snap alpha to 0. The panel starts active but
    /// invisible, and scale is untouched because both calls are alpha only.
    /// </summary>
    public virtual void Initialize()
    {
      gameObject.SetActive(true);
      InitTweener();
      ResetTo(Vector3.one, 1f, true);
      tweenDirection = TweenDirection.Open;
      // CloseInternal then sets the direction to Close, so the next OpenInternal resets its factor.
      CloseInternal(0, 0, true);
      // autoModeUI is initialized without a null check, so it must be assigned on every panel;
      // logWindow and simpleCharaDetail are optional.
      autoModeUI.Initialize();
      if (logWindow != null)
      {
        logWindow.Initialize();
      }
      if (simpleCharaDetail != null)
      {
        // HUD版の戦闘中UI外タッチ時コールバック
        Action closeCallback = CloseSimpleCharaDetailWindow;
        
        // BattleHUDが存在すればそちらで閉じる
        if(BattleHUD.DoseExist)
        {
          closeCallback = BattleHUD.Instance.CloseSimpleCharaDetailWindow;
        }
        
        simpleCharaDetail.Initialize(closeCallback);
      }
      
      // Destroys the debug button's GameObject, so it never stays in a battle.
      InitDebugButton();
      isInitialized = true;
    }

    /// <summary>
    /// キャラステータス情報を再初期化する
    /// </summary>
    public virtual void ReInitializeCharaStatusInfo(IBattleUnit unit, Action onFinish)
    {
      // The base panel has no grids to rebuild, so it finishes at once; subclasses replace this.
      if (onFinish != null)
      {
        onFinish();
      }
    }

    private void InitDebugButton()
    {
      if (debugButton != null)
      {
        Destroy(debugButton.gameObject);
      }
    }

    /// <summary>
    /// <see cref="tweenAlphaCache"/>
    /// <see cref="tweenScaleCache"/>
    /// を初期化する
    /// </summary>
    private void InitTweener()
    {
      foreach (UITweener tweener in tweeners)
      {
        // Each tween plays once on scaled time and stays disabled until TweenTo switches it on.
        tweener.style = UITweener.Style.Once;
        tweener.ignoreTimeScale = false;
        tweener.enabled = false;
      }
    }

    /// <summary>
    /// ノー演出、一瞬で切り替え
    /// </summary>
    private void ResetTo(Vector3 scale, float alpha, bool isOnlyAlphaAnime)
    {
      // Disabling both tweeners first stops a running animation from overwriting the values set
      // here on its next frame.
      tweenAlpha.enabled = false;
      tweenScale.enabled = false;
      if (!isOnlyAlphaAnime)
      {
        // When only alpha is wanted, the current scale is kept as it is.
        transform.localScale = scale;
      }
      panelFix.Alpha = alpha;
    }

    /// <summary>
    /// <see cref="BattleHUDPanel::ResetTo"/>
    /// のTween版
    /// </summary>
    private void TweenTo(Vector3 scale, float alpha, float duration, float delay, bool isOnlyAlphaAnime, bool isRestTweenFactor)
    {
      foreach (UITweener tweener in tweeners)
      {
        tweener.duration = duration;
        tweener.delay = delay;
        // The factor goes back to 0 only when the caller asks, which the open and close paths do
        // on a change of direction. A repeat in the same direction keeps the factor the tween
        // already has.
        if (isRestTweenFactor)
        {
          tweener.tweenFactor = 0;
        }
        tweener.enabled = true;
      }
      // The start values come from the current state, so a reversal begins where the panel is. For
      // example, closing at alpha 0.6 and then opening tweens 0.6 to 1.
      tweenAlpha.from = panelFix.Alpha;
      tweenAlpha.to = alpha;
      tweenScale.from = transform.localScale;
      tweenScale.to = scale;
      if (isOnlyAlphaAnime)
      {
        // Both tweeners were enabled in the loop above, so alpha-only mode switches scale off
        // again here.
        tweenScale.enabled = false;
      }
    }

    /// <summary>
    /// The default for Open, Close, Show and Hide here and in BattleHUD, in seconds.
    /// </summary>
    public const float DefaultTweenDuration = 0.2f;

    /// <summary>
    /// Openの内部実装
    /// </summary>
    private void OpenInternal(float duration = 0.25f, float delay = 0, bool onlyAlphaAnime = false)
    {
      // Stopping by name cancels a deactivation coroutine that Close started by name. Without
      // this, opening during a close fade would be switched off when the fade ended.
      StopCoroutine("CloseToNoneActive");
      gameObject.SetActive(true);
      // A duration of zero or less snaps at once instead of tweening.
      if (duration <= 0)
      {
        ResetTo(Vector3.one, 1, onlyAlphaAnime);
      }
      else
      {
        // The factor is reset only when the last move was a close.
        TweenTo(Vector3.one, 1, duration, delay, onlyAlphaAnime,
          tweenDirection == TweenDirection.Close);
      }
      // The panel now heads Open. The next tween resets its factor only when it heads the other way.
      tweenDirection = TweenDirection.Open;
    }

    /// <summary>
    /// CloseのPrivate
    /// </summary>
    private void CloseInternal(float duration = 0.25f, float delay = 0f, 
      bool onlyAlphaAnime = false, bool setNonActive = false)
    {
      // Stops a pending deactivation so at most one waits at a time.
      StopCoroutine("CloseToNoneActive");
      if (duration <= 0)
      {
        ResetTo(closeScale, 0, onlyAlphaAnime);
        if (setNonActive)
        {
          gameObject.SetActive(false);
        }
      }
      else
      {
        // The factor is reset only when the last move was an open.
        TweenTo(closeScale, 0, duration, delay, onlyAlphaAnime,
          tweenDirection == TweenDirection.Open);
        if (setNonActive)
        {
          // Deactivation waits for the fade to end; see CloseToNoneActive.
          StartCoroutine("CloseToNoneActive");
        }
      }
      tweenDirection = TweenDirection.Close;
    }
    /// <summary>
    /// Polls once per frame until neither tweener is enabled, then deactivates the panel.
    /// </summary>
    private IEnumerator CloseToNoneActive()
    {
      while (IsOpeningOrClosing())
      {
        yield return null;
      }
      gameObject.SetActive(false);
    }


    public virtual bool IsOpeningOrClosing()
    {
      foreach (UITweener tweener in tweeners)
      {
        if (tweener.enabled)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// BattleHUDPanelBaseを開くメソッド
    /// </summary>
    public void Open(float duration = DefaultTweenDuration, float delay = 0f)
    {
      // All four public entry points pass alpha-only, so none of them animates scale. Open and
      // Close differ from Show and Hide in the hooks they call, and Close also deactivates the
      // panel.
      OpenInternal(duration, delay, true);
      OnOpen(duration <= 0);
    }
    /// <summary>
    /// BattleHUDPanelBaseを閉じるメソッド
    /// </summary>
    public void Close(float duration = DefaultTweenDuration, float delay = 0f)
    {
      // Deactivates at once when duration is 0 or less, otherwise after the fade.
      CloseInternal(duration, delay, true, true);
      OnClose(duration <= 0);
    }
    /// <summary>
    /// OpenのAlphaアニメーションだけ実行(Scaleしない)
    /// </summary>
    public void Show(float duration = DefaultTweenDuration, float delay = 0f)
    {
      OpenInternal(duration, delay, true);
      // The log window runs again while the HUD is visible.
      LogWindow.IsStop = false;
      OnShow(duration <= 0);
    }
    /// <summary>
    /// CloseのAlphaアニメーションだけ実行(Scaleしない)
    /// </summary>
    public void Hide(float duration = DefaultTweenDuration, float delay = 0f)
    {
      CloseInternal(duration, delay, true, false);
      // The log window is stopped while the HUD is hidden, even during the fade-out.
      logWindow.IsStop = true;
      OnHide(duration <= 0);
    }

    /// <summary>
    /// Openのnotify
    /// </summary>
    /// <param name="isImmeidate">if set to <c>true</c> [is immediate].</param>
    protected virtual void OnOpen(bool isImmeidate)
    {
      
    }
    /// <summary>
    /// Closeのnotify
    /// </summary>
    /// <param name="isImmeidate">if set to <c>true</c> [is immediate].</param>
    protected virtual void OnClose(bool isImmeidate)
    {
    }
    /// <summary>
    /// Show <see cref="BattleHUDPanelBase::Show"/>
    /// </summary>
    /// <param name="isImmeidate">if set to <c>true</c> [is immediate].</param>
    protected virtual void OnShow(bool isImmeidate)
    {
    }
    /// <summary>
    /// Hide <see cref="BattleHUDPanelBase::Hide"/>
    /// </summary>
    /// <param name="isImmeidate">if set to <c>true</c> [is immediate].</param>
    protected virtual void OnHide(bool isImmeidate)
    {
    }


    /// <summary>
    /// ダメージUI表示共通処理
    /// </summary>
    /// <param name="position">座標</param>
    /// <param name="damage">ダメージ値</param>
    public void ShowUnitDamageUI(Vector3 position, int damage, 
      PawnAttributeMatchType weakness = PawnAttributeMatchType.Even, float scale = 1f)
    {
      // Weak maps to the Weak color and Strong to the Strong color; Even and any other value show
      // the Equal color.
      BattleDamageNumber.DamageTextColorType type;
      if (weakness == PawnAttributeMatchType.Weak)
      {
        type = BattleDamageNumber.DamageTextColorType.Weak;
      }
      else if (weakness == PawnAttributeMatchType.Strong)
      {
        type = BattleDamageNumber.DamageTextColorType.Strong;
      }
      else
      {
        type = BattleDamageNumber.DamageTextColorType.Equal;
      }
      
      ShowDamageNumberInternal(type, position, (uint)damage, scale);
    }
    
    /// <summary>
    /// リカバーUI表示共通処理
    /// </summary>
    /// <param name="position">座標</param>
    /// <param name="recoverPoint">リカバー値</param>
    public void ShowUnitRecoverUI(Vector3 position, int recoverPoint, float scale = 1f)
    {
      // Recover uses the same pop-up path as damage, with its own color type.
      ShowDamageNumberInternal(BattleDamageNumber.DamageTextColorType.Recover, position, (uint)recoverPoint, scale);
    }
    
    /// <summary>
    /// ダメージ・リカバーUI表示
    /// </summary>
    /// <param name="position3D">座標</param>
    /// <param name="number">ダメージ値/リカバー値</param>
    private void ShowDamageNumberInternal(
      BattleDamageNumber.DamageTextColorType colorType, Vector3 position3D, uint number, float scale = 1f)
    {
      // Without a prefab, a warning is logged and no number is shown.
      if (UnitDamageUIPrefab == null)
      {
        Debug.LogWarning("Unit damage ui prefab is null.");
        return;
      }
      
      // NGUITools.AddChild instantiates the prefab as a child of this panel, so the number draws
      // in this panel's UI.
      GameObject damageInstance = NGUITools.AddChild(gameObject, 
        UnitDamageUIPrefab.gameObject);
      if (damageInstance == null)
      {
        Debug.LogWarning("failed to instantiate unit damage ui instance");
        return;
      }
      // The BattleDamageNumber component is searched for in the children, so it may sit below the
      // prefab root.
      BattleDamageNumber damageNumber = damageInstance.GetComponentInChildren<BattleDamageNumber>();
      damageNumber.Position3D = position3D;
      damageNumber.Damage = (int)number;
      damageNumber.Weakness = colorType;
      damageNumber.FontScale = scale;
      // The panel's size from panelFix is passed along, together with isReviseInScreen set to
      // true.
      damageNumber.TargetScreenWidth = Width;
      damageNumber.TargetScreenHeight = Height;
			damageNumber.isReviseInScreen = true;
    }

    /// <summary>
    /// 戦利品Count表示
    /// </summary>
    public virtual void ShowDropCountUp(int dropCount, int maxDropCount, Action finishCallback)
    {
      // Base panels have no loot widget, so the callback runs at once and the caller's sequence
      // still goes on.
      if (finishCallback != null)
      {
        finishCallback();
      }
    }

    /// <summary>
    /// 戦利品Count表示中かどうか
    /// </summary>
    public virtual bool IsShowingDropCountUp()
    {
      // No loot counter exists here, so callers waiting on it never wait.
      return false;
    }

    /// <summary>
    /// 敵3体目出現アニメーション
    /// </summary>
    /// <param name="finishCallback">終了時callback</param>
    public virtual void ProgressNpc3(Action finishCallback)
    {
      // Finishes at once, as on a panel without the third-enemy widget.
      if (finishCallback != null)
      {
        finishCallback();
      }
    }

    /// <summary>
    /// 両軍の武将のレーダーグラフ概念図を表示するメソッド
    /// </summary>
    public virtual void ShowMatchGraph(float duration = DefaultTweenDuration)
    {
      
    }

    /// <summary>
    /// 両軍の武将のレーダーグラフ概念図を隠すメソッド
    /// </summary>
    /// <param name="duration">Duration.</param>
    public virtual void HideMatchGraph(float duration = DefaultTweenDuration)
    {
    }
    
    /// <summary>
    /// 攻撃シェアを表示する
    /// </summary>
    public virtual void ShowAttackRate() {}
    
    /// <summary>
    /// 攻撃シェアを隠す
    /// </summary>
    public virtual void HideAttackRate(float duration = DefaultTweenDuration) {}
    
    /// <summary>
    /// 攻撃シェア表示可能判定
    /// </summary>
    public virtual bool CanShowAttackRate()
    {
      // Base panels never allow the attack share display.
      return false;
    }
    
    /// <summary>
    /// ヘルパーアイコンを表示する
    /// </summary>
    public virtual void ShowHelperIcon() {}
    
    /// <summary>
    /// ヘルパーアイコンを隠す
    /// </summary>
    public virtual void HideHelperIcon() {}
    
    /// <summary>
    /// ヘルパー加入アニメーション再生
    /// </summary>
    public virtual void PlayHelperIconJoinAnimation(Action onFinish)
    {
      // Completes at once, so a helper sequence still goes on for panels without a helper icon.
      if (onFinish != null)
      {
        onFinish();
      }
    }
    
    /// <summary>
    /// ヘルパー撤退アニメーション再生
    /// </summary>
    public virtual void PlayHelperIconRecoveryAnimation(Action onFinish)
    {
      if (onFinish != null)
      {
        onFinish();
      }
    }

    /// <summary>
    /// 現在武将簡易詳細に表示しているキャラクターのID
    /// </summary>
    private int currentSimpleCharaDetailCharaID = InvalidSimpleCharaDetailCharaID;
    
    /// <summary>
    /// 武将簡易ステータス画面の表示
    /// </summary>
    /// <param name="chara">武将本体</param>
    public virtual void OpenSimpleCharaDetailWindow(IBattleChara chara)
    {
      // Opening the character already shown does nothing; a different character replaces the
      // current one.
      if (chara == null || currentSimpleCharaDetailCharaID == chara.GetId()) return;
      currentSimpleCharaDetailCharaID = chara.GetId();
      simpleCharaDetail.Open(chara);
      // The dispatcher is told which character is shown, after the window opens.
      charaStatusCommnadDispatcher.OnOpenSimpleCharaDetail(chara);
    }
    
    /// <summary>
    /// 武将簡易ステータス画面の非表示
    /// </summary>
    public virtual void CloseSimpleCharaDetailWindow()
    {
      simpleCharaDetail.Close();
      // Clearing the id lets the same character be opened again later.
      currentSimpleCharaDetailCharaID = InvalidSimpleCharaDetailCharaID;
      charaStatusCommnadDispatcher.OnCloseSimpleCharaDetail();
    }
    
    /// <summary>
    /// 武将簡易ステータス画面が表示中かどうか
    /// </summary>
    public virtual bool IsSimpleCharaDetailWindowOpen
    {
      get
      {
        // Reports the window's own IsOpen, not whether an id is stored.
        return simpleCharaDetail.IsOpen;
      }
    }
    
    /// <summary>
    /// 武将簡易ステータス画面に表示しているキャラクターのID
    /// </summary>
    public virtual int CurrentSimpleCharaDetailBattleCharaID
    {
      get
      {
        return currentSimpleCharaDetailCharaID;
      }
    }
  }
}
