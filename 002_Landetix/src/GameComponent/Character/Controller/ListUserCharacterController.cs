/*
 * Drives one character cell in a list. GetInitializer stores the resource cache, the character, an
 * optional timeline and an optional badge timer. UpdateView then rebuilds, in a fixed order, the
 * background, masked thumbnail, frame, attribute mark, rarity stars, gray-out targets, badges and
 * long-tap availability. The public On* methods re-raise input as events carrying this controller.
 * The timeline's Suspended and Resumed events stop and restart the switching badge.
 * UpdateGrayOutTarget reads star children that UpdateRarityStar creates, so it must run after it.
 * SetGrayOut and Blink tween the collected gray-out targets.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.Animation;

namespace Landetix.GameComponent.Character.Controller {
	
	public class ListUserCharacterController : GameBehaviour {
		
		[SerializeField]
		private UISprite backgroundSprite;
		
		[SerializeField]
		private UISprite frameSprite;
		
		[SerializeField]
		private UITexture characterTexture;
		
		[SerializeField]
		private UISprite attributeMarkSprite;
		
		[SerializeField]
		private GameObject rarityStarGrid;
		
		[SerializeField]
		private UIAtlas deckUIAtlas;
		
		[SerializeField]
		private string frameSpriteName = "CharacterFrameS";
		
		[SerializeField]
		private GameObject rarityStarPrefab;
		
		[SerializeField]
		private Shader transparentColoredWithMaskShader;
		
		[SerializeField]
		private UISprite newBadgeSprite;
		
		[SerializeField]
		private UISprite favoriteBadgeSprite;
		
		[SerializeField]
		private UISprite protectedBadgeSprite;
		
		[SerializeField]
		private UISprite organizedBadgeSprite;
		
		[SerializeField]
		private UISwitchingSprite switchingBadgeSprite;
		
		[SerializeField]
		private Animation contentAnimation;
		
		/// <summary>
		/// Source of the thumbnail and mask textures loaded asynchronously in
		/// UpdateCharacterSprite; set by GetInitializer.
		/// </summary>
		private IResourceCache resourceCache;
		
		private IUserCharacter userCharacter;
		
		private bool isOrganizedInDeck;
		
		private bool isFavorite = false;
		
		private UILongTapIcon uiLongTapIcon;
		
		/// <summary>
		/// Optional. Its Suspended and Resumed handlers are removed in OnDestroy and before
		/// GetInitializer subscribes again, so they are never attached twice.
		/// </summary>
		private TimeLine timeLine;
		
		/// <summary>
		/// Supplies the timing that SyncBadgeSpriteTiming applies to the switching badge; when
		/// null, no timing is applied.
		/// </summary>
		private Func<SwitchingTimingInfo> badgeSpriteTimer;
		
		/// <summary>
		/// Kept so OnBeingDisplayed can restart the reveal coroutine and OnBeingHidden can stop it.
		/// </summary>
		private IEnumerator beingDisplayedAnimationRoutine;
		
		/// <summary>
		/// Rebuilt on every UpdateView by UpdateGrayOutTarget; SetGrayOut and Blink iterate it.
		/// </summary>
		private IList<GrayOutTarget> grayOutTargets = new List<GrayOutTarget> ();

		/// <summary>
		/// Assigned as switchingBadgeSprite.Sprites in GetInitializer and refilled by UpdateBadges.
		/// </summary>
		private IList<global::Landetix.GameComponent.Common.UI.SwitchingSprite> switchingBadgeSprites = new List<global::Landetix.GameComponent.Common.UI.SwitchingSprite> ();
		
		/// <summary>
		/// Each event starts with an empty handler so it can be raised without a null check.
		/// </summary>
		public event Action Initialized = delegate {
		};
		public event Action ViewUpdated = delegate {
		};
		public event Action<IUserCharacter> UserCharacterSet = delegate {
		};

		public event Action<ListUserCharacterController, bool> Press = delegate {
		};

		public event Action<ListUserCharacterController> Tapped = delegate {
		};
		
		public event Action<ListUserCharacterController> LongTapped = delegate {
		};

		public event Action<ListUserCharacterController> BeginSwipe = delegate {
		};

		public event Action<ListUserCharacterController, Vector2> Dragging = delegate {
		};

		public IUserCharacter UserCharacter {
			get {
				return userCharacter;
			} private set {
				// Assigning the same character again raises no UserCharacterSet.
				if (userCharacter != value) {
					userCharacter = value;
					UserCharacterSet (value);
				}
			}
		}

		public bool IsOrganizedInDeck {
			get {
				return isOrganizedInDeck;
			} set {
				isOrganizedInDeck = value;
				UpdateBadges ();
			}
		}

		public bool IsFavorite {
			get {
				return isFavorite;
			} set {
				isFavorite = value;
				UpdateBadges ();
			}
		}
		
		public Vector3 WorldCharacterCenter {
			get {
				return characterTexture.worldCenter;
			}
		}
		
		/// <summary>
		/// Seconds OnBeingDisplayed waits before playing the reveal clip; zero or negative means no
		/// wait.
		/// </summary>
		public float BeingDisplayedAnimationDelay {
			get;
			set;
		}
		
		protected virtual void Awake ()
		{
			// May be null; UpdateUILongTapIcon then does nothing.
			this.uiLongTapIcon = this.GetComponent<UILongTapIcon> ();
		}
		
		public void OnDestroy ()
		{
			if (this.timeLine != null) {
				this.timeLine.Suspended -= SuspendedAnimation;
				this.timeLine.Resumed -= ResumedAnimation;
			}
		}
		
		/// <summary>
		/// All the work happens on the first MoveNext, and then the enumerator ends. Callers can
		/// drain it in a loop or pass it to StartCoroutine.
		/// </summary>
		public IEnumerator GetInitializer (IResourceCache resourceCache, IUserCharacter userCharacter, TimeLine timeLine = null, Func<SwitchingTimingInfo> switchingBadgeSpriteTimer = null)
		{
			if (this.timeLine != null) {
				this.timeLine.Suspended -= SuspendedAnimation;
				this.timeLine.Resumed -= ResumedAnimation;
			}
			this.resourceCache = resourceCache;
			// Set before UpdateView because every update step reads UserCharacter; a null
			// character produces an empty cell.
			this.UserCharacter = userCharacter;
			this.timeLine = timeLine;
			this.badgeSpriteTimer = switchingBadgeSpriteTimer;
			// Attached before UpdateView so that the list UpdateBadges fills is already the
			// switcher's.
			if (this.switchingBadgeSprite != null) {
				this.switchingBadgeSprite.Sprites = this.switchingBadgeSprites;
			}
			this.UpdateView ();
			if (timeLine != null) {
				this.timeLine.Suspended += SuspendedAnimation;
				this.timeLine.Resumed += ResumedAnimation;
				// A timeline that was suspended before this subscription will not raise Suspended
				// again, so the stop is applied here directly.
				if (this.timeLine.IsSuspended) {
					this.SuspendedAnimation ();
				}
			}
			Initialized (); // dispatch event
			yield break;
		}

		public void UpdateView ()
		{
			UpdateBackgroundSprite ();
			UpdateCharacterSprite ();
			UpdateFrameSprite ();
			UpdateFrameChildrenSprites ();
			UpdateAttributeMarkSprite ();
			UpdateRarityStar ();
			UpdateGrayOutTarget ();
			UpdateBadges ();
			UpdateUILongTapIcon ();
			ViewUpdated ();
		}

		public void OnTap ()
		{
			Tapped (this);
		}
		
		public void OnLongTap ()
		{
			LongTapped (this);
		}
		
		/// <summary>
		/// Replaces every LongTapped subscriber with an empty handler, so later long taps reach no
		/// one.
		/// </summary>
		public void ClearLongTap ()
		{
			LongTapped = delegate {
			};
		}

		public void OnBeginSwipe ()
		{
			BeginSwipe (this);
		}

		public void OnDragging (Vector2 delta)
		{
			Dragging (this, delta);
		}

		public void OnPress (bool isDown)
		{
			Press (this, isDown);
		}

		/// <summary>
		/// Skips targets whose object is gone. Override tweens to a fixed gray. Blend lowers the
		/// widget's current color, so white at 1.0 becomes about 0.549 per channel. Any other mode
		/// throws.
		/// </summary>
		public void SetGrayOut (bool isGrayOut)
		{
			if (isGrayOut) {
				foreach (var target in grayOutTargets) {
					if (target.Target == null) {
						continue;
					}
					UIWidget targetWidget = target.Target.gameObject.GetComponent<UIWidget> ();
					Color color;
					if (target.Mode == GrayOutTarget.GrayOutMode.Blend) {
						color = targetWidget.color;
						color.r -= 0.45098039215686274f; // #73/#ff
						color.g -= 0.45098039215686274f; // #73/#ff
						color.b -= 0.45098039215686274f; // #73/#ff
					} else if (target.Mode == GrayOutTarget.GrayOutMode.Override) {
						color = new Color32 (140, 140, 140, 255); // #8c8c8c
					} else {
						throw new Exception ("Invalid mode!");
					}
					TweenColor.Begin (target.Target, 0.05f, color);
				}
			} else {
				// Each target returns to the color its DefaultColorFunc gives at this moment.
				foreach (var target in grayOutTargets) {
					if (target.Target == null) {
						continue;
					}
					TweenColor.Begin (target.Target, 0.05f, target.DefaultColorFunc ());
				}
			}
		}
		
		/// <summary>
		/// Tweens the whole cell to 110% in x and y over 0.05 s, or back to 100%; z stays at 1.
		/// </summary>
		public void SetEnlarged (bool isEnlarged)
		{
			if (isEnlarged) {
				TweenScale.Begin (this.gameObject, 0.05f, new Vector3 (1.1f, 1.1f, 1.0f));
			} else {
				TweenScale.Begin (this.gameObject, 0.05f, new Vector3 (1.0f, 1.0f, 1.0f));
			}
		}
		
		public void Bounce ()
		{
			var scale = TweenScale.Begin (this.gameObject, 0.1f, new Vector3 (1.05f, 1.05f, 1.0f));
			// The curve goes 0 → 1 at the midpoint → 0. The scale moves toward 1.05 and ends back
			// at its starting scale over 0.1 s.
			scale.animationCurve = new AnimationCurve (new Keyframe (
				0.0f, 0.0f
			), new Keyframe (
				0.5f, 1.0f
			), new Keyframe (
				1.0f, 0.0f
			));
			scale.AddOnFinished (delegate {
				UnityEngine.Object.Destroy (scale);
			});
		}
		
		/// <summary>
		/// Each live target flashes twice toward semi-transparent gray over 0.4 s. The curve peaks
		/// at 0.25 and 0.75 and ends at 0, which leaves the starting color. The callback is
		/// attached only to the first live target's tween, and the called flag limits it to one
		/// run. With no live targets it is never called.
		/// </summary>
		public void Blink (Action callback = null)
		{
			bool addCallback = false;
			bool called = false;
			EventDelegate.Callback eventCallback = delegate {
				if (callback != null && !called) {
					callback ();
					called = true;
				}
			};
			foreach (var target in grayOutTargets) {
				if (target.Target == null) {
					continue;
				}
				var finiLabelTween = TweenColor.Begin (target.Target, 0.4f, (Color)(Color32)new Color32 (140, 140, 140, 200));
				finiLabelTween.animationCurve = new AnimationCurve (new Keyframe (
				0.00f, 0.0f
			), new Keyframe (
				0.25f, 1.0f
			), new Keyframe (
				0.50f, 0.0f
			), new Keyframe (
				0.75f, 1.0f
			), new Keyframe (
				1.00f, 0.0f
			));
				if (!addCallback) {
					finiLabelTween.SetOnFinished (eventCallback);
					addCallback = true;
				}
			}
		}
		
		/// <summary>
		/// Reached from the timeline events and from GetInitializer; it needs switchingBadgeSprite
		/// to be assigned.
		/// </summary>
		private void SuspendedAnimation ()
		{
			this.switchingBadgeSprite.Stopped = true;
		}
		
		private void ResumedAnimation ()
		{
			// On resume, the badge cycle is realigned through the timer instead of continuing from
			// where it stopped.
			this.switchingBadgeSprite.Stopped = false;
			this.SyncBadgeSpriteTiming ();
		}
		
		/// <summary>
		/// The timer is read in a coroutine after WaitForEndOfFrame, so its value is taken once
		/// this frame's updates have run.
		/// </summary>
		public void SyncBadgeSpriteTiming ()
		{
			if (this.badgeSpriteTimer != null) {
				StartCoroutine (GetBadgeSpriteSynchronizer ());
			} else {
				global::Debug.Log ("asdfghjkl");
			}
		}
		
		public void SetBadgeSpriteTiming (SwitchingTimingInfo timingInfo)
		{
			this.switchingBadgeSprite.SetTimingInfo (timingInfo);
		}
		
		/// <summary>
		/// Any pending reveal is stopped first, so repeated calls never leave two routines running.
		/// BeingDisplayedAnimationDelay is read now, not when the wait ends.
		/// </summary>
		public void OnBeingDisplayed ()
		{
			if (this.beingDisplayedAnimationRoutine != null) {
				StopCoroutine (this.beingDisplayedAnimationRoutine);
			}
			this.beingDisplayedAnimationRoutine = GetBeingDisplayedRoutine (this.BeingDisplayedAnimationDelay);
			StartCoroutine (this.beingDisplayedAnimationRoutine);
		}
		
		public void OnBeingHidden ()
		{
			if (this.beingDisplayedAnimationRoutine != null) {
				// The coroutine is stopped before the clip, so it cannot call Play after the cell
				// is hidden.
				StopCoroutine (this.beingDisplayedAnimationRoutine);
				if (this.contentAnimation == null) {
					return;
				}
				var state = this.contentAnimation ["ListedCharacterBeingDisplayed"];
				if (state == null) {
					return;
				}
				this.contentAnimation.Stop ("ListedCharacterBeingDisplayed");
				this.contentAnimation.SampleEnd ("ListedCharacterBeingDisplayed");
				this.beingDisplayedAnimationRoutine = null;
			}
		}
		
		/// <summary>
		/// Ends at once if there is no Animation or no ListedCharacterBeingDisplayed clip.
		/// Otherwise it waits one frame, then the delay when positive. It then plays the clip once
		/// from time 0 at speed 1, overriding any speed, time or wrap mode left on the state.
		/// </summary>
		private IEnumerator GetBeingDisplayedRoutine (float delay)
		{
			if (this.contentAnimation == null) {
				yield break;
			}
			var state = this.contentAnimation ["ListedCharacterBeingDisplayed"];
			if (state == null) {
				yield break;
			}
			this.contentAnimation.SampleBegin ("ListedCharacterBeingDisplayed");
			yield return null;
			if (0 < delay) {
				yield return new WaitForSeconds (delay);
			}
			state.speed = 1.0f;
			state.time = 0.0f;
			state.wrapMode = WrapMode.Once;
			this.contentAnimation.Play ("ListedCharacterBeingDisplayed");
		}
		
		private IEnumerator GetBadgeSpriteSynchronizer ()
		{
			yield return new WaitForEndOfFrame ();
			SetBadgeSpriteTiming(this.badgeSpriteTimer());
		}

		private void UpdateBackgroundSprite ()
		{
			this.backgroundSprite.spriteName = this.GetBackgroundSpriteName ();
		}
		
		/// <summary>
		/// The old material is destroyed and the texture cleared first, so an empty or reloading
		/// cell shows nothing. The thumbnail (type 0) and mask (type 1) may arrive in either order.
		/// </summary>
		private void UpdateCharacterSprite ()
		{
			var oldMaterial = characterTexture.material;
			if (oldMaterial != null) {
				Destroy (oldMaterial);
			}
			characterTexture.mainTexture = null;
			if (UserCharacter != null) {
				Texture2D baseTex = null;
				Texture2D maskTex = null;
				var characterID = UserCharacter.CharacterID;
				Action<Texture2D, int> textureLoaded = (texture, type) => {
					switch (type) {
					case 0:
						baseTex = texture;
						break;
					case 1:
						maskTex = texture;
						break;
					default:
						throw new Exception (string.Format ("Invalid type parameter! type: {0}", type));
					}
					// The material is built only once both textures have arrived and the cell
					// still shows the same character. For example, if the cell switches from
					// CharacterID 12 to 34 while 12's textures load, their callbacks see 34 and
					// are dropped.
					if (baseTex != null && maskTex != null && UserCharacter != null && UserCharacter.CharacterID == characterID) {
						var material = new Material (transparentColoredWithMaskShader);
						characterTexture.mainTexture = baseTex;
						material.SetTexture ("_BaseTex", baseTex);
						material.SetTexture ("_MaskTex", maskTex);
						characterTexture.material = material;
					}
				};
				resourceCache.GetResourceAsync<Texture2D> (Landetix.Library.Resource.Path.Character.Thumbnail (UserCharacter.CharacterID), (texture) => {
					textureLoaded (texture, 0);
				});
				resourceCache.GetResourceAsync<Texture2D> (Landetix.Library.Resource.Path.Character.ThumbnailMask (UserCharacter.CharacterID), (texture) => {
					textureLoaded (texture, 1);
				});
			}
		}

		/// <summary>
		/// The atlas is replaced only when deckUIAtlas is assigned; otherwise only the sprite name
		/// changes.
		/// </summary>
		private void UpdateFrameSprite ()
		{
			if (this.frameSprite != null) {
				if (this.deckUIAtlas != null) {
					this.frameSprite.atlas = this.deckUIAtlas;
				}
				this.frameSprite.spriteName = this.GetFrameSpriteName ();
			}
		}

		private void UpdateFrameChildrenSprites ()
		{
			if (this.frameSprite != null && UserCharacter != null) {
				// GetComponentsInChildren includes the frame's own sprite, hence the check below.
				// Only the descendants are hidden, and only when a character is set.
				UISprite[] frameChildrenSprites = this.frameSprite.transform.GetComponentsInChildren<UISprite> ();
				foreach (UISprite frameChildSprite in frameChildrenSprites) {
					if (frameChildSprite != this.frameSprite) {
						frameChildSprite.gameObject.SetActive (false);
					}
				}
			}
		}
		
		private void UpdateAttributeMarkSprite ()
		{
			if (this.attributeMarkSprite == null) {
				return;
			}
			if (UserCharacter == null) {
				this.attributeMarkSprite.spriteName = string.Empty;
			} else {
				// For example, attribute 3 gives the sprite name AttributeMark3.
				this.attributeMarkSprite.spriteName = GetAttributeMarkSpriteName (UserCharacter.AttributeID);
			}
		}
		
		/// <summary>
		/// Returns early unless all four badge sprites are assigned. Every badge is hidden and the
		/// switching list emptied, then one case is chosen by priority: organized+protected,
		/// favorite+protected, organized, favorite, protected, new.
		/// </summary>
		private void UpdateBadges ()
		{
			if (organizedBadgeSprite == null || newBadgeSprite == null || protectedBadgeSprite == null || favoriteBadgeSprite == null) {
				return;
			}
			NGUITools.SetActive (organizedBadgeSprite.gameObject, false);
			NGUITools.SetActive (favoriteBadgeSprite.gameObject, false);
			NGUITools.SetActive (newBadgeSprite.gameObject, false);
			NGUITools.SetActive (protectedBadgeSprite.gameObject, false);
			this.switchingBadgeSprites.Clear ();
			if (UserCharacter == null) {
				return;
			}
			// Both combined cases put two entries in the switching list, with the protected one
			// offset by (-12, -8). They then restart the switcher and resync its timing, so they
			// need switchingBadgeSprite assigned.
			if (IsOrganizedInDeck && UserCharacter.IsProtected) {
				NGUITools.SetActive (organizedBadgeSprite.gameObject, true);
				this.switchingBadgeSprites.Add (new global::Landetix.GameComponent.Common.UI.SwitchingSprite () {
					Atlas = this.switchingBadgeSprite.Sprite.atlas,
					SpriteName = "OrganizedBadge",
					LocalPosition = Vector3.zero
				});
				this.switchingBadgeSprites.Add (new global::Landetix.GameComponent.Common.UI.SwitchingSprite () {
					Atlas = this.switchingBadgeSprite.Sprite.atlas,
					SpriteName = "ProtectedBadge",
					LocalPosition = new Vector3 (-12.0f, -8.0f, 0.0f)
				});
				this.switchingBadgeSprite.ResetAnimation ();
				this.SyncBadgeSpriteTiming ();
			}else if(IsFavorite && UserCharacter.IsProtected) {
				NGUITools.SetActive (organizedBadgeSprite.gameObject, true);
				
				this.switchingBadgeSprites.Add (new global::Landetix.GameComponent.Common.UI.SwitchingSprite () {
					Atlas = this.switchingBadgeSprite.Sprite.atlas,
					SpriteName = "FavoriteBadge",
					LocalPosition = Vector3.zero
				});
				this.switchingBadgeSprites.Add (new global::Landetix.GameComponent.Common.UI.SwitchingSprite () {
					Atlas = this.switchingBadgeSprite.Sprite.atlas,
					SpriteName = "ProtectedBadge",
					LocalPosition = new Vector3 (-12.0f, -8.0f, 0.0f)
				});
				this.switchingBadgeSprite.ResetAnimation ();
				this.SyncBadgeSpriteTiming ();
			} else if (IsOrganizedInDeck) {
				NGUITools.SetActive (organizedBadgeSprite.gameObject, true);
				this.organizedBadgeSprite.spriteName = "OrganizedBadge";
				this.organizedBadgeSprite.alpha = 1;
				this.organizedBadgeSprite.width = this.organizedBadgeSprite.atlas.GetSprite ("OrganizedBadge").width;
				this.organizedBadgeSprite.height = this.organizedBadgeSprite.atlas.GetSprite ("OrganizedBadge").height;
				this.organizedBadgeSprite.gameObject.transform.localPosition = Vector3.zero;
			} else if (IsFavorite) {
				NGUITools.SetActive (favoriteBadgeSprite.gameObject, true);
			} else if (UserCharacter.IsProtected) {
				NGUITools.SetActive (protectedBadgeSprite.gameObject, true);
			}  else if (UserCharacter.IsNew) {
				NGUITools.SetActive (newBadgeSprite.gameObject, true);
			}
		}
		


		/// <summary>
		/// Stars are created only while the grid has no children: Rarity.MaxRarity of them, spaced
		/// RarityStarInterval apart on x and one depth above the thumbnail.
		/// </summary>
		private void UpdateRarityStar ()
		{
			if (this.rarityStarGrid.transform.childCount == 0) {
				var offsetCoordinateX = 0;
				var grid = this.rarityStarGrid;
				var frontDepth = this.characterTexture.depth + 1;
				for (byte k = 0; k < Rarity.MaxRarity; k++) {
					var star = NGUITools.AddChild (grid, this.rarityStarPrefab);
					var widget = star.GetComponent<UIWidget> ();
					widget.depth = frontDepth;
					star.transform.localPosition = new Vector3 (offsetCoordinateX, 0.0f, 0.0f);
					offsetCoordinateX += Rarity.RarityStarInterval;
				}
			}
			// A zero-duration tween sets the color at once. With rarity 3, stars 0–2 turn opaque
			// white and the rest transparent; with no character, all are transparent.
			for (byte k = 0; k < Rarity.MaxRarity; k++) {
				var star = this.rarityStarGrid.transform.GetChild (k);
				TweenColor.Begin (star.gameObject, 0.0f, this.GetRarityStarColorOf (k));
			}
		}
		
		private void UpdateUILongTapIcon ()
		{
			if (this.uiLongTapIcon == null) {
				return;
			}
			// Long tap is enabled only while a character is shown.
			this.uiLongTapIcon.enabled = !(this.UserCharacter == null);
		}

		private Color GetRarityStarColorOf (int index)
		{
			return UserCharacter == null ? (Color)(Color32)new Color32 (0xff, 0xff, 0xff, 0) : (index < UserCharacter.Rarity ? (Color)(Color32)new Color32 (0xff, 0xff, 0xff, 0xff) : (Color)(Color32)new Color32 (0xff, 0xff, 0xff, 0));
		}
		
		private void UpdateMainColor ()
		{
			this.SetCharacterTextureColor (this.GetMainColor ());
			this.SetBackgroundTextureColor (this.GetMainColor ());
		}

		private Color GetMainColor ()
		{
			return this.GetDefaultColor ();
		}
		
		private Color GetDefaultColor ()
		{
			return (Color)(Color32)new Color32 (0xff, 0xff, 0xff, 0xff);
		}
		
		private void SetCharacterTextureColor (Color color)
		{
			TweenColor.Begin (this.characterTexture.gameObject, 0.0f, color);
		}
		
		private void SetBackgroundTextureColor (Color color)
		{
			TweenColor.Begin (this.backgroundSprite.gameObject, 0.0f, color);
		}

		private string GetBackgroundSpriteName ()
		{
			return "CharacterBackgroundS";
		}

		private string GetFrameSpriteName ()
		{
			return frameSpriteName;
		}

		private string GetAttributeMarkSpriteName (uint attributeID)
		{
			return string.Format ("AttributeMark{0}", attributeID);
		}
		
		/// <summary>
		/// Rebuilt from scratch: the thumbnail and background always, plus one entry per lit star
		/// (rarity 3 adds stars 0–2). All use Override mode.
		/// </summary>
		private void UpdateGrayOutTarget ()
		{
			this.grayOutTargets.Clear ();
			this.grayOutTargets.Add (new GrayOutTarget (){
				DefaultColorFunc = this.GetMainColor,
				Target = this.characterTexture.gameObject,
				Mode = GrayOutTarget.GrayOutMode.Override
			});
			this.grayOutTargets.Add (new GrayOutTarget (){
				DefaultColorFunc = this.GetMainColor,
				Target = this.backgroundSprite.gameObject,
				Mode = GrayOutTarget.GrayOutMode.Override
			});
			for (var i = new byte (); i < Rarity.MaxRarity; i++) {
				if (UserCharacter != null && i < UserCharacter.Rarity) {
					// Copies the loop counter so each lambda restores its own star rather than
					// reading the counter's final value.
					var localIndex = i;
					var star = this.rarityStarGrid.transform.GetChild (localIndex);
					
					this.grayOutTargets.Add (new GrayOutTarget (){
						DefaultColorFunc = () => this.GetRarityStarColorOf (localIndex),
						Target = star.gameObject,
						Mode = GrayOutTarget.GrayOutMode.Override
					});
				}
			}
		}
		
		/// <summary>
		/// Pairs an object with how SetGrayOut darkens it and with the function that gives its
		/// normal color back.
		/// </summary>
		public class GrayOutTarget {
			public Func<Color> DefaultColorFunc {
				get;
				set;
			}

			public GameObject Target {
				get;
				set;
			}

			public GrayOutMode Mode {
				get;
				set;
			}
			
			public enum GrayOutMode {
				Override,
				Blend
			}

		}
	}
}
