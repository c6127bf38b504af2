/*
 * Drives one character's battle status panel: it binds the panel's parts (HP gauge, portrait,
 * frame, attribute, type and status icons, particle players) to an IBattleChara and keeps them in
 * step with battle events such as damage, healing, targeting, turn changes and death. Initialize
 * must run first, because every other method reads the stored battleChara and the parts it sets
 * up. Colour changes all go through a single BlinkColorParams that a coroutine advances each
 * frame, so starting a new tint always stops the previous one. Death runs as a coroutine that
 * waits for the dead effect's callback before it raises DeadFinishCallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;

using Landetix.GameComponent.Common;
using System;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// Requires a UIWidget on the same GameObject; the parts below are assigned in the Inspector
    /// and are read without null checks, except frame, deadEffect and individualEffectPlayer.
    /// </summary>
    [RequireComponent( typeof( UIWidget ) )]
    public class BattleCharaStatusBase : GameBehaviour
    {
        /// <summary>
        /// Root that the shake component and the depth offsetter are looked up on, so Shake and
        /// DepthOffseter depend on what is attached here.
        /// </summary>
        [SerializeField]
        protected GameObject KillerRoot;

        [SerializeField]
        private BattleStatusPartsAttribute attributeIcon;

        [SerializeField]
        private BattleStatusPartsCharacterType characterType;

        [SerializeField]
        private BattleStatusPartsHpGauge hpGauge;

        [SerializeField]
        private BattleStatusPartsFrame frame;

        [SerializeField]
        private BattleStatusPartsChara charaImage;

        [SerializeField]
        private BattleStatusPartsAbnormalIcons abnormalIcons;

        [SerializeField]
        private BattleStatusPartsDeadCross deadEffect;

        [SerializeField]
        private BattleUIParticlePlayer poisonDamageEffect;

        [SerializeField]
        private BattleUIParticlePlayer killerEffect;

        [SerializeField]
        private BattleUIParticlePlayer individualEffectPlayer;

        /// <summary>
        /// Inspector table that ShowIndividualEffect searches by effect type and side to get a
        /// particle name.
        /// </summary>
        [SerializeField]
        private List<IndividualEffectData> individualEffectDatas = new List<IndividualEffectData>();

        /// <summary>
        /// Filled on first use of DepthOffseter; while it stays null, each access queries
        /// KillerRoot again.
        /// </summary>
        private BattleUIWidgetDepthOffseter depthOffseterCache;

        // 自身のインターフェイスのキャッシュ
        private IBattleChara battleChara;

        // パーティクルプレイヤ(の配列)のキャッシュ
        private List<BattleUIParticlePlayer> particlePlayersCache;

        // ステータスのウィジェット(の配列)のキャッシュ
        private List<BattleStatusFramePartsBase> wholeWidgetsCache;

        #region 色関係

        // カラー定数
        //
        private readonly static Color SelectableColorRGB = new Color(0.65f, 0.65f, 0.65f);  // 選択可能
        private readonly static Color ForcusColorRGB = new Color(0.7f, 0.7f, 0.65f);  // フォーカス中
        private readonly static Color UnforcusColorRGB = new Color(0.2f, 0.2f, 0.2f);  // フォーカス外れ
        private readonly static Color HelperJoinColorRGB = new Color(0.9f, 0.9f, 0.9f);  // 助太刀参加時

        private readonly static Color DeadColorRGB = new Color(0.15f, 0.15f, 0.15f);  // 死亡時
        private readonly static Color DamagedColorRGB = new Color( 0.6f, 0.15f, 0.15f);  // ダメージ受けたとき
        private readonly static Color CuredColorRGB = new Color( 0.55f, 0.82f, 0.55f);  // 回復したとき

        // ブリンク(点滅)参照
        //
        private IEnumerator currentBlinkJob;

        // 現在のパラメータのブリンクのキャッシュ
        //
        private BlinkColorParams currentBlinkParam;

        // 点滅のパラメータ
        //
        public class BlinkColorParams
        {
            // 現在の経過時間
            //
            public float currentTime = 0;

            // 何周したか
            //
            public int cycles = 0;

            // 移動先のキー(配列中)
            public string key = string.Empty;

            // キャラ画像のみの設定か
            //
            public bool isOnlyCharaImage = false;

            // 変化を一回きりにするか
            //
            public bool isOnce = false;

            // 開始カラー
            public Color fromRGB = BattleStatusFramePartsBase.defaultColor;

            // 変化先カラー
            public Color toRGB = BattleCharaStatusBase.ForcusColorRGB;

            // 色が変わるまでの時間
            public float intervalTime = 2.0f;

            // サイクルが終わったら呼ぶコールバック
            public System.Action OnCycleEnd = null;

            /// <summary>
            /// Copies every field into a new instance, so changes the caller makes to its own
            /// object later do not reach the running blink; Color fields are structs and are copied
            /// by value.
            /// </summary>
            public BlinkColorParams Clone()
            {
                // OnCycleEnd is copied along with the other fields, so a blink started through
                // SetBlinkColor keeps its end callback.
                var param = new BlinkColorParams
                {
                    key = this.key,
                    fromRGB = this.fromRGB,
                    toRGB = this.toRGB,
                    intervalTime = this.intervalTime,
                    currentTime = this.currentTime,
                    cycles = this.cycles,
                    isOnlyCharaImage = this.isOnlyCharaImage,
                    isOnce = this.isOnce,
                    OnCycleEnd = this.OnCycleEnd
                };
                return param;
            }

            /// <summary>
            /// 間隔付きで何サイクル動いたか計算
            /// </summary>
            private float GetIntervaledTimes( out int _cycles, float time, float intervalTime )
            {
                // Splits elapsed time into whole intervals plus a remainder, e.g. time 2.6 with
                // interval 1.25 gives _cycles 2 and returns 0.1; an interval of zero or less
                // returns 0 with no cycles counted.
                _cycles = 0;

                if ( 0 >= intervalTime ) return 0;

                _cycles = Mathf.FloorToInt( time / intervalTime );
                if ( 1 <= _cycles )
                {
                    time -= _cycles * intervalTime;
                }

                return time;
            }

            public void UpdateTime( float deltaTime )
            {
                // Time is accumulated and then wrapped, so currentTime stays in [0, intervalTime)
                // and the whole intervals it passed are added to cycles.
                currentTime += deltaTime;

                int _cycles = 0;
                currentTime = GetIntervaledTimes( out _cycles, currentTime, intervalTime );

                cycles += _cycles;
            }

            private float GetLerpFactor()
            {
                // nへと移直する時間"t"を[0.0~1.0]で定義
                var t = ( currentTime / intervalTime ) * ( Mathf.PI * 2.0f );   // 緩やかに変化させる

                // -Π/2<=θ<=0.5な,-1.0<=f(t)<=1.0な関数f(t)からログ地に戻る
                //-1.0を０とするために、sinの結果に1.0を足し、2.0で割る
                //及び、丸め誤差の関係で外り丸められないように最終的な値をClampしておく  
                t = Mathf.Clamp01( ( Mathf.Sin( t ) + 1.0f ) * 0.5f );
                // Because sin(0) is 0, the factor starts at 0.5 (halfway between fromRGB and
                // toRGB), reaches 1.0 (toRGB) a quarter of the way through an interval, returns to
                // 0.5 at the half, and drops to 0.0 (fromRGB) at three quarters.
                return t;
            }

            /// <summary>
            /// Returns the colour for the current point in the sine cycle; the caller applies it to
            /// the widgets with a zero tween time.
            /// </summary>
            public Color GetNowColor()
            {
                // 色の変位を求める
                var col = Color.Lerp( this.fromRGB, toRGB, GetLerpFactor() );
                return col;
            }

            public bool IsOnceEnded()
            {
                // Looping blinks never end on their own and run until UnsetBlinkColor stops them.
                if ( !this.isOnce ) return false;

                // 既に動いてた場合
                if ( 1 <= cycles ) return true;

                // 周期半分を過ぎたところから更新する
                if ( 0.5f > ( currentTime / intervalTime ) ) return false;

                // A one-shot blink therefore ends at half an interval, once the colour has swung
                // out to toRGB and come back to the midpoint; with intervalTime 0.8 that is after
                // 0.4 seconds.
                return true;
            }
        };

        /// <summary>
        /// Read-only view of the running blink, or null when none is running; SetUnforcusOnce reads
        /// its key.
        /// </summary>
        public BlinkColorParams CurrentBlinkParam
        {
            get { return currentBlinkParam; }
        }

        #endregion

        #region 死亡

        // 死亡演出中か
        private bool isDeadAnimation = false;

        /// <summary>
        /// Starts as a no-op delegate; the setter accepts null, and OnDeadFinish checks for null
        /// before invoking it.
        /// </summary>
        protected System.Action<BattleCharaStatusBase> deadFinishCallback = (a) => { };

        public System.Action<BattleCharaStatusBase> DeadFinishCallback
        {
            get 
            {
                return deadFinishCallback;
            }
            set
            {
                deadFinishCallback = value;
            }
        }

        public bool IsDeadAnimation
        {
            get { return isDeadAnimation; }
        }

        #endregion

        #region キラ用

        // 照準セットしてきたPawnのid # ==-1のときはロックされていない #
        private int targgetedBattleCharaID = -1;

        #endregion

        #region スキル選択中のパーティクル類

        /// <summary>
        /// When true, SetParticlesTransparent and RevertParticlesTransparent both do nothing, so
        /// the particles keep whatever alpha they had.
        /// </summary>
        private bool isLockPartcileTransparency = false;

        #endregion

        /// <summary>
        /// Passes through to the attribute icon, which ShowAttributeMatch sets and
        /// ClearAttributeMatch resets.
        /// </summary>
        public PawnAttributeMatchType CurrentMatchType
        {
            get { return this.attributeIcon.CurrentMatchType; }
        }

        /// <summary>
        /// HP currently shown on the gauge, which can differ from the model's HP while a gauge
        /// animation runs or after AddHp calls.
        /// </summary>
        public int DispNowHp
        {
            get
            {
                return this.hpGauge.DispNowHp;
            }
        }

        public float DispHpRate
        {
            get 
            {
                return this.hpGauge.GetHpRate();

            }
        }

        protected BattleStatusPartsFrame Frame
        {
            get
            {
                return this.frame;
            }
        }

        /// <summary>
        /// The offsetter is optional; Initialize resets its DepthOffset to 0 only when one is found
        /// on KillerRoot.
        /// </summary>
        private BattleUIWidgetDepthOffseter DepthOffseter
        {
            get
            {
                if (this.depthOffseterCache == null)
                {
                    this.depthOffseterCache = this.KillerRoot.GetComponent<BattleUIWidgetDepthOffseter>();
                }
                return this.depthOffseterCache;
            }
        }

        /// <summary>
        /// A target is recorded as a character id of zero or more; -1 means untargeted.
        /// </summary>
        public bool IsTarggeted
        {
            get 
            {
                return ( 0 <= this.targgetedBattleCharaID  );
            }
        }

        /// <summary>
        /// 自分のバトルキャラのインターフェイス
        /// ※これを継承するクラスからのみアクセスのこと
        /// </summary>
        protected IBattleChara IBattleChara
        {
            get { return this.battleChara; }
        }

        /// <summary>
        /// Built once on first access from every BattleUIParticlePlayer under this object,
        /// including inactive ones; players added as children after that are not in the list.
        /// </summary>
        private List<BattleUIParticlePlayer> ParticlePlayers
        {
            get
            {
                if (this.particlePlayersCache == null)
                {
                    this.particlePlayersCache = new List<BattleUIParticlePlayer>();
                    var organs = GetComponentsInChildren<BattleUIParticlePlayer>( true );
                    foreach (var part in organs)
                    {
                        this.particlePlayersCache.Add( part);
                    }
                }
                return this.particlePlayersCache;
            }
        }

        /// <summary>
        /// Built once on first access from every BattleStatusFramePartsBase under this object,
        /// inactive ones included; the portrait is in this list too, so SetDeadColor and
        /// ClearDeadColor skip it by type.
        /// </summary>
        private List<BattleStatusFramePartsBase> WholeWidgets
        {
            get
            {
                if (this.wholeWidgetsCache == null)
                {
                    this.wholeWidgetsCache = new List<BattleStatusFramePartsBase>();
                    var organs = GetComponentsInChildren<BattleStatusFramePartsBase>( true );
                    foreach (var part in organs)
                    {
                        this.wholeWidgetsCache.Add(part);
                    }
                }
                return this.wholeWidgetsCache;
            }
        }

        /// <summary>
        /// Colour of the running blink at this moment, or the default colour when none runs; new
        /// tints use it as fromRGB so they start from what is on screen.
        /// </summary>
        private Color CurrentBlinkColor
        {
            get
            {
                if ( currentBlinkParam != null )
                {
                    return currentBlinkParam.GetNowColor();
                }
                return BattleStatusFramePartsBase.defaultColor;
            }
        }

        public virtual void Initialize(IBattleChara chara)
        {
            // Activates the panel before anything else so the parts it sets up are live.
            this.gameObject.SetActive(true);
            this.battleChara = chara;

            if (this.frame != null)
            {
                this.frame.Initialize(chara, false);
            }
            // The gauge is set up before the portrait because SetHpStatus right after reads its HP
            // rate; true is passed there only during initialization.
            this.hpGauge.Initialize(chara.GetHpMax(), chara.GetHp());
            this.charaImage.Initilize((uint)chara.GetCharaId());
            this.attributeIcon.Initialize(chara.GetAttribute());
            this.characterType.Initialize(chara);
            this.charaImage.SetHpStatus(this.hpGauge.GetHpRate(), true);

            // Side A passes false to the icon row and every other side passes true.
            this.abnormalIcons.Initialize(battleChara.GetSide() == Side.A ? false : true);

            // These calls read battleChara, so they must stay after it is assigned; a character
            // that is already dead gets its icon rows emptied.
            this.ClearAttributeMatch();
            this.UpdateAbnormalIcon();
            this.UpdateBufIcons();

            if (this.deadEffect != null)
            {
                this.deadEffect.Initialize();
            }

            if (this.DepthOffseter != null)
            {
                this.DepthOffseter.DepthOffset = 0;
            }

            // Reading these properties builds both child caches now, while the hierarchy is in its
            // initial state.
            if (this.ParticlePlayers == null) //パーティクル中調査をする
            {
                Debug.LogWarning("patitlce players cache is null");
            }

            if (this.WholeWidgets == null) //フレームのパーツ調査をする
            {
                Debug.LogWarning("frame parts cache is null");
            }
        }

        public IBattleChara GetBattleChara()
        {
            return this.battleChara;
        }

        public virtual void PreProcessOneTurn()
        {
            // Closes the status icon row at the start of each turn.
            this.IsOpenAbnormalAndBufIcons = false;
        }

        public virtual void PostProcessOneTurn()
        {
            // Moves the gauge to the model's HP over 0.30 seconds, then sets the portrait's HP
            // look from the gauge rate, or from 0 if the character is dead, and rebuilds both icon
            // rows from the model.
            this.hpGauge.SetHp(this.battleChara.GetHp(), 0.30f);

            if (battleChara.IsAlive())
            {
                this.charaImage.SetHpStatus(this.hpGauge.GetHpRate(), false);
            }
            else
            {
                this.charaImage.SetHpStatus(0.0f, false);
            }
            this.UpdateAbnormalAndBufEffectAll();
        }

        /// <summary>
        /// Pass-through to the icon row's open state; PreProcessOneTurn sets it to false.
        /// </summary>
        public virtual bool IsOpenAbnormalAndBufIcons
        {
            get { return this.abnormalIcons.IsOpen; }
            set { this.abnormalIcons.IsOpen = value; }
        }

        /// <summary>
        /// Suspend and Resume reach every particle player found under this panel, including those
        /// made active later if they were present when the cache was built.
        /// </summary>
        public virtual void SuspendParticles()
        {
            foreach (var particle in this.ParticlePlayers)
            {
                particle.Suspend();
            }
        }

        public virtual void ResumeParticles()
        {
            foreach (var particle in this.ParticlePlayers)
            {
                particle.Resume();
            }
        }

        public virtual bool IsLockPartcileTransparency
        {
            get { return this.isLockPartcileTransparency; }
            set { this.isLockPartcileTransparency = value; }
        }

        /// <summary>
        /// 0.35 is the external alpha while dimmed; RevertParticlesTransparent sets it back to 1.0.
        /// </summary>
        public virtual void SetParticlesTransparent()
        {
            if (this.IsLockPartcileTransparency) return;

            foreach (var particle in this.ParticlePlayers)
            {
                particle.SetExternalAlphaImmediately(0.35f);
            }
        }

        public virtual void RevertParticlesTransparent()
        {
            if (this.IsLockPartcileTransparency) return;

            foreach (var particle in this.ParticlePlayers)
            {
                particle.SetExternalAlphaImmediately(1.0f);
            }
        }

        #region 点滅関係
        //
        private void SetBlinkColor(BlinkColorParams _params)
        {
            // Clearing first stops any running coroutine, so only one blink ever drives the
            // widgets; a null argument therefore just clears the current blink.
            this.UnsetBlinkColor();

            if (null != _params)
            {
                // The coroutine reads only this copy, which it clears when a one-shot blink ends.
                this.currentBlinkParam = _params.Clone();

                this.currentBlinkJob = this.UpdateBlinkColor();
                StartCoroutine( this.currentBlinkJob );
            }
        }

        private void UnsetBlinkColor()
        {
            if (this.currentBlinkParam != null )
            {
                if ( null != this.currentBlinkJob )
                {
                    // Stopping the coroutine means a one-shot that is cut off never calls its
                    // OnCycleEnd.
                    StopCoroutine( this.currentBlinkJob );
                    this.currentBlinkJob = null;
                }

                this.currentBlinkParam = null;

                foreach ( var wig in this.WholeWidgets )
                {
                    #region Colour reset
                    // Fades every widget back to its default colour over 0.20 seconds, even if the
                    // stopped blink only tinted the portrait.
                    wig.ResetColorRGB(0.20f);
                    #endregion
                }
            }

            // Runs even when no blink was active, so every set, unset or replacement of a blink
            // restores particle alpha unless the lock is on.
            this.RevertParticlesTransparent();
        }

        // Update()の代替
        private IEnumerator UpdateBlinkColor()
        {
            // Frame loop: the end check runs before the time update, so on the first frame, with
            // currentTime 0, a one-shot never ends, and each later frame adds Time.deltaTime and
            // applies the new colour with no tween.
            if ( this.currentBlinkParam == null ) yield break;

            while ( true )
            {
                // どこかで値が変やられたとき用
                if ( this.currentBlinkParam == null ) break;

                // 更新するべきか？
                if ( this.currentBlinkParam.IsOnceEnded() )
                {
                    // On the end of a one-shot, only the widgets that were tinted are faded back
                    // to default over 0.20 seconds before the callback runs.
                    if ( this.currentBlinkParam.isOnlyCharaImage )
                    {
                        this.charaImage.ResetColorRGB(0.20f);
                    }
                    else
                    {
                        foreach ( var wig in this.WholeWidgets )
                        {
                            wig.ResetColorRGB(0.20f);
                        }
                    }

                    if ( null != this.currentBlinkParam.OnCycleEnd )
                    {
                        // The callback runs while currentBlinkParam still holds this blink; it is
                        // cleared right after the loop exits.
                        this.currentBlinkParam.OnCycleEnd();
                    }
                    break;
                }

                // 指定にTimeを更新
                this.currentBlinkParam.UpdateTime( Time.deltaTime );

                // ブレンドした色の取得
                var newColor = this.currentBlinkParam.GetNowColor();

                if ( this.currentBlinkParam.isOnlyCharaImage )
                {
                    this.charaImage.ColorToRGB( newColor, 0.0f );
                }
                else
                {
                    foreach ( var wig in this.WholeWidgets )
                    {
                        wig.ColorToRGB( newColor, 0.0f );
                    }
                }

                yield return null;
            }

            // Clearing both fields marks that no blink is running, so CurrentBlinkColor falls back
            // to the default colour.
            this.currentBlinkParam = null;
            this.currentBlinkJob = null;
            yield break;
        }
        #endregion

        #region パブリック状態更新
        /// <summary>
        /// If the portrait is not in its Normal colour state, the call does nothing and any blink
        /// already running continues.
        /// </summary>
        public virtual void SetSelectableBlink(BlinkColorParams _params)
        {
            //  通常カラーのときだけ点滅させる
            if ( this.charaImage.CurrentColorStatus == BattleStatusPartsChara.ColorStatus.Normal )
            {
                this.SetBlinkColor(_params);
            }
        }

        public virtual void SetSelectableBlink()
        {
            //  通常カラーのときだけ点滅させる
            if ( this.charaImage.CurrentColorStatus == BattleStatusPartsChara.ColorStatus.Normal )
            {
                // Loops every 1.25 seconds on the portrait only until UnsetSelectableBlink or
                // another blink replaces it.
                var param = new BlinkColorParams
                {
                    toRGB = SelectableColorRGB,
                    fromRGB = BattleStatusFramePartsBase.defaultColor,
                    intervalTime = 1.25f,
                    isOnlyCharaImage = true,
                };
                this.SetBlinkColor( param );
            }
        }

        public virtual void UnsetSelectableBlink()
        {
            this.UnsetBlinkColor();
        }

        // っていうか本当は単品でOK。
        public virtual void SetForcusOnce()
        {
            // One-shot focus pulse on the portrait that ends after half of 1.75, i.e. 0.875
            // seconds.
            var param = new BlinkColorParams
            {
                toRGB = ForcusColorRGB,
                fromRGB = this.CurrentBlinkColor,
                currentTime = 0.0f,
                intervalTime = 1.75f,
                isOnlyCharaImage = true,
                isOnce = true
            };
            this.SetBlinkColor( param );
        }

        public virtual void SetForcus()
        {
            // Repeating focus pulse with a one-second period on the portrait only; it runs until
            // UnsetForcus or another blink replaces it.
            var param = new BlinkColorParams
            {
                toRGB = ForcusColorRGB,
                fromRGB = BattleStatusFramePartsBase.defaultColor,
                intervalTime = 1.0f,
                isOnlyCharaImage = true,
                isOnce = false,
            };
            this.SetBlinkColor( param );
        }

        public virtual void UnsetForcus()
        {
            this.UnsetBlinkColor();
        }

        //  happens when 選択アクションでスキル・アイテムの対象を決めたときにそっち以外を
        //  暗くしてほしいときに。
        public virtual void SetUnforcusOnce()
        {
            #region CansederFc
            // Does nothing while a different blink is running (its key is not "Unforcus"); with no
            // blink, or while the previous Unforcus dim is still running, it starts again.
            if (null != this.CurrentBlinkParam && 
                "Unforcus" != this.CurrentBlinkParam.key
                ) return;
            #endregion


            // Dims every widget, not only the portrait; the key lets the check above recognise
            // this blink, and OnCycleEnd restores particle alpha once the one-shot ends after 1.0
            // seconds.
            var param = new BlinkColorParams
            {
                key = "Unforcus",
                toRGB = UnforcusColorRGB,
                fromRGB = this.CurrentBlinkColor,
                currentTime = 0.0f,
                intervalTime = 2.0f,
                isOnlyCharaImage = false,
                isOnce = true,
                OnCycleEnd = this.RevertParticlesTransparent,
            };
            this.SetBlinkColor(param);

            // Must come after SetBlinkColor, because SetBlinkColor first clears the old blink, and
            // that clearing sets particle alpha back to 1.0.
            this.SetParticlesTransparent();
        }

        public virtual void UnsetUnforcus()
        {
            // A very short one-shot (interval 0.10, so it ends after 0.05 seconds) on every
            // widget, after which the end of the blink fades them all to the default colour.
            var param = new BlinkColorParams
            {
                toRGB = BattleStatusFramePartsBase.defaultColor,
                fromRGB = this.CurrentBlinkColor,
                currentTime = 0.0f,
                intervalTime = 0.10f,
                isOnlyCharaImage = false,
                isOnce = true,
            };
            this.SetBlinkColor( param );
        }

        protected void SetCuredColor()
        {
            // Green one-shot on the portrait that ends after 1.0 seconds; it replaces any blink
            // already running.
            var param = new BlinkColorParams
            {
                toRGB = CuredColorRGB,
                fromRGB = this.CurrentBlinkColor,
                currentTime = 0.0f,
                intervalTime = 2.0f,
                isOnlyCharaImage = true,
                isOnce = true,
            };
            this.SetBlinkColor(param);
        }

        protected void SetDamagedColor()
        {
            // Red one-shot on the portrait with interval 0.8, so it ends after 0.4 seconds.
            var param = new BlinkColorParams
            {
                toRGB = DamagedColorRGB,
                fromRGB = this.CurrentBlinkColor,
                currentTime = 0.0f,
                intervalTime = 0.8f,
                isOnlyCharaImage = true,
                isOnce = true,
            };
            this.SetBlinkColor(param);
        }

        protected void SetDeadColor()
        {
            // Stops any blink first so the blink coroutine no longer writes to these widgets.
            this.UnsetBlinkColor();
            foreach ( var wig in this.WholeWidgets )
            {
                // The portrait is skipped here because its dead look comes from SetHpStatus(0) in
                // ApplyDead.
                if ( wig as BattleStatusPartsChara != null ) continue;

                wig.ColorToRGB( DeadColorRGB, 0.20f );
            }
        }

        protected void ClearDeadColor()
        {
            // Same as SetDeadColor but tweens back to the default colour, so a revived character's
            // frame parts lose the dark tint.
            this.UnsetBlinkColor();
            foreach ( var wig in this.WholeWidgets )
            {
                if ( wig as BattleStatusPartsChara != null ) continue;
                wig.ColorToRGB( BattleStatusFramePartsBase.defaultColor, 0.20f );
            }
        }
        #endregion

        #region 助太刀関係
        public void SetHelperJoinBlink()
        {
            // 変化全員まとめて
            foreach ( var wig in this.WholeWidgets )
            {
                // Snaps every widget to the helper-join colour with no tween, then the second loop
                // starts a 0.50-second tween back to default; it does not go through the blink, so
                // a running blink keeps writing its own colour each frame.
                wig.ColorToRGB( HelperJoinColorRGB, 0 );
            }

            // 元の色に戻す
            foreach ( var wig in this.WholeWidgets )
            {
                wig.ColorToRGB( BattleStatusFramePartsBase.defaultColor, 0.50f );
            }
        }
        #endregion

        #region HP回復に関する
        public virtual bool TakeTurnStartTrait( TurnStartTraitRecovery recovery )
        {
            // Returns whatever Recover returns for the trait's auto-cure amount.
            return this.Recover(recovery.AutoCuredLifeAmount);
        }

        public virtual bool Recover( int recoveryValue )
        {
            bool isRecovered = false;
            // Zero still counts as a recovery and plays the cured tint; a negative value changes
            // nothing and returns false.
            if (recoveryValue >= 0)
            {
                // Adds to the gauge's shown HP and does not read the model, so the gauge can drift
                // from the model until PostProcessOneTurn or RecoverAll sets it again.
                this.hpGauge.AddHp(recoveryValue, 0.30f);
                this.SetCuredColor();
                this.charaImage.SetHpStatus(this.hpGauge.GetHpRate(), false);
                isRecovered = true;
            }
            return isRecovered; 
        }

        public virtual bool RecoverAll()
        {
            // Unlike Recover, this takes HP from the model and also clears the dead tint and
            // rebuilds the icons, so it is the path for bringing a dead character's panel back.
            this.hpGauge.SetHp( this.battleChara.GetHp(), 0.3f );

            this.ClearDeadColor();

            this.SetCuredColor();
            this.charaImage.SetHpStatus( this.hpGauge.GetHpRate(), false );
            this.UpdateAbnormalAndBufEffectAll();

            return true;
        }

        /// <summary>
        /// 最大HPだけが変わる処理
        /// </summary>
        public virtual void UpdateHpStatus(int maxHpChange )
        {
            if (maxHpChange == 0)
            {
                return;
            }
            #region Max HP change
            // Worked example: max 1000, HP 600, change +200 gives max 1200 and HP 800; change -300
            // gives max 700 and the HP value passed stays 600.
            int newMaxHp = this.hpGauge.MaxHp + maxHpChange;
            
            // The maximum is kept at 1 or more, so max 100 with change -150 resets to max 1.
            if (newMaxHp < 1)
            {
                newMaxHp = 1;  // 念のため
            }
            int newHp = this.hpGauge.DispNowHp;
            // A raise adds the same amount to current HP only while HP is above 0, so a character
            // at 0 HP stays at 0.
            if (maxHpChange > 0 && newHp > 0)
            {
                newHp += maxHpChange;
            }
            this.hpGauge.Reset(newMaxHp, newHp);
            #endregion
            this.charaImage.SetHpStatus(this.hpGauge.GetHpRate(), false);
        }
        #endregion

        #region 状態以上に伴うダメージ
        public void TakeDamageOverTime()
        {
            // Returns before any effect when the model has no damage-over-time record for this
            // turn.
            if (this.battleChara.DamageOverTimeThisTurn == null) return;

            if (this.battleChara.IsValidAbnormalState(AbnormalStateID.Poision))
            {
                #region Poison effect
                // The poison particle and sound play whenever the Poison state is valid, whatever
                // the damage amount.
                this.poisonDamageEffect.Show();

                BattleSoundUtil.PlayAbnormalStateAdd(AbnormalStateID.Poision);
                #endregion
            }
            #region Damage over time
            // The damage is negated before being added, so 50 damage lowers the gauge by 50 and a
            // negative amount raises it; only an amount above 0 plays the damaged tint.
            this.hpGauge.AddHp(battleChara.DamageOverTimeThisTurn.DamageAmount * -1, 0.3f);
            if ( this.battleChara.DamageOverTimeThisTurn.DamageAmount > 0 )
            {
                this.SetDamagedColor();
            }
            #endregion
            this.charaImage.SetHpStatus(this.hpGauge.GetHpRate(), false);

            // On a lethal tick the portrait goes straight to the 0-HP look before the death
            // coroutine starts, and the HP-zero voice plays.
            if ( this.battleChara.DamageOverTimeThisTurn.IsDeath )
            {
                this.charaImage.SetHpStatus( 0.0f, false );
                this.Die();
                BattleSoundUtil.PlayHPZeroVoice( this.battleChara.GetCharaId() );
            }
        }
        #endregion
        #region 脈絡のないエフェクト
        /// <summary>
        /// Empty in this class; subclasses can override it.
        /// </summary>
        public virtual void HideSkillInputedEffectDirect()
        {
        }
        #endregion
        #region 振動エフェクト
        private void Shake( float intensity = 1.0f )
        {
            // Does nothing if KillerRoot has no GameObjectShaker; intensity scales only the first
            // argument, e.g. 1.5 gives 18 instead of 12.
            var shaker = KillerRoot.GetComponent<GameObjectShaker>();
            if ( null != shaker )
            {
                // ダメージを受けたとき
                #region Damage shake
                shaker.Shake(12.0f * intensity, 0.0f, 6.0f, 0.5f, 0.0f, () => { });
                #endregion
            }
        }
        #endregion
        #region 特性のルーレットエフェクト
        public void ShowTraitInvokeEffect( int directionId)
        {
            // Fires the portrait's specular flash; directionId is not read here.
            this.charaImage.ShotSpecular();
        }
        #endregion

        #region 個性のエフェクト

        /// <summary>
        /// 個性の種類
        /// </summary>
        public enum IndividualEffectType
        {
            /// <summary>
            /// Together with the friend flag, this value selects an IndividualEffectData row.
            /// </summary>
            LeaderSkill,        // リーダースキル
            SpecialFeature,     // 特殊特徴
        }

        /// <summary>
        /// 個性のエフェクトの定義
        /// Inspectorで設定する
        /// </summary>
        [System.Serializable]
        class IndividualEffectData
        {
            public IndividualEffectType type;
            public bool isFriend;
            /// <summary>
            /// An empty name is treated the same as a missing row and only logs an error.
            /// </summary>
            public string particleName = string.Empty;
        }

        /// <summary>
        /// 個性のエフェクトを表示
        /// </summary>
        /// <param name="type">個性の種類  </param>
        public void ShowIndividualEffect(IndividualEffectType type)
        {
            // 味方かどうか
            bool isFriend = (this.battleChara.GetSide() == Side.A ? true : false);

            // Side A counts as friend and any other side as foe; Find returns the first row
            // matching both side and type, so later duplicates are ignored.
            var data = individualEffectDatas.Find(x => x.isFriend == isFriend && x.type == type);
            if (data != null && !string.IsNullOrEmpty(data.particleName))
            {
                if (individualEffectPlayer != null)
                {
                    individualEffectPlayer.Show(data.particleName);
                }
                else
                {
                    Debug.LogError(string.Format("individualEffectPlayer is null : at [{0}]" , this.gameObject.name));
                }
            }
            else
            {
                Debug.LogError(string.Format("individualEffectData is null : at [{0}], type [{1}], isFriend [{2}]", this.gameObject.name, type, isFriend));
            }
        }

        #endregion

        #region アイコン

        private void SetAbnormalIcon(AbnormalStateID stateId)
        {
            // These private helpers pass straight to the icon row; OnTakeDamage uses them for
            // single changes, while UpdateAbnormalIcon and UpdateBufIcons rebuild a row from the
            // model.
            this.abnormalIcons.AddAbnormalIcon(stateId);
        }

        private void HideAbnormalIcon(AbnormalStateID stateId)
        {
            this.abnormalIcons.RemoveAbnormalIcon(stateId);
        }

        public virtual void ClearAbnormalIcon( AbnormalStateID stateId )
        {
            this.HideAbnormalIcon(stateId);
        }

        private void HideAbnormalIconAll()
        {
            this.abnormalIcons.RemoveAbnormalIconAll();
        }

        public void ClearAbnormalIconAll()
        {
            this.HideAbnormalIconAll();
        }

        /// <summary>
        /// A living character's abnormal-state icons are rebuilt from the model's current state; a
        /// dead character's row is emptied.
        /// </summary>
        private void UpdateAbnormalIcon()
        {
            if (this.battleChara.IsAlive())
            {
                this.abnormalIcons.UpdateAbnormalIconsAll(battleChara.GetCurrentAbnormalState());
            }
            else
            {
                this.abnormalIcons.RemoveAbnormalIconAll();
            }
        }

        public bool DoseExistAbnormalStateIcon( AbnormalStateID stateID )
        {
            return ( this.abnormalIcons.DoseExistAnormalIcon( stateID ) );
        }

        private void SetBufIcon( BufID bufId )
        {
            this.abnormalIcons.AddBufIcon(bufId);
        }

        private void HideBufIcon(BufID bufId)
        {
            this.abnormalIcons.RemoveBufIcon(bufId);
        }

        public virtual void ClearBufIcon(BufID bufId)
        {
            this.HideBufIcon(bufId);
        }

        /// <summary>
        /// Same rule as UpdateAbnormalIcon but for buffs: rebuilt from GetBufs while alive, emptied
        /// once dead.
        /// </summary>
        private void UpdateBufIcons()
        {
            if (this.battleChara.IsAlive())
            {
                this.abnormalIcons.UpdateBufIconsAll(battleChara.GetBufs());
            }
            else
            {
                this.abnormalIcons.RemoveBufIconAll();
            }            
        }

        public bool DoseExistBufIcon( BufID bufID )
        {
            return ( this.abnormalIcons.DoseExistBufIcon( bufID ) );
        }

        /// <summary>
        /// Buff icons are refreshed before abnormal-state icons.
        /// </summary>
        public virtual void UpdateAbnormalAndBufEffectAll()
        {
            this.UpdateBufIcons();
            this.UpdateAbnormalIcon();
        }
        #endregion

        #region 死亡
        /// <summary>
        /// Starts the death sequence as a coroutine so callers do not wait for the animation.
        /// </summary>
        private void Die()
        {
            StartCoroutine(this.DieProcess());
        }

        private IEnumerator DieProcess()
        {
            // IsDeadAnimation stays true from here until the finish callback has fired and
            // OnDeadFinish runs.
            this.OnDeadStart();
            bool isDeadAnimationFinished = false;
            // When there is no dead effect, ApplyDead calls the callback at once, so the wait loop
            // never runs and OnDeadFinish happens within the same StartCoroutine call.
            this.ApplyDead(() => { isDeadAnimationFinished = true; });

            //　死亡演出が終わるまで待つ
            while (!isDeadAnimationFinished)
            {
                yield return null;
            }

            this.OnDeadFinish();
            yield break;
        }

        /// <summary>
        /// Overrides must call finishCallback at some point; otherwise DieProcess waits forever,
        /// IsDeadAnimation stays true and DeadFinishCallback is never raised.
        /// </summary>
        protected virtual void ApplyDead(System.Action finishCallback)
        {
            if (this.deadEffect != null)
            {
                this.deadEffect.Play(() =>
                {
                    if (finishCallback != null)
                    {
                        finishCallback();
                    }
                }
                );
            }
            else
            {
                if (finishCallback != null)
                {
                    finishCallback();
                }
            }
            
            // These steps run right after the effect starts, not when it finishes, so the
            // portrait, attribute icon and icon rows already show death during the animation.
            this.charaImage.SetHpStatus(0.0f, false);
            this.ClearAttributeMatch();
            this.UpdateAbnormalAndBufEffectAll();
        }

        private void OnDeadStart()
        {
            this.isDeadAnimation = true;
        }

        private void OnDeadFinish()
        {
            this.isDeadAnimation = false;

            // Passes this panel to the callback so one handler can serve many panels.
            if (this.deadFinishCallback != null)
            {
                this.deadFinishCallback(this);
            }
        }

        #endregion

        #region 属性アイコン

        /// <summary>
        /// 属性アイコンのクリア
        /// </summary>
        public void ClearAttributeMatch()
        {
            this.attributeIcon.ClearMathcType();
        }

        /// <summary>
        /// 属性アイコン更新
        /// </summary>
        /// <param name="targetAttribute">
        /// 攻撃対象の属性
        /// CharacterのScriptAcitonがNomalAttackかLineAttack時に対象の属性が入る
        /// </param>
        public void ShowAttributeMatch(PawnAttribute targetAttribute)
        {
            // Dead characters keep their cleared attribute icon.
            if (!this.battleChara.IsAlive())
            {
                return;
            }

            // Even is used when no BattleGameInfo instance exists; otherwise the battle model
            // compares this character's attribute against the target's.
            PawnAttributeMatchType matchType = PawnAttributeMatchType.Even; // 属性無しの時は「互」
            if (BattleSceneSingletonBase<BattleGameInfo>.Instance != null)
            {
                // マッチタイプは、発案者の正対象(targetAttribute)で参照する
                matchType = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetAttributeMatchType(battleChara.GetAttribute(), targetAttribute);
            }
            this.attributeIcon.SetMatchType(matchType);
        }

        #endregion

        #region イベントコール
        /// <summary>
        /// ダメージ受けた人のイベントコール
        /// </summary>
        public virtual void OnTakeDamage( BattleDamageInfo damageInfo )
        {
            // Negates the amount as TakeDamageOverTime does: a positive amount lowers the gauge,
            // shakes and tints red, a negative one raises it and tints green, and zero only
            // refreshes the portrait.
            this.hpGauge.AddHp(damageInfo.DamageAmount * -1, 0.3f);
            this.charaImage.SetHpStatus(this.hpGauge.GetHpRate(), false);
            if (damageInfo.DamageAmount > 0)
            {
                //被ダメージ[揺動]＋フラッシュ
                this.Shake();
            }
            if (damageInfo.DamageAmount != 0)
            {
                if (damageInfo.DamageAmount < 0)
                {
                    this.SetCuredColor();
                }
                else
                {
                    this.SetDamagedColor();
                }
            }
            // A poison damage-over-time hit adds the poison particle and a second shake on top of
            // any damage shake above.
            if (damageInfo.IsDamageOverTime
                && this.battleChara.IsValidAbnormalState(AbnormalStateID.Poision))
            {
                #region Poison effect
                this.poisonDamageEffect.Show();
                this.Shake();
                #endregion
            }

            // 解除されたステータス
            foreach (var stateId in damageInfo.CuredAbnormalStates)
            {
                this.HideAbnormalIcon(stateId);
            }

            // 付与されたステータス
            foreach (var stateId in damageInfo.AddedAbnormalStates)
            {
                this.SetAbnormalIcon(stateId);
            }

            // 解除されたバフ
            foreach (var bufID in damageInfo.clearedBufs)
            {
                this.HideBufIcon(bufID);
            }

            // 付与されたバフ
            foreach (var bufInfo in damageInfo.bufInfos)
            {
                this.SetBufIcon(bufInfo.bufID);
            }

            // Death is handled last, after the icon changes, and ApplyDead then rebuilds both icon
            // rows from the model.
            if (damageInfo.IsDeath)
            {
                this.Die();
            }
        }

        /// <summary>
        /// The squad event hooks below are empty here and exist for subclasses to override.
        /// </summary>
        public virtual void OnSquadDestroyed()
        {
        }

        public virtual void OnSquadInvokeNormalAttack(SquadActionInfo squadActionInfo, int times)
        {

        }

        public virtual void OnSquadInvokeSkill(SquadActionInfo squadActionInfo)
        {

        }

        public virtual void OnSquadFinishSkill(SquadActionInfo squadActionInfo)
        {
        }

        public virtual void OnSquadTakenSkillAura()
        {
        }

        /// <summary>
        /// Maps a squad to its character's id through the battle model, with friend squads on Side
        /// A and others on Side B; a null squad or a failed lookup gives -1, which is also the
        /// untargeted value.
        /// </summary>
        private int GetSquadBattleCharaID( BattleSquad squad )
        {
            if ( squad == null ) return -1;

            var chara = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetCharaIF(
                squad.SquadIndex, ( squad.IsFriend == true ) ? Side.A : Side.B );

            if ( null != chara )
            {
                return chara.GetId();
            }

            Debug.LogError( "chara is null" );
            return -1;
        }

        public bool IsTargetedBy( BattleSquad instigator )
        {
            // Since a stored target is always 0 or above, an instigator that maps to -1 never
            // matches.
            if ( false == this.IsTarggeted ) return false;

            return ( this.targgetedBattleCharaID == GetSquadBattleCharaID( instigator ) );
        }

        /// <summary>
        /// 対象になった人がコールするイベント
        /// </summary>
        /// <param name="instigator"></param>
        public virtual void OnSquadTargeted(BattleSquad instigator)
        {
            #region Killer check
            // Killer effects play only when the instigator is on the other side and holds a killer
            // against this character.
            var isKillered = this.IsKillered( instigator );
            #endregion
            if ( isKillered)
            {
                #region Killer effect
                this.Shake( 1.5f );
                this.killerEffect.Show();
                #endregion

                // アラート
                BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.ShowKiller
                    ( instigator.GetThisBattleChara(), this.GetBattleChara() );
            }

            // 状態はキラー状態にかかわらず。
            this.targgetedBattleCharaID = GetSquadBattleCharaID( instigator );
        }

        public virtual void OnSquadUnTargetted(BattleSquad instigator)
        {
            // Clears the target no matter which squad calls, so the instigator argument is not
            // compared.
            this.targgetedBattleCharaID = -1;
        }
        #endregion

        #region キラ判定
        private bool IsKillered( BattleSquad instigator )
        {
            // targetSide is the instigator's side, using the same friend-to-Side.A mapping as
            // GetSquadBattleCharaID.
            Side targetSide = instigator.IsFriend ? Side.A : Side.B;

            // スキル受けた人と同じサイドは発動しない
            if ( this.battleChara.GetSide() == targetSide ) return false;


            #region Instigator lookup
            var targetCharacter = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetCharaIF( instigator.SquadIndex, targetSide );
            #endregion


            if ( targetCharacter == null )
            {
                // スキル発動者もチェック
                Debug.LogError( string.Format( "failed to get IBattleChara, SquadIndex[{0}], Side[{1}]", instigator.SquadIndex, targetSide ) );
                return false;
            }
            #region Killer check
            // A killer exists when the instigating character returns a non-null entry from
            // GetTargetKiller for this character.
            if ( targetCharacter.GetTargetKiller( this.battleChara ) != null )
            {
                return true;
            }
            #endregion

            return false;
        }
        #endregion

    }
}
