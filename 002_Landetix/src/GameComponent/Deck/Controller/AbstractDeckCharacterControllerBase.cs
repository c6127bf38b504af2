/*
 * Displays one deck slot for a character view model on an NGUI widget tree, turning its data into
 * sprites, a masked portrait, rarity stars, labels and colour and scale tweens. Assigning
 * ViewModel subscribes to its cost-over events and redraws every part through UpdateView.
 * UpdateView rebuilds the gray-out target list, which IsGrayOut and Blink then tween. The resource
 * cache and TimeLine must be in place before a view model is drawn, which GetInitializer ensures
 * by its assignment order. Subclasses hook in through the virtual frame, detail-label,
 * font-colour, gray-out and post-update methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using CharacterType = Landetix.Model.Character.CharacterType;
using Landetix.Model.DeckCharacter;
using UnityEngine;

namespace Landetix.GameComponent.Deck.Controller
{
	/// <summary>
	/// T is the view model drawn by the slot and U is the payload of the input events. The events
	/// are virtual so subclasses can override them.
	/// </summary>
	public abstract class AbstractDeckCharacterControllerBase<T, U> : GameBehaviour, IDeckCharacterController<T, U> where T : class, IDeckCharacterViewModel where U : class
	{
		[SerializeField] private UISprite backgroundSprite;
		[SerializeField] protected UISprite characterFrameSprite;
		[SerializeField] protected UILabel detailLabel;
		[SerializeField] private UISprite attributeMarkSprite;
		[SerializeField] private UITexture characterTexture;
		[SerializeField] private UISprite notSelectedSprite;
		[SerializeField] private UISprite costOverSprite;
		[SerializeField] protected GameObject rarityStarGrid;

		[SerializeField] private UIAtlas deckUIAtlas;
		[SerializeField] private GameObject rarityStarPrefab;
		[SerializeField] private Shader transparentColoredWithMaskShader;
		[SerializeField] private UILongTapIcon uiLongTapIcon;

		[SerializeField] private CharacterTypeController characterTypeController;
		[SerializeField] private UILabel clanNameLabel;
		[SerializeField] private UISprite clanNameSprite;
		[SerializeField] private Animation clanNameAnimation;
		/// <summary>
		/// Clip name used both to play the clan-name blink and to read its length when computing
		/// the synchronised playback time.
		/// </summary>
		[SerializeField] private string clanNameAnimationName = "ClanNameBlink";

		private IResourceCache resourceCache;

		private T viewModel;

		/// <summary>
		/// Invoked only from the end-of-frame coroutine started by SyncDetailLabelTiming.
		/// </summary>
		private Func<SwitchingTimingInfo> detailLabelTimer;

		private Model.Animation.TimeLine timeLine;

		/// <summary>
		/// Swapped in as the attribute mark's atlas only while IsAttributeMarkEmphasized is true;
		/// deckUIAtlas is restored otherwise.
		/// </summary>
		private UIAtlas additiveDeckUIAtlas;

		/// <summary>
		/// Rebuilt on every view update, so IsGrayOut and Blink affect only the widgets present as
		/// of the last ViewModel assignment.
		/// </summary>
		protected IList<GrayOutTarget> grayOutTargets = new List<GrayOutTarget>();

		private bool isLongTapIconEnabled;

		private bool isGrayOut;

		private bool isEnlarged;

		private bool isClanNameShown;

		private bool isAttributeMarkEmphasized;

		private UserCharacterModel.Properties detailLabelTarget = UserCharacterModel.Properties.Life;

		public virtual event Action<U, bool> Press;
		public virtual event Action<U> Tapped;
		public virtual event Action<U> LongTapped;
		public virtual event Action<U> BeginSwipe;
		public virtual event Action<U> DragStarted;
		public virtual event Action<U, Vector2> Dragging;
		public virtual event Action<U, GameObject> Dropped;

		public TimeLine TimeLine
		{
			get { return timeLine; }
			// The old timeline's handlers are removed before replacing it, so a reassigned
			// controller never listens to two timelines; assigning the same instance again is
			// harmless.
			set
			{
				// remove existing events
				if (timeLine != null)
				{
					timeLine.Suspended -= SuspendedAnimation;
					timeLine.Resumed -= ResumedAnimation;
				}

				timeLine = value;

				// add new events
				if (timeLine != null)
				{
					timeLine.Suspended += SuspendedAnimation;
					timeLine.Resumed += ResumedAnimation;
				}
			}
		}

		public T ViewModel
		{
			get { return viewModel; }
			// Same detach-then-attach pattern as TimeLine, followed by a full redraw even when the
			// value is null or unchanged; null draws an empty slot.
			set
			{
				// remove existing events
				if (viewModel != null)
				{
					viewModel.CostOverChanged -= OnCostOverChanged;
					viewModel.ShowCostOverChanged -= OnShowCostOverChanged;
					viewModel.SlotIDChanged -= OnSlotIDChanged;
				}

				viewModel = value;

				// add new events
				if (viewModel != null)
				{
					viewModel.CostOverChanged += OnCostOverChanged;
					viewModel.ShowCostOverChanged += OnShowCostOverChanged;
					viewModel.SlotIDChanged += OnSlotIDChanged;
				}

				UpdateView();
			}
		}

		public bool IsLongTapIconEnabled
		{
			get { return isLongTapIconEnabled; }
			set
			{
				isLongTapIconEnabled = value;
				UpdateLongTapIcon();
			}
		}

		public bool IsBackgroundEnabled
		{
			// Only the sprite's enabled flag changes; its colour and sprite name are still managed
			// by UpdateView.
			get { return backgroundSprite.enabled; }
			set { backgroundSprite.enabled = value; }
		}

		public bool IsTextOutlined
		{
			get
			{
				if (detailLabel != null)
				{
					return detailLabel.effectStyle == UILabel.Effect.Outline;
				}
				return false;
			}
			set
			{
				if (detailLabel != null)
				{
					detailLabel.effectStyle = value ? UILabel.Effect.Outline : UILabel.Effect.None;
				}
			}
		}

		public bool IsGrayOut
		{
			get { return isGrayOut; }
			set
			{
				// Blend scales a target's own default colour, e.g. a white label (1,1,1,1) becomes
				// about (0.451,0.451,0.451,1) with alpha kept, while Override replaces the whole
				// colour including alpha with opaque gray.
				if (value)
				{
					foreach (GrayOutTarget target in grayOutTargets)
					{
						if (target.Target == null)
						{
							continue;
						}
						Color grayedOutTargetColor;

						switch (target.Mode)
						{
							case GrayOutTarget.GrayOutMode.Blend:
								grayedOutTargetColor = target.DefaultColorFunc();
								grayedOutTargetColor.r *= 0.4509804f;
								grayedOutTargetColor.g *= 0.4509804f;
								grayedOutTargetColor.b *= 0.4509804f;
								break;
							case GrayOutTarget.GrayOutMode.Override:
								grayedOutTargetColor = new Color32(140, 140, 140, 255);
								break;
							default:
								throw new Exception("Invalid mode!");
						}

						TweenColor.Begin(target.Target, 0.05f, grayedOutTargetColor);
					}
				}
				else
				{
					// Restoring asks each DefaultColorFunc at this moment, so a slot that is
					// cost-over returns to its cost-over gray rather than to white.
					foreach (GrayOutTarget target in grayOutTargets)
					{
						if (target.Target == null)
						{
							continue;
						}

						TweenColor.Begin(target.Target, 0.05f, target.DefaultColorFunc());
					}
				}
				isGrayOut = value;
			}
		}

		public bool IsEnlarged
		{
			get { return isEnlarged; }
			set
			{
				if (value)
				{
					// Only x and y grow by 10 percent over 0.05 seconds; z stays 1 because the
					// widgets are flat.
					TweenScale.Begin(this.gameObject, 0.05f, new Vector3(1.1f, 1.1f, 1));
				}
				else
				{
					TweenScale.Begin(this.gameObject, 0.05f, new Vector3(1, 1, 1));
				}
				isEnlarged = value;
			}
		}

		public bool IsClanNameShown
		{
			get { return isClanNameShown; }
			set
			{
				isClanNameShown = value;
				UpdateClanName();
			}
		}

		public bool IsAttributeMarkEmphasized
		{
			get { return isAttributeMarkEmphasized; }
			set
			{
				// The early return keeps a repeated assignment from restarting the emphasis
				// animation.
				if (isAttributeMarkEmphasized == value)
				{
					return;
				}
				isAttributeMarkEmphasized = value;
				UpdateAttributeMarkSprite();
			}
		}

		/// <summary>
		/// Gets the world position of the character portrait.
		/// </summary>
		public Vector3 WorldCharacterCenter
		{
			get { return characterTexture.worldCenter; }
		}

		/// <summary>
		/// Indicate the property of the character to display on the detail label.
		/// </summary>
		public UserCharacterModel.Properties DetailLabelTarget
		{
			get { return detailLabelTarget; }
			set
			{
				detailLabelTarget = value;
				UpdateDetailLabel();
			}
		}

		/// <summary>
		/// Being an iterator, none of this body runs until the caller starts enumerating it. The
		/// cache and timeline are assigned before ViewModel because its setter immediately draws
		/// the portrait from the cache and may read the timeline for the clan-name blink.
		/// </summary>
		public IEnumerator GetInitializer(IResourceCache resourceCache, T viewModel = null, TimeLine timeLine = null, Func<SwitchingTimingInfo> detailLabelTimer = null)
		{
			// Initialize values.
			this.resourceCache = resourceCache;
			this.TimeLine = timeLine;
			this.ViewModel = viewModel;
			this.detailLabelTimer = detailLabelTimer;
			// Set after the view model so the icon state reflects whether a character is present.
			IsLongTapIconEnabled = true;

			yield break;
		}

		/// <summary>
		/// Detaches from the timeline and view model, which may outlive this component, so their
		/// events stop calling into a destroyed object.
		/// </summary>
		private void OnDestroy()
		{
			if (TimeLine != null)
			{
				timeLine.Suspended -= SuspendedAnimation;
				timeLine.Resumed -= ResumedAnimation;
			}

			if (ViewModel != null)
			{
				ViewModel.CostOverChanged -= OnCostOverChanged;
				ViewModel.ShowCostOverChanged -= OnShowCostOverChanged;
				ViewModel.SlotIDChanged -= OnSlotIDChanged;
			}
		}

		/// <summary>
		/// Animate enlarging then shrinking. 
		/// </summary>
		public void Bounce()
		{
			// The curve goes 0 to 1 to 0 over 0.1 seconds, so the scale peaks at 1.05 after 0.05
			// seconds and ends back at the scale it started from.
			var tweenScale = TweenScale.Begin(gameObject, 0.1f, new Vector3(1.05f, 1.05f, 1));
			tweenScale.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		}

		/// <summary>
		/// Animate blinking.
		/// </summary>
		/// <param name="callback">Callback on the result.</param>
		public void Blink(Action callback = null)
		{
			// The finish callback is attached only to the first live target's tween; all tweens
			// share the 0.4-second duration, and the called flag makes the callback run at most
			// once. If every target is null, it never runs.
			var setCallback = false;
			var called = false;
			EventDelegate.Callback onFinished = () =>
			{
				if (callback != null && !called)
				{
					callback();
					called = true;
				}
			};
			foreach (var target in grayOutTargets)
			{
				if (target.Target == null)
					continue;
				var tweenColor = TweenColor.Begin(target.Target, 0.4f, new Color32(140, 140, 140, 200));
				// The curve has peaks at 0.25 and 0.75, giving two flashes at 0.1 and 0.3 seconds,
				// and returns to 0 so each target ends at its starting colour.
				tweenColor.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.5f, 0f), new Keyframe(0.75f, 1f), new Keyframe(1f, 0f));
				if (!setCallback)
				{
					tweenColor.SetOnFinished(onFinished);
					setCallback = true;
				}
			}
		}

		/// <summary>
		/// IDE出し、EDE共通(EDEの流れの最後に呼ぶ)で、配置前にまだUIが更新されていない段階で
		/// ここで呼び出しても遅いので、フレームを跨がないと取れない状態になっている。
		/// タイミングを合わせる為にコルーチンを呼んで、次のフレームでとる様にする
		/// </summary>
		public void SyncDetailLabelTiming()
		{
			if (detailLabelTimer != null)
			{
				StartCoroutine(GetDetailLabelSynchronizer());
			}
		}

		/// <summary>
		/// Rarity stars must be created before UpdateGrayOutTarget, which fetches star children by
		/// index. UpdatedView comes last so subclasses see the fully drawn slot.
		/// </summary>
		private void UpdateView()
		{
			UpdateBackgroundSprite();
			UpdateFrameSprite();
			UpdateDetailLabel();
			UpdateCharacterSprite();
			UpdateRarityStar();
			UpdateAttributeMarkSprite();
			UpdateGrayOutTarget();
			UpdateCostOverSprite();
			UpdateLongTapIcon();
			UpdateCharacterType();
			UpdateClanName();
			UpdatedView();
		}

		private void SuspendedAnimation()
		{
		}

		private void ResumedAnimation()
		{
		}

		private void OnCostOverChanged(bool isCostOver)
		{
			UpdateCostOverSprite();
		}

		private void OnShowCostOverChanged(bool show)
		{
			UpdateCostOverSprite();
		}

		private void OnSlotIDChanged(byte? slotID)
		{
		}

		/// <summary>
		/// UpdateMainColor runs even when the sprite or view model is missing, so the portrait and
		/// background return to white when there is no view model.
		/// </summary>
		private void UpdateCostOverSprite()
		{
			if (costOverSprite != null && viewModel != null)
			{
				if (viewModel.IsCostOver && viewModel.ShowCostOver)
				{
					NGUITools.SetActive(costOverSprite.gameObject, true);
				}
				else
				{
					NGUITools.SetActive(costOverSprite.gameObject, false);
				}
			}
			UpdateMainColor();
		}

		/// <summary>
		/// An empty slot or one without a character gets an empty label. Unlisted properties fall
		/// back to the level, e.g. level 12 shows "Lv.12".
		/// </summary>
		protected virtual void UpdateDetailLabel()
		{
			if (ViewModel == null || !ViewModel.HasCharacter)
			{
				SetDetailLabel(string.Empty);
				return;
			}

			switch (detailLabelTarget)
			{
				case UserCharacterModel.Properties.Life:
					SetDetailLabel(string.Format("{0}", ViewModel.CharacterLife));
					break;
				case UserCharacterModel.Properties.Defence:
					SetDetailLabel(string.Format("{0}", ViewModel.CharacterDefense));
					break;
				case UserCharacterModel.Properties.Cost:
					SetDetailLabel(string.Format("{0}", ViewModel.CharacterCost));
					break;
				case UserCharacterModel.Properties.CharacterLevel:
					SetDetailLabel(string.Format("Lv.{0}", ViewModel.CharacterLevel));
					break;
				case UserCharacterModel.Properties.Attack:
					SetDetailLabel(string.Format("{0}", ViewModel.CharacterAttack));
					break;
				case UserCharacterModel.Properties.Wisdom:
					SetDetailLabel(string.Format("{0}", ViewModel.CharacterWisdom));
					break;
				case UserCharacterModel.Properties.BelongingTo:
					SetDetailLabel(string.Format("{0}", ViewModel.CharacterClanName));
					break;
				case UserCharacterModel.Properties.Luck:
					SetDetailLabel(string.Format("運 {0}", ViewModel.CharacterLuck));
					break;
				default:
					SetDetailLabel(string.Format("Lv.{0}", ViewModel.CharacterLevel));
					break;
			}
		}

		/// <summary>
		/// 詳細表示用のラベルへ表示するタイミングを合わせる初期化コルーチン
		/// </summary>
		private IEnumerator GetDetailLabelSynchronizer()
		{
			yield return new WaitForEndOfFrame();
			SetDetailLabelTiming(detailLabelTimer());
		}

		#region Update View
		private void UpdateBackgroundSprite()
		{
			backgroundSprite.spriteName = GetBackgroundSpriteName();
		}

		protected virtual void UpdateFrameSprite()
		{
		}

		private void UpdateCharacterSprite()
		{
			// Each update creates a new Material below, so the previous one is destroyed first; an
			// empty slot is left with no custom material and no texture.
			var oldMaterial = characterTexture.material;
			if (oldMaterial != null)
			{
				Destroy(oldMaterial);
			}

			if (ViewModel != null && ViewModel.HasCharacter)
			{
				var material = new Material(transparentColoredWithMaskShader);
				var characterTextureFilename = Path.Character.DeckMain(ViewModel.CharacterID);
				var texture = resourceCache.GetResource<Texture2D>(characterTextureFilename);
				// A missing texture or mask throws partway through UpdateView, leaving the later
				// parts of the slot, such as stars and colours, not yet updated.
				if (texture == null)
				{
					throw new Exception("No texture loaded: " + characterTextureFilename);
				}
				characterTexture.mainTexture = texture;
				characterTexture.uvRect = new Rect(58 / 256f, 23 / 256f, 140 / 256f, 210 / 256f);
				material.SetTexture("_BaseTex", texture);
				var characterTextureMaskFilename = Path.Character.DeckMainMask(ViewModel.CharacterID);
				var textureMask = resourceCache.GetResource<Texture2D>(characterTextureMaskFilename);
				if (textureMask == null)
				{
					throw new Exception("No texture loaded: " + characterTextureMaskFilename);
				}
				material.SetTexture("_MaskTex", textureMask);

				characterTexture.material = material;

				// The placeholder overlay is hidden by alpha rather than deactivation and shown
				// again for an empty slot.
				notSelectedSprite.alpha = 0;
			}
			else
			{
				characterTexture.mainTexture = null;
				notSelectedSprite.alpha = 1;
			}
		}

		private void UpdateRarityStar()
		{
			// To avoid unnecessary instantiations, check whether the star has been generated or not.
			if (rarityStarGrid.transform.childCount == 0)
			{
				var rarityStarDisplacement = 0;
				var rarityStarBaseDepth = characterTexture.depth + 1;
				for (byte rarity = 0; rarity < Character.Rarity.MaxRarity; rarity++)
				{
					var star = NGUITools.AddChild(rarityStarGrid, rarityStarPrefab);
					var starWidget = star.GetComponent<UIWidget>();
					starWidget.depth = rarityStarBaseDepth;
					star.transform.localPosition = new Vector3(rarityStarDisplacement, 0, 0);
					rarityStarDisplacement += Character.Rarity.RarityStarInterval;
				}
			}

			for (byte rarity = 0; rarity < Character.Rarity.MaxRarity; rarity++)
			{
				var star = rarityStarGrid.transform.GetChild(rarity);
				// A zero-duration tween applies the colour at once. For example, with rarity 3,
				// stars 0 to 2 are opaque and every later star has alpha 0.
				TweenColor.Begin(star.gameObject, 0.0f, GetRarityStarColorOf(rarity));
			}
		}

		private Color GetRarityStarColorOf(int index)
		{
			// Without a view model every star is transparent, so an empty slot shows no rarity.
			if (viewModel == null)
			{
				// Transparent for unspecified rarity.
				return new Color32(255, 255, 255, 0);
			}
			// Visible iff the character's rarity is greater than the star's index.
			return index < viewModel.CharacterRarity
					   ? new Color32(255, 255, 255, 255)
					   : new Color32(255, 255, 255, 0);
		}

		private void UpdateMainColor()
		{
			SetCharacterTextureColor(GetMainColor());
			SetBackgroundTextureColor(GetMainColor());
		}

		/// <summary>
		/// Also used as the restore colour for the portrait and background when gray-out ends, so
		/// cost-over gray survives a gray-out cycle.
		/// </summary>
		protected Color GetMainColor()
		{
			if (ViewModel != null && ViewModel.IsCostOver && ViewModel.ShowCostOver)
			{
				return new Color32(140, 140, 140, 255);
			}
			return GetDefaultColor();
		}

		private Color GetDefaultColor()
		{
			return new Color32(255, 255, 255, 255);
		}

		protected virtual Color GetFontColor()
		{
			return Color.white;
		}

		private void SetCharacterTextureColor(Color color)
		{
			TweenColor emphasizeAction = TweenColor.Begin(characterTexture.gameObject, 0.0f, color);
		}

		private void SetBackgroundTextureColor(Color color)
		{
			TweenColor emphasizeAction = TweenColor.Begin(backgroundSprite.gameObject, 0.0f, color);
		}

		private void SetDetailLabel(string detail)
		{
			if (detailLabel == null)
			{
				return;
			}
			detailLabel.text = detail;
		}

		private void SetDetailLabelTiming(SwitchingTimingInfo timingInfo)
		{
		}

		private string GetBackgroundSpriteName()
		{
			if (ViewModel == null || !ViewModel.HasCharacter)
			{
				return "CharacterBackgroundMNotSelected";
			}
			return "CharacterBackgroundM";
		}

		/// <summary>
		/// Toggling enabled off and on makes NGUI re-add the widget to its panel, so the new sprite
		/// name and atlas are drawn.
		/// </summary>
		private void UpdateAttributeMarkSprite()
		{
			if (viewModel == null)
			{
				attributeMarkSprite.gameObject.SetActive(false);
				return;
			}
			attributeMarkSprite.gameObject.SetActive(true);
			attributeMarkSprite.spriteName = GetAttributeMarkSpriteName(ViewModel.CharacterAttributeID);

			if (IsAttributeMarkEmphasized)
			{
				attributeMarkSprite.atlas = additiveDeckUIAtlas;
				attributeMarkSprite.enabled = false;
				attributeMarkSprite.enabled = true;
				if (attributeMarkSprite.gameObject.GetComponent<Animation>() != null)
				{
					// Resetting the clip time restarts the emphasis animation from its beginning
					// each time emphasis is turned on.
					attributeMarkSprite.gameObject.GetComponent<Animation>()["AttributeMarkEmphasizeWithSize"].time = 0;
					attributeMarkSprite.gameObject.GetComponent<Animation>().Play("AttributeMarkEmphasizeWithSize");
				}
				return;
			}
			attributeMarkSprite.atlas = deckUIAtlas;
			attributeMarkSprite.enabled = false;
			attributeMarkSprite.enabled = true;
			// The emphasis animation may have stopped mid-way, so scale and colour are forced
			// back. An AnimatedColor component is expected wherever the Animation exists.
			attributeMarkSprite.transform.localScale = Vector3.one;
			if (attributeMarkSprite.gameObject.GetComponent<Animation>() != null)
			{
				attributeMarkSprite.gameObject.GetComponent<Animation>().Stop();
				attributeMarkSprite.gameObject.GetComponent<AnimatedColor>().color = Color.white;
			}
		}

		private string GetAttributeMarkSpriteName(uint attributeID)
		{
			// For example, attribute ID 3 yields the sprite name "AttributeMark3".
			return string.Format("AttributeMark{0}", attributeID);
		}

		protected virtual void UpdateGrayOutTarget()
		{
			// The list is rebuilt from scratch, so targets from a previous view model are dropped.
			grayOutTargets.Clear();
			grayOutTargets.Add(
				new GrayOutTarget
				{
					DefaultColorFunc = GetMainColor,
					Target = characterTexture.gameObject,
					Mode = GrayOutTarget.GrayOutMode.Override
				});

			grayOutTargets.Add(
				new GrayOutTarget
				{
					DefaultColorFunc = GetMainColor,
					Target = backgroundSprite.gameObject,
					Mode = GrayOutTarget.GrayOutMode.Override
				});

			if (detailLabel != null)
			{
				grayOutTargets.Add(
					new GrayOutTarget
					{
						DefaultColorFunc = GetFontColor,
						Target = detailLabel.gameObject,
						Mode = GrayOutTarget.GrayOutMode.Blend
					});
			}

			// Only stars below the character's rarity are added, because Override sets an opaque
			// gray and would make the transparent, unused stars visible.
			for (byte i = 0; i < Character.Rarity.MaxRarity; i++)
			{
				// To avoid UIWidget unavailable at pre-Start state.
				if (ViewModel != null && i < ViewModel.CharacterRarity)
				{
					// Copying the loop variable gives each lambda its own index; capturing i
					// directly would make every star's colour function see the value i held after
					// the loop ended.
					var index = i;
					var star = rarityStarGrid.transform.GetChild(index);
					grayOutTargets.Add(
						new GrayOutTarget
						{
							DefaultColorFunc = () => GetRarityStarColorOf(index),
							Target = star.gameObject,
							Mode = GrayOutTarget.GrayOutMode.Override
						});
				}
			}
		}

		private void UpdateLongTapIcon()
		{
			if (uiLongTapIcon == null)
			{
				return;
			}
			// The long-tap icon is enabled only when the flag is on and a character is present.
			uiLongTapIcon.enabled = IsLongTapIconEnabled && ViewModel != null && ViewModel.HasCharacter;
		}

		private void UpdateCharacterType()
		{
			if (ViewModel == null || ViewModel.CurrentCharacterTypeModel == null)
			{
				characterTypeController.ViewModel = null;
				return;
			}
			// A new character-type view model is built on every redraw from the current type
			// model.
			characterTypeController.ViewModel = new CharacterType.CharacterTypeViewModel(ViewModel.CurrentCharacterTypeModel);
		}

		private void UpdateClanName()
		{
			if (clanNameSprite == null)
			{
				return;
			}

			// Showing the name needs a non-null ViewModel, TimeLine, label and animation. Playback
			// starts at the phase shared by all slots, and the coroutine re-applies it at end of
			// frame.
			if (isClanNameShown)
			{
				NGUITools.SetActive(clanNameSprite.gameObject, true);
				clanNameLabel.text = ViewModel.CharacterClanName;
				// Notes: アニメーションのタイムラインを他のキャラが切り替わった際に合わせてうまくアニメーションを合わせるためにモデル側に合わせます。
				clanNameAnimation[clanNameAnimationName].wrapMode = WrapMode.Loop;
				clanNameAnimation[clanNameAnimationName].time = GetClanNameBlinkAnimationTime();
				clanNameAnimation.Play(clanNameAnimationName);
				StartCoroutine(GetSyncClanNameBlinkAnimationRoutine());
			}
			else
			{
				NGUITools.SetActive(clanNameSprite.gameObject, false);
			}
		}

		private float GetClanNameBlinkAnimationTime()
		{
			// For example, with BaseTime 10.0, Time.time 13.5 and a clip length of 1.0, the clip
			// time is 0.5, so every slot using the same timeline blinks in step.
			return (Time.time - timeLine.BaseTime) % clanNameAnimation[clanNameAnimationName].length;
		}

		private IEnumerator GetSyncClanNameBlinkAnimationRoutine()
		{
			yield return new WaitForEndOfFrame();

			clanNameAnimation[clanNameAnimationName].time = GetClanNameBlinkAnimationTime();
		}

		/// <summary>
		/// Runs last in UpdateView, after every built-in part has been redrawn.
		/// </summary>
		protected virtual void UpdatedView()
		{
		}
		#endregion

		#region Helper class
		/// <summary>
		/// Pairs a widget object with the colour it returns to and with how IsGrayOut darkens it.
		/// </summary>
		protected class GrayOutTarget
		{
			public Func<Color> DefaultColorFunc { get; set; }

			public GameObject Target { get; set; }

			public GrayOutMode Mode { get; set; }

			public enum GrayOutMode
			{
				Override,
				Blend
			}
		}
		#endregion
	}
}
