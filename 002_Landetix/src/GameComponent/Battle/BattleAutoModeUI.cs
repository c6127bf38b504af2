/*
 * Drives the battle's auto-repeat mode control: a toggle button whose sprite and light effect
 * follow the battle's auto mode, and a root widget that is shown or hidden, with or without
 * animation. Initialize must run first, because it caches the battle that the toggle, EnableInput
 * and IsEnabled read, hooks the button click to the toggle and shows the UI at once. Enabling or
 * disabling the mode goes through the battle's Operator, then refreshes the sprite, turns input on
 * and raises StartAutoMode or StopAutoMode. The isHide flag makes repeated show or hide calls
 * return early, and IsAvailable simply follows whether this object is active.
 */
using System;
using Landetix.GameComponent;
using Landetix.Model.Battle;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// 自動周回モードのUIを表すクラスです。
    /// </summary>
    public class BattleAutoModeUI : GameBehaviour
    {
        private const int MaskOpenedWidth = 2;

        private const int MaskClosedWidth = 150;

        private const float MaskSpeed = 1500f;

        #region inspectorで設定

        [SerializeField]
        private UIWidget autoModeRootWidget;

        /// <summary>
        /// 自動周回モードをON、OFFするボタンのUI
        /// </summary>
        [SerializeField]
        private UIButton autoModeButton;

        /// <summary>
        /// 自動周回モード表示中に直接タップされた場合に自動周回を止めるフルスクリーンボタンのUI
        /// </summary>
        [SerializeField]
        private UIButton stopAutoModeFullScreenButton;

        [SerializeField]
        private UITexture maskTexture;

        [SerializeField]
        private GameObject autoModeIndicatorGO;

        /// <summary>
        /// 「自動周回」のタグ表示
        /// </summary>
        [SerializeField]
        private UISprite textSprite;

        /// <summary>
        /// 透明な状態から表示される、光のビーム
        /// </summary>
        [SerializeField]
        private UISprite lightSprite;

        [SerializeField]
        private UISprite lightEffectSprite;

        #endregion

        private IBattle battle;

        /// <summary>
        /// AutoModeボタンのUIPlayAnimationComponentのキャッシュ
        /// </summary>
        private UIPlayAnimation uiPlayAnimationCache;

        private bool enableInput;

        /// <summary>
        /// Set by HideAutoModeUI and cleared by ShowAutoModeUI; each of them returns early when the
        /// UI is already in the state it would set, so repeat calls do not restart the animations.
        /// </summary>
        private bool isHide = false;

        /// <summary>
        /// AutoModeがスタートした際に投げられるイベント
        /// </summary>
        public event Action StartAutoMode = () => { };

        /// <summary>
        /// AutoModeをストップした際に投げられるイベント
        /// </summary>
        public event Action StopAutoMode = () => { };

        /// <summary>
        /// pUIPlayAnimationComponentへのアクセサー（Cacheされていない時にCacheもする）
        /// </summary>
        private UIPlayAnimation uiPlayAnimation
        {
            get
            {
                // Fetched once, on first access, from the auto mode button's object; the
                // EnableInput setter needs that object to carry a UIPlayAnimation.
                if (this.uiPlayAnimationCache == null)
                {
                    this.uiPlayAnimationCache = this.autoModeButton.GetComponent<UIPlayAnimation>();
                }
                return this.uiPlayAnimationCache;
            }
        }

        /// <summary>
        /// AutoModeボタンの触れる、触れないを管理するFlag
        /// </summary>
        public bool EnableInput
        {
            get
            {
                return this.enableInput;
            }

            set
            {
                this.enableInput = value;
                // Enabling switches the button and its press animation on in either auto mode
                // state; disabling switches both off, so taps neither toggle the mode nor play the
                // animation.
                if (value)
                {
                    if (this.battle.IsAutoMode)
                    {
                        this.autoModeButton.enabled = true;
                        this.uiPlayAnimation.enabled= true;
                    }
                    else
                    {
                        this.autoModeButton.enabled = true;
                        this.uiPlayAnimation.enabled = true;
                    }
                }
                else
                {
                    this.autoModeButton.enabled = false;
                    this.uiPlayAnimation.enabled = false;
                }
            }
        }

        /// <summary>
        /// 初期化します。
        /// </summary>
        public void Initialize()
        {
            // Every later use of battle depends on this assignment, so the toggle, EnableInput
            // with true and IsEnabled must not run before Initialize.
            battle = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle;
            
            // A handler is added on every call, so calling Initialize more than once makes a
            // single tap run the toggle more than once.
            this.autoModeButton.onClick.Add(new EventDelegate(() => { this.ToggleAutoMode(); }));
            this.SetButtonSprite(battle.IsAutoMode);

            // Forced and without animation: isHide starts false, so without isForceSet the early
            // return would skip setting the root alpha to 1.
            this.ShowAutoModeUI(true, true);

            // ShowAutoModeUI has just turned input on; this overrides it, so input stays enabled
            // at start only when auto mode is already on.
            if (battle.IsAutoMode)
            {
                this.EnableInput = true;
            }
            else
            {
                this.EnableInput = false;
            }
        }

        /// <summary>
        /// AutoModeUIを表示する
        /// </summary>
        /// <param name="isNoAnime">アニメーションさせない場合はtrue</param>
        public void ShowAutoModeUI(bool isNoAnime=false, bool isForceSet = false) { 
            // Returns when the UI is already shown unless forced; Initialize passes isForceSet
            // true so the alpha is set even though isHide starts false.
            if(!this.isHide && !isForceSet)
            {
                return;
            }

            this.isHide = false;
            this.EnableInput = true;
            
            if (isNoAnime)
            {
                this.autoModeRootWidget.alpha = 1;
            }
            else
            {
                // Stops any clip still running on the root, such as a close animation, before the
                // open clip is played.
                this.autoModeRootWidget.GetComponent<Animation>().Stop();
                this.autoModeRootWidget.GetComponent<Animation>().Play("BattleAutoModeRootOpen");
            }
        }

        /// <summary>
        /// AutoModeUIを隠す
        /// </summary>
        /// <param name="isNoAnime">アニメーションさせない場合はtrue</param>
        public void HideAutoModeUI(bool isNoAnime = false) {
            if (this.isHide)
            {
                return;
            }

            this.isHide = true;
            this.EnableInput = false;
            
            // Without animation the root is made fully transparent at once; with it, the close
            // clip is played after stopping whatever was running.
            if(isNoAnime)
            {
                this.autoModeRootWidget.alpha = 0;
            }
            else
            {
                this.autoModeRootWidget.GetComponent<Animation>().Stop();
                this.autoModeRootWidget.GetComponent<Animation>().Play("BattleAutoModeRootClose");
            }
        }

        /// <summary>
        /// AutoModeが利用出来ない事をセットする
        /// </summary>
        public void NotAvailable()
        {
            // IsAvailable reads the active state set here, so after this IsEnabled is false
            // whatever the battle's auto mode is.
            this.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// 利用可能状態(GraphMapで制限ステージやチュートリアル中かどうか)を取得します。
        /// </summary>
        /// <value>
        /// 利用できるならtrue
        /// </value>
        public bool IsAvailable
        {
            get
            {
                return this.gameObject.activeSelf;
            }
        }

        /// <summary>
        /// AutoModeが有効かどうかを取得する
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // True only when both hold; for example, auto mode on but NotAvailable already
                // called gives false.
                return battle.IsAutoMode && this.IsAvailable;
            }
        }

        /// <summary>
        /// 自動周回モードの切り替え
        /// </summary>
        private void ToggleAutoMode()
        {
            // Chooses by the battle's current mode, so each tap flips whatever the battle holds at
            // that moment.
            if (battle.IsAutoMode)
            {
                this.DisableAutoMode();
            }
            else
            {
                this.EnableAutoMode();
            }
        }

        /// <summary>
        /// AutoModeを有効にする
        /// </summary>
        public void EnableAutoMode()
        {
            battle.Operator.SetAutoMode(true);
            // The sprite follows the mode read back from the battle after SetAutoMode, not the
            // requested value.
            this.SetButtonSprite(battle.IsAutoMode);
            this.EnableInput = true;

            //外部に通知を行う
            this.StartAutoMode();
        }

        /// <summary>
        /// AutoModeを無効にする
        /// </summary>
        public void DisableAutoMode()
        {
            battle.Operator.SetAutoMode(false);
            this.SetButtonSprite(battle.IsAutoMode);
            this.EnableInput = true;

            //外部に通知を行う
            this.StopAutoMode();

            // Closes the auto mode UI only while side A has at least one staged character; with
            // none on stage, the UI stays open after auto mode stops.
            if(BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.GetStagedCharaNum(Side.A) > 0)
            {
                //味方キャラがステージ上に存在する場合には
                //周回モードを閉じる
                this.HideAutoModeUI(false);
            }
        }

        /// <summary>
        /// ボタンスプライトの設定をする
        /// </summary>
        /// <param name="isAutoMode">ボタンの種類</param>
        private void SetButtonSprite(bool isAutoMode)
        {
            // On shows the light effect and the on sprite name; off hides the effect and uses the
            // off sprite name.
            if (isAutoMode)
            {
                this.lightEffectSprite.gameObject.SetActive(true);
                this.autoModeButton.normalSprite = "btl_inin_font_on";
            }
            else
            {
                this.lightEffectSprite.gameObject.SetActive(false);
                this.autoModeButton.normalSprite = "btl_inin_font_off";
            }
        }
    }
}
