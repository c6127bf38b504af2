/*
 * Drives one row of the challenge war field ranking list, showing a player's name, rank, score,
 * grade icon and character icon. Initialize binds a data item and a click callback, and styles the
 * labels and background from the modeSettings entry that matches the chosen ModeType. BeforeDetach
 * undoes that binding, and every rebind has to go through it so the callback is not subscribed
 * twice. ChangeItemData and UpdateRank run coroutines that fade the rank and score labels out,
 * swap their text and fade them back. Because the class runs in edit mode, Update also restyles
 * the row whenever the serialized mode field changes in the inspector.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using TeldaRel.Transaction;

using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.UI;

using Landetix.GameComponent.ChallengeWarField.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Friend;
using Landetix.Library;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    using Dao = TeldaRel.Transaction.Dao;
    [ExecuteInEditMode]
    public class ChallengeWarFieldRankingGridItem : GameBehaviour
    {
        /// <summary>
        /// Inspector-set colours for one label; UpdateMode copies TopColor and BottomColor into the
        /// label's gradient and EffectColor into its effect colour.
        /// </summary>
        [Serializable]
        private class FontSetting
        {
            [SerializeField]
            private Color topColor = default(Color);

            [SerializeField]
            private Color bottomColor = default(Color);

            [SerializeField]
            private Color effectColor = default(Color);

            public Color TopColor { get { return this.topColor; } }
            public Color BottomColor { get { return this.bottomColor; } }
            public Color EffectColor { get { return this.effectColor; } }
        }

        /// <summary>
        /// Styling for one ModeType: colours for the rank, score and name labels and a background
        /// sprite name. UpdateMode takes the first entry whose Mode matches, so if two entries
        /// share a mode only the earlier one is used.
        /// </summary>
        [Serializable]
        private class ModeSetting
        {
            [SerializeField]
            private ModeType mode = default(ModeType);

            [SerializeField]
            private FontSetting rankFont = default(FontSetting);

            [SerializeField]
            private FontSetting scoreFont = default(FontSetting);

            [SerializeField]
            private FontSetting nameFont = default(FontSetting);

            [SerializeField]
            private String bgSpriteName = default(String);

            public ModeType Mode { get { return this.mode; } }

            public FontSetting RankFont { get { return this.rankFont; } }
            public FontSetting ScoreFont { get { return this.scoreFont; } }
            public FontSetting NameFont { get { return this.nameFont; } }

            public String BGSpriteName { get { return this.bgSpriteName; } }
        }

        /// <summary>
        /// Chosen per row by ChallengeWarFieldRankingItemContent: Self for the logged-in player,
        /// TopRanks for other players in the top ranks view, and Friends otherwise.
        /// </summary>
        public enum ModeType
        {
            Friends,
            TopRanks,
            Self,
        }

        [SerializeField]
        private List<ModeSetting> modeSettings = default(List<ModeSetting>);

        /// <summary>
        /// Requested mode; UpdateMode restyles only when this differs from currentMode, which
        /// records the mode last applied.
        /// </summary>
        [SerializeField]
        private ModeType mode = default(ModeType);

        [SerializeField]
        private UILabel nameLabel = default(UILabel);

        [SerializeField]
        private UILabel rankLabel = default(UILabel);

        [SerializeField]
        private UILabel rankUnitLabel = default(UILabel);

        [SerializeField]
        private UILabel scoreLabel = default(UILabel);

        [SerializeField]
        private GradeIcon gradeIcon = default(GradeIcon);

        [SerializeField]
        private GameObject characterIconPlaceholder = default(GameObject);

        [SerializeField]
        private GameObject itemIconPrefab = default(GameObject);

        /// <summary>
        /// Passed to ItemIcon.AddDepth once, when the icon is created.
        /// </summary>
        [SerializeField]
        private int itemIconDepthOffset = 60;

        [SerializeField]
        private UIButton button = default(UIButton);

        /// <summary>
        /// EnableButton toggles only this collider and leaves the UIButton component itself
        /// untouched.
        /// </summary>
        [SerializeField]
        private Collider buttonCollider = default(Collider);

        [SerializeField]
        private UICompositeButtonSpriteColor gridItemCompositeButtonSpriteColor = default(UICompositeButtonSpriteColor);

        [SerializeField]
        private UISprite bgSprite = default(UISprite);

        [SerializeField]
        private AnimatedAlpha containerAlpha = default(AnimatedAlpha);

        [SerializeField]
        private Animation selfAnimation = default(Animation);

        private ModeType currentMode = default(ModeType);

        private ItemIcon itemIcon = default(ItemIcon);

        /// <summary>
        /// Handler that Initialize subscribes to ButtonClicked, kept so BeforeDetach can remove
        /// exactly that handler and ChangeItemDataRoutine can pass it back in.
        /// </summary>
        private Action onButtonClicked = default(Action);

        /// <summary>
        /// Set by InitMode so the forced Friends styling runs only once, whether Start or
        /// Initialize comes first.
        /// </summary>
        private bool isModeInitialized = default(bool);

        /// <summary>
        /// Starts with an empty handler, so OnButtonClicked can invoke the event without a null
        /// check.
        /// </summary>
        public event Action ButtonClicked = delegate { };

        public IChallengeWarFieldRankingItemData ItemData
        {
            get;
            private set;
        }

        private void Start()
        {
            this.InitMode();
        }

        /// <summary>
        /// Runs every frame, in edit mode too; UpdateMode returns at once unless mode has changed
        /// since the last styling.
        /// </summary>
        private void Update()
        {
            this.UpdateMode(false);
        }

        /// <summary>
        /// Expects BeforeDetach to have run since any earlier Initialize with data; otherwise the
        /// old handler stays subscribed and one click fires both. A null itemData blanks the labels
        /// and grade icon, hides the character icon and subscribes no handler.
        /// </summary>
        public void Initialize(IChallengeWarFieldRankingItemData itemData, ModeType mode, Action onButtonClicked)
        {
            // Applies the one-time Friends styling first, so the UpdateMode below restyles only
            // when the requested mode differs from Friends.
            this.InitMode();

            this.mode = mode;
            this.UpdateMode();

            this.ItemData = itemData;
            // Swaps a null callback for an empty one before it is stored and subscribed below.
            onButtonClicked = onButtonClicked ?? delegate {};

            // Creates the character icon on first use; the code below relies on itemIcon being
            // non-null.
            this.InitItemIcon();

            IChallengeWarFieldProfileData profile = null;
            if (itemData == null)
            {
                this.nameLabel.text = String.Empty;
                this.rankLabel.text = String.Empty;
                this.scoreLabel.text = String.Empty;
                this.gradeIcon.Initialize(0, null);
            }
            else
            {
                this.onButtonClicked = onButtonClicked;
                this.ButtonClicked += this.onButtonClicked;

                profile = itemData.Profile;

                this.nameLabel.text = profile.Name;
                this.rankLabel.text = itemData.Rank.ToString();
                // For example, a score of 1234567 formats as "1,234,567" where the culture's group
                // separator is a comma, becomes "1 ,234 ,567" after the replace, and is then
                // passed through ConvertNarrowNumberToWideNumber.
                this.scoreLabel.text = string.Format("{0:#,0}", itemData.Score).Replace(",", " ,").ConvertNarrowNumberToWideNumber();

                // The grade master can be absent; no entry is looked up then, and the grade icon
                // is reset below.
                GradeMaster gradeMaster = Dao.GetInstance<GradeMaster>();
                GradeMasterEntry gradeMasterEntry = null;
                if (gradeMaster != null)
                {
                    gradeMasterEntry = gradeMaster.GetFirstMatchedEntry<GradeMasterEntry>(entry => entry.ID == profile.Grade);
                }

                // The grade is shown only when a master entry matches profile.Grade and
                // FriendUtil.IsShowGradeEstimate accepts the profile's LastPlayData; otherwise
                // Initialize(0, null) clears the icon.
                if (gradeMasterEntry != null && FriendUtil.IsShowGradeEstimate(profile.LastPlayData))
                {
                    this.gradeIcon.Initialize(gradeMasterEntry.ID, gradeMasterEntry.Name);
                }
                else 
                {
                    this.gradeIcon.Initialize(0, null);
                }               
            }

            // A CharacterID of 0 means no character, so the icon is hidden; UpdateCharacter also
            // hides it when the inventory lookup returns null.
            if (profile != null && profile.CharacterID != 0)
            {
                this.itemIcon.gameObject.SetActive(true);

                IItem characterItem = null;    
                characterItem = InventoryDataModel.GetItemData<CharacterItemData>(InventoryItemType.Character, profile.CharacterID);
                this.UpdateCharacter(characterItem);
            }
            else
            {
                this.itemIcon.gameObject.SetActive(false);
            }

            // Leaves the row fully visible, so a row hidden with HideImmediately reappears when it
            // is rebound.
            this.containerAlpha.alpha = 1;
        }

        /// <summary>
        /// Removes the handler Initialize subscribed and clears the data, so a pooled row can be
        /// rebound without stacking handlers. A second call does nothing more, because it finds
        /// onButtonClicked null.
        /// </summary>
        public void BeforeDetach()
        {
            if (this.onButtonClicked != null)
            {
                this.ButtonClicked -= this.onButtonClicked;
            }

            this.ItemData = null;
            this.onButtonClicked = null;
        }

        public void OnButtonClicked()
        {
            this.ButtonClicked();
        }

        public void EnableButton(bool enabled)
        {
            this.buttonCollider.enabled = enabled;
        }

        /// <summary>
        /// Plays the "ListIn" clip on selfAnimation; ShowImmediately instead sets the container
        /// alpha straight to 1.
        /// </summary>
        public void Show()
        {
            this.selfAnimation.Play("ListIn");
        }

        public void ShowImmediately()
        {
            this.containerAlpha.alpha = 1;
        }

        public void HideImmediately()
        {
            this.containerAlpha.alpha = 0;
        }

        /// <summary>
        /// Rebinds the row to new data while keeping its mode and click handler. A duration of 0 or
        /// less swaps at once; otherwise the swap happens between a fade-out and a fade-in.
        /// </summary>
        public void ChangeItemData(IChallengeWarFieldRankingItemData itemData, float duration = 0)
        {
            StartCoroutine(this.ChangeItemDataRoutine(itemData, duration));
        }

        private IEnumerator ChangeItemDataRoutine(IChallengeWarFieldRankingItemData itemData, float duration)
        {
            // Captured before BeforeDetach clears onButtonClicked, so the same handler goes back
            // into Initialize.
            ModeType currentMode = this.mode;
            Action onButtonClicked = this.onButtonClicked;

            if (duration <= 0)
            {
                this.BeforeDetach();
                this.Initialize(itemData, currentMode, onButtonClicked);
                yield break;
            }
            
            bool waiting = true;
            // Only the rank tween's completion is awaited; both tweens start together with the
            // same duration, so the score fade ends at the same time.
            TweenAlpha hide = TweenAlpha.Begin(this.rankLabel.gameObject, duration, 0);
            TweenAlpha.Begin(this.scoreLabel.gameObject, duration, 0);
            hide.SetOnFinished(() => waiting = false);
            while (waiting)
            {
                yield return null;
            }

            // Initialize does not reset the labels' own alpha, so the new text stays transparent
            // until the fade-in below.
            this.BeforeDetach();
            this.Initialize(itemData, currentMode, onButtonClicked);

            waiting = true;
            TweenAlpha show = TweenAlpha.Begin(this.rankLabel.gameObject, duration, 1);
            TweenAlpha.Begin(this.scoreLabel.gameObject, duration, 1);
            show.SetOnFinished(() => waiting = false);
            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Refreshes the rank label from ItemData.Rank, which
        /// ChallengeWarFieldRankingItemContent.ChangeRank sets beforehand; ItemData must not be
        /// null here.
        /// </summary>
        public void UpdateRank(float duration = 0)
        {
            StartCoroutine(this.UpdateRankRoutine(duration));
        }

        private IEnumerator UpdateRankRoutine(float duration)
        {
            // Skips the fade when the label already shows the rank, for example rank 5 with the
            // label already reading "5".
            if (this.rankLabel.text == this.ItemData.Rank.ToString())
            {
                yield break;
            }

            if (duration <= 0)
            {
                this.rankLabel.text = this.ItemData.Rank.ToString();
                yield break;
            }
            
            // Fades only the rank label out, swaps its text, then fades it back in; each phase
            // takes duration seconds, so a duration of 0.3 makes the whole change take 0.6
            // seconds.
            bool waiting = true;
            TweenAlpha hide = TweenAlpha.Begin(this.rankLabel.gameObject, duration, 0);
            hide.SetOnFinished(() => waiting = false);
            while (waiting)
            {
                yield return null;
            }

            this.rankLabel.text = this.ItemData.Rank.ToString();
            waiting = true;
            TweenAlpha show = TweenAlpha.Begin(this.rankLabel.gameObject, duration, 1);
            show.SetOnFinished(() => waiting = false);
            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Forces styling once because currentMode already defaults to Friends, the first enum
        /// value; without force, UpdateMode would return early and the labels would never get their
        /// Friends colours.
        /// </summary>
        private void InitMode()
        {
            if (this.isModeInitialized)
            {
                return;
            }
            this.isModeInitialized = true;

            this.mode = ModeType.Friends;
            this.UpdateMode(true);
        }
        
        /// <summary>
        /// Copies the matching ModeSetting colours onto the labels, using the rank colours for both
        /// the rank and rank-unit labels, and sets the background sprite. currentMode is updated
        /// even when no setting matches, so a missing entry leaves the earlier styling in place
        /// until mode changes again.
        /// </summary>
        private void UpdateMode(bool force = false)
        {
            if (!force && this.currentMode == this.mode)
            {
                return;
            }
            this.currentMode = this.mode;

            var setting = this.modeSettings.FirstOrDefault(ms => ms.Mode == this.mode);
            if (setting != null)
            {
                this.rankLabel.gradientTop = setting.RankFont.TopColor;
                this.rankLabel.gradientBottom = setting.RankFont.BottomColor;
                this.rankLabel.effectColor = setting.RankFont.EffectColor;

                this.rankUnitLabel.gradientTop = setting.RankFont.TopColor;
                this.rankUnitLabel.gradientBottom = setting.RankFont.BottomColor;
                this.rankUnitLabel.effectColor = setting.RankFont.EffectColor;

                this.scoreLabel.gradientTop = setting.ScoreFont.TopColor;
                this.scoreLabel.gradientBottom = setting.ScoreFont.BottomColor;
                this.scoreLabel.effectColor = setting.ScoreFont.EffectColor;

                this.nameLabel.gradientTop = setting.NameFont.TopColor;
                this.nameLabel.gradientBottom = setting.NameFont.BottomColor;
                this.nameLabel.effectColor = setting.NameFont.EffectColor;

                this.bgSprite.spriteName = setting.BGSpriteName;
            }
        }
        
        /// <summary>
        /// Builds the character icon once under characterIconPlaceholder, at size 90 with a wood
        /// frame and without attribute or rarity star. It then adds every UIBasicSprite under the
        /// button, except the button's own sprite, as a target of
        /// gridItemCompositeButtonSpriteColor. GetComponentsInChildren without arguments skips
        /// inactive objects, so only sprites active at that moment are added.
        /// </summary>
        private void InitItemIcon()
        {
            if (this.itemIcon == null)
            {
                var go = NGUITools.AddChild(this.characterIconPlaceholder, this.itemIconPrefab);
                var itemIcon = go.GetComponent<ItemIcon>();

                itemIcon.SetScale(ItemIcon.ScaleType.Size90);
                var characterIcon = itemIcon.GetComponentInChildren<CharacterItemIcon>();
                characterIcon.EnableAttribute = false;
                characterIcon.EnableRarityStar = false;
                characterIcon.SetFrameMode(CharacterItemIcon.FrameMode.Wood);
                itemIcon.AddDepth(this.itemIconDepthOffset);
                this.itemIcon = itemIcon;
                
                var buttonSprite = this.button.GetComponent<UIBasicSprite>();
                var sprites = this.button.GetComponentsInChildren<UIBasicSprite>();
                foreach (var sprite in sprites)
                {
                    if (buttonSprite != sprite)
                    {
                        this.gridItemCompositeButtonSpriteColor.AddTargetSprite(sprite);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the icon with ItemIcon.ShowType.Opend when a character item was found, and hides
        /// it when the inventory had no matching item.
        /// </summary>
        private void UpdateCharacter(IItem characterItem)
        {
            if (characterItem == null) 
            {
                this.itemIcon.gameObject.SetActive(false);
                return;
            }
            
            this.itemIcon.gameObject.SetActive(true);
            this.itemIcon.Initialize(characterItem, ItemIcon.ShowType.Opend);
        }
    }
}
