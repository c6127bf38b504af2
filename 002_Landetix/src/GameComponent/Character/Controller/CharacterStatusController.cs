/*
 * Fills a character status panel (image, level, life, attack, wisdom, defense, exp, skill, traits,
 * ranks and luck) from an ICharacterStatusViewModel. Some parts are set directly on NGUI widgets;
 * level, exp, traits, luck and the character image are handed to sub-controllers. GetInitializer
 * must run first: it stores the view type that picks the background sprite names, subscribes to
 * the base character's input events, and draws the empty state. From then on, each assignment of
 * CharacterStatusViewModel stores the model and redraws every part through UpdateCharacterStatus,
 * and a null model blanks the labels and hides the icons. OnBeingDisplayed and OnBeingHidden start
 * and cut short an optional intro animation on contentAnimation.
 */
namespace Landetix.GameComponent.Character.Controller {
  using Model.Character;
  using Landetix.Library;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;

  /// @brief   キャラクターのステータスを表示するコントローラ
  public class CharacterStatusController : GameBehaviour {

    private enum LuckAnimationState {
      Hidden,
      Showing,
      Shown,
      Hiding
    }

    /// <summary>
    /// For each view type, maps a part key ("CharacterBackground", "LevelBackground",
    /// "LifeBackground", "ExpBackground", "SkillBackground") to a sprite name. It is filled once by
    /// the static constructor and read by the *SpriteName properties with the current viewType, so
    /// a view type or key absent from the map throws KeyNotFoundException on the next redraw.
    /// </summary>
    private static readonly IDictionary<CharacterStatusViewType, IDictionary<string, string>> spriteMap;

    [SerializeField]
    private UISprite characterBackground;

    [SerializeField]
    protected UILabel levelLabel;

    [SerializeField]
    private UILabel lifeLabel;

    [SerializeField]
    private UILabel attackLabel;

    [SerializeField]
    private UILabel wisdomLabel;

    [SerializeField]
    private UILabel defenseLabel;

    [SerializeField]
    private UILabel expDiffLabel;

    [SerializeField]
    private UIProgressBar expGauge;

    [SerializeField]
    private UISprite expForegroundSprite;

    [SerializeField]
    private UISprite expSprite;

    [SerializeField]
    private UILabel battleActiveSkillNameLabel;

    [SerializeField]
    private UISprite luckSprite;

    [SerializeField]
    private UILabel luckLabel;
    [SerializeField]
    protected Landetix.GameComponent.Common.UI.UINumber luckNumber;

    [SerializeField]
    private UISprite levelBackgroundSprite;

    [SerializeField]
    private UISprite lifeBackgroundSprite;

    [SerializeField]
    private UISprite expBackgroundSprite;

    [SerializeField]
    private UISprite skillBackgroundSprite;

    [SerializeField]
    private UISprite unitSprite;

    [SerializeField]
    private CharacterParameterRankIconController attackRankSprite;

    [SerializeField]
    private CharacterParameterRankIconController defenseRankSprite;

    [SerializeField]
    private CharacterParameterRankIconController wisdomRankSprite;

    [SerializeField]
    private BaseCharacterController baseCharacterController;

    [SerializeField]
    private CharacterStatusExpController characterStatusExpController;

    [SerializeField]
    private CharacterStatusLevelController characterStatusLevelController;

    [SerializeField]
    protected CharacterStatusTraitController characterStatusTraitController;

    [SerializeField]
    private CharacterStatusLuckController characterStatusLuckController;

    /// <summary>
    /// Both intro routines look for a clip named "CharacterStatusBeingDisplayed" on this Animation;
    /// if the component or the clip is missing they do nothing.
    /// </summary>
    [SerializeField]
    private Animation contentAnimation;

    /// <summary>
    /// These four names are chosen between by UpdateExpForeground and UpdateExpSprite: the maturity
    /// pair is used only in maturity display mode, and the exp pair otherwise or when no model is
    /// set.
    /// </summary>
    [SerializeField]
    private string foregroundSpriteNameForExp = "StatusExpForeground";

    [SerializeField]
    private string foregroundSpriteNameForCharacterTypeMaturity = "StatusCharacterTypeMaturityForeground";

    [SerializeField]
    private string spriteNameForExp = "StatusLabelExp";

    [SerializeField]
    private string spriteNameForCharacterTypeMaturity = "StatusLabelCharacterTypeMaturity";

    /// <summary>
    /// Every Update* method reads this field, and null means no character: each part then draws its
    /// empty state instead of reading the model.
    /// </summary>
    protected ICharacterStatusViewModel characterStatusViewModel;

    /// <summary>
    /// Built from the status model for the character image and kept so that its CharacterTypeTapped
    /// handler can be detached when a new model replaces it.
    /// </summary>
    private IBaseCharacterViewModel baseCharacterViewModel;

    /// <summary>
    /// Set by GetInitializer and used as the row key into spriteMap for all background sprite
    /// names.
    /// </summary>
    private CharacterStatusViewType viewType;

    /// <summary>
    /// Starts as true, so maturity display mode follows the model's IsCharacterOnMaturePhase unless
    /// a caller turns it off.
    /// </summary>
    private bool isDisplayMaturityEnabled = true;

    /// <summary>
    /// Holds the running intro coroutine so that a second OnBeingDisplayed can stop it before
    /// restarting, and so that OnBeingHidden knows whether there is anything to cut short.
    /// </summary>
    private IEnumerator beingDisplayedAnimationRoutine;

    /// <summary>
    /// Before GetInitializer runs, viewType holds the enum's default value, so these lookups use
    /// that row of spriteMap. This name is also passed to the base character's initializer in
    /// UpdateCharacterImage.
    /// </summary>
    public string CharacterBackgroundSpriteName {
      get { return spriteMap[viewType]["CharacterBackground"]; }
    }

    public string LevelBackgroundSpriteName {
      get { return spriteMap[viewType]["LevelBackground"]; }
    }

    public string LifeBackgroundSpriteName {
      get { return spriteMap[viewType]["LifeBackground"]; }
    }

    public string ExpBackgroundSpriteName {
      get { return spriteMap[viewType]["ExpBackground"]; }
    }

    public string SkillBackgroundSpriteName {
      get { return spriteMap[viewType]["SkillBackground"]; }
    }

    /// <summary>
    /// UpdateCharacterImage overwrites this on every redraw (on when a model is set, off when not),
    /// so a value set here lasts only until the next update.
    /// </summary>
    public bool IsLongTapIconEnabled {
      set { baseCharacterController.IsLongTapIconEnabled = value; }
    }

    /// <summary>
    /// Seconds that OnBeingDisplayed waits before playing the intro clip; zero or a negative value
    /// skips the wait.
    /// </summary>
    public float BeingDisplayedAnimationDelay { get; set; }

    /// キャラクターのレベル、経験値を、アニメーション付きで更新する
    public bool ExpGaugeAnimated { get; set; }

    /// <summary>
    /// The setter redraws the whole panel, even when the same model is assigned again.
    /// </summary>
    public ICharacterStatusViewModel CharacterStatusViewModel {
      get { return characterStatusViewModel; }
      set { SetCharacterStatus(value); }
    }

    /// キャラクタータイプの成熟度表示を有効にする
    /// 
    /// このプロパティを true にしても、characterStatusViewModel.IsCharacterOnMaturePhase が
    /// true のときのみ成熟度表示モードになります。
    public bool IsDisplayMaturityEnabled {
      get { return this.isDisplayMaturityEnabled; }
      set { this.isDisplayMaturityEnabled = value; }
    }

    /// 成熟度表示モードかどうか
    private bool IsDisplayMaturityMode {
      // Dereferences CharacterStatusViewModel, so it may only be read when a model is set; every
      // caller checks for null first.
      get { return IsDisplayMaturityEnabled && CharacterStatusViewModel.IsCharacterOnMaturePhase; }
    }

    /// <summary>
    /// Each event starts with an empty handler, so the forwarding methods at the end of the class
    /// can raise them without a null check.
    /// </summary>
    public event Action<BaseCharacterController, bool> BaseCharacterPress = (a, b) => { };

    public event Action<BaseCharacterController> BaseCharacterTapped = a => { };

    public event Action<BaseCharacterController> BaseCharacterLongTapped = a => { };

    public event Action<BaseCharacterController> BaseCharacterBeginSwipe = a => { };

    public event Action<BaseCharacterController, Vector2> BaseCharacterDragging = (a, b) => { };

    static CharacterStatusController() {
      spriteMap = new Dictionary<CharacterStatusViewType, IDictionary<string, string>> {
        {
          CharacterStatusViewType.Regular,
          new Dictionary<string, string>(){
            {"CharacterBackground", "CharacterBackground1LL"},
            {"LevelBackground", "StatusBase1"},
            {"LifeBackground", "StatusBase1"},
            {"ExpBackground", "StatusBaseBackground1"},
            {"SkillBackground", "StatusBaseBackground1"}
          }
        },
        {
          CharacterStatusViewType.Senryaku,
          new Dictionary<string, string>(){
            {"CharacterBackground", "CharacterBackground2LL"},
            {"LevelBackground", "StatusBase2"},
            {"LifeBackground", "StatusBase2"},
            {"ExpBackground", "StatusBaseBackground2"},
            {"SkillBackground", "StatusBaseBackground2"}
          }
        },
        {
          CharacterStatusViewType.Kairo,
          new Dictionary<string, string>(){
            {"CharacterBackground", "CharacterBackground3LL"},
            {"LevelBackground", "StatusBase3"},
            {"LifeBackground", "StatusBase3"},
            {"ExpBackground", "StatusBaseBackground3"},
            {"SkillBackground", "StatusBaseBackground3"}
          }
        },
        {
          CharacterStatusViewType.Fortress,
          new Dictionary<string, string>(){
            {"CharacterBackground", "CharacterBackground4LL"},
            {"LevelBackground", "StatusBase4"},
            {"LifeBackground", "StatusBase4"},
            {"ExpBackground", "StatusBaseBackground4"},
            {"SkillBackground", "StatusBaseBackground4"}
          }
        }
      };
    }

    /// <summary>
    /// All of the work happens on the first MoveNext, and nothing is yielded. Each run adds the
    /// five forwarding handlers to baseCharacterController again.
    /// </summary>
    public IEnumerator GetInitializer(CharacterStatusViewType viewType, TraitDisplayState traitDisplayState,
      Action<TraitDisplayState> onChangeTraitDisplayStateAction = null) {

      // Set before anything is drawn, because every redraw reads spriteMap[viewType] for the
      // background sprites.
      this.viewType = viewType;

      baseCharacterController.Press += OnBaseCharacterPress;
      baseCharacterController.Tapped += OnBaseCharacterTapped;
      baseCharacterController.LongTapped += OnBaseCharacterLongTapped;
      baseCharacterController.BeginSwipe += OnBaseCharacterBeginSwipe;
      baseCharacterController.Dragging += OnBaseCharacterDragging;

      // Draws the empty state: labels are blanked, rank and unit icons hidden, the image is
      // initialized with a null view model, and RemoveAllTraitNames is called on the trait
      // controller before that controller's Initialize below.
      SetCharacterStatus(null);

      characterStatusTraitController.Initialize(traitDisplayState, onChangeTraitDisplayStateAction);

      yield break;
    }

    /// <summary>
    /// Redraws every part from the current model. UpdateExpDiff runs before UpdateExpGauge, and
    /// both drive the same exp controller. This is public so that callers can refresh after the
    /// model's values change without assigning a new model.
    /// </summary>
    public void UpdateCharacterStatus() {
      UpdateCharacterBackground();
      UpdateLevelBackground();
      UpdateLifeBackground();
      UpdateExpBackground();
      UpdateExpForeground();
      UpdateExpSprite();
      UpdateSkillBackground();
      UpdateCharacterImage();
      UpdateUnitID();
      UpdateLevel();
      UpdateLife();
      UpdateAttack();
      UpdateWisdom();
      UpdateDefense();
      UpdateExpDiff();
      UpdateExpGauge();
      UpdateSkill();
      UpdateTraitNames();
      UpdateRank();
      UpdateLuck();
    }

    /// <summary>
    /// Restarts the intro from its first frame, so repeated calls never leave two routines playing
    /// the clip.
    /// </summary>
    public void OnBeingDisplayed() {
      if (beingDisplayedAnimationRoutine != null) {
        StopCoroutine(beingDisplayedAnimationRoutine);
      }

      beingDisplayedAnimationRoutine = GetBeingDisplayedRoutine(BeingDisplayedAnimationDelay);
      StartCoroutine(beingDisplayedAnimationRoutine);
    }

    /// <summary>
    /// Acts only if an intro routine was started. If the clip exists, it is stopped and sampled at
    /// its end, which leaves the content in its final pose even when the routine was still waiting
    /// out its delay.
    /// </summary>
    public void OnBeingHidden() {
      if (beingDisplayedAnimationRoutine != null) {
        StopCoroutine(beingDisplayedAnimationRoutine);

        if (contentAnimation == null) {
          return;
        }

        var state = contentAnimation["CharacterStatusBeingDisplayed"];
        if (state == null) {
          return;
        }

        contentAnimation.Stop("CharacterStatusBeingDisplayed");
        contentAnimation.SampleEnd("CharacterStatusBeingDisplayed");

        beingDisplayedAnimationRoutine = null;
      }
    }

    public void SetTraitDisplayState(TraitDisplayState traitDisplayState) {
      characterStatusTraitController.SetTraitDisplayState(traitDisplayState);
    }

    public void SetTraitBlinkEnabled(bool isEnabled) {
      characterStatusTraitController.SetBlinkEnabled(isEnabled);
    }

    public void SetTraitButtonEnabled(bool isEnabled) {
      characterStatusTraitController.SetButtonEnabled(isEnabled);
    }

    /// 特性を仮表示にする
    public void SetAllTraitNamesUnknown() {
      characterStatusTraitController.SetAllTraitNamesUnknown();
    }

    /// <summary>
    /// Poses the content at the clip's first frame, waits one frame and then any delay, and then
    /// plays the clip once from time 0 at normal speed. It ends at once if there is no Animation
    /// component or no such clip.
    /// </summary>
    private IEnumerator GetBeingDisplayedRoutine(float delay) {
      if (contentAnimation == null) {
        yield break;
      }

      AnimationState state = contentAnimation["CharacterStatusBeingDisplayed"];
      if (state == null) {
        yield break;
      }
      contentAnimation.SampleBegin("CharacterStatusBeingDisplayed");
      // Lets the sampled start pose be rendered before the delay or playback begins, so the
      // content does not appear in its final pose first.
      yield return null;

      if (0 < delay) {
        yield return new WaitForSeconds(delay);
      }

      state.speed = 1;
      state.time = 0;
      state.wrapMode = WrapMode.Once;
      contentAnimation.Play("CharacterStatusBeingDisplayed");
    }

    private void SetCharacterStatus(ICharacterStatusViewModel characterStatusViewModel) {
      this.characterStatusViewModel = characterStatusViewModel;

      UpdateCharacterStatus();
    }

    /// レベル表示を更新する
    virtual protected void UpdateLevel() {
      // With no model, the level controller gets null levels, zero added values and no animation,
      // which it uses to draw an empty level.
      if (characterStatusViewModel == null) {
        characterStatusLevelController.SetLevel(null, null, 0, 0, false);
      } else {
        characterStatusLevelController.SetLevel(characterStatusViewModel.CharacterCurrentLevel,
          characterStatusViewModel.CharacterMaxLevel, characterStatusViewModel.ExpAdded,
          characterStatusViewModel.MaxLevelAdded, ExpGaugeAnimated);
      }
    }

    private void UpdateLife() {
      // The text is blank with no model. The colour compares FormerLife with the current life:
      // green if it rose (e.g. 120 → 150), red if it fell, and white if it is unchanged, there is
      // no former value, or there is no model.
      lifeLabel.text = characterStatusViewModel == null ? string.Empty : string.Format("{0}", characterStatusViewModel.CharacterLife);

      if (characterStatusViewModel != null) {
        if (CharacterStatusViewModel.FormerLife.HasValue) {
          if (CharacterStatusViewModel.FormerLife.Value < characterStatusViewModel.CharacterLife) {
            lifeLabel.color = Color.green;
            return;
          } else if (characterStatusViewModel.CharacterLife < CharacterStatusViewModel.FormerLife.Value) {
            lifeLabel.color = Color.red;
            return;
          }
        }
      }

      lifeLabel.color = Color.white;
    }

    private void UpdateAttack() {
      // Same rule as life: blank text with no model, and green, red or white from comparing
      // FormerAttack with the current attack.
      attackLabel.text = characterStatusViewModel == null ? string.Empty : string.Format("{0}", characterStatusViewModel.CharacterAttack);

      if (characterStatusViewModel != null) {
        if (CharacterStatusViewModel.FormerAttack.HasValue) {
          if (CharacterStatusViewModel.FormerAttack.Value < characterStatusViewModel.CharacterAttack) {
            attackLabel.color = Color.green;
            return;
          } else if (characterStatusViewModel.CharacterAttack < CharacterStatusViewModel.FormerAttack.Value) {
            attackLabel.color = Color.red;
            return;
          }
        }
      }

      attackLabel.color = Color.white;
    }

    private void UpdateWisdom() {
      // Same rule as life, applied to wisdom and FormerWisdom.
      wisdomLabel.text = characterStatusViewModel == null ? string.Empty : string.Format("{0}", characterStatusViewModel.CharacterWisdom);

      if (characterStatusViewModel != null) {
        if (CharacterStatusViewModel.FormerWisdom.HasValue) {
          if (CharacterStatusViewModel.FormerWisdom.Value < characterStatusViewModel.CharacterWisdom) {
            wisdomLabel.color = Color.green;
            return;
          } else if (characterStatusViewModel.CharacterWisdom < CharacterStatusViewModel.FormerWisdom.Value) {
            wisdomLabel.color = Color.red;
            return;
          }
        }
      }

      wisdomLabel.color = Color.white;
    }

    private void UpdateDefense() {
      // Same rule as life, applied to defense and FormerDefense.
      defenseLabel.text = characterStatusViewModel == null ? string.Empty : string.Format("{0}", characterStatusViewModel.CharacterDefense);

      if (characterStatusViewModel != null) {
        if (CharacterStatusViewModel.FormerDefense.HasValue) {
          if (CharacterStatusViewModel.FormerDefense.Value < characterStatusViewModel.CharacterDefense) {
            defenseLabel.color = Color.green;
            return;
          } else if (characterStatusViewModel.CharacterDefense < CharacterStatusViewModel.FormerDefense.Value) {
            defenseLabel.color = Color.red;
            return;
          }
        }
      }

      defenseLabel.color = Color.white;
    }

    private void UpdateSkill() {
      battleActiveSkillNameLabel.text =
        characterStatusViewModel == null ? string.Empty : string.Format("{0}", characterStatusViewModel.BattleSkillName);
    }

    virtual protected void UpdateTraitNames() {
      // Passes innate, inherited and resistance trait models to the trait controller; with no
      // model, all trait names are removed.
      if (characterStatusViewModel != null) {
        characterStatusTraitController.SetTraitNames(characterStatusViewModel.InnateTraitViewModels,
          characterStatusViewModel.InheritedTraitViewModels,
          characterStatusViewModel.ResistanceViewModels);
      } else {
        characterStatusTraitController.RemoveAllTraitNames();
      }
    }

    private void UpdateExpDiff() {
      // With no model, SetExpDiff gets nulls, which blanks the remaining-exp label.
      if (characterStatusViewModel == null) {
        characterStatusExpController.SetExpDiff(null, null, 0, false);
      } else {
        uint requiredExpOfLevel = 0;
        uint currentExpOfLevel = 0;
        uint expAdded = 0;
        if (IsDisplayMaturityMode) {
          // In maturity mode the required value becomes 0 once maturity equals its max, which
          // makes SetExpDiff show the localized "max" text. Otherwise the max is used, so maturity
          // 30 of 100 leaves 70 to show.
          requiredExpOfLevel = (uint)(CharacterStatusViewModel.CharacterTypeMaturity == CharacterStatusViewModel.CharacterTypeMaturityMax ? 0 : CharacterStatusViewModel.CharacterTypeMaturityMax);
          currentExpOfLevel = CharacterStatusViewModel.CharacterTypeMaturity;
          expAdded = CharacterStatusViewModel.MaturityAdded;
        } else {
          // In normal mode these are the exp needed for the current level and the exp gained in
          // it; SetExpDiff shows their difference.
          requiredExpOfLevel = characterStatusViewModel.CharacterExpDiffForCurrentLevel;
          currentExpOfLevel = characterStatusViewModel.CharacterExpForCurrentLevel;
          expAdded = characterStatusViewModel.ExpAdded;
        }

        characterStatusExpController.SetExpDiff(requiredExpOfLevel, currentExpOfLevel, expAdded,
          ExpGaugeAnimated);
      }
    }

    /// 経験値ゲージの表示を更新する
    private void UpdateExpGauge() {
      // With no model the gauge is empty. A full gauge is set without animation when maturity has
      // reached its max in maturity mode, or when the current level needs 0 exp in normal mode.
      // Both cases come before the division below, so the divisor is never zero there.
      if (characterStatusViewModel == null) {
        characterStatusExpController.SetExpGaugeValue(0, false);
      } else if ((IsDisplayMaturityMode
        && CharacterStatusViewModel.CharacterTypeMaturityMax <= CharacterStatusViewModel.CharacterTypeMaturity)
        || (!IsDisplayMaturityMode
        && characterStatusViewModel.CharacterExpDiffForCurrentLevel == 0)) {
        characterStatusExpController.SetExpGaugeValue(1, false);
      } else {
        uint level = 0;
        uint requiredExpOfLevel = 0;
        uint currentExpOfLevel = 0;
        float toValue = 0;
        if (IsDisplayMaturityMode) {
          // A fixed level of 1 makes SetExp treat consecutive maturity updates as the same level,
          // so the gauge animates from its current value.
          level = 1;
          requiredExpOfLevel = CharacterStatusViewModel.CharacterTypeMaturityMax;
          currentExpOfLevel = CharacterStatusViewModel.CharacterTypeMaturity;
          // The fill ratio, e.g. maturity 25 of 100 gives 0.25; in normal mode, 40 of 160 exp
          // gives 0.25.
          toValue = (float)CharacterStatusViewModel.CharacterTypeMaturity / (float)CharacterStatusViewModel.CharacterTypeMaturityMax;
        } else {
          level = characterStatusViewModel.CharacterCurrentLevel;
          requiredExpOfLevel = characterStatusViewModel.CharacterExpDiffForCurrentLevel;
          currentExpOfLevel = characterStatusViewModel.CharacterExpForCurrentLevel;
          toValue = (float)characterStatusViewModel.CharacterExpForCurrentLevel / (float)characterStatusViewModel.CharacterExpDiffForCurrentLevel;
        }
        // In animated mode, SetExp computes the same ratio from the raw values and picks the start
        // point from the level change; otherwise the gauge jumps straight to toValue.
        if (ExpGaugeAnimated) {
          characterStatusExpController.SetExp(level, requiredExpOfLevel, currentExpOfLevel);
        } else {
          characterStatusExpController.SetExpGaugeValue(toValue, false);
        }
      }
    }

    private void UpdateCharacterImage() {
      // Detaches the previous image view model's CharacterTypeTapped handler before building a new
      // one, so taps on an old model no longer reach this panel.
      if (characterStatusViewModel != null) {
        if (baseCharacterViewModel != null) {
          baseCharacterViewModel.CharacterTypeTapped -= CharacterTypeTapped;
        }
        var viewModel = new SimpleBaseCharacterViewModel(characterStatusViewModel.CharacterID,
          characterStatusViewModel.CharacterRarity, characterStatusViewModel.CharacterName, characterStatusViewModel.CharacterNickname,
          characterStatusViewModel.CharacterAttributeID, characterStatusViewModel.BaseCharacterCharacterTypeViewType,
          characterStatusViewModel.CharacterTypeModel);
        viewModel.CharacterTypeTapped += CharacterTypeTapped;
        baseCharacterViewModel = viewModel;
      } else {
        baseCharacterViewModel = null;
      }

      // Runs the base character's initializer to completion within this call by stepping it until
      // MoveNext returns false, so the image is ready before this method returns.
      var coroutine = baseCharacterController.GetInitializer(baseCharacterViewModel, CharacterBackgroundSpriteName);
      while (coroutine.MoveNext()) {
      }

      // The long-tap icon is enabled exactly when a model is set.
      baseCharacterController.IsLongTapIconEnabled = characterStatusViewModel != null;
    }

    private void CharacterTypeTapped(
      Landetix.Model.Character.CharacterType.ICharacterTypeViewModel
        characterTypeViewModel) {
      // Forwards a character type tap from the image to the current status model; it is ignored
      // when no model is set.
      if (characterStatusViewModel != null) {
        characterStatusViewModel.OnCharacterTypeTapped(characterTypeViewModel);
      }
    }

    private void UpdateUnitID() {
      // Shows or hides the parent object of the unit sprite, not just the sprite. A UnitID of 3,
      // for example, gives the sprite name "Unit3".
      if (characterStatusViewModel == null || (characterStatusViewModel.UnitID.HasValue == false)) {
        NGUITools.SetActive(unitSprite.gameObject.transform.parent.gameObject, false);
      } else {
        NGUITools.SetActive(unitSprite.gameObject.transform.parent.gameObject, true);
        unitSprite.spriteName = string.Format("Unit{0}", characterStatusViewModel.UnitID.Value);
      }
    }

    private void UpdateCharacterBackground() {
      characterBackground.spriteName = CharacterBackgroundSpriteName;
    }

    private void UpdateLevelBackground() {
      levelBackgroundSprite.spriteName = LevelBackgroundSpriteName;
    }

    private void UpdateLifeBackground() {
      lifeBackgroundSprite.spriteName = LifeBackgroundSpriteName;
    }

    private void UpdateExpBackground() {
      expBackgroundSprite.spriteName = ExpBackgroundSpriteName;
    }

    private void UpdateExpForeground() {
      // The null check comes first because IsDisplayMaturityMode would dereference the model.
      if (CharacterStatusViewModel == null) {
        expForegroundSprite.spriteName = foregroundSpriteNameForExp;
      } else {
        expForegroundSprite.spriteName = IsDisplayMaturityMode ? foregroundSpriteNameForCharacterTypeMaturity
          : foregroundSpriteNameForExp;
      }
    }

    private void UpdateExpSprite() {
      if (CharacterStatusViewModel == null) {
        expSprite.spriteName = spriteNameForExp;
      } else {
        expSprite.spriteName = IsDisplayMaturityMode ? spriteNameForCharacterTypeMaturity
          : spriteNameForExp;
      }
    }

    private void UpdateSkillBackground() {
      skillBackgroundSprite.spriteName = SkillBackgroundSpriteName;
    }

    private void UpdateRank() {
      // With no model, all three rank icons are hidden; otherwise they are shown and each is given
      // its rank ID.
      if (characterStatusViewModel == null) {
        NGUITools.SetActive(attackRankSprite.gameObject, false);
        NGUITools.SetActive(defenseRankSprite.gameObject, false);
        NGUITools.SetActive(wisdomRankSprite.gameObject, false);
      } else {
        NGUITools.SetActive(attackRankSprite.gameObject, true);
        NGUITools.SetActive(defenseRankSprite.gameObject, true);
        NGUITools.SetActive(wisdomRankSprite.gameObject, true);
        attackRankSprite.SetRankIcon(characterStatusViewModel.CharacterAttackRankID);
        defenseRankSprite.SetRankIcon(characterStatusViewModel.CharacterDefenseRankID);
        wisdomRankSprite.SetRankIcon(characterStatusViewModel.CharacterWisdomRankID);
      }
    }

    virtual protected void UpdateLuck() {
      // The luck display starts from FormerLuck, or from the current luck when there is none. It
      // ends green whenever the value differs, up or down, and white when it is the same. The max
      // luck and the inherited-trait-slot flag go to the luck controller.
      if (characterStatusViewModel != null) {
        uint fromValue = characterStatusViewModel.FormerLuck.HasValue
          ? characterStatusViewModel.FormerLuck.Value
          : characterStatusViewModel.CharacterLuck;
        Color fromColor = Color.white;
        uint toValue = characterStatusViewModel.CharacterLuck;
        Color toColor = fromValue == toValue ? Color.white : Color.green;
        characterStatusLuckController.Show(fromValue, fromColor, toValue, toColor,
          characterStatusViewModel.CharacterMaxLuck,
          characterStatusViewModel.IsInheritedTraitSlotOpened);
      } else {
        // With no model, only luckLabel is cleared; the luck controller is not called.
        luckLabel.text = string.Empty;
      }
    }

    private void SetLuckLabel(uint luck) {
      // Reads the model without a null check, so a model must be set. At max luck the number is
      // set to 0 (the second argument is passed as true) and the label shows the localized "max"
      // text; any other value is shown as the number.
      if (luck == characterStatusViewModel.CharacterMaxLuck) {
        luckNumber.SetNumber(0, true);
        luckLabel.text = TeldaRel.Localize.Text.Get("max");
      } else {
        luckNumber.Number = (int)luck;
      }
    }

    // base character controller handlers
    private void OnBaseCharacterPress(BaseCharacterController baseCharacterController, bool isPress) {
      // Each of these handlers re-raises the base character's input event, with the same
      // arguments, through this panel's matching public event.
      BaseCharacterPress(baseCharacterController, isPress);
    }

    private void OnBaseCharacterTapped(BaseCharacterController baseCharacterController) {
      BaseCharacterTapped(baseCharacterController);
    }

    private void OnBaseCharacterLongTapped(BaseCharacterController baseCharacterController) {
      BaseCharacterLongTapped(baseCharacterController);
    }

    private void OnBaseCharacterBeginSwipe(BaseCharacterController baseCharacterController) {
      BaseCharacterBeginSwipe(baseCharacterController);
    }

    private void OnBaseCharacterDragging(BaseCharacterController baseCharacterController, Vector2 delta) {
      BaseCharacterDragging(baseCharacterController, delta);
    }
  }
}
