/*
 * Drives one cell in a deck-organizing list that shows a user character with special features:
 * frame, thumbnail, attribute mark, rarity stars, badges, status overlays and a detail label that
 * switches between texts. GetInitializer stores the resource cache, character and timeline,
 * applies the status flags, then calls UpdateView, which refreshes every part in a fixed order.
 * Each status-flag setter re-runs the overlay logic at once, and that logic also sets the main
 * tint and the unavailable marker. The timeline supplies a shared base time that puts the blink
 * animations in phase, and its Suspended/Resumed events stop and restart the detail label. The
 * gray-out list that UpdateView rebuilds is what SetGrayOut and Blink tint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.Library.Resource;
using Landetix.Model.SpecialFeature.Character;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using UnityEngine;

namespace Landetix.GameComponent.DeckOrganize.Controller {

public class ListSpecialFeatureCharacterController : GameBehaviour {

	/// <summary>
	/// Describes one widget that SetGrayOut and Blink tint; DefaultColorFunc is evaluated only when
	/// the tint is undone, so the restored color reflects the state at that moment.
	/// </summary>
	private class GrayOutTarget {
		/// <summary>
		/// Override replaces the color with a fixed gray; Blend darkens the widget's current color
		/// by 115/255 per channel.
		/// </summary>
		public enum GrayOutMode {
			Override,
			Blend,
		}
		public Func<Color> DefaultColorFunc { get; set; }
		public GameObject Target { get; set; }
		public GrayOutMode Mode { get; set; }
	}

	#region Fields
	[SerializeField]
	private UISprite backgroundSprite;
	[SerializeField]
	private UILabel detailLabel;
	[SerializeField]
	private UISprite characterFrameSprite;
	[SerializeField]
	private UISwitchingLabel switchingLabel;
	[SerializeField]
	private UITexture characterTexture;
	[SerializeField]
	private UISprite attributeMarkSprite;
	[SerializeField]
	private GameObject rarityStarGrid;
	[SerializeField]
	private UIAtlas deckUIAtlas;
	[SerializeField]
	private GameObject rarityStarPrefab;
	[SerializeField]
	private UISprite unitIndexSprite;
	[SerializeField]
	private UISprite costOverSprite;
	[SerializeField]
	private UISprite sameNameSprite;
	[SerializeField]
	private UISprite notOrganizableSprite;
	[SerializeField]
	private UISprite rarityCostOverSprite;
	[SerializeField]
	private UISprite unavailableCharacterSprite;
	[SerializeField]
	private UISprite newBadgeSprite;
	[SerializeField]
	private UISprite protectedBadgeSprite;
	[SerializeField]
	private Shader transparentColoredWithMaskShader;
	[SerializeField]
	private GameObject charaUnit;
	/// <summary>
	/// Local positions for charaUnit; UpdateUnavailableSprite picks the disabled one whenever any
	/// status flag is set.
	/// </summary>
	[SerializeField]
	private Vector3 disabledCharaUnitPosition;
	[SerializeField]
	private Vector3 enabledCharaUnitPosition;
	[SerializeField]
	private UISprite specialFeatureSprite;
	[SerializeField]
	private Animation specialFeatureAnimation;
	[SerializeField]
	private UILabel clanNameLabel;
	/// <summary>
	/// Frame sprite names; UpdateFrameSprite picks the second when the character has any special
	/// feature.
	/// </summary>
	[SerializeField]
	private string defaultSpriteName = "CharacterFrameS";
	[SerializeField]
	private string specialFeatureSpriteName = "CharacterFrameSSpecialFeature";
	[SerializeField]
	private Color32 specialFeatureFontColor = new Color32(236, 181, 142, 255); // #ECB58EFF
	[SerializeField]
	private string specialFeatureAnimationName = "SpecialFeatureBlink";
	[SerializeField]
	private UISprite clanNameSprite;
	[SerializeField]
	private UISprite selectedSprite;
	[SerializeField]
	private CharacterTypeController characterTypeController;
	[SerializeField]
	private Animation clanNameAnimation;
	[SerializeField]
	private string clanNameAnimationName = "ClanNameBlink";
	private IResourceCache resourceCache;
	/// <summary>
	/// Rebuilt on each UpdateView; it holds the character texture, background, detail label and
	/// only the lit rarity stars.
	/// </summary>
	private IList<GrayOutTarget> grayOutTargets = new List<GrayOutTarget>();
	private bool isCostOver;
	private bool isRarityCostOver;
	private bool isSameName;
	/// <summary>
	/// Starts true so the not-organizable overlay stays hidden until a caller sets otherwise.
	/// </summary>
	private bool isOrganizable = true;
	private bool isClanNameShown;
	private bool isSelected;
	private bool isCharacterTypeShown;
	private bool isAttributeMarkEmphasized;
	/// <summary>
	/// Null means the character is not placed in a unit; any value counts as unavailable in
	/// UpdateUnavailableSprite.
	/// </summary>
	private byte? unitID;
	/// <summary>
	/// The same list instance is handed to switchingLabel.Texts in GetInitializer, and
	/// SetDetailLabelTarget refills it in place.
	/// </summary>
	private IList<SwitchingText> switchingDetailText = new List<SwitchingText>();
	/// <summary>
	/// Supplies the timing that SyncDetailLabelTiming applies; when null, syncing does nothing.
	/// </summary>
	private Func<SwitchingTimingInfo> detailLabelTimer;
	private TimeLine timeLine;
	/// <summary>
	/// Atlas used for the attribute mark while it is emphasized; deckUIAtlas is used otherwise.
	/// </summary>
	private UIAtlas additiveDeckUIAtlas;
	#endregion


	#region Properties
	// 特能キャラクターがスペシャルエフェクト状態かどうか判定する鍵になります
	private bool IsSpecialFeatured {
		// Chooses the special frame sprite and whether the blinking special-feature sprite is
		// shown.
		get {
			return SpecialFeatureUserCharacter != null && SpecialFeatureUserCharacter.HasAnySpecialFeatureAcrossContexts;
		}
	}

	/// <summary>
	/// Stats return 0 with no character; when a LevelMax feature is present they come from that
	/// feature's computation on the character, otherwise from the character's base value.
	/// </summary>
	private uint CharacterLifeWithSpecialFeature {
		get {
			if (SpecialFeatureUserCharacter == null) {
				return 0;
			}
			return SpecialFeatureUserCharacter.HasSpecialFeatureAcrossContexts<LevelMaxModel>() ?
					SpecialFeatureUserCharacter.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterLife(SpecialFeatureUserCharacter) :
					SpecialFeatureUserCharacter.Life;
		}
	}

	private uint CharacterDefenseWithSpecialFeature {
		get {
			if (SpecialFeatureUserCharacter == null) {
				return 0;
			}
			return SpecialFeatureUserCharacter.HasSpecialFeatureAcrossContexts<LevelMaxModel>() ?
					SpecialFeatureUserCharacter.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterDefense(SpecialFeatureUserCharacter) :
					SpecialFeatureUserCharacter.Defense;
		}
	}

	private uint CharacterAttackWithSpecialFeature {
		get {
			if (SpecialFeatureUserCharacter == null) {
				return 0;
			}
			return SpecialFeatureUserCharacter.HasSpecialFeatureAcrossContexts<LevelMaxModel>() ?
					SpecialFeatureUserCharacter.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterAttack(SpecialFeatureUserCharacter) :
					SpecialFeatureUserCharacter.Attack;
		}
	}

	private uint CharacterWisdomWithSpecialFeature {
		get {
			if (SpecialFeatureUserCharacter == null) {
				return 0;
			}
			return SpecialFeatureUserCharacter.HasSpecialFeatureAcrossContexts<LevelMaxModel>() ?
					SpecialFeatureUserCharacter.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterWisdom(SpecialFeatureUserCharacter) :
					SpecialFeatureUserCharacter.Wisdom;
		}
	}
	#endregion


	#region Public accessors
	/// <summary>
	/// Assigned only in GetInitializer; the Update methods treat null as an empty cell.
	/// </summary>
	public SpecialFeatureUserCharacterModel SpecialFeatureUserCharacter { get; private set; }
	/// <summary>
	/// The three Show flags do not refresh anything themselves; they take effect on the next
	/// overlay update, so set them before the status flags or call UpdateView afterwards.
	/// </summary>
	public bool ShowUnitID { get; set; }
	public bool ShowCostOver { get; set; }
	public bool ShowRarityCostOver { get; set; }

	/// <summary>
	/// Each status-flag setter immediately recomputes the overlay, main tint and unavailable
	/// marker.
	/// </summary>
	public bool IsCostOver {
		get {
			return isCostOver;
		}
		set {
			isCostOver = value;
			UpdateOverlappedSprites();
		}
	}

	public bool IsRarityCostOver {
		get {
			return isRarityCostOver;
		}
		set {
			isRarityCostOver = value;
			UpdateOverlappedSprites();
		}
	}

	public byte? UnitID {
		get {
			return unitID;
		}
		set {
			unitID = value;
			UpdateOverlappedSprites();
		}
	}

	public bool IsSameName {
		get {
			return isSameName;
		}
		set {
			isSameName = value;
			UpdateOverlappedSprites();
		}
	}

	public bool IsOrganizable {
		get {
			return isOrganizable;
		}
		set {
			isOrganizable = value;
			UpdateOverlappedSprites();
		}
	}

	public bool IsClanNameShown {
		get {
			return isClanNameShown;
		}
		set {
			isClanNameShown = value;
			UpdateClanName();
		}
	}

	public bool IsSelected {
		get {
			return isSelected;
		}
		set {
			isSelected = value;
			UpdateSelectedSprite();
		}
	}

	/// <summary>
	/// Also refreshes the new and protected badges, because both are hidden while the character
	/// type is shown.
	/// </summary>
	public bool IsCharacterTypeShown {
		get {
			return isCharacterTypeShown;
		}
		set {
			isCharacterTypeShown = value;
			UpdateCharacterType();
			UpdateNewBadge();
			UpdateProtectedBadge();
		}
	}

	public bool IsAttributeMarkEmphasized {
		get {
			return isAttributeMarkEmphasized;
		}
		set {
			// Skipping an unchanged value keeps the emphasize animation from restarting.
			if (isAttributeMarkEmphasized == value) {
				return;
			}
			isAttributeMarkEmphasized = value;
			UpdateAttributeMarkSprite();
		}
	}

	/// <summary>
	/// Events start with empty handlers so the On* forwarders can invoke them without a null check.
	/// </summary>
	public event Action<ListSpecialFeatureCharacterController, bool> Press = (a, b) => { };
	public event Action<ListSpecialFeatureCharacterController> Tapped = a => { };
	public event Action<ListSpecialFeatureCharacterController> LongTapped = a => { };
	public event Action<ListSpecialFeatureCharacterController> BeginSwipe = a => { };
	public event Action<ListSpecialFeatureCharacterController, Vector2> Dragging = (a, b) => { };
	#endregion


	#region Public methods

	/// <summary>
	/// Runs all its work synchronously and ends with yield break; it exists as an IEnumerator so
	/// callers can run it as a coroutine step. A cell may be initialized again with another
	/// character.
	/// </summary>
	public IEnumerator GetInitializer(
			IResourceCache resourceCache,
			byte? unitID,
			bool isCostOVer,
			bool isSameName,
			bool isOrganizable,
			SpecialFeatureUserCharacterModel userCharacter,
			UIAtlas additiveDeckUIAtlas,
			TimeLine timeLine = null,
			Func<SwitchingTimingInfo> detailLabelTimer = null,
			bool isRarityCostOVer = false) {

		this.resourceCache = resourceCache;
		this.SpecialFeatureUserCharacter = userCharacter;

		// Detaches from any earlier timeline so a reused cell does not stay subscribed to it as
		// well.
		if (this.timeLine != null) {
			this.timeLine.Suspended -= SuspendedAnimation;
			this.timeLine.Resumed -= ResumedAnimation;
		}
		this.timeLine = timeLine;

		// Gives the label the shared list before anything fills it.
		switchingLabel.Texts = switchingDetailText;
		UnitID = unitID;
		IsCostOver = isCostOVer;
		IsSameName = isSameName;
		IsOrganizable = isOrganizable;
		this.additiveDeckUIAtlas = additiveDeckUIAtlas;
		this.detailLabelTimer = detailLabelTimer;
		IsRarityCostOver = isRarityCostOVer;

		// Runs after all flags and atlases are set, since the update steps read them.
		UpdateView();

		if (timeLine != null) {
			this.timeLine.Suspended += SuspendedAnimation;
			this.timeLine.Resumed += ResumedAnimation;
			// A timeline that is already suspended raises no further Suspended event, so the label
			// is stopped here directly.
			if (this.timeLine.IsSuspended) {
				SuspendedAnimation();
			}
		}

		yield break;
	}

	/// <summary>
	/// Detaches from the timeline so it does not call handlers on a destroyed component.
	/// </summary>
	void OnDestroy() {
		if (timeLine != null) {
			timeLine.Suspended -= SuspendedAnimation;
			timeLine.Resumed -= ResumedAnimation;
		}
	}

	/// <summary>
	/// UpdateRarityStar must run before UpdateGrayOutTarget, which reads the star children that it
	/// creates; UpdatedView runs last and starts the special-feature blink.
	/// </summary>
	public void UpdateView() {
		UpdateBackgroundSprite();
		UpdateFrameSprite();
		UpdateCharacterSprite();
		UpdateAttributeMarkSprite();
		UpdateRarityStar();
		UpdateGrayOutTarget();
		UpdateNewBadge();
		UpdateProtectedBadge();
		UpdateClanName();
		UpdateSelectedSprite();
		UpdateOverlappedSprites();
		UpdateCharacterType();
		UpdatedView();
	}

	public void OnTap() {
		Tapped.Invoke(this);
	}

	public void OnLongTap() {
		LongTapped.Invoke(this);
	}

	public void OnBeginSwipe() {
		BeginSwipe.Invoke(this);
	}

	public void OnDragging(Vector2 delta) {
		Dragging.Invoke(this, delta);
	}

	public void OnPress(bool isDown) {
		Press.Invoke(this, isDown);
	}

	/// <summary>
	/// Tweens over 0.05s. Override goes to gray 140; Blend subtracts 115 from each channel of the
	/// current color, so a white label (255) also ends at 140. Ungraying tweens each target back to
	/// its DefaultColorFunc result.
	/// </summary>
	public void SetGrayOut(bool isGrayOut) {
		if (isGrayOut) {
			foreach (var target in grayOutTargets) {
				if (target.Target == null) {
					continue;
				}

				var widget = target.Target.gameObject.GetComponent<UIWidget>();
				Color toColor;
				switch (target.Mode) {
				case GrayOutTarget.GrayOutMode.Override:
					toColor = new Color32(140, 140, 140, 255); // #8C8C8CFF
					break;

				case GrayOutTarget.GrayOutMode.Blend:
					toColor = widget.color;
					toColor.r -= 115 / 255f;
					toColor.g -= 115 / 255f;
					toColor.b -= 115 / 255f;
					break;

				default:
					throw new Exception("Invalid mode!");
				}
				TweenColor.Begin(target.Target, 0.05f, toColor);
			}
		} else {
			foreach (var target in grayOutTargets) {
				if (target.Target == null) {
					continue;
				}
				TweenColor.Begin(target.Target, 0.05f, target.DefaultColorFunc());
			}
		}
	}

	/// <summary>
	/// Scales the whole cell to 110% or back to normal over 0.05s.
	/// </summary>
	public void SetEnlarged(bool isEnlarged) {
		if (isEnlarged) {
			TweenScale.Begin(gameObject, 0.05f, new Vector3(1.1f, 1.1f, 1));
		} else {
			TweenScale.Begin(gameObject, 0.05f, new Vector3(1f, 1f, 1f));
		}
	}

	public void Bounce() {
		// The 0→1→0 curve makes the cell swell toward 105% and return to its starting scale within
		// 0.1s.
		var tweener = TweenScale.Begin(gameObject, 0.1f, new Vector3(1.05f, 1.05f, 1));
		tweener.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1), new Keyframe(1, 0f));
	}

	/// <summary>
	/// Pulses every target twice toward translucent gray over 0.4s and returns it to its start
	/// color. The callback is attached only to the first non-null target's tweener and guarded to
	/// run once; if every target is null, it never runs.
	/// </summary>
	public void Blink(Action callback = null) {
		var isFirst = false;
		var called = false;
		var tmpCallback = new EventDelegate.Callback(() => {
			if (callback != null && !called) {
				callback();
				called = true;
			}
		});
		foreach (var target in grayOutTargets) {
			if (target.Target == null) {
				continue;
			}
			var tweener = TweenColor.Begin(target.Target, 0.4f, new Color32(140, 140, 140, 200));
			tweener.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1), new Keyframe(0.5f, 0), new Keyframe(0.75f, 1), new Keyframe(1, 0));
			if (!isFirst) {
				tweener.SetOnFinished(tmpCallback);
				isFirst = true;
			}
		}
	}

	/// <summary>
	/// Rebuilds the label texts as two entries, the level and then the chosen property; with no
	/// character it clears the label and detaches the texts. A property that no case handles leaves
	/// only the level entry.
	/// </summary>
	public void SetDetailLabelTarget(UserCharacterModel.Properties property) {
		if (SpecialFeatureUserCharacter == null) {
			SetDetailLabel(string.Empty);
			switchingLabel.Texts = null;
			switchingLabel.ResetAnimation();
			return;
		}

		var fontColor = (Color32)Color.white;
		var affectedCharacterLevel = SpecialFeatureUserCharacter.CharacterLevel.ToString();
		if (SpecialFeatureUserCharacter.HasAnySpecialFeatureAcrossContexts) {
			fontColor = specialFeatureFontColor;
		}
		// With a LevelMax feature the shown level comes from the feature; for example a displayed
		// "Lv.{0}" uses its computed level, not CharacterLevel.
		if (SpecialFeatureUserCharacter.HasSpecialFeatureAcrossContexts<LevelMaxModel>()) {
			var affectedCharacterLevelModel = SpecialFeatureUserCharacter.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterLevel(SpecialFeatureUserCharacter);
			affectedCharacterLevel = affectedCharacterLevelModel.ToString();
		}
		switchingDetailText.Clear();
		switchingDetailText.Add(new SwitchingText() { Text = string.Format("Lv.{0}", affectedCharacterLevel), Color = fontColor });

		fontColor = SpecialFeatureUserCharacter.HasAnySpecialFeatureAcrossContexts ? specialFeatureFontColor : (Color32)Color.white;
		// Rarity, cost, clan and luck are always white; life, defence, attack and wisdom use the
		// special color when any feature is present.
		switch (property) {
		case UserCharacterModel.Properties.Rarity:
			switchingDetailText.Add(new SwitchingText() { Text = string.Format("{0}", SpecialFeatureUserCharacter.Rarity), Color = Color.white });
			break;

		case UserCharacterModel.Properties.Life:
			switchingDetailText.Add(new SwitchingText() { Text = string.Format("{0}", CharacterLifeWithSpecialFeature), Color = fontColor });
			break;

		case UserCharacterModel.Properties.Defence:
			switchingDetailText.Add(new SwitchingText() { Text = string.Format("{0}", CharacterDefenseWithSpecialFeature), Color = fontColor });
			break;

		case UserCharacterModel.Properties.Cost:
			switchingDetailText.Add(new SwitchingText() { Text = string.Format("{0}", SpecialFeatureUserCharacter.Cost), Color = Color.white });
			break;

		case UserCharacterModel.Properties.Attack:
			switchingDetailText.Add(new SwitchingText() { Text = string.Format("{0}", CharacterAttackWithSpecialFeature), Color = fontColor });
			break;

		case UserCharacterModel.Properties.Wisdom:
			switchingDetailText.Add(new SwitchingText() { Text = string.Format("{0}", CharacterWisdomWithSpecialFeature), Color = fontColor });
			break;

		case UserCharacterModel.Properties.BelongingTo:
			switchingDetailText.Add(new SwitchingText() { Text = string.Format("{0}", SpecialFeatureUserCharacter.ClanName), Color = Color.white });
			break;

		case UserCharacterModel.Properties.Luck:
			switchingDetailText.Add(new SwitchingText() { Text = string.Format("運 {0}", SpecialFeatureUserCharacter.Luck), Color = Color.white });
			break;
		}

		// Restarts the label so it starts from the freshly built entries.
		switchingLabel.ResetAnimation();
	}

	public void SetDetailLabelTiming(SwitchingTimingInfo timingInfo) {
		switchingLabel.SetTimingInfo(timingInfo);
	}

	/// <summary>
	/// The coroutine waits until the end of the frame, then applies the timer's current timing.
	/// </summary>
	public void SyncDetailLabelTiming() {
		if (detailLabelTimer != null) {
			StartCoroutine(GetDetailLabelSynchronizer());
		}
	}

	private void SuspendedAnimation() {
		switchingLabel.Stopped = true;
	}

	/// <summary>
	/// After a resume the label is stopped no longer and its timing is pulled back in line with
	/// detailLabelTimer.
	/// </summary>
	private void ResumedAnimation() {
		switchingLabel.Stopped = false;
		SyncDetailLabelTiming();
	}

	private IEnumerator GetDetailLabelSynchronizer() {
		yield return new WaitForEndOfFrame();
		SetDetailLabelTiming(detailLabelTimer());
	}
	#endregion

	#region UIのアップデートに関する記述
	/// <summary>
	/// Hides all five overlays, then shows at most one by priority: not organizable, unit index,
	/// cost over, rarity cost over, same name. For example, unit 2 with ShowUnitID plus cost over
	/// shows only PlacedUnit2.
	/// </summary>
	private void UpdateOverlappedSprites() {
		NGUITools.SetActive(unitIndexSprite.gameObject, false);
		NGUITools.SetActive(costOverSprite.gameObject, false);
		NGUITools.SetActive(sameNameSprite.gameObject, false);
		NGUITools.SetActive(notOrganizableSprite.gameObject, false);
		NGUITools.SetActive(rarityCostOverSprite.gameObject, false);

		var visibleFlag = false;
		// 採用できない
		if (!isOrganizable && !visibleFlag) {
			NGUITools.SetActive(notOrganizableSprite.gameObject, true);
			visibleFlag = true;
		}

		if (UnitID.HasValue && ShowUnitID && !visibleFlag) {
			SetUnitIndexSprite(UnitID.Value);
			NGUITools.SetActive(unitIndexSprite.gameObject, true);
			visibleFlag = true;
		}

		if (isCostOver && ShowCostOver && !visibleFlag) {
			NGUITools.SetActive(costOverSprite.gameObject, true);
			visibleFlag = true;
		}
		if (isRarityCostOver && ShowRarityCostOver && !visibleFlag) {
			NGUITools.SetActive(rarityCostOverSprite.gameObject, true);
			visibleFlag = true;
		}
		if (isSameName && !visibleFlag) {
			NGUITools.SetActive(sameNameSprite.gameObject, true);
			visibleFlag = true;
		}

		// The tint and the unavailable marker follow the same flags, so they are refreshed with
		// the overlay.
		UpdateMainColor();
		UpdateUnavailableSprite();
	}

	private void UpdateFrameSprite() {
		if (IsSpecialFeatured) {
			characterFrameSprite.spriteName = specialFeatureSpriteName;
		} else {
			characterFrameSprite.spriteName = defaultSpriteName;
		}
	}

	/// <summary>
	/// Starts the looping blink at the phase taken from the timeline, then re-applies the phase at
	/// the end of the frame.
	/// </summary>
	private void UpdatedView() {
		if (IsSpecialFeatured) {
			NGUITools.SetActive(specialFeatureSprite.gameObject, true);
			specialFeatureAnimation[specialFeatureAnimationName].wrapMode = WrapMode.Loop;
			specialFeatureAnimation[specialFeatureAnimationName].time = GetSpecialFeatureBlinkAnimationTime();
			specialFeatureAnimation.Play(specialFeatureAnimationName);
			StartCoroutine(GetSyncSpecialFeatureBlinkAnimationRoutine());
		} else {
			NGUITools.SetActive(specialFeatureSprite.gameObject, false);
		}
	}

	private void UpdateBackgroundSprite() {
		if (SpecialFeatureUserCharacter == null) {
			backgroundSprite.spriteName = string.Empty;
		} else {
			backgroundSprite.spriteName = GetBackgroundSpriteName(SpecialFeatureUserCharacter.AttributeID);
		}
	}

	/// <summary>
	/// The old material was made by this method, so it is destroyed before a new one replaces it.
	/// The thumbnail and mask load asynchronously in either order; the material is built only when
	/// both have arrived and the cell still shows the same character ID, so loads for a character
	/// the cell no longer shows are ignored.
	/// </summary>
	private void UpdateCharacterSprite() {
		var prevMaterial = characterTexture.material;
		if (prevMaterial != null) {
			Destroy(prevMaterial);
		}
		characterTexture.mainTexture = null;
		if (SpecialFeatureUserCharacter == null) {
			return;
		}
		Texture2D baseTex = null;
		Texture2D maskTex = null;
		var characterID = SpecialFeatureUserCharacter.CharacterID;
		// Type 0 is the base thumbnail and 1 is the mask; any other value throws.
		Action<Texture2D, int> textureLoaded = (texture, type) => {
			switch (type) {
			case 0:
				baseTex = texture;
				break;

			case 1:
				maskTex = texture;
				break;

			default:
				throw new Exception(string.Format("Invalid type parameter! type: {0}", type));
			}

			if (baseTex != null &&
					maskTex != null &&
					SpecialFeatureUserCharacter != null &&
					SpecialFeatureUserCharacter.CharacterID == characterID) {
				var material = new Material(transparentColoredWithMaskShader);
				characterTexture.mainTexture = baseTex;
				material.SetTexture("_BaseTex", baseTex);
				material.SetTexture("_MaskTex", maskTex);
				characterTexture.material = material;
			}
		};

		resourceCache.GetResourceAsync<Texture2D>(Path.Character.Thumbnail(SpecialFeatureUserCharacter.CharacterID), texture => {
			textureLoaded(texture, 0);
		});

		resourceCache.GetResourceAsync<Texture2D>(Path.Character.ThumbnailMask(SpecialFeatureUserCharacter.CharacterID), texture => {
			textureLoaded(texture, 1);
		});
	}

	/// <summary>
	/// Emphasized marks switch to the additive atlas and restart their animation from time 0.
	/// Otherwise the normal atlas comes back, and scale, animation and AnimatedColor are reset so
	/// nothing the animation left behind stays visible.
	/// </summary>
	private void UpdateAttributeMarkSprite() {
		if (attributeMarkSprite == null) {
			return;
		}
		if (SpecialFeatureUserCharacter == null) {
			attributeMarkSprite.spriteName = string.Empty;
		} else {
			attributeMarkSprite.spriteName = GetAttributeMarkSpriteName(SpecialFeatureUserCharacter.AttributeID);
			if (IsAttributeMarkEmphasized) {
				attributeMarkSprite.atlas = additiveDeckUIAtlas;
				attributeMarkSprite.enabled = false;
				attributeMarkSprite.enabled = true;
				attributeMarkSprite.gameObject.GetComponent<Animation>()["AttributeMarkEmphasize"].time = 0;
				attributeMarkSprite.gameObject.GetComponent<Animation>().Play("AttributeMarkEmphasize");
			} else {
				attributeMarkSprite.atlas = deckUIAtlas;
				attributeMarkSprite.enabled = false;
				attributeMarkSprite.enabled = true;
				attributeMarkSprite.transform.localScale = Vector3.one;
				attributeMarkSprite.gameObject.GetComponent<Animation>().Stop();
				attributeMarkSprite.gameObject.GetComponent<AnimatedColor>().color = Color.white;
			}
		}
	}

	/// <summary>
	/// Star children are created once, Rarity.MaxRarity of them, spaced by RarityStarInterval and
	/// drawn one depth above the character texture; later calls only recolor them.
	/// </summary>
	private void UpdateRarityStar() {
		if (rarityStarGrid.transform.childCount == 0) {
			var localPositionX = 0;
			var depth = characterTexture.depth + 1;
			for (byte i = 0; i < Rarity.MaxRarity; ++i) {
				var star = NGUITools.AddChild(rarityStarGrid, rarityStarPrefab);
				var widget = star.GetComponent<UIWidget>();
				widget.depth = depth;
				star.transform.localPosition = new Vector3(localPositionX, 0, 0);
				localPositionX += Rarity.RarityStarInterval;
			}
		}
		for (byte i = 0; i < Rarity.MaxRarity; ++i) {
			var star = rarityStarGrid.transform.GetChild(i);
			TweenColor.Begin(star.gameObject, 0, GetRarityStarColorOf(i));
		}
	}

	/// <summary>
	/// Stars below the rarity are opaque white and the rest are fully transparent; for rarity 3,
	/// indices 0 to 2 show.
	/// </summary>
	private Color GetRarityStarColorOf(int index) {
		if (SpecialFeatureUserCharacter == null) {
			return new Color32(255, 255, 255, 0);
		}
		if (index < SpecialFeatureUserCharacter.Rarity) {
			return new Color32(255, 255, 255, 255);
		}
		return new Color32(255, 255, 255, 0);
	}

	private void UpdateMainColor() {
		SetCharacterTextureColor(GetMainColor());
		SetBackgroundTextureColor(GetMainColor());
	}

	private void UpdateUnavailableSprite() {
		// Unlike the overlay, this ignores the Show flags: any status flag marks the cell
		// unavailable and moves charaUnit.
		if (isCostOver || UnitID.HasValue || isSameName || !isOrganizable || isRarityCostOver) {
			NGUITools.SetActive(unavailableCharacterSprite.gameObject, true);
			charaUnit.transform.localPosition = disabledCharaUnitPosition;
		} else {
			NGUITools.SetActive(unavailableCharacterSprite.gameObject, false);
			charaUnit.transform.localPosition = enabledCharaUnitPosition;
		}
	}

	private void UpdateNewBadge() {
		// Hidden while the character type is shown, because both occupy the cell at once
		// otherwise.
		if (SpecialFeatureUserCharacter != null && SpecialFeatureUserCharacter.IsNew && !IsCharacterTypeShown) {
			NGUITools.SetActive(newBadgeSprite.gameObject, true);
		} else {
			NGUITools.SetActive(newBadgeSprite.gameObject, false);
		}
	}

	private void UpdateClanName() {
		if (clanNameSprite == null) {
			return;
		}
		// Sets the clan text and starts a looping blink that is phased to the timeline like the
		// special-feature blink.
		if (SpecialFeatureUserCharacter != null && isClanNameShown) {
			NGUITools.SetActive(clanNameSprite.gameObject, true);
			clanNameLabel.text = SpecialFeatureUserCharacter.ClanName;
			clanNameAnimation[clanNameAnimationName].wrapMode = WrapMode.Loop;
			clanNameAnimation[clanNameAnimationName].time = GetClanNameBlinkAnimationTime();
			clanNameAnimation.Play(clanNameAnimationName);
			StartCoroutine(GetSyncClanNameBlinkAnimationRoutine());
		} else {
			NGUITools.SetActive(clanNameSprite.gameObject, false);
		}
	}

	/// <summary>
	/// Phase is elapsed time since the timeline's base, modulo the clip length; with a 2s clip and
	/// 5.5s elapsed, the time is 1.5s. With no timeline it is 0.
	/// </summary>
	private float GetClanNameBlinkAnimationTime() {
		if (timeLine == null) {
			return 0f;
		}
		return (Time.time - timeLine.BaseTime) % clanNameAnimation[clanNameAnimationName].length;
	}

	/// <summary>
	/// Recomputes the phase after the frame so that time spent before the frame ended does not
	/// leave this cell out of step.
	/// </summary>
	private IEnumerator GetSyncClanNameBlinkAnimationRoutine() {
		yield return new WaitForEndOfFrame();
		clanNameAnimation[clanNameAnimationName].time = GetClanNameBlinkAnimationTime();
	}

	private void UpdateSelectedSprite() {
		if (isSelected) {
			NGUITools.SetActive(selectedSprite.gameObject, true);
		} else {
			NGUITools.SetActive(selectedSprite.gameObject, false);
		}
	}

	private void UpdateCharacterType() {
		if (isCharacterTypeShown && SpecialFeatureUserCharacter != null) {
			// A new view model is built from the character's current type on every update.
			characterTypeController.ViewModel = new CharacterTypeViewModel(SpecialFeatureUserCharacter.CurrentCharacterTypeModel);
			NGUITools.SetActive(characterTypeController.gameObject, true);
		} else {
			NGUITools.SetActive(characterTypeController.gameObject, false);
		}
	}

	private void UpdateProtectedBadge() {
		if (SpecialFeatureUserCharacter != null && SpecialFeatureUserCharacter.IsProtected && !IsCharacterTypeShown) {
			NGUITools.SetActive(protectedBadgeSprite.gameObject, true);
		} else {
			NGUITools.SetActive(protectedBadgeSprite.gameObject, false);
		}
	}
	#endregion

	#region 表示色に関する更新
	/// <summary>
	/// Grays the main color only for cost over, unit placement or rarity cost over, each with its
	/// Show flag; same name and not organizable leave it white.
	/// </summary>
	private Color GetMainColor() {
		if (isCostOver && ShowCostOver) {
			return (Color32)new Color32(140, 140, 140, 255); // #8C8C8CFF
		}
		if (UnitID.HasValue && ShowUnitID) {
			return (Color32)new Color32(140, 140, 140, 255); // #8C8C8CFF
		}
		if (isRarityCostOver && ShowRarityCostOver) {
			return (Color32)new Color32(140, 140, 140, 255); // #8C8C8CFF
		}
		return GetDefaultColor();
	}

	private Color GetDefaultColor() {
		return (Color)new Color32(255, 255, 255, 255); // #FFFFFFFF
	}

	private void SetCharacterTextureColor(Color color) {
		TweenColor.Begin(characterTexture.gameObject, 0, color);
	}

	private void SetBackgroundTextureColor(Color color) {
		TweenColor.Begin(backgroundSprite.gameObject, 0, color);
	}

	private void SetDetailLabel(string detail) {
		detailLabel.text = detail;
	}

	private void SetUnitIndexSprite(byte unitID) {
		unitIndexSprite.atlas = deckUIAtlas;
		unitIndexSprite.spriteName = GetUnitIndexSpriteName(unitID);
	}

	/// <summary>
	/// Returns the same name whatever the attribute.
	/// </summary>
	private string GetBackgroundSpriteName(uint attributeID) {
		return "CharacterBackgroundS";
	}

	/// <summary>
	/// Attribute 3 gives "AttributeMark3".
	/// </summary>
	private string GetAttributeMarkSpriteName(uint attributeID) {
		return "AttributeMark" + attributeID;
	}

	/// <summary>
	/// Unit 2 gives "PlacedUnit2".
	/// </summary>
	private string GetUnitIndexSpriteName(uint unitID) {
		return "PlacedUnit" + unitID;
	}

	/// <summary>
	/// The texture and background use Override and the label uses Blend; stars are added only below
	/// the rarity, so unlit stars are never tinted.
	/// </summary>
	private void UpdateGrayOutTarget() {
		grayOutTargets.Clear();
		grayOutTargets.Add(new GrayOutTarget {
			DefaultColorFunc = GetMainColor,
			Target = characterTexture.gameObject,
			Mode = GrayOutTarget.GrayOutMode.Override
		});
		grayOutTargets.Add(new GrayOutTarget {
			DefaultColorFunc = GetMainColor,
			Target = backgroundSprite.gameObject,
			Mode = GrayOutTarget.GrayOutMode.Override
		});
		grayOutTargets.Add(new GrayOutTarget {
			DefaultColorFunc = GetCurrentDetailLabelColor,
			Target = detailLabel.gameObject,
			Mode = GrayOutTarget.GrayOutMode.Blend
		});
		for (byte i = 0; i < Rarity.MaxRarity; ++i) {
			if (SpecialFeatureUserCharacter != null && i < SpecialFeatureUserCharacter.Rarity) {
				// Copies the loop variable so each closure keeps its own star index instead of
				// sharing the loop counter.
				var index = i;
				var target = rarityStarGrid.transform.GetChild(index);
				grayOutTargets.Add(new GrayOutTarget {
					DefaultColorFunc = () => GetRarityStarColorOf(index),
					Target = target.gameObject,
					Mode = GrayOutTarget.GrayOutMode.Override
				});
			}
		}
	}

	/// <summary>
	/// Restores the label to the color of the entry it is showing now, which may be the
	/// special-feature color.
	/// </summary>
	private Color GetCurrentDetailLabelColor() {
		return switchingLabel.GetCurrentText().Color.Value;
	}
	#endregion

	#region スペシャルエフェクト特能キャラクターの演出に関わる処理
	private float GetSpecialFeatureBlinkAnimationTime() {
		if (timeLine == null) {
			return 0f;
		}
		// Uses the same modulo phase as the clan blink so all cells on one timeline blink
		// together.
		return (Time.time - timeLine.BaseTime) % specialFeatureAnimation[specialFeatureAnimationName].length;
	}

	private IEnumerator GetSyncSpecialFeatureBlinkAnimationRoutine() {
		yield return new WaitForEndOfFrame();
		specialFeatureAnimation[specialFeatureAnimationName].time = GetSpecialFeatureBlinkAnimationTime();
	}
	#endregion
}
}
