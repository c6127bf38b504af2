/*
 * Drives one scenario cell in a world-map list. Initialize fills the title, subtitle, banners and
 * type label from a LimitedScenarioViewModel and starts the cell fully transparent. The Display
 * and Hide methods fade its alpha in or out. Every frame, Update re-checks whether the scenario is
 * within its time window. The nullable cache makes only a change of state switch the button on or
 * off, rewrite the time text and apply grayscale. Taps raise the Tap event with the cell's
 * GameObject, and Dispose releases the sub-banner texture loaded in Initialize.
 */
using System;
using UnityEngine;
using System.Collections;
using Landetix.Model.WorldMap;
using Landetix.Model.WorldMap.Limited;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.Library.Resource;
using Landetix.Library;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.WorldMap.Limited
{
    /// <summary>
    /// 常設シナリオのタイトルセル
    /// </summary>
    [RequireComponent(typeof(DeALAudioPlayer))]
    public class LimitedScenarioCellController : GameBehaviour, ICellController
    {
        [SerializeField] private GameObject titleLabel;
        [SerializeField] private UILabel rewardLabel;
        [SerializeField] private UITexture bannerTexture;
        [SerializeField] private UITexture bannerSubTexture;
        [SerializeField] private UISprite remainingTimeBgSprite;
        [SerializeField] private UILabel remainingTimeLabel;
        [SerializeField] private GameObject labelTexture;
        [SerializeField] private UILabel typeTextLabel;

        [SerializeField] private GameObject[] grayScaleGameObjects;

        /// <summary>
        /// Starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event Action<GameObject> Tap = (a) => { };

        private LimitedScenarioViewModel viewModel;

        public LimitedScenarioViewModel ViewModel
        {
            get
            {
                return this.viewModel;
            }
        }

        private Animation anim;
        private DeALAudioPlayer audioPlayer;
        /// <summary>
        /// Null until the first check, so the first call to SetupInTimeLimitationOrNot always
        /// applies a state.
        /// </summary>
        private bool? isInTimeLimitationCache = null;

        public void Initialize(LimitedScenarioViewModel viewModel)
        {
            var uiWidget = GetComponent<UIWidget>();
            // The cell stays invisible until one of the Display methods raises alpha to 1.
            uiWidget.alpha = 0f;

            this.viewModel = viewModel;
            this.titleLabel.gameObject.GetComponent<UILabel>().text = viewModel.Title;
            this.rewardLabel.text = viewModel.SubTitle;

            // Must come after viewModel is assigned, since it reads the time state from it.
            SetupInTimeLimitationOrNot();

            this.audioPlayer = GetComponent<DeALAudioPlayer>();

            this.bannerTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(Path.LimitedScenario.BannerPath(viewModel.ID));
            // A null sub-banner ID hides the sub texture, and Dispose then has nothing to release.
            if (viewModel.BannerSubTextureID != null)
            {
                this.bannerSubTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(Path.LimitedScenario.BannerSubPath(viewModel.BannerSubTextureID.Value));    
            }
            else
            {
                this.bannerSubTexture.gameObject.SetActive(false);
            }

            // ラベルの設定
            if (this.viewModel.IsShowLabel)
            {
                this.typeTextLabel.text = this.viewModel.LabelTypeText;
            }
            else
            {
                this.labelTexture.SetActive(false);
            }

        }

        public uint ID
        {
            get
            {
                return this.viewModel.ID;
            }
        }

        public void Display(System.Action callback)
        {
            // Fades to full alpha in 0.15 seconds, then calls callback, which must not be null.
            var anim = TweenAlpha.Begin(gameObject, 0.15f, 1);
            anim.AddOnFinished(() =>
            {
                callback();
            });
        }

        public void DisplayImmediately()
        {
            // A zero duration sets the alpha at once.
            TweenAlpha.Begin(gameObject, 0f, 1);
        }

        public void DisplaySubItem(System.Action callback = null)
        {
            // The callback runs on the coroutine's first step, before its yield, so it fires
            // during this call.
            StartCoroutine(GetDislpaySubItemIEnumerator(callback));
        }

        public void DisplaySubItemImmediately()
        {

        }

        private IEnumerator GetDislpaySubItemIEnumerator(System.Action callback)
        {
            if (callback != null)
            {
                callback();
            }
            yield return null;
        }

        public void Hide(System.Action callback)
        {
            // Fades out over 0.5 seconds; callback is called without a null check.
            var anim = TweenAlpha.Begin(gameObject, 0.5f, 0f);
            anim.AddOnFinished(() =>
            {
                callback();
            });
        }

        public void HideImmediately()
        {
            TweenAlpha.Begin(gameObject, 0f, 0f);
        }

        public void OnCellClick()
        {
            this.Tap(gameObject);
        }

        public bool IsEqual(AbstractWarFieldViewModel viewModel)
        {
            // Compares the models' IDs, whereas the ID property reads the view model's own ID.
            return this.ViewModel.Model.ID == viewModel.Model.ID;
        }

        public GameObject GetTitleLabel()
        {
            return this.titleLabel;
        }

        public GameObject GetCell()
        {
            return this.gameObject;
        }

        public void Dispose()
        {
            // Releases only the sub-banner path; it is skipped when Initialize did not load a sub
            // banner.
            if (this.viewModel.BannerSubTextureID != null)
            {
                CachedResourceManager.Instance.DisposeResource(Path.LimitedScenario.BannerSubPath(this.viewModel.BannerSubTextureID.Value));
            }
        }

        /// <summary>
        /// 制限時間の表示/非表示処理を行う
        /// </summary>
        private void SetupInTimeLimitationOrNot()
        {
            var isInTimeLimitation = this.viewModel.IsInTimeLimitation;

            // Trace: on the first frame the cache is null, so the state is applied. Later frames
            // with the same value return here, and a change from true to false applies the new
            // state once.
            if(isInTimeLimitationCache != null && this.isInTimeLimitationCache == isInTimeLimitation)
            {
                return;
            }

            this.isInTimeLimitationCache = isInTimeLimitation;

            // The remaining-time text is written only when the state changes, not refreshed on
            // every frame.
            if (isInTimeLimitation)
            {
                SetEnabledButtonAction(true);
                remainingTimeLabel.text = viewModel.GetReminingString();
            }
            else
            {
                // Outside the window the cell cannot be tapped, and it shows the time until the
                // next opening.
                SetEnabledButtonAction(false);

                // 開放前カラー
                remainingTimeBgSprite.spriteName = "TimeBlue";

                // 開放開始までの時間を表示
                remainingTimeLabel.text = viewModel.GetNextOpeningReminingString();

                // グレースケール化
                foreach (var target in this.grayScaleGameObjects)
                {
                    // Each listed object needs an IGrayScaleComponent; otherwise the cast yields
                    // null and Apply throws.
                    var grayScaleComponent = target.GetComponent(typeof(IGrayScaleComponent)) as IGrayScaleComponent;
                    grayScaleComponent.Apply(1.5f, 0f);
                }
            }
        }

        /// <summary>
        /// タップボタン動作の有効無効パラメータを設定
        /// </summary>
        /// <param name="enabled"></param>
        private void SetEnabledButtonAction(bool enabled)
        {
            // Expects UIPlayAnimation and UIButton on this same GameObject.
            GetComponent<UIPlayAnimation>().enabled = enabled;
            GetComponent<UIButton>().enabled = enabled;
        }

        /// <summary>
        /// タップされたときのアニメを再生する
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        private IEnumerator StartToTapAnimation(System.Action callback)
        {
            // Touches stay blocked under this key until the click animation ends and callback has
            // run.
            TouchGuardManager.Guard("LimitedScenarioCellController.TapAnimation");

            this.audioPlayer.Play();

            // Uses anim from Start, so this can only run after Start.
            anim.Play("ButtonClicked");

            while (anim.isPlaying)
            {
                yield return null;
            }

            callback();
            TouchGuardManager.Unguard("LimitedScenarioCellController.TapAnimation");
            yield return null;
        }

        private void Start()
        {
            this.anim = GetComponent<Animation>();
        }


        /// <summary>
        /// Polls each frame so the cell switches between open and closed while it is on screen.
        /// </summary>
        private void Update()
        {
            SetupInTimeLimitationOrNot();
        }
    }
}
