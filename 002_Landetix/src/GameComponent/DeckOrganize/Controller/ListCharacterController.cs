/*
 * Drives one character cell in a deck-organizing list. It shows the user character's masked
 * thumbnail, attribute mark, rarity stars, new and protected badges, clan name and selection
 * frame, and forwards tap, press, swipe and drag input as events. GetInitializer stores the
 * resource cache, character, timeline and the cell's flags, then calls UpdateView to redraw every
 * part. Each flag setter re-runs the choice of the single overlay sprite, which also sets the
 * darkened main color and the unavailable state. A subscribed timeline pauses and resumes the
 * switching detail label and sets the clan-name blink phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Landetix.Library.Resource;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using Landetix.Model.Animation;

namespace Landetix.GameComponent.DeckOrganize.Controller {
	public class ListCharacterController : GameBehaviour {
		[SerializeField] private UISprite backgroundSprite;
		[SerializeField] private UILabel detailLabel;

		[SerializeField] private UISwitchingLabel switchingLabel;

		[SerializeField] private UITexture characterTexture;

		[SerializeField] private UISprite attributeMarkSprite;
		[SerializeField] private GameObject rarityStarGrid;
		[SerializeField] private UIAtlas deckUIAtlas;
		[SerializeField] private GameObject rarityStarPrefab;

		[SerializeField] private UISprite unitIndexSprite;
		[SerializeField] private UISprite costOverSprite;
		[SerializeField] private UISprite sameNameSprite;
		[SerializeField] private UISprite notOrganizableSprite;
		[SerializeField] private UISprite rarityCostOverSprite;
		[SerializeField] private UISprite unavailableCharacterSprite;
		[SerializeField] private UISprite newBadgeSprite;
		[SerializeField] private UISprite protectedBadgeSprite;

		[SerializeField] private Shader transparentColoredWithMaskShader;

		/// <summary>
		/// UpdateUnavailableSprite moves this object to disabledCharaUnitPosition or
		/// enabledCharaUnitPosition, depending on whether any blocking flag is set.
		/// </summary>
		[SerializeField] private GameObject charaUnit;

		[SerializeField] private Vector3 disabledCharaUnitPosition;
		[SerializeField] private Vector3 enabledCharaUnitPosition;

		[SerializeField] private UILabel clanNameLabel;
		[SerializeField] private UISprite clanNameSprite;

		[SerializeField] private UISprite selectedSprite;

		[SerializeField] private Animation clanNameAnimation;

		/// <summary>
		/// The clip is looked up by this name on every call, so it must match a clip on
		/// clanNameAnimation.
		/// </summary>
		[SerializeField] private string clanNameAnimationName = "ClanNameBlink";

		private IResourceCache resourceCache;

		private bool isCostOver;
		private bool isRarityCostOver;
		private bool isSameName;
		/// <summary>
		/// Starts false and GetInitializer never sets it, so the not-organizable overlay wins until
		/// IsOrganizable is set to true.
		/// </summary>
		private bool isOrganizable;
		private bool isClanNameShown;
		private bool isSelected;
		private bool isAttributeMarkEmphasized;

		/// <summary>
		/// UpdateGrayOutTarget rebuilds this list on every UpdateView. Before the first UpdateView,
		/// SetGrayOut and Blink find no targets and do nothing.
		/// </summary>
		private IList<GrayOutTarget> grayOutTargets = new List<GrayOutTarget>();

		/// <summary>
		/// GetInitializer hands this same list to switchingLabel, and SetDetailLabelTarget refills
		/// it in place. After a call with no character sets the label's Texts to null, only
		/// GetInitializer attaches the list again.
		/// </summary>
		private IList<SwitchingText> switchingDetailText = new List<SwitchingText>();

		/// <summary>
		/// Null means the character is not placed in a unit. A value selects the sprite
		/// "PlacedUnit{n}" and counts as a blocking flag.
		/// </summary>
		private byte? unitID;
		/// <summary>
		/// SyncDetailLabelTiming uses this to read timing info, which it then applies to the
		/// switching label.
		/// </summary>
		private Func<SwitchingTimingInfo> detailLabelTimer;

		/// <summary>
		/// Raises the suspend and resume events that stop and restart the detail label. Its
		/// BaseTime sets the clan-name blink phase.
		/// </summary>
		private TimeLine timeLine;

		/// <summary>
		/// Atlas for the attribute mark while it is emphasized. deckUIAtlas is used otherwise.
		/// </summary>
		private UIAtlas additiveDeckUIAtlas;

		public IUserCharacter UserCharacter {
			get;
			private set;
		}

		/// <summary>
		/// The three Show flags decide whether the matching overlay and the gray main color appear.
		/// Setting one does not redraw, so set a state flag or call UpdateView afterwards.
		/// </summary>
		public bool ShowUnitID {
			get;
			set;
		}

		public bool ShowCostOver {
			get;
			set;
		}

		public bool ShowRarityCostOver {
			get;
			set;
		}

		/// <summary>
		/// Each event starts with an empty handler, so raising it with no subscribers needs no null
		/// check.
		/// </summary>
		public event Action<ListCharacterController, bool> Press = (a, b) => { };

		public event Action<ListCharacterController> Tapped = a => { };

		public event Action<ListCharacterController> LongTapped = a => { };

		public event Action<ListCharacterController> BeginSwipe = a => { };

		public event Action<ListCharacterController, Vector2> Dragging = (a, b) => { };

		/// <summary>
		/// コストオーバーフラグ。
		/// </summary>
		public bool IsCostOver {
			get {
				return isCostOver;
			}

			set {
				isCostOver = value;

				// A change to any one flag can change which overlay wins, so every setter re-runs
				// the full overlay choice.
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

		public bool IsOrganizable
		{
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

		public bool IsAttributeMarkEmphasized
		{
			get {
				return isAttributeMarkEmphasized;
			}

			set {
				// Returning early keeps a repeated assignment from restarting the emphasize
				// animation from time 0.
				if (isAttributeMarkEmphasized == value) {
					return;
				}

				isAttributeMarkEmphasized = value;

				UpdateAttributeMarkSprite();
			}
		}

		/// <summary>
		/// This is an iterator, so none of its body runs until the caller starts or enumerates it.
		/// All the work then happens in the first step. Optional arguments default to no timeline,
		/// no timer and no rarity cost over.
		/// </summary>
		public IEnumerator GetInitializer(IResourceCache resourceCache, byte? unitID, bool isCostOVer, bool isSameName, IUserCharacter userCharacter, UIAtlas additiveDeckUIAtlas, TimeLine timeLine = null, Func<SwitchingTimingInfo> detailLabelTimer = null, bool isRarityCostOVer = false) {
			this.resourceCache = resourceCache;
			this.UserCharacter = userCharacter;
			// A reused cell first leaves its old timeline, so it does not get that timeline's
			// events or subscribe to the same handlers twice.
			if (this.timeLine != null) {
				this.timeLine.Suspended -= SuspendedAnimation;
				this.timeLine.Resumed -= ResumedAnimation;
			}
			this.timeLine = timeLine;

			switchingLabel.Texts = switchingDetailText;
			// Each of these setters redraws the overlays right away. The full redraw follows once
			// every value has been stored.
			UnitID = unitID;
			IsCostOver = isCostOVer;
			IsSameName = isSameName;
			this.additiveDeckUIAtlas = additiveDeckUIAtlas;
			this.detailLabelTimer = detailLabelTimer;
			IsRarityCostOver = isRarityCostOVer;

			UpdateView();

			if (timeLine != null) {
				this.timeLine.Suspended += SuspendedAnimation;
				this.timeLine.Resumed += ResumedAnimation;
				// The Suspended event will not fire again for a timeline that is already
				// suspended, so the label is stopped here by hand.
				if (this.timeLine.IsSuspended) {
					SuspendedAnimation();
				}
			}

			// 完了を示すため、空の戻り値を返す。
			yield break;
		}

		/// <summary>
		/// Leaves the timeline so it no longer calls handlers on a destroyed cell.
		/// </summary>
		void OnDestroy() {
			if (timeLine != null) {
				timeLine.Suspended -= SuspendedAnimation;
				timeLine.Resumed -= ResumedAnimation;
			}
		}

		public void UpdateView() {
			UpdateBackgroundSprite();
			UpdateCharacterSprite();
			UpdateAttributeMarkSprite();
			// UpdateRarityStar has to run before UpdateGrayOutTarget, because the first creates
			// the star children that the second reads with GetChild.
			UpdateRarityStar();
			UpdateGrayOutTarget();
			UpdateNewBadge();
			UpdateProtectedBadge();
			UpdateClanName();
			UpdateSelectedSprite();

			// オーバーレイスプライトは一番最後に設定する必要があります。
			// 他のスプライトの設定によって更新されることがあります。
			UpdateOverlappedSprites();
		}

		public void OnTap() {
			Tapped(this);
		}

		public void OnLongTap() {
			LongTapped(this);
		}

		public void OnBeginSwipe() {
			BeginSwipe(this);
		}

		public void OnDragging(Vector2 delta) {
			Dragging(this, delta);
		}

		public void OnPress(bool isDown) {
			Press(this, isDown);
		}

		/// <summary>
		/// Blend darkens the widget's current color, while Override uses a fixed gray. For example,
		/// a white detail label (1,1,1) ends near (0.549,0.549,0.549). Turning gray-out off calls
		/// each target's DefaultColorFunc, so the color restored is the main or label color at that
		/// moment. Targets whose object is gone are skipped.
		/// </summary>
		public void SetGrayOut(bool isGrayOut) {
			if (isGrayOut) {
				foreach (var target in grayOutTargets) {
					if (target.Target == null) {
						continue;
					}

					// Blend mode reads a UIWidget from the target, so a Blend target needs that
					// component.
					var widget = target.Target.gameObject.GetComponent<UIWidget>();
					Color color;
					if (target.Mode == GrayOutTarget.GrayOutMode.Blend) {
						color = widget.color;
						color.r -= 0.4509804f;
						color.g -= 0.4509804f;
						color.b -= 0.4509804f;
					} else if (target.Mode == GrayOutTarget.GrayOutMode.Override) {
						color = new Color32(140, 140, 140, 255);
					} else {
						throw new Exception("Invalid mode!");
					}

					TweenColor.Begin(target.Target, 0.05f, color);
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
		/// Tweens over 0.05 s to 110% on x and y and keeps z at 1. Passing false tweens back to
		/// unit scale.
		/// </summary>
		public void SetEnlarged(bool isEnlarged) {
			if (isEnlarged) {
				TweenScale.Begin(gameObject, 0.05f, new Vector3(1.1f, 1.1f, 1));
			} else {
				TweenScale.Begin(gameObject, 0.05f, new Vector3(1, 1, 1));
			}
		}

		public void Bounce() {
			TweenScale tween = TweenScale.Begin(gameObject, 0.1f, new Vector3(1.05f, 1.05f, 1));
			// The curve rises from 0 to 1 and falls back to 0, so the cell swells toward 1.05 and
			// returns to its start scale within 0.1 s.
			tween.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
		}

		/// <summary>
		/// Each live target tweens toward translucent gray over 0.4 s. The curve peaks at 0.25 and
		/// 0.75, which gives two flashes, and ends back at the start color. The callback is
		/// attached only to the first live target's tween, and the called flag runs it at most
		/// once. If there are no live targets, it never runs.
		/// </summary>
		public void Blink(Action callback = null) {
			var done = false;
			var called = false;

			EventDelegate.Callback onFinish = () => {
				if (callback != null && !called) {
					callback();
					called = true;
				}
			};

			foreach (var target in grayOutTargets) {
				if (target.Target == null) {
					continue;
				}

				var tween = TweenColor.Begin(target.Target, 0.4f, new Color32(140, 140, 140, 200));
				tween.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1), new Keyframe(0.5f, 0), new Keyframe(0.75f, 1), new Keyframe(1, 0));

				if (!done) {
					tween.SetOnFinished(onFinish);
					done = true;
				}
			}
		}

		/// <summary>
		/// Builds the texts the label cycles through. The level always comes first, then the chosen
		/// property. For example, Luck 12 gives "Lv.N" and "運 12". A property with no case gives
		/// the level only. With no character, the detail label is emptied and the label loses its
		/// texts.
		/// </summary>
		public void SetDetailLabelTarget(UserCharacterModel.Properties property) {
			if (UserCharacter == null) {
				SetDetailLabel(string.Empty);
				switchingLabel.Texts = null;
				switchingLabel.ResetAnimation();
				return;
			}

			switchingDetailText.Clear();
			switchingDetailText.Add(new SwitchingText {
				Text = string.Format("Lv.{0}", UserCharacter.CharacterLevel.ToString()),
				Color = Color.white,
			});
			switch(property) {
			case UserCharacterModel.Properties.Rarity:
				switchingDetailText.Add(new SwitchingText {
					Text = string.Format("{0}", UserCharacter.Rarity),
					Color = Color.white,
				});
				break;
			case UserCharacterModel.Properties.Life:
				switchingDetailText.Add(new SwitchingText {
					Text = string.Format("{0}", UserCharacter.Life),
					Color = Color.white,
				});
				break;
			case UserCharacterModel.Properties.Defence:
				switchingDetailText.Add(new SwitchingText {
					Text = string.Format("{0}", UserCharacter.Defense),
					Color = Color.white,
				});
				break;
			case UserCharacterModel.Properties.Cost:
				switchingDetailText.Add(new SwitchingText {
					Text = string.Format("{0}", UserCharacter.Cost),
					Color = Color.white,
				});
				break;
			case UserCharacterModel.Properties.Attack:
				switchingDetailText.Add(new SwitchingText {
					Text = string.Format("{0}", UserCharacter.Attack),
					Color = Color.white,
				});
				break;
			case UserCharacterModel.Properties.Wisdom:
				switchingDetailText.Add(new SwitchingText {
					Text = string.Format("{0}", UserCharacter.Wisdom),
					Color = Color.white,
				});
				break;
			case UserCharacterModel.Properties.BelongingTo:
				switchingDetailText.Add(new SwitchingText {
					Text = string.Format("{0}", UserCharacter.ClanName),
					Color = Color.white,
				});
				break;
			case UserCharacterModel.Properties.Luck:
				switchingDetailText.Add(new SwitchingText {
					Text = string.Format("運 {0}", UserCharacter.Luck),
					Color = Color.white,
				});
				break;
			default:
				break;
			}

			// Restarts the cycle so the new texts show from the first entry.
			switchingLabel.ResetAnimation();
		}

		public void SetDetailLabelTiming(SwitchingTimingInfo timingInfo) {
			switchingLabel.SetTimingInfo(timingInfo);
		}

		/// <summary>
		/// Does nothing without a timer. Otherwise the timing is applied after the current frame
		/// ends, not immediately.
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
		/// After a pause the label is realigned to the shared timer instead of going on from its
		/// own paused position.
		/// </summary>
		private void ResumedAnimation() {
			switchingLabel.Stopped = false;
			SyncDetailLabelTiming();
		}

		private IEnumerator GetDetailLabelSynchronizer() {
			yield return new WaitForEndOfFrame();

			SetDetailLabelTiming(detailLabelTimer());
		}

		/// <summary>
		/// 重なるスプライトを更新します。
		/// </summary>
		private void UpdateOverlappedSprites() {
			// Every overlay is hidden first. Then only the first matching one is shown, in this
			// order: not organizable, unit index, cost over, rarity cost over, same name. For
			// example, a cell in unit 2 that is also over cost, with ShowUnitID and ShowCostOver
			// both true, shows only PlacedUnit2.
			NGUITools.SetActive(unitIndexSprite.gameObject, false);
			NGUITools.SetActive(costOverSprite.gameObject, false);
			NGUITools.SetActive(sameNameSprite.gameObject, false);
			NGUITools.SetActive(notOrganizableSprite.gameObject, false);
			NGUITools.SetActive(rarityCostOverSprite.gameObject, false);

			// 重なるスプライトが複数あるとき、1つのみ表示するため、それを制御するフラグ。
			bool shown = false;

			if (!isOrganizable && !shown) {
				NGUITools.SetActive(notOrganizableSprite.gameObject, true);
				shown = true;
			}

			if (unitID != null && ShowUnitID && !shown) {
				SetUnitIndexSprite(unitID.Value);
				NGUITools.SetActive(unitIndexSprite.gameObject, true);
				shown = true;
			}

			if (isCostOver && ShowCostOver && !shown) {
				NGUITools.SetActive(costOverSprite.gameObject, true);
				shown = true;
			}

			if (isRarityCostOver && ShowRarityCostOver && !shown) {
				NGUITools.SetActive(rarityCostOverSprite.gameObject, true);
				shown = true;
			}

			if (isSameName && !shown) {
				NGUITools.SetActive(sameNameSprite.gameObject, true);
				shown = true;
			}

			// The main color and the unavailable state depend on the same flags, so they are
			// refreshed along with the overlays.
			UpdateMainColor();
			UpdateUnavailableSprite();
		}

		/// <summary>
		/// 背景スプライトを更新します。
		/// </summary>
		private void UpdateBackgroundSprite() {
			if (UserCharacter == null) {
				backgroundSprite.spriteName = string.Empty;
			} else {
				// GetBackgroundSpriteName ignores the attribute, so every character gets the same
				// background.
				backgroundSprite.spriteName = GetBackgroundSpriteName(UserCharacter.AttributeID);
			}
		}

		/// <summary>
		/// キャラクターの画像を更新します。
		/// </summary>
		private void UpdateCharacterSprite() {
			// 再利用しているので、前の素材を破棄しておく。
			var material = characterTexture.material;
			if (material != null) {
				Destroy(material);
			}
			characterTexture.mainTexture = null;

			if (UserCharacter != null) {
				Texture2D baseTex = null;
				Texture2D maskTex = null;

				var characterID = UserCharacter.CharacterID;
				// テーブルの指定がなくても、文脈的にコールバックしたテクスチャがTypeeで示すものかわかるでしょ？
				var textureLoaded = new Action<Texture2D, int>((texture, type) => {
					switch (type) {
					case 0:
						baseTex = texture;
						break;
					case 1:
						maskTex = texture;
						break;
					default:
						// Only 0 (base) and 1 (mask) are passed by the two requests below.
						throw new Exception(string.Format("Invalid type parameter! type: {0}", type));
					}
					if(baseTex != null && maskTex != null && UserCharacter != null && UserCharacter.CharacterID == characterID) {
						var mat = new Material(transparentColoredWithMaskShader);
						characterTexture.mainTexture = baseTex;
						mat.SetTexture("_BaseTex", baseTex);
						mat.SetTexture("_MaskTex", maskTex);
						characterTexture.material = mat;
					}
				});

				resourceCache.GetResourceAsync<Texture2D>(Path.Character.Thumbnail(UserCharacter.CharacterID), texture => textureLoaded(texture, 0));
				resourceCache.GetResourceAsync<Texture2D>(Path.Character.ThumbnailMask(UserCharacter.CharacterID), texture => textureLoaded(texture, 1));
			}
		}

		private void UpdateAttributeMarkSprite() {
			if (attributeMarkSprite == null) {
				return;
			}

			if (UserCharacter == null) {
				attributeMarkSprite.spriteName = string.Empty;
			} else {
				var spriteName = GetAttributeMarkSpriteName(UserCharacter.AttributeID);

				attributeMarkSprite.spriteName = spriteName;

				if (IsAttributeMarkEmphasized) {
					// Turning the sprite off and on after an atlas or name change makes it resize
					// to the new sprite.
					attributeMarkSprite.atlas = additiveDeckUIAtlas;
					// スプライト名を変更後に、ボタンのサイズに合わなくなる場合があるので、
					// OnValidate → Init を呼び出して、スプライトのサイズを修正する。
					attributeMarkSprite.enabled = false;
					attributeMarkSprite.enabled = true;
					// Setting time to 0 restarts the emphasize clip from its beginning each time
					// emphasis is applied.
					attributeMarkSprite.gameObject.GetComponent<Animation>()["AttributeMarkEmphasize"].time = 0;
					attributeMarkSprite.gameObject.GetComponent<Animation>().Play("AttributeMarkEmphasize");
				} else {
					attributeMarkSprite.atlas = deckUIAtlas;
					attributeMarkSprite.enabled = false;
					attributeMarkSprite.enabled = true;
					// Resets the scale and color that the emphasize animation may have left behind
					// when it stopped.
					attributeMarkSprite.transform.localScale = Vector3.one;
					attributeMarkSprite.gameObject.GetComponent<Animation>().Stop();
					attributeMarkSprite.gameObject.GetComponent<AnimatedColor>().color = Color.white;
				}
			}
		}

		/// <summary>
		/// レア度の星を更新します。
		/// </summary>
		private void UpdateRarityStar() {
			// The stars are built once, on the first call: MaxRarity children spaced
			// RarityStarInterval apart and drawn just above the character texture. Later calls
			// only recolor them. This assumes the grid holds no other children.
			if (rarityStarGrid.transform.childCount == 0) {
				var positionX = 0;
				var depth = characterTexture.depth + 1;
				for (byte i = 0; i < Rarity.MaxRarity; i++) {
					var star = NGUITools.AddChild(rarityStarGrid, rarityStarPrefab);
					var widget = star.GetComponent<UIWidget>();

					widget.depth = depth;
					star.transform.localPosition = new Vector3(positionX, 0, 0);

					positionX += Rarity.RarityStarInterval;
				}
			}

			for (byte i = 0; i < Rarity.MaxRarity; i++) {
				var child = rarityStarGrid.transform.GetChild(i);
				// A duration of 0 sets the color at once.
				TweenColor.Begin(child.gameObject, 0f, GetRarityStarColorOf(i));
			}
		}

		/// <summary>
		/// Stars below the rarity are opaque white and the rest are fully transparent. For example,
		/// rarity 3 lights indices 0 to 2. With no character, every star is hidden.
		/// </summary>
		private Color GetRarityStarColorOf(int index) {
			return UserCharacter == null
						? new Color32(255, 255, 255, 0)
						: (index < UserCharacter.Rarity
							? new Color32(255, 255, 255, 255)
							: new Color32(255, 255, 255, 0));
		}

		/// <summary>
		/// キャラクター全体に掛かるメイン色を変更します。デフォルトは白です。
		/// </summary>
		private void UpdateMainColor() {
			SetCharacterTextureColor(GetMainColor());
			SetBackgroundTextureColor(GetMainColor());
		}

		/// <summary>
		/// This ignores the Show flags, unlike the overlays and main color. For example, a placed
		/// unit with ShowUnitID false keeps a white color and no index sprite, yet still shows the
		/// unavailable sprite and uses the disabled position.
		/// </summary>
		private void UpdateUnavailableSprite() {
			if (IsCostOver || unitID != null || isSameName || !isOrganizable || IsRarityCostOver) {
				NGUITools.SetActive(unavailableCharacterSprite.gameObject, true);
				charaUnit.transform.localPosition = disabledCharaUnitPosition;
			} else {
				NGUITools.SetActive(unavailableCharacterSprite.gameObject, false);
				charaUnit.transform.localPosition = enabledCharaUnitPosition;
			}
		}

		private void UpdateNewBadge() {
			if (UserCharacter != null && UserCharacter.IsNew) {
				NGUITools.SetActive(newBadgeSprite.gameObject, true);
			} else {
				NGUITools.SetActive(newBadgeSprite.gameObject, false);
			}
		}
		
		private void UpdateProtectedBadge() {
			if (UserCharacter != null && UserCharacter.IsProtected) {
				NGUITools.SetActive(protectedBadgeSprite.gameObject, true);
			} else {
				NGUITools.SetActive(protectedBadgeSprite.gameObject, false);
			}
		}

		/// <summary>
		/// When shown, this reads UserCharacter.ClanName and timeLine.BaseTime, so it needs both a
		/// character and a timeline.
		/// </summary>
		private void UpdateClanName() {
			if (clanNameSprite == null) {
				return;
			}

			if (isClanNameShown) {
				NGUITools.SetActive(clanNameSprite.gameObject, true);

				clanNameLabel.text = UserCharacter.ClanName;

				clanNameAnimation[clanNameAnimationName].wrapMode = WrapMode.Loop;
				// The phase comes from the time since the timeline's base, so every cell blinks in
				// step. For example, with a 2 s clip and 5.5 s since base, the clip starts at 1.5
				// s.
				clanNameAnimation[clanNameAnimationName].time = GetClanNameBlinkAnimationTime();
				clanNameAnimation.Play(clanNameAnimationName);
				// The phase is applied again after the frame ends, once Play has taken effect.
				StartCoroutine(GetSyncClanNameBlinkAnimationRoutine());
			} else {
				NGUITools.SetActive(clanNameSprite.gameObject, false);
			}

		}

		private float GetClanNameBlinkAnimationTime() {
			return (Time.time - timeLine.BaseTime) % clanNameAnimation[clanNameAnimationName].length;
		}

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

		private class GrayOutTarget {
			public enum GrayOutMode {
				Override,
				Blend,
			}

			public Func<Color> DefaultColorFunc { get; set; }
			public GameObject Target { get; set; }
			public GrayOutMode Mode { get; set; }
		}

		/// <summary>
		/// Cost over, unit placement and rarity cost over all give the same gray, so their order
		/// does not change the result. Same name and not organizable never darken the cell.
		/// </summary>
		private Color GetMainColor() {
			if (IsCostOver && ShowCostOver) {
				return new Color32(140, 140, 140, 255);
			} else if (unitID != null && ShowUnitID) {
				return new Color32(140, 140, 140, 255);
			} else if (IsRarityCostOver && ShowRarityCostOver) {
				return new Color32(140, 140, 140, 255);
			} else {
				return GetDefaultColor();
			}
		}

		private Color GetDefaultColor() {
			return new Color32(255, 255, 255, 255);
		}

		/// <summary>
		/// キャラクターのテクスチャの色を変更します。
		/// </summary>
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

		private string GetBackgroundSpriteName(uint attributeID) {
			return "CharacterBackgroundS";
		}

		private string GetAttributeMarkSpriteName(uint attributeID) {
			return string.Format("AttributeMark{0}", attributeID);
		}

		private string GetUnitIndexSpriteName(uint unitID) {
			return string.Format("PlacedUnit{0}", unitID);
		}

		/// <summary>
		/// The character texture and background use Override. The detail label uses Blend, so it
		/// keeps its hue. Only lit stars are added, because hidden stars need no gray-out.
		/// </summary>
		private void UpdateGrayOutTarget() {
			grayOutTargets.Clear();
			grayOutTargets.Add(new GrayOutTarget {
				DefaultColorFunc = GetMainColor,
				Target = characterTexture.gameObject,
				Mode = GrayOutTarget.GrayOutMode.Override,
			});
			grayOutTargets.Add(new GrayOutTarget {
				DefaultColorFunc = GetMainColor,
				Target = backgroundSprite.gameObject,
				Mode = GrayOutTarget.GrayOutMode.Override,
			});
			grayOutTargets.Add(new GrayOutTarget {
				DefaultColorFunc = GetCurrentDetailLabelColor,
				Target = detailLabel.gameObject,
				Mode = GrayOutTarget.GrayOutMode.Blend,
			});
			for (byte i = 0; i < Rarity.MaxRarity; i++) {
				if (UserCharacter != null && i < UserCharacter.Rarity) {
					// copy for closure
					var j = i;
					UnityEngine.Transform child = rarityStarGrid.transform.GetChild(i);
					grayOutTargets.Add(new GrayOutTarget {
						DefaultColorFunc = () => {
							return GetRarityStarColorOf(j);
						},
						Target = child.gameObject,
						Mode = GrayOutTarget.GrayOutMode.Override,
					});
				}
			}
		}

		private Color GetCurrentDetailLabelColor() {
			// Takes the color of the entry the switching label is showing now. Color is nullable
			// and is read with Value.
			return switchingLabel.GetCurrentText().Color.Value;
		}
	}
}
