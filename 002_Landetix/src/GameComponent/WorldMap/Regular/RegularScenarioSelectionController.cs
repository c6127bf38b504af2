/*
 * Drives the regular scenario selection screen around the list controller on the same GameObject:
 * it shows and hides the world title, subtitle and cleared mark, and turns list and world-model
 * events into its own. Initialize subscribes to the model's SelectScenario and to the list's focus
 * and snap events, and leaves everything hidden until Display brings the title and cells in,
 * animated or at once. When the model reports a selection, the title scales down, the subtitle
 * shows the scenario's title and year, and the cells hide; only then does ScenarioSelected fire.
 * Focus changes toggle each model's CanTap, so only the focused scenario accepts taps.
 */
using Landetix.Library.Resource;
using Landetix.Model.WorldMap;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Hud;
using System.Collections;
using System;
using UnityEngine;
using TeldaRel;

namespace Landetix.GameComponent.WorldMap.Regular
{
    public class RegularScenarioSelectionController : GameBehaviour
    {
        /// <summary>
        /// Raised by OnClickSwitchButton.
        /// </summary>
        public event Action TransitToEventScenario = delegate{};
        public event Action<RegularScenarioViewModel> ScenarioSelected = delegate(RegularScenarioViewModel a){};
        
        /// <summary>
        /// Carries the list's snap starts as scenario models, only while the screen is shown.
        /// </summary>
        public event Action<RegularScenarioViewModel> StartToSnap = delegate{};
        
        private WorldViewModel worldViewModel;

        private RegularScenarioListController scenarioListController;
        
        [SerializeField]
        private GameObject warFieldSelectionParent;
        [SerializeField]
        private GameObject deckSelectionParent;
        
        [SerializeField]
        private GameObject subtitleGo;
        [SerializeField]
        private UILabel subtitleLabel;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UISprite completedSprite;
        [SerializeField]
        private UITexture titleTextTexture;

        [SerializeField]
        private GameObject titleBackground;

        /// <summary>
        /// Set by Display and cleared at the end of HideForWorldSelect; OnStartToSnap drops events
        /// while it is false.
        /// </summary>
        private bool isShown = false;


        private void Start()
        {
        }


        private void Update()
        {
        }
        
        
        /// <summary>
        /// Needs a RegularScenarioListController on the same GameObject; the title parts are hidden
        /// and the cells hidden at once, so nothing shows until Display.
        /// </summary>
        public void Initialize(WorldViewModel worldViewModel)
        {
            this.worldViewModel = worldViewModel;
            this.worldViewModel.SelectScenario += this.OnTransitToScenarioSelectedState;

            scenarioListController = this.GetComponent<RegularScenarioListController>();
            scenarioListController.Focus += OnFocus;
            scenarioListController.FocusOut += OnFocusOut;
            scenarioListController.StartToSnap += this.OnStartToSnap;

            SetTitleTexture(worldViewModel.WorldID);

            this.titleTextTexture.gameObject.SetActive(false);
            this.titleLabel.gameObject.SetActive(false);
            this.subtitleGo.SetActive(false);
            this.titleBackground.gameObject.SetActive(false);

            this.scenarioListController.HideCellsImmediately();
        }

        
        // 初期化処理終了後の処理
        public void Display(Action callback = null, bool showImmediately = false)
        {
            // Set before the routine starts, so snap events raised while the cells appear are
            // forwarded.
            this.isShown = true;

            this.titleTextTexture.gameObject.SetActive(true);
            this.titleBackground.gameObject.SetActive(true);
            this.titleLabel.gameObject.SetActive(true);
            this.subtitleGo.SetActive(true);

            IEnumerator displayRoutine = showImmediately
                    ? this.GetDisplayImmediatelyEnumerator(callback)
                    : this.GetDisplayEnumerator(callback);
                    
            StartCoroutine(displayRoutine);
            
            // The cleared mark follows the world model's cleared state on each Display.
            this.completedSprite.gameObject.SetActive(worldViewModel.IsCleared());
        }
        
        
        private IEnumerator GetDisplayEnumerator(Action callback)
        {
            this.GetComponent<Animation>().Play("TitleScaleUp");

            var waitCount = 0;
            var waitedCount = 0;

            // Fades the subtitle to transparent over 0.33 s; its finish callback is counted so the
            // routine can wait for it.
            var alpha = TweenAlpha.Begin(this.subtitleGo, 0.33f, 0f);
            waitCount++;
            alpha.AddOnFinished(() =>
            {
                waitedCount++;                
            });
            
            var scenarioListEnumerator = this.scenarioListController.GetDisplayCellsEnumerator();
            // The list's display routine is stepped inline and its yields passed on, so this
            // coroutine resumes only once every cell has finished.
            while (scenarioListEnumerator.MoveNext())
            {
                yield return scenarioListEnumerator.Current;
            }

            while(waitedCount < waitCount)
            {
                yield return null;
            }

            // The callback runs only after both the cells and the subtitle fade are done.
            if(callback != null)
            {
                callback();
            }

            yield return null;
        }
        
        
        private IEnumerator GetDisplayImmediatelyEnumerator(Action callback)
        {
            var clip = this.GetComponent<Animation>().GetClip("TitleScaleUp");
            // Setting the state's time to the clip length puts TitleScaleUp at its last frame
            // instead of playing it.
            this.GetComponent<Animation>()["TitleScaleUp"].time = clip.length;
            // A zero duration applies the transparent subtitle at once.
            var alpha = TweenAlpha.Begin(this.subtitleGo, 0f, 0f);
            
            this.scenarioListController.DisplayCellsImmediately();
            
            if(callback != null)
            {
                callback();
            }

            yield return null;
        }
        
        
        public void TransitToScenarioSelectedStateImmediately(RegularScenarioViewModel selectedScenarioViewModel)
        {
            this.EnterWarFieldSelectionImmediately(selectedScenarioViewModel);
        }
        
        
        /// <summary>
        /// Handles the world model's SelectScenario by running the animated transition as a
        /// coroutine on this component.
        /// </summary>
        private void OnTransitToScenarioSelectedState(RegularScenarioViewModel selectedScenarioModel)
        {
            StartCoroutine(GetEnteringWarFieldSelection(selectedScenarioModel));
        }
        
        
        private IEnumerator GetEnteringWarFieldSelection(RegularScenarioViewModel selectedScenarioModel)
        {
            HudManager.HideFooter();
            this.GetComponent<Animation>().Play("TitleScaleDown");

            var waitCount = 0;
            var waitedCount = 0;
            
            waitCount++;
            // Fades the subtitle in over 0.33 s and counts its finish, as the display fade does.
            var alpha = TweenAlpha.Begin(this.subtitleGo, 0.33f, 1f); 
            alpha.AddOnFinished(() =>
            {
                waitedCount++;
            });
            
            var title = selectedScenarioModel.Title;
            var subtitle = selectedScenarioModel.Year;
            
            // Enables the subtitle label's parent so the new title and year become visible.
            this.subtitleLabel.transform.parent.gameObject.SetActive(true);
            this.subtitleLabel.text = subtitle;
            this.titleLabel.text = title;
            
            var scenarioListHideEnumerator = this.scenarioListController.GetHideCellsEnumerator();
            while(scenarioListHideEnumerator.MoveNext())
            {
                yield return scenarioListHideEnumerator.Current;
            }
            
            while(waitedCount < waitCount)
            {
                yield return null;
            }
            
            // Raised only after the cells are hidden and the subtitle fade has finished.
            this.ScenarioSelected(selectedScenarioModel);
        }
        
        
        private void EnterWarFieldSelectionImmediately(RegularScenarioViewModel selectedScenarioViewModel)
        {
            HudManager.HideFooter();
            var clip = this.GetComponent<Animation>().GetClip("TitleScaleDown");
            // Moves TitleScaleDown to its end before playing, so the title takes its scaled-down
            // pose without visible motion.
            this.GetComponent<Animation>()["TitleScaleDown"].time = clip.length;
            this.GetComponent<Animation>().Play("TitleScaleDown");

            var alpha = TweenAlpha.Begin(this.subtitleGo, 0f, 1f); 
            
            var title = selectedScenarioViewModel.Title;
            var subtitle = selectedScenarioViewModel.Year;
            
            this.subtitleLabel.transform.parent.gameObject.SetActive(true);
            this.subtitleLabel.text = subtitle;
            this.titleLabel.text = title;
            this.scenarioListController.HideCellsImmediately();
        }
        
        
        // 世界マップ選択画面へ戻る時の演出
        public IEnumerator HideForWorldSelect(Action callback)
        {
            // The title fades out while the cells hide; the GameObject is deactivated and the
            // callback run only after every cell has finished.
            this.GetComponent<Animation>().Play("TitleFadeOut");
            
            var hideEnumerator = this.scenarioListController.GetHideCellsEnumerator();
            
            while(hideEnumerator.MoveNext())
            {
                yield return hideEnumerator.Current;
            }
            
            this.gameObject.SetActive(false);

            if(callback != null)
            {
                callback();
            }
            
            this.isShown = false;
        }
        
        
        public void OnClickSwitchButton()
        {
            this.TransitToEventScenario();    
        }
        
        
        private void OnFocus(RegularScenarioCellController scenarioController)
        {
            // A focused scenario accepts taps; OnFocusOut reverses this.
            var scenarioModel = scenarioController.ScenarioModel;
            scenarioModel.CanTap = true;
        }
        
        
        private void OnStartToSnap(RegularScenarioCellController scenarioController)
        {
            if(!this.isShown)
            {
                return;
            }
            
            var scenarioModel = scenarioController.ScenarioModel;
            
            this.StartToSnap(scenarioModel);
        }

        
        public void OnFocusOut(RegularScenarioCellController scenarioController)
        {
            var scenarioModel = scenarioController.ScenarioModel;
            scenarioModel.CanTap = false;
        }
        
        
        public GameObject GetWarFieldSelectionParent()
        {
            return this.warFieldSelectionParent;
        }
        
        
        public GameObject GetDeckSelectionParent()
        {
            return this.deckSelectionParent;
        }

        
        void OnDestroy()
        {
            // Detaches the three list handlers added in Initialize.
            scenarioListController.Focus -= OnFocus;
            scenarioListController.FocusOut -= OnFocusOut;
            scenarioListController.StartToSnap -= this.OnStartToSnap;
        }

        
        void SetTitleTexture(uint worldID)
        {
            // Loads the world's title texture from the resource cache and sizes the UITexture to
            // the texture's pixel width and height.
            var texture = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(Path.World.TitlePath(worldID));

            this.titleTextTexture.mainTexture = texture;
            this.titleTextTexture.width = texture.width;
            this.titleTextTexture.height = texture.height;
        }
    }
}
