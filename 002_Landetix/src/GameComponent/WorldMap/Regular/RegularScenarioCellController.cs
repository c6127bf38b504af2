/*
 * Drives one regular-scenario cell in the world map list. Initialize fills the title label, the
 * year label and the new badge from a RegularScenarioViewModel, and the visibility methods fade
 * the cell's alpha with NGUI TweenAlpha. Start sets the widget alpha to zero, so a cell stays
 * invisible until Display or DisplayImmediately runs. A click plays the attached audio player,
 * marks the scenario selected on the view model and raises Tap. Focus and FocusOut show or hide
 * the year label and pass the change to the view model. Initialize must run before clicks or focus
 * changes, because it stores the view model and audio player those use.
 */
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WorldMap.Regular;
using Landetix.Model.WorldMap;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Regular
{
    /// <summary>
    /// 通常シナリオのセルを担当する
    /// </summary>

    [RequireComponent(typeof(DeALAudioPlayer))]
    public class RegularScenarioCellController : GameBehaviour
    {
        [SerializeField]
        private UILabel titleLabel;

        [SerializeField]
        private UILabel yearLabel;

        [SerializeField]
        private GameObject newSprite;

        private DeALAudioPlayer audioPlayer;
        private RegularScenarioViewModel scenarioModel;

        private bool isClick = false;
        private bool isFocused = false;

        public event System.Action<GameObject> Tap;

        private float targetAlpha;

        public bool IsClick
        {
            get
            {
                return isClick;
            }
        }

        public bool IsFocused
        {
            get
            {
                return isFocused;
            }
        }

        // セルの透明度。この割合に合わせて、セルの透明度を徐々に変化させる
        public float TargetAlpha
        {
            get
            {
                return targetAlpha;
            }

            set
            {
                targetAlpha = value;
            }
        }

        /// <summary>
        /// この通常シナリオセルが持っている通常シナリオビューモデルを取得
        /// </summary>
        public RegularScenarioViewModel ScenarioModel
        {
            get
            {
                return scenarioModel;
            }
        }

        public void Display(System.Action callback)
        {
            // Fades to full opacity over 0.15 seconds and runs callback when the tween ends. The
            // lambda invokes callback without a check, so callback must be non-null.
            var tween = TweenAlpha.Begin(gameObject, 0.15f, 1f);
            tween.AddOnFinished(() => callback());
        }

        public void DisplayImmediately()
        {
            // A zero duration makes the tween jump straight to alpha 1 with no visible fade.
            TweenAlpha.Begin(gameObject, 0f, 1f);
        }

        public void DisplaySubItemImmediately()
        {
        }

        public void DisplaySubItem(System.Action callback = null)
        {
            if (callback != null)
            {
                callback();
            }
        }

        public void HideImmediately()
        {
            Debug.Log("HideImmediately");
            // A zero duration hides the cell at once. Hide is the version that fades over 0.15
            // seconds.
            TweenAlpha.Begin(gameObject, 0f, 0f);
        }

        public void Hide(System.Action callback)
        {
            var tween = TweenAlpha.Begin(gameObject, 0.15f, 0f);
            tween.AddOnFinished(() => callback());
        }

        void Start()
        {
            GetComponent<UIWidget>().alpha = 0f;
        }

        void Update()
        {
        }

        public void Initialize(RegularScenarioViewModel scenarioModel)
        {
            this.scenarioModel = scenarioModel;
            titleLabel.text = scenarioModel.Title;
            yearLabel.text = scenarioModel.Year;
            // The new badge shows only for a scenario that is new and not yet cleared. A cleared
            // scenario never shows it, even when it is still flagged new.
            newSprite.SetActive(scenarioModel.IsNew && !scenarioModel.IsCleared);
            audioPlayer = GetComponent<DeALAudioPlayer>();

            // Locked scenarios stay in the list, but their title is drawn at half opacity.
            if (scenarioModel.IsLocked)
            {
                titleLabel.alpha = 0.5f;
            }
        }

        /// <summary>
        /// UIButtonのEventDelegateから呼ばれる
        /// </summary>
        public void OnCellClick()
        {
            audioPlayer.Play();
            scenarioModel.SelectScenario();

            // Subscribers receive this cell's GameObject, not the controller itself.
            Tap(gameObject);
        }

        public void OnPressStart()
        {
        }

        public void OnClickEnd()
        {
            isClick = false;
        }

        public void Focus()
        {
            isFocused = true;
            // NGUITools.SetActive shows the year label only while the cell is focused. FocusOut
            // hides it again.
            NGUITools.SetActive(yearLabel.gameObject, true);

            scenarioModel.FocusScenario();
        }

        public void FocusOut()
        {
            isFocused = false;
            NGUITools.SetActive(yearLabel.gameObject, false);

            scenarioModel.FocusOutScenario();
        }
    }
}
