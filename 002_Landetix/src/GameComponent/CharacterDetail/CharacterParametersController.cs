/*
 * Fills one character detail screen: portrait materials, name labels, level and stat labels with
 * rank icons, luck and luck bonus, evolution button, trait tabs, skill or description panel,
 * special-feature panel and character type views. The base Initialize(CharacterModel) sets
 * everything from master data. Each richer overload calls it first, then overwrites level, stats,
 * rank icons, luck, trait tabs and type views with its own model's values. The portrait materials
 * are rebuilt from textures in the shared resource cache. UnloadTexture releases those textures
 * using the character ID kept by the last Initialize, so it only makes sense after Initialize has
 * run.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Evolution;
using Landetix.Model.Character.Trait;
using Landetix.Model.CharacterDetail;
using Landetix.Model.Friend;
using Landetix.Model.SpecialFeature;
using Landetix.Model.SpecialFeature.Character;

namespace Landetix.GameComponent.CharacterDetail
{
    public class CharacterParametersController : GameBehaviour
    {
        [SerializeField] private UITexture charBustupTextue = null;
        [SerializeField] private UITexture charBustupShadowTextue = null;
        /// <summary>
        /// Optional second bust-up targets. When assigned, they receive the same Material instance
        /// as the primary bust-up textures rather than a copy.
        /// </summary>
        [SerializeField] private UITexture charBustupTextue2 = null;
        [SerializeField] private UITexture charBustupShadowTextue2 = null;
        [SerializeField] private UITexture charFullbodyTextue = null;
        [SerializeField] private UILabel nameText = null;
        [SerializeField] private UILabel nameShadowText = null;
        [SerializeField] private UILabel nickText = null;
        [SerializeField] private UILabel nickShadowText = null;
        [SerializeField] private UILabel kanaText = null;
        [SerializeField] private UISprite attrIcon = null;
        [SerializeField] private UILabel commentText = null;
        [SerializeField] private UILabel levelText = null;
        [SerializeField] private UILabel powerText = null;
        [SerializeField] private UILabel attackText = null;
        [SerializeField] private UISprite attakIcon = null;
        [SerializeField] private UILabel defenceText = null;
        [SerializeField] private UISprite defenceIcon = null;
        [SerializeField] private UILabel wisdomText = null;
        [SerializeField] private UISprite wisdomIcon = null;
        [SerializeField] private UILabel belongingText = null;
        [SerializeField] private UILabel belonging2Text = null;
        [SerializeField] private UILabel costText = null;
        [SerializeField] private UILabel luckText = null;
        /// <summary>
        /// Luck bonus label and its animation. Every Initialize first hides and stops them; the
        /// overloads then set the animation to play automatically only when the model's bonus is
        /// above zero.
        /// </summary>
        [SerializeField] private UILabel luckLifeBonusText = null;
        [SerializeField] private Animation luckLifeBonusAnimation = null;
        [SerializeField] private UILabel evoText = null;
        [SerializeField] private UILabel serifText = null;
        [SerializeField] private JapaneseHyphenationText retsudenText = null;
        [SerializeField] private UISprite evoButtonSprite = null;
        [SerializeField] private CharacterDetailClanController clanContloller = null;
        [SerializeField] private CharacterTraitTabsController traitTabsController = null;
        [SerializeField] private CharacterSkillController charaSkillContloller = null;
        /// <summary>
        /// Exactly one of these two panels is active after Initialize. The choice depends on the
        /// character's attribute icon.
        /// </summary>
        [SerializeField] private GameObject SkillsPanelObject = null;
        [SerializeField] private GameObject DescPanelObject = null;
        /// <summary>
        /// Hidden by the base Initialize. Only shown again when the PROTECTION_BUTTON flag is
        /// passed to an overload that handles it.
        /// </summary>
        [SerializeField] private GameObject panelProtectionObject = null;

        /// <summary>
        /// Second set of stat labels and rank icons for the special-feature view. Only
        /// InitializeSpecialFeatureParameters writes them, and only for a character that has a
        /// special feature.
        /// </summary>
        [SerializeField] private UILabel featuredLevelText = null;
        [SerializeField] private UILabel featuredPowerText = null;
        [SerializeField] private UILabel featuredAttackText = null;
        [SerializeField] private UISprite featuredAttakIcon = null;
        [SerializeField]private UILabel featuredDefenceText = null;

        [SerializeField] private UISprite featuredDefenceIcon = null;
        [SerializeField]private UILabel featuredWisdomText = null;
        [SerializeField] private UISprite featuredWisdomIcon = null;
        [SerializeField] private SpecialFeatureSwitchButtonController specialFeatureSwitchButtonController = null;

        /// <summary>
        /// Badge whose label shows how many character types are matured. The badge is hidden when
        /// that count is zero.
        /// </summary>
        [SerializeField] private UISprite maturedCharacterTypesSprite;
        [SerializeField] private UILabel maturedCharacterTypesLabel;
        [SerializeField] private CharacterTypeController characterTypeController;

        /// <summary>
        /// Indexed by AttributeID - 2, so valid attribute IDs run from 2 to 7. The last two entries
        /// send the base Initialize to the description panel instead of the skills panel.
        /// </summary>
        private string[] kindIconName = new string[]{ "icon_spear_l", "icon_horse_l", "icon_bow_l", "icon_gun_l", "icon_enhance_l", "icon_money_l" };
        /// <summary>
        /// Written by the base Initialize and read by UnloadTexture to rebuild the cache paths it
        /// disposes. It stays 0 until the first Initialize.
        /// </summary>
        private uint characterID;

        /// <summary>
        /// Maps a rank ID from CharacterParameterRankBuilder to an atlas sprite name. It is static,
        /// so all instances share it. A rank ID outside 1 to 10 makes the lookup in SetRankIcon
        /// throw KeyNotFoundException.
        /// </summary>
        private static IDictionary<uint,string> spriteName = new Dictionary<uint,string>(){
            {1,"rank_g"},
            {2,"rank_f"},
            {3,"rank_e"},
            {4,"rank_d"},
            {5,"rank_c"},
            {6,"rank_b"},
            {7,"rank_a"},
            {8,"rank_s"},
            {9,"rank_s2"},
            {10,"rank_s3"}
        };

        #region Unity function
        void Start()
        {
        }

        void Update()
        {
        }
        #endregion

		/// <summary>
		/// Base setup from master data alone. nFlag is a bit mask of
		/// CharacterDetailController.ShowType values, and 0 shows the level 1 values. Other
		/// overloads call this one first, so anything it sets they may overwrite afterwards.
		/// </summary>
		public void Initialize(CharacterModel characterModel, uint nFlag = 0)
		{
			// The same ID is kept in a local for the material builders and in the field for
			// UnloadTexture.
			uint id = characterModel.CharacterID;
            characterID = characterModel.CharacterID;

            // キャラ画像設定
            charBustupTextue.material = ReplaceCharaBustupStillMaterial(charBustupTextue.material, id);
            // Built from the shadow texture's own previous material, not from the new bust-up
            // material, so its main texture, fades, colour and alpha come from whatever it held
            // before.
            charBustupShadowTextue.material = ReplaceCharaBustupStillShadowMaterial(charBustupShadowTextue.material, id);
            charFullbodyTextue.material = ReplaceCharaFullbodyStillMaterial(charFullbodyTextue.material, id);
            if (charBustupTextue2 != null)
            {
                // Assigned after the primary material has been replaced, so the second texture
                // shares the newly built material. Any later change to that material's properties
                // shows on both.
                charBustupTextue2.material = charBustupTextue.material;
            }
            if (charBustupShadowTextue2 != null)
            {
                charBustupShadowTextue2.material = charBustupShadowTextue.material;
            }

            // 名前設定
			nameText.text = characterModel.Name;
			nameShadowText.text = characterModel.Name;
            nickText.text = characterModel.Nickname;
            nickShadowText.text = characterModel.Nickname;
            kanaText.text = characterModel.Kana;
            // AttributeID 2 gives index 0 ("icon_spear_l") and AttributeID 7 gives index 5
            // ("icon_money_l"). Because the subtraction is unsigned, an ID below 2 wraps to a huge
            // index and indexing throws.
            attrIcon.spriteName = kindIconName[characterModel.AttributeID - 2u];

            // Max view: level, life and the three stats are all computed at EnhancementLevelMax.
            // For example, a max of 80 gives the level text "80/80" and stats from the level-80
            // getters.
            if ((nFlag & (uint)CharacterDetailController.ShowType.PARAM_MAX) != 0)
            {
                uint maxLevel = characterModel.EnhancementLevelMax;
                levelText.text = GetLevelString(maxLevel, maxLevel);
                powerText.text = characterModel.GetLifeOfLevel(maxLevel).ToString();
                uint atk = characterModel.GetAtkOfLevel(maxLevel);
                uint defense = characterModel.GetDefenseOfLevel(maxLevel);
                uint wisdom = characterModel.GetWisdomOfLevel(maxLevel);
                attackText.text = atk.ToString();
                defenceText.text = defense.ToString();
                wisdomText.text = wisdom.ToString();
                SetRankIcon(attakIcon, atk);
                SetRankIcon(defenceIcon, defense);
                SetRankIcon(wisdomIcon, wisdom);

                if (commentText != null)
                {
                    commentText.gameObject.SetActive(true);
                    commentText.enabled = true;
                    // The label is fetched as a component on the commentText object itself. The
                    // text is then chosen by the second flag.
                    UILabel label = commentText.GetComponent<UILabel>();
                    // EVOLUTION_SWITCH_EVOLUTED only matters when PARAM_MAX is also set. It
                    // picks which caution text is shown.
                    if ((nFlag & (uint)CharacterDetailController.ShowType.EVOLUTION_SWITCH_EVOLUTED) == 0)
                    {
                        label.text = TeldaRel.Localize.Text.Get("CharacterDetail.caution_max_level");
                    }else
                    {
                        label.text = TeldaRel.Localize.Text.Get("CharacterDetail.caution_max_level_evoluted");
                    }
                }

                // The max view shows LuckMax, while the level-1 view below shows LuckMin.
                luckText.text = characterModel.LuckMax.ToString();
            }else
            {
                // Min/Maxでの表記に変更する
                levelText.text = GetLevelString(1, characterModel.EnhancementLevelMax);
                // Level-1 view: the stats come straight from the master minimums, and the level
                // text reads "1/max".
                powerText.text = characterModel.CharacterMaster.LifePMin.ToString();
                attackText.text = characterModel.CharacterMaster.AttackPMin.ToString();
                defenceText.text = characterModel.CharacterMaster.DefensePMin.ToString();
                wisdomText.text = characterModel.CharacterMaster.WisdomPMin.ToString();

                SetRankIcon(attakIcon, characterModel.CharacterMaster.AttackPMin);
                SetRankIcon(defenceIcon, characterModel.CharacterMaster.DefensePMin);
                SetRankIcon(wisdomIcon, characterModel.CharacterMaster.WisdomPMin);

                if (commentText != null)
                {
                    // Hidden in the level-1 view so the max-level caution never lingers from an
                    // earlier max-view call on the same panel.
                    commentText.enabled = false;
                    commentText.gameObject.SetActive(false);
                }
                luckText.text = characterModel.LuckMin.ToString();
            }
            belongingText.text = characterModel.ClanName;
            belonging2Text.text = characterModel.ClanName;
            costText.text = characterModel.Cost.ToString();

            // Resets the luck fade state: luck fully opaque, bonus fully transparent, bonus
            // animation stopped. This means a reused panel does not keep a bonus from the previous
            // character.
            if (luckText != null)
            {
                AnimatedAlpha luckTextAlpha = luckText.GetComponent<AnimatedAlpha>();
                if (luckTextAlpha != null)
                {
                    luckTextAlpha.alpha = 1.0f;
                }
            }

            if (luckLifeBonusText != null)
            {
                AnimatedAlpha luckLifeBonusTextAlpha = luckLifeBonusText.GetComponent<AnimatedAlpha>();
                if (luckLifeBonusTextAlpha != null)
                {
                    luckLifeBonusTextAlpha.alpha = 0.0f;
                }
            }

            if (luckLifeBonusAnimation != null)
            {
                luckLifeBonusAnimation.playAutomatically = false;
                luckLifeBonusAnimation.Stop();
            }

            serifText.text = characterModel.MessageNew;
            retsudenText.text = characterModel.Description;
            // First pass with no inherited trait slots and tab 0. Every overload calls
            // traitTabsController.Initialize again with its own slots.
            traitTabsController.Initialize(characterModel.TraitModel, characterModel.ResistanceModel, null, 0);
            clanContloller.Initialize(characterModel);
            charaSkillContloller.Initialize(characterModel);
            // Decides the evolution button's sprite and text from the character's lineage.
            SetEvolutionButton(characterModel);

            //素材か魂ならスキル削除
            string key = kindIconName[characterModel.AttributeID - 2u];
            // Same index as attrIcon above. The last two kinds get the description panel, which
            // needs a CharacterDescPanelController on DescPanelObject.
            if (key == "icon_enhance_l" || key == "icon_money_l")
            {
                SkillsPanelObject.SetActive(false);
                DescPanelObject.SetActive(true);
                DescPanelObject.GetComponent<CharacterDescPanelController>().Initialize(characterModel);
            }
            else
            {
                SkillsPanelObject.SetActive(true);
                DescPanelObject.SetActive(false);
            }

            // Off by default. The user-character, detail-model and special-feature overloads
            // re-enable it when PROTECTION_BUTTON is in nFlag.
            panelProtectionObject.SetActive(false);

            // Passing null sets the switch button to the None state. Only the special-feature
            // overload later passes a real model.
            InitializeSpecialFeatureParameters(null);
            // The helper overload used for both calls is chosen by the static type of the
            // argument.
            InitializeMaturedCharacterTypes(characterModel);
            InitializeCharacterType(characterModel);
		}

        /// <summary>
        /// Because the base runs with the same nFlag, PARAM_MAX still toggles the caution comment
        /// there. The level, stats, icons and luck are then replaced by this character's current
        /// values.
        /// </summary>
        public void Initialize(IUserCharacter characterModel, uint nFlag = 0)
        {
            Initialize(characterModel.CharacterModel, nFlag);

            // Min/Maxでの表記に変更する

            levelText.text = GetLevelString(characterModel.CharacterLevel, characterModel.CharacterMaxLevel);
            powerText.text = characterModel.Life.ToString();
            attackText.text = characterModel.Attack.ToString();
            defenceText.text = characterModel.Defense.ToString();
            wisdomText.text = characterModel.Wisdom.ToString();

            SetRankIcon(attakIcon, characterModel.Attack);
            SetRankIcon(defenceIcon, characterModel.Defense);
            SetRankIcon(wisdomIcon, characterModel.Wisdom);

            luckText.text = characterModel.Luck.ToString();
            // Unlike the base Initialize, there is no null check here. The AnimatedAlpha
            // components must exist on both luck labels.
            luckText.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            luckLifeBonusText.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            uint luckLifeBonus = characterModel.LuckLifeBonus;
            // A bonus of 15 shows "+15" and sets the animation to play automatically. Only
            // playAutomatically is changed; Play is not called here.
            if (luckLifeBonus > 0)
            {
                luckLifeBonusText.text = GetLuckLifeBonusString(luckLifeBonus);
                luckLifeBonusAnimation.playAutomatically = true;
            }else
            {
                luckLifeBonusAnimation.playAutomatically = false;
                luckLifeBonusAnimation.Stop();
            }

            if ((nFlag & (uint)CharacterDetailController.ShowType.PROTECTION_BUTTON) != 0)
            {
                panelProtectionObject.SetActive(true);
                // The protection panel's controller gets the same user character so it can show
                // that character's state.
                CharacterProtectionController script = panelProtectionObject.GetComponent<CharacterProtectionController>();
                script.Initialize(characterModel);
            }

            InitializeSpecialFeatureParameters(null);
            // Second trait-tab pass, now with the user's inherited slots, starting on tab 0.
            traitTabsController.Initialize(characterModel.TraitModel, characterModel.ResistanceModel, characterModel.InheritedTraitSlots, 0);
            InitializeMaturedCharacterTypes(characterModel);
            InitializeCharacterType(characterModel);
        }

        public void InitializeInheritanceEffect(UserCharacterModel characterModel, IInheritedTraitSlot slot, ITrait oldTrait)
        {
            // Called without flags, so no max-level view and no protection panel. The trait tabs
            // then open on the inherited tab. The slot and oldTrait arguments are not read in
            // this method.
            Initialize(characterModel.CharacterModel);

            // Min/Maxでの表記に変更する

            levelText.text = GetLevelString(characterModel.CharacterLevel, characterModel.CharacterMaxLevel);
            // Same overwrite sequence as the IUserCharacter overload, reading from the
            // UserCharacterModel.
            powerText.text = characterModel.Life.ToString();
            attackText.text = characterModel.Attack.ToString();
            defenceText.text = characterModel.Defense.ToString();
            wisdomText.text = characterModel.Wisdom.ToString();

            SetRankIcon(attakIcon, characterModel.Attack);
            SetRankIcon(defenceIcon, characterModel.Defense);
            SetRankIcon(wisdomIcon, characterModel.Wisdom);

            luckText.text = characterModel.Luck.ToString();
            luckText.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            luckLifeBonusText.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            uint luckLifeBonus = characterModel.LuckLifeBonus;
            if (luckLifeBonus > 0)
            {
                luckLifeBonusText.text = GetLuckLifeBonusString(luckLifeBonus);
                luckLifeBonusAnimation.playAutomatically = true;
            }else
            {
                luckLifeBonusAnimation.playAutomatically = false;
                luckLifeBonusAnimation.Stop();
            }

            InitializeSpecialFeatureParameters(null);
            traitTabsController.Initialize(characterModel.TraitModel, characterModel.ResistanceModel, characterModel.InheritedTraitSlots, 1);
            InitializeMaturedCharacterTypes(characterModel);
            InitializeCharacterType(characterModel);
        }

        /// <summary>
        /// Level text uses the model's Level and MaxLevel. The matured types come from its list of
        /// matured type IDs rather than from the helper overloads.
        /// </summary>
        public void Initialize(ICharacterDetailModel characterModel, uint nFlag = 0)
        {
            Initialize(characterModel.CharacterModel, nFlag);

            levelText.text = GetLevelString(characterModel.Level, characterModel.MaxLevel);
            powerText.text = characterModel.Life.ToString();
            attackText.text = characterModel.Attack.ToString();
            defenceText.text = characterModel.Defense.ToString();
            wisdomText.text = characterModel.Wisdom.ToString();

            SetRankIcon(attakIcon, characterModel.Attack);
            SetRankIcon(defenceIcon, characterModel.Defense);
            SetRankIcon(wisdomIcon, characterModel.Wisdom);

            luckText.text = characterModel.Luck.ToString();
            luckText.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            luckLifeBonusText.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            uint luckLifeBonus = characterModel.LuckLifeBonus;
            if (luckLifeBonus > 0)
            {
                luckLifeBonusText.text = GetLuckLifeBonusString(luckLifeBonus);
                luckLifeBonusAnimation.playAutomatically = true;
            }else
            {
                luckLifeBonusAnimation.playAutomatically = false;
                luckLifeBonusAnimation.Stop();
            }

            if ((nFlag & (uint)CharacterDetailController.ShowType.PROTECTION_BUTTON) != 0)
            {
                panelProtectionObject.SetActive(true);
            }

            InitializeSpecialFeatureParameters(null);
            traitTabsController.Initialize(characterModel.TraitModel, characterModel.ResistanceModel, characterModel.InheritedTraitSlots, 0);
            // The list count drives the matured badge. For example, two IDs show "2".
            this.InitializeMaturedCharacterTypes(characterModel.MaturedCharacterTypeIDs);
            CharacterTypeMatureStatus matureStatus = CharacterTypeMatureStatus.NotMatured;
            // The status is Matured when the current type's ID is in the matured list. With IDs
            // [3, 7], type 7 gives IndexOf 1 and becomes Matured; type 5 gives -1 and stays
            // NotMatured.
            if (0 <= characterModel.MaturedCharacterTypeIDs.IndexOf(characterModel.CharacterTypeModel.ID))
            {
                matureStatus = CharacterTypeMatureStatus.Matured;
            }
            this.InitializeCharacterType(
                characterModel.CharacterTypeModel,
                matureStatus
            );
        }

        /// <summary>
        /// Friend characters follow the same overwrite sequence, but nFlag is only used by the base
        /// call. No protection panel is shown here.
        /// </summary>
        public void Initialize(FriendCharacterModel characterModel, uint nFlag = 0)
        {
            Initialize(characterModel.CharacterModel, nFlag);

            // Min/Maxでの表記に変更する

            levelText.text = GetLevelString(characterModel.CharacterLevel, characterModel.CharacterMaxLevel);
            powerText.text = characterModel.Life.ToString();
            attackText.text = characterModel.Attack.ToString();
            defenceText.text = characterModel.Defense.ToString();
            wisdomText.text = characterModel.Wisdom.ToString();

            SetRankIcon(attakIcon, characterModel.Attack);
            SetRankIcon(defenceIcon, characterModel.Defense);
            SetRankIcon(wisdomIcon, characterModel.Wisdom);

            luckText.text = characterModel.Luck.ToString();
            luckText.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            luckLifeBonusText.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            uint luckLifeBonus = characterModel.LuckLifeBonus;
            if (luckLifeBonus > 0)
            {
                luckLifeBonusText.text = GetLuckLifeBonusString(luckLifeBonus);
                luckLifeBonusAnimation.playAutomatically = true;
            }else
            {
                luckLifeBonusAnimation.playAutomatically = false;
                luckLifeBonusAnimation.Stop();
            }

            InitializeSpecialFeatureParameters(null);
            traitTabsController.Initialize(characterModel.TraitModel, characterModel.ResistanceModel, characterModel.InheritedTraitSlots, 0);
            InitializeMaturedCharacterTypes(characterModel);
            InitializeCharacterType(characterModel);
        }

        public void Initialize(ISpecialFeatureUserCharacter characterModel, uint nFlag = 0)
        {
            // The base setup reads the master model through the wrapped user character. The
            // displayed values come from the special-feature model itself.
            Initialize(characterModel.UserCharacter.CharacterModel, nFlag);

            // Min/Maxでの表記に変更する

            levelText.text = GetLevelString(characterModel.CharacterLevel, characterModel.CharacterMaxLevel);
            powerText.text = characterModel.Life.ToString();
            attackText.text = characterModel.Attack.ToString();
            defenceText.text = characterModel.Defense.ToString();
            wisdomText.text = characterModel.Wisdom.ToString();

            SetRankIcon(attakIcon, characterModel.Attack);
            SetRankIcon(defenceIcon, characterModel.Defense);
            SetRankIcon(wisdomIcon, characterModel.Wisdom);

            luckText.text = characterModel.Luck.ToString();
            luckText.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            luckLifeBonusText.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            uint luckLifeBonus = characterModel.LuckLifeBonus;
            if (luckLifeBonus > 0)
            {
                luckLifeBonusText.text = GetLuckLifeBonusString(luckLifeBonus);
                luckLifeBonusAnimation.playAutomatically = true;
            }else
            {
                luckLifeBonusAnimation.playAutomatically = false;
                luckLifeBonusAnimation.Stop();
            }

            if ((nFlag & (uint)CharacterDetailController.ShowType.PROTECTION_BUTTON) != 0)
            {
                panelProtectionObject.SetActive(true);
                CharacterProtectionController script = panelProtectionObject.GetComponent<CharacterProtectionController>();
                // The protection controller is given the wrapped user character, not the
                // special-feature wrapper.
                script.Initialize(characterModel.UserCharacter);
            }

            // The only caller that passes a model here, so this is the only path that can fill the
            // featured stat labels.
            InitializeSpecialFeatureParameters(characterModel);
            traitTabsController.Initialize(characterModel.TraitModel, characterModel.ResistanceModel, characterModel.InheritedTraitSlots, 0);
            InitializeMaturedCharacterTypes(characterModel);
            InitializeCharacterType(characterModel);
        }

		/// <summary>
		/// Releases the four cached textures the portrait materials were built from: bust-up,
		/// bust-up mask, full-body and full-body mask. It uses characterID from the last
		/// Initialize. The materials still reference these textures afterwards.
		/// </summary>
		public void UnloadTexture()
		{
			var serviceLocator = TeldaRel.Singleton<CachedResourceManager>.Instance;
			serviceLocator.DisposeResource(Path.Character.BustUpStill(characterID));
			serviceLocator.DisposeResource(Path.Character.BustUpStillMask(characterID));
			serviceLocator.DisposeResource(Path.Character.FullBodyStill(characterID));
			serviceLocator.DisposeResource(Path.Character.FullBodyStillMask(characterID));
		}

        /// <summary>
        /// Sets the special-feature switch to Featured or None. For a featured character it fills
        /// the featured labels either from the level-max feature or from the unchanged values.
        /// </summary>
        private void InitializeSpecialFeatureParameters(ISpecialFeatureUserCharacter characterModel)
        {
            if (characterModel != null)
            {
                IHasSpecialFeature specialFeatureHolder = characterModel;
                if (specialFeatureHolder != null && specialFeatureHolder.HasAnySpecialFeature)
                {
                    // Featured only when the character has at least one special feature. A null
                    // model or one with none both end in the None state.
                    this.specialFeatureSwitchButtonController.Initialize(SpecialFeatureSwitchButtonController.SpecialFeatureState.Featured);

                    if (specialFeatureHolder.HasSpecialFeature<LevelMaxModel>())
                    {
                        // The type-effect model is only available when the character also
                        // implements the organized interface. Otherwise null is passed to the
                        // Affected calculations.
                        IOrganizedSpecialFeatureUserCharacter organizedCharacter = characterModel as IOrganizedSpecialFeatureUserCharacter;
                        CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel = organizedCharacter != null ? organizedCharacter.CharacterTypeEffectApplicationModel : null;

                        LevelMaxModel specialFeature = specialFeatureHolder.GetSpecialFeature<LevelMaxModel>();
                        uint featuredLevel = specialFeature.AffectedCharacterLevel(characterModel);
                        // Level and max are the same value here. For example, an affected level of
                        // 90 shows "90/90".
                        string featuredLevelString = this.GetLevelString(featuredLevel, featuredLevel);
                        uint featuredLife = specialFeature.AffectedCharacterLife(characterModel, characterTypeEffectApplicationModel);
                        uint featuredAttack = specialFeature.AffectedCharacterAttack(characterModel, characterTypeEffectApplicationModel);
                        uint featuredDefense = specialFeature.AffectedCharacterDefense(characterModel, characterTypeEffectApplicationModel);
                        uint featuredWisdom = specialFeature.AffectedCharacterWisdom(characterModel, characterTypeEffectApplicationModel);

                        this.featuredLevelText.text = featuredLevelString;
                        this.featuredPowerText.text = featuredLife.ToString();
                        this.featuredAttackText.text = featuredAttack.ToString();
                        this.featuredDefenceText.text = featuredDefense.ToString();
                        this.featuredWisdomText.text = featuredWisdom.ToString();

                        this.SetRankIcon(this.featuredAttakIcon, featuredAttack);
                        this.SetRankIcon(this.featuredDefenceIcon, featuredDefense);
                        this.SetRankIcon(this.featuredWisdomIcon, featuredWisdom);
                    }
                    else
                    {
                        // 役立ち付加機能の場合はエンカク・武力・知略・統率には効いていないので
                        // 未強化状態の表記をそのまま用いる
                        string levelString = this.GetLevelString(characterModel.CharacterLevel, characterModel.CharacterMaxLevel);
                        uint life = characterModel.Life;
                        uint atk = characterModel.Attack;
                        uint defense = characterModel.Defense;
                        uint wisdom = characterModel.Wisdom;

                        this.featuredLevelText.text = levelString;
                        this.featuredPowerText.text = life.ToString();
                        this.featuredAttackText.text = atk.ToString();
                        this.featuredDefenceText.text = defense.ToString();
                        this.featuredWisdomText.text = wisdom.ToString();

                        this.SetRankIcon(this.featuredAttakIcon, atk);
                        this.SetRankIcon(this.featuredDefenceIcon, defense);
                        this.SetRankIcon(this.featuredWisdomIcon, wisdom);
                    }
                }else
                {
                    // A model with no special features gets the None state, and the featured
                    // labels keep whatever they held before.
                    this.specialFeatureSwitchButtonController.Initialize(SpecialFeatureSwitchButtonController.SpecialFeatureState.None);
                }
            }else
            {
                this.specialFeatureSwitchButtonController.Initialize(SpecialFeatureSwitchButtonController.SpecialFeatureState.None);
            }
        }

        /// <summary>
        /// A new rank builder is created on each call and converts the raw value to a rank ID,
        /// which spriteName maps to a sprite. The widget is then resized to that sprite's native
        /// atlas size, so icons of different sizes display unscaled.
        /// </summary>
        private void SetRankIcon(UISprite rankIconSprite, uint parameterNum)
        {
            CharacterParameterRankBuilder builder = new CharacterParameterRankBuilder();
            CharacterParameterRankModel paramRank = builder.BuildByParameterValue(parameterNum);
            rankIconSprite.spriteName = spriteName[paramRank.ID];
            rankIconSprite.width = rankIconSprite.GetAtlasSprite().width;
            rankIconSprite.height = rankIconSprite.GetAtlasSprite().height;
        }

        /// <summary>
        /// For example, level 35 with a max of 80 gives "35/80".
        /// </summary>
        private string GetLevelString(uint level, uint maxLevel)
        {
            return string.Format("{0}/{1}", level.ToString(), maxLevel.ToString());
        }

        /// <summary>
        /// For example, 12 gives "+12". A zero bonus is never formatted because callers check for
        /// it first.
        /// </summary>
        private string GetLuckLifeBonusString(uint luckLifeBonus)
        {
            return string.Format("+{0}", luckLifeBonus.ToString());
        }

        /// <summary>
        /// State 1 means this character is the top node of its lineage's evolution tree; state 2
        /// means it is found in a tree but is not the top node. A missing lineage or tree leaves
        /// state 0. Because the assignment is the last step in the try block, any exception is
        /// logged and also leaves state 0.
        /// </summary>
        private void SetEvolutionButton(CharacterModel characterModel)
        {
            int nFlag = 0; //進化の状態 0:変化先なし 1:進化できる 2:進化済み
            try
            {
                CharacterLineageBuilder cLinBuilder = new CharacterLineageBuilder();
                CharacterLineageModel cLinModel = cLinBuilder.BuildByCharacterID(characterModel.CharacterID);
                if ( null != cLinModel )
                {
                    EvolutionTreeBuilder eTreeBuilder = new EvolutionTreeBuilder();
                    EvolutionTreeModel eTreeModel = eTreeBuilder.BuildByLineageID( cLinModel.LineageID );
                    if ( null != eTreeModel )
                    {
                        if (eTreeModel.TopNode.CharacterModel.CharacterID == characterModel.CharacterID)
                        {
                            nFlag = 1; //進化できてない
                        }else
                        {
                            nFlag = 2; //進化済み
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex);
            }

            // The evolution button's UIButton lives on the same object as evoButtonSprite. Its
            // normal sprite and the evoText label are switched together for each state.
            var evoButton = evoButtonSprite.gameObject.GetComponent<UIButton>();
            if (nFlag == 0)
            {
                evoButton.normalSprite = "details_btn_awake03";
                evoText.text = "不可";
            }
            else if (nFlag == 1)
            {
                evoButton.normalSprite = "details_btn_awake01";
                evoText.text = "可";
            }
            else if (nFlag == 2)
            {
                evoButton.normalSprite = "details_btn_awake02";
                evoText.text = "済";
            }
        }

		/// <summary>
		/// Builds a fresh material on every call using the two-mask faded shader. It takes the
		/// portrait and its mask from the resource cache, and sets neither texture if either one is
		/// missing. Second mask, fade texture, main colour and alpha are copied from the old
		/// material so the scene's settings carry over.
		/// </summary>
		private Material ReplaceCharaBustupStillMaterial(Material mat, uint charaID)
		{
			Material newMaterial = new Material(Shader.Find("Landetix/CharacterDetail/2MaskedColoredFaded"));
			if (newMaterial != null)
			{
                string path = Path.Character.BustUpStill(charaID);
                Texture2D charaTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(path);
                
                string maskPath = Path.Character.BustUpStillMask(charaID);
                Texture2D maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskPath);
                
                if ((charaTex != null) && (maskTex != null))
                {
                    newMaterial.SetTexture("_MainTex", (Texture)charaTex);
                    newMaterial.SetTexture("_MaskTex", (Texture)maskTex);
                }else
                {
				    // Only the portrait path is logged, even when it is the mask that failed to
				    // load.
				    Debug.LogError("failed to load assetbundle textue : " + path);
                }

                if (mat != null)
                {
					var secondMaskTex = mat.GetTexture("_SecondMaskTex");
					newMaterial.SetTexture("_SecondMaskTex", (Texture)secondMaskTex);
				
                    var fadeTex = mat.GetTexture("_FadeTex");
					newMaterial.SetTexture("_FadeTex", (Texture)fadeTex);

                    var color = mat.GetVector("_MainColor");
                    newMaterial.SetVector("_MainColor",color);
				
                    var alpha = mat.GetFloat("_Alpha");
					newMaterial.SetFloat("_Alpha", alpha);
                }
			}

			return newMaterial;
		}

		/// <summary>
		/// Same shader as the bust-up. Only the mask comes from the cache; the main texture is
		/// carried over from the shadow's old material together with the other properties. A
		/// missing mask leaves _MaskTex unset without logging.
		/// </summary>
		private Material ReplaceCharaBustupStillShadowMaterial(Material mat, uint charaID)
		{
			Material newMaterial = new Material(Shader.Find("Landetix/CharacterDetail/2MaskedColoredFaded"));
			if (newMaterial != null)
			{
				string maskPath = Path.Character.BustUpStillMask(charaID);
				Texture2D maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskPath);

				if (maskTex != null)
				{
					newMaterial.SetTexture("_MaskTex", (Texture)maskTex);
				}

                if (mat != null)
                {
                    var charaTex = mat.GetTexture("_MainTex");
                    newMaterial.SetTexture("_MainTex", (Texture)charaTex);
				
					var secondMaskTex = mat.GetTexture("_SecondMaskTex");
					newMaterial.SetTexture("_SecondMaskTex", (Texture)secondMaskTex);
				
                    var fadeTex = mat.GetTexture("_FadeTex");
					newMaterial.SetTexture("_FadeTex", (Texture)fadeTex);

                    var color = mat.GetVector("_MainColor");
                    newMaterial.SetVector("_MainColor",color);
				
                    var alpha = mat.GetFloat("_Alpha");
					newMaterial.SetFloat("_Alpha", alpha);
                }
			}

			return newMaterial;
		}

		/// <summary>
		/// Uses the single-mask shader. Only the full-body portrait and mask from the cache are
		/// set, and only when both are present.
		/// </summary>
		private Material ReplaceCharaFullbodyStillMaterial(Material mat, uint charaID)
		{
			Material newMaterial = new Material(Shader.Find("Landetix/CharacterDetail/MaskedColored"));
			if (newMaterial != null)
			{
				string path = Path.Character.FullBodyStill(charaID);
				Texture2D charaTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(path);

				string maskPath = Path.Character.FullBodyStillMask(charaID);
				Texture2D maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskPath);
                
				if ((charaTex != null) && (maskTex != null))
				{
					newMaterial.SetTexture("_MainTex", (Texture)charaTex);
					newMaterial.SetTexture("_MaskTex", (Texture)maskTex);
				}
			}

			return newMaterial;
		}

        /// <summary>
        /// Used for plain master-data characters, which have no matured types, so the badge is
        /// simply hidden.
        /// </summary>
        private void InitializeMaturedCharacterTypes(ICharacter character)
        {
            /* CharacterModel型だけのときは転職していないため「0」とする */
            NGUITools.SetActive(this.maturedCharacterTypesSprite.gameObject, false);
        }

        /// <summary>
        /// Leveled characters hand their matured type ID list to the count-based overload.
        /// </summary>
        private void InitializeMaturedCharacterTypes(ILeveledCharacter character)
        {
            this.InitializeMaturedCharacterTypes(character.MaturedCharacterTypeIDs);
        }

        /// <summary>
        /// Only the number of IDs matters. One or more shows the badge with that count, and an
        /// empty list hides it.
        /// </summary>
        private void InitializeMaturedCharacterTypes(IList<uint> maturedCharacterTypeIDs)
        {
            var matureStatusCount = maturedCharacterTypeIDs.Count;
            if (1 <= matureStatusCount)
            {
                NGUITools.SetActive(this.maturedCharacterTypesSprite.gameObject, true);
                this.maturedCharacterTypesLabel.text = string.Format("{0}", matureStatusCount);
            }
            else
            {
                NGUITools.SetActive(this.maturedCharacterTypesSprite.gameObject, false);
            }
        }

        /// <summary>
        /// A plain character is shown with its master type, which is always NotMatured.
        /// </summary>
        private void InitializeCharacterType(ICharacter character)
        {
            this.InitializeCharacterType(character.CharacterTypeModel, CharacterTypeMatureStatus.NotMatured);
        }

        /// <summary>
        /// Leveled characters show their current type. The status follows IsCharacterTypeMatured.
        /// </summary>
        private void InitializeCharacterType(ILeveledCharacter character)
        {
            this.InitializeCharacterType(
                character.CurrentCharacterTypeModel,
                (CharacterTypeMatureStatus)(character.IsCharacterTypeMatured ? CharacterTypeMatureStatus.Matured : CharacterTypeMatureStatus.NotMatured)
            );
        }

        /// <summary>
        /// A new view model is created on every call and assigned to the type controller, replacing
        /// the previous one.
        /// </summary>
        private void InitializeCharacterType(CharacterTypeModel characterTypeModel, CharacterTypeMatureStatus status)
        {
            var viewModel = new CharacterTypeViewModel(characterTypeModel);
            viewModel.MatureStatus = status;
            this.characterTypeController.ViewModel = viewModel;
        }
    }
}
