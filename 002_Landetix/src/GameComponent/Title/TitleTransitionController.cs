/*
 * Runs the title screen's presentation by playing named clips on this object's legacy Animation
 * component and pushing serialized float fields into shader parameters. Start calls Init first,
 * which caches logo materials and particle systems found by fixed child names. It then subscribes
 * per-frame updates for the button position, the logo alpha and touch state. The public coroutines
 * each play one or more clips and yield until playback ends, and several also stop or restart the
 * cached particles. EnterEffect ends the loading display itself through FinishLoadingEffect.
 */
using System.Collections;
using System.Linq;
using Landetix.GameComponent.Title.HiddenCommand;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Landetix.GameComponent.Title.ProgressBar;
using System;

namespace Landetix.GameComponent.Title
{
    /// <summary>
    /// The Title Content Animation.
    /// </summary>
    public class TitleTransitionController : GameBehaviour
    {
        /// <summary>
        /// 読み込みラベル
        /// </summary>
        [SerializeField]
        private UILabel loadingLabel;

        /// <summary>
        /// 読み込み時エフェクト
        /// </summary>
        [SerializeField]
        private GameObject loadingSparkParent;

        /// <summary>
        /// ロゴエフェクト
        /// </summary>
        [SerializeField]
        private GameObject logoEffect;
        
        /// <summary>
        /// ボタン群のオブジェクト親
        /// </summary>
        [SerializeField]
        private UIWidget buttonParent;
        
        /// <summary>
        /// ボタン群のオブジェクト親（隠し座標）
        /// </summary>
        [SerializeField]
        private Transform buttonHideAnchor;
        
        /// <summary>
        /// ボタン群のオブジェクト親（表示座標）
        /// </summary>
        [SerializeField]
        private Transform buttonShowAnchor;
        
        /// <summary>
        /// スタートテクスチャ
        /// </summary>
        [SerializeField]
        private UITexture startTexture;
        
        /// <summary>
        /// スタートの光テクスチャ
        /// </summary>
        [SerializeField]
        private UITexture startGlowTexture;
         
        /// <summary>
        /// タイトルスクロールの光テクスチャ
        /// </summary>
        [SerializeField]
        private UITexture titleGlowTexture;
        
        /// <summary>
        /// ボタン位置補間の割合
        /// </summary>
        [SerializeField]
        private float buttonParentLerpRatio;
     
        /// <summary>
        /// 曲線レート
        /// </summary>
        [SerializeField]
        private float curveFadeRate;

        /// <summary>
        /// ロゴの透明度
        /// </summary>
        [SerializeField]
        private float logoAlpha;

        /// <summary>
        /// 「スタート」の光度
        /// </summary>
        [SerializeField]
        private float startTexGlowRate;
        
        /// <summary>
        /// 背景の光度
        /// </summary>
        [SerializeField]
        private float backgroundGlowRate;

        /// <summary>
        /// 読み込み時の光の線の透明度
        /// </summary>
        [SerializeField]
        private float loadingSparkAlpha;
        
        
        /// <summary>
        /// プログレスバーの管理
        /// </summary>
        [SerializeField]
        private ProgressBarController progressBarController;
        

        
        /// <summary>
        /// 隠しコマンドモードの管理
        /// </summary>
        [SerializeField]
        HiddenCommandController hiddenCommandController;

        /// <summary>
        /// These are filled only by Init from named children, so they stay null until Start has
        /// run.
        /// </summary>
        private Material logoMaterialPart1;
        private Material logoMaterialPart2;
        private ParticleSystem particleFire1;
        private ParticleSystem particleFire2;
        private ParticleSystem glowFire;
        private Renderer logoEffectRenderer;
        /// <summary>
        /// Cached lazily through AnimationController; do not read this field directly.
        /// </summary>
        private Animation animationController;
        
        

        /// <summary>
        /// アニメーションコントローラー
        /// </summary>
        public Animation AnimationController
        {
            get
            {
                // The lookup happens on first use; if no Animation component exists, null is
                // returned and the lookup repeats on every access.
                if(animationController == null)
                {
                    this.animationController = this.GetComponent<Animation>();
                }
                return this.animationController;
            }
        }

        private void Start()
        {            
            // Init must come before the subscriptions because the logo update reads the materials
            // that Init caches.
            this.Init();
            // ボタン位置の更新
            this.UpdateAsObservable()
                .Where(_ => this.buttonParentLerpRatio > float.Epsilon)
                .Subscribe(_ =>
                    {
                        // The ratio picks a point between the anchors, where 0 is the hide anchor,
                        // 1 is the show anchor and 0.5 is halfway. Ratios at or below
                        // float.Epsilon are filtered out, so the button parent keeps its last
                        // position instead of snapping back.
                        this.buttonParent.transform.localPosition = Vector3.Lerp(this.buttonHideAnchor.localPosition, this.buttonShowAnchor.localPosition, this.buttonParentLerpRatio);
                    })
                .AddTo(this.gameObject);

            // ロゴ描画の更新
            this.UpdateAsObservable()
                .Where(_ => this.logoEffect.activeInHierarchy && this.logoAlpha > float.Epsilon)
                .Subscribe(_ =>
                {
                    // The same alpha goes to the logo renderer's material and both cached part
                    // materials. Updates pause while the logo is inactive or the alpha is not
                    // positive, so those materials keep their last value.
                    this.logoEffectRenderer.material.SetFloat("_AlphaValue", this.logoAlpha);
                    this.logoMaterialPart1.SetFloat("_AlphaValue", this.logoAlpha);
                    this.logoMaterialPart2.SetFloat("_AlphaValue", this.logoAlpha);

                })
                .AddTo(this.gameObject);                       
                        
            // タッチの更新
            this.UpdateAsObservable()
                .Subscribe(_ =>
                {                    
                    // Counts only touches present in this frame; while none are down the flag is
                    // false.
                    this.isTouching =  Input.touches.Length > 0;
                })
                .AddTo(this.gameObject);
        }
        
        private void Init()
        {
            // タイトルスクロールの光テクスチャ
            this.titleGlowTexture.onRender = (Material mat) =>
            {
                // The callback reads the field at render time, so changes to backgroundGlowRate
                // show without re-registering.
                mat.SetFloat("_AlphaValue", this.backgroundGlowRate);
            };
           
            // スタートテクスチャ
            this.startTexture.onRender = (Material mat) =>
            {
                // The start texture's _Rate follows curveFadeRate on every render.
                mat.SetFloat("_Rate", this.curveFadeRate);
            };
            
            // スタートの光テクスチャ
            this.startGlowTexture.onRender = (Material mat) =>
            {
                // The start glow alpha follows startTexGlowRate on every render.
                mat.SetFloat("_AlphaValue", this.startTexGlowRate);
            };
            
            // ロゴエフェクトマテリアル
            this.logoMaterialPart1 = this.logoEffect.transform.FindChild("title01").GetComponent<Renderer>().material;
            this.logoMaterialPart2 = this.logoEffect.transform.FindChild("title01_lp").GetComponent<Renderer>().material;
            // glowFire sits under the logo effect, while both fire particle systems sit under the
            // loading spark parent.
            this.glowFire = this.logoEffect.transform.FindChild("GlowFire01_add").GetComponent<ParticleSystem>();
            this.particleFire1 = this.loadingSparkParent.transform.FindChild("FireParticleBit01_add").GetComponent<ParticleSystem>();
            this.particleFire2 = this.loadingSparkParent.transform.FindChild("FireParticleBit02_add").GetComponent<ParticleSystem>();
            // This is the renderer on the logo effect object itself, written to alongside the two
            // child materials.
            this.logoEffectRenderer = this.logoEffect.GetComponent<Renderer>();
        }
        
        /// <summary>
        /// ローディング終了
        /// </summary>
        public IEnumerator StopLoading(System.Action Callback = null)
        {
            // Glow is stopped again each frame until no clip at all is playing, so any other
            // running clip also delays the callback.
            while(this.AnimationController.isPlaying)
            {
                this.AnimationController.Stop("Glow");
                yield return null;
            }
            if (Callback != null) Callback();
            yield return null;
        }
        
        /// <summary>
        /// ローディング中表示を開始する
        /// </summary>
        public IEnumerator LoadingEffect()
        {
            // The sparks are turned on at once, before the two-second delay and the label change.
            this.loadingSparkParent.SetActive(true);
            // 待ち
            yield return new WaitForSeconds(2f);
            // 通常ローディング
            this.loadingLabel.text = Text.Get("loading.note");
            this.AnimationController.Play("Loading");
            while(this.AnimationController.isPlaying)
            {
                yield return null;
            }
            // Glow starts only after Loading and every other clip have finished, and it is not
            // awaited.
            this.AnimationController.Play("Glow");
            yield return null;
        }
        
        /// <summary>
        /// ローディング終了演出
        /// </summary>
        private IEnumerator FinishLoadingEffect()
        {
            // 演出終了
            this.StartCoroutine(StopLoading());
            // アニメーションの再生
            AnimationController.Play("FinishLoading");
            // StopLoading was started without being awaited, so this waits until FinishLoading and
            // anything else have stopped playing.
            yield return new WaitWhile(() =>
            {
                return this.AnimationController.isPlaying;
            });
            yield return null;

        }
        /// <summary>
        /// 入口演出開始
        /// </summary>
        public IEnumerator EnterEffect(bool noStart = true)
        {
            // スタートテクスチャの表示切替
            this.startTexture.gameObject.SetActive(noStart);

            // ローディングを終了
            yield return this.StartCoroutine(this.FinishLoadingEffect());
            // アニメーションの再生
            this.AnimationController.Play("EnterTitle");
            // StartButtonGlow is started only after EnterTitle finishes and is left playing;
            // QuitEffect and the dialog effects stop it.
            yield return new WaitWhile(() =>
            {
                return this.AnimationController.isPlaying;
            });

            // アニメーションの再生
            this.AnimationController.Play("StartButtonGlow");

            yield return null;
        }
        
        /// <summary>
        /// 初期化モードが有効かどうか
        /// </summary>
        private bool isEnabledInitializedMode = false;
        /// <summary>
        /// Nothing in this class reads this flag.
        /// </summary>
        public bool IsEnabledInitializedMode
        {
            get { return this.isEnabledInitializedMode; }
            set { this.isEnabledInitializedMode = value; }
        }
        
        /// <summary>
        /// タッチ
        /// </summary>
        private bool isTouching = false;
        /// <summary>
        /// Read-only for callers; the value is refreshed every frame by the subscription set up in
        /// Start.
        /// </summary>
        public bool IsTouching
        {
            get { return this.isTouching; }
        }

        /// <summary>
        /// ユーザーデータ初期化モードに移動する
        /// </summary>
        public IEnumerator ShowHiddenCommandMode()
        {
            // Set from the Show callback. If Show calls back at once, the loop never yields and
            // the coroutine ends in the same frame.
            var bShowed = false;
            this.hiddenCommandController.Initialize();
            this.hiddenCommandController.Show(() => {
                bShowed = true;
            });
            while (!bShowed)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 退場演出開始
        /// </summary>
        public IEnumerator QuitEffect(bool isFirstLogin = false)
        {
            // パーティクル停止
            this.particleFire1.Stop();
            // The particles are stopped on both paths, before any clip changes.
            this.particleFire2.Stop();
            this.glowFire.Stop();

            // On first login the current playback is allowed to finish before FirstStart plays.
            // Otherwise StartButtonGlow is cut off and QuitTitle starts at once.
            if (isFirstLogin)
            {
                while(this.AnimationController.isPlaying)
                {
                    yield return null;
                }
                
                // 最初のエフェクト
                this.AnimationController.Play("FirstStart");
            }
            else
            {
                this.AnimationController.Stop("StartButtonGlow");
                // アニメーションの再生
                this.AnimationController.Play("QuitTitle");
            }

            // 再生中待機
            while(this.AnimationController.isPlaying)
            {
                // Waits for every clip, not only the one just started.
                yield return null;
            }
            yield return null;
        }
        
        /// <summary>
        /// ダイアログ表示
        /// </summary>
        public IEnumerator ShowDialogEffect(System.Action Callback = null)
        {
            // パーティクル停止
            this.particleFire1.Stop();
            this.particleFire2.Stop();
            this.glowFire.Stop();
            
            // StartButtonGlow is stopped before ShowDialog plays; HideDialogEffect restarts it.
            this.AnimationController.Stop("StartButtonGlow");
            // アニメーションの再生
            AnimationController.Play("ShowDialog");

            // 再生中待機
            while (this.AnimationController.IsPlaying("ShowDialog"))
            {
                // Only ShowDialog is awaited, so other clips that are still playing do not delay
                // the callback.
                yield return null;
            }
            if (Callback != null) Callback();
            yield return null;
        }
        /// <summary>
        /// ダイアログ表示
        /// </summary>
        public IEnumerator ShowDialogEffect2(System.Action Callback = null)
        {
            // パーティクル停止
            this.particleFire1.Stop();
            this.particleFire2.Stop();
            this.glowFire.Stop();
            
            // Unlike ShowDialogEffect, this variant waits until no clip is playing at all.
            this.AnimationController.Stop("StartButtonGlow");
            
            // アニメーションの再生
            AnimationController.Play("ShowDialog2");

            // 再生中待機
            while(this.AnimationController.isPlaying)
            {
                yield return null;
            }
            
            if (Callback != null) Callback();
            yield return null;
        }
        
        /// <summary>
        /// ダイアログ退場
        /// </summary>
        public IEnumerator HideDialogEffect(System.Action Callback = null)
        {
            // パーティクル再開
            particleFire1.startDelay = 0f;
            // Zeroing startDelay makes the particles resume right away instead of after their
            // configured delay.
            particleFire2.startDelay = 0f;
            glowFire.startDelay = 0f;

            particleFire1.Play();
            particleFire2.Play();
            glowFire.Play();
            
            // アニメーションの再生
            AnimationController.Play("HideDialog");

            // 再生中待機
            while(AnimationController.IsPlaying("HideDialog"))
            {
                yield return null;
            }
            
            // The glow restarts after HideDialog ends and before the callback runs.
            this.AnimationController.Play("StartButtonGlow");

            if (Callback != null) Callback();
            yield return null;
        }
        
        /// <summary>
        /// ダイアログマスク非表示
        /// </summary>
        public IEnumerator RemoveDialogMask(System.Action Callback = null)
        {
            // アニメーションの再生
            AnimationController.Play("RemoveDialogMask");

            // 再生中待機
            while(AnimationController.isPlaying)
            {
                // Waits until every clip has stopped, not only RemoveDialogMask.
                yield return null;
            }

            if (Callback != null) Callback();
            yield return null;
        }
    }
}
