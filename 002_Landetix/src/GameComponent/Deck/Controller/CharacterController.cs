/*
 * Drives one character card on the deck screen. GetInitializer, and later SetUserCharacter, store
 * the character and rebuild the background sprite, detail label, masked character texture, rarity
 * stars, attribute mark and gray-out target list from it. NGUI-style input callbacks are re-raised
 * as events that carry the card itself. Gray-out, blink, enlarge and bounce effects are NGUI
 * tweens on the GameObjects collected in grayOutTargets. The cost-over tint needs both IsCostOver
 * and ShowCostOver to be true.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using UnityEngine;

#endregion

namespace Landetix.GameComponent.Deck.Controller
{
	/// <summary>
	///   カード(UserCharacter)
	/// </summary>
	public class CharacterController : GameBehaviour
	{
		[SerializeField]
		private UISprite backgroundSprite;
		[SerializeField]
		private UILabel detailLabel;
		[SerializeField]
		private UISprite attributeMarkSprite;
		[SerializeField]
		private UITexture characterTexture;
		[SerializeField]
		private UISprite notSelectedSprite;
		[SerializeField]
		private UISprite costOverSprite;
		[SerializeField]
		private GameObject rarityStarGrid;
		[SerializeField]
		private UIAtlas deckUIAtlas;
		[SerializeField]
		private GameObject rarityStarPrefab;
		[SerializeField]
		private Shader transparentColoredWithMaskShader;

		/// <summary>
		/// Set only by GetInitializer. SetCharacterSprite reads it for any non-null character, so
		/// GetInitializer must run before SetUserCharacter is given a character.
		/// </summary>
		private IResourceCache resourceCache;

		private bool isCostOver;

		/// <summary>
		/// Each event starts with an empty handler, so the On* forwarders can raise it without a
		/// null check even when nothing has subscribed.
		/// </summary>
		public event Action<CharacterController, bool> Press = (a, b) => { };
		public event Action<CharacterController> Tapped = a => { };
		public event Action<CharacterController> LongTapped = a => { };
		public event Action<CharacterController> BeginSwipe = a => { };
		public event Action<CharacterController> DragStarted = a => { };
		public event Action<CharacterController, Vector2> Dragging = (a, b) => { };
		public event Action<CharacterController, GameObject> Dropped = (a, b) => { };

		/// <summary>
		/// May be null, and then SyncDetailLabelTiming does nothing.
		/// </summary>
		private Func<SwitchingTimingInfo> detailLabelTimer;

		/// <summary>
		///   カードが持つUserCharacterModelを読み取り専用で返すのみ
		/// </summary>
		public IUserCharacter UserCharacter { get; private set; }

		/// <summary>
		///   カードのスロット番号を読み取り専用で返すのみ
		/// </summary>
		public byte? SlotID { get; private set; }

		/// <summary>
		/// Changing this alone does not redraw the card. It takes effect at the next IsCostOver
		/// assignment or at SetGrayOut(false), both of which go through GetMainColor.
		/// </summary>
		public bool ShowCostOver { get; set; }

		public Vector3 WorldCharacterCenter
		{
			get { return characterTexture.worldCenter; }
		}

		/// <summary>
		/// The overlay sprite is optional and only shown when both flags are true. The main tint is
		/// refreshed whether or not the overlay exists.
		/// </summary>
		public bool IsCostOver
		{
			get { return isCostOver; }
			set
			{
				isCostOver = value;
				if (costOverSprite != null)
				{
					if (isCostOver && ShowCostOver)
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
		}

		private TimeLine timeLine;
		private UserCharacterModel.Properties detailLabelTarget = UserCharacterModel.Properties.Life;

		/// <summary>
		/// This is an iterator, so none of the body runs until it is enumerated, for example by
		/// StartCoroutine. It then does all of its work on the first step and yields nothing. The
		/// markSpriteTimer argument is not read.
		/// </summary>
		public IEnumerator GetInitializer(IResourceCache resourceCache, byte? slotID, bool isCostOVer, IUserCharacter userCharacterModel, TimeLine timeLine = null, Func<SwitchingTimingInfo> detailLabelTimer = null, Func<SwitchingTimingInfo> markSpriteTimer = null)
		{
			this.resourceCache = resourceCache;

			SlotID = slotID;
			UserCharacter = userCharacterModel;

			// Detach from the previous timeline before replacing it, so re-initialising the same
			// card does not stack duplicate handlers.
			if (this.timeLine != null)
			{
				this.timeLine.Suspended -= SuspendedAnimation;
				this.timeLine.Resumed -= ResumedAnimation;
			}

			this.timeLine = timeLine;

			SetBackgroundSprite();
			UpdateDetailLabel();
			SetCharacterSprite();
			// SetRarityStar must come before SetGrayOutTarget, because the latter reads star
			// children by index and those children are created on the first SetRarityStar call.
			SetRarityStar();
			UpdateAttributeMark();
			SetGrayOutTarget();
			// Going through the property, not the field, also applies the overlay and the tint.
			IsCostOver = isCostOVer;

			this.detailLabelTimer = detailLabelTimer;

			if (timeLine != null)
			{
				this.timeLine.Suspended += SuspendedAnimation;
				this.timeLine.Resumed += ResumedAnimation;
			}

			yield break;
		}

		/// <summary>
		/// Unhooks from the timeline so it keeps no handlers pointing at the destroyed card.
		/// </summary>
		void OnDestroy()
		{
			if (timeLine != null)
			{
				timeLine.Suspended -= SuspendedAnimation;
				timeLine.Resumed -= ResumedAnimation;
			}
		}

		/// <summary>
		/// Runs the same refresh as GetInitializer. SlotID, the timeline, the timer and the
		/// cost-over state stay as they were.
		/// </summary>
		public void SetUserCharacter(UserCharacterModel userCharacterModel)
		{
			UserCharacter = userCharacterModel;
			SetBackgroundSprite();
			UpdateDetailLabel();
			SetCharacterSprite();
			SetRarityStar();
			UpdateAttributeMark();
			SetGrayOutTarget();
		}

		public void OnTap()
		{
			Tapped(this);
		}

		public void OnLongTap()
		{
			LongTapped(this);
		}

		public void OnBeginSwipe()
		{
			BeginSwipe(this);
		}

		public void OnDragStarted()
		{
			DragStarted(this);
		}

		public void OnDragging(Vector2 delta)
		{
			Dragging(this, delta);
		}

		public void OnPress(bool isDown)
		{
			Press(this, isDown);
		}

		public void OnDropped(GameObject gameObject)
		{
			Dropped(this, gameObject);
		}

		public void SetBackgroundEnabled(bool isEnabled)
		{
			backgroundSprite.enabled = isEnabled;
		}

		public void SetTextOutlined(bool isEnabled)
		{
			if (detailLabel != null)
			{
				detailLabel.effectStyle = (isEnabled
				                           	? UILabel.Effect.Outline8
				                           	: UILabel.Effect.None);
			}
		}

		/// <summary>
		/// Stores a function rather than a color so that the color restored after gray-out reflects
		/// current state, such as the cost-over tint at that moment.
		/// </summary>
		private class GrayOutTarget
		{
			public Func<Color> DefaultColorFunc { get; set; }
			public GameObject Target { get; set; }
		}

		private IList<GrayOutTarget> grayOutTargets = new List<GrayOutTarget>();

		/// <summary>
		/// Tweens every collected target over 0.05 s, either to gray (140,140,140) or back to that
		/// target's default color. Destroyed targets compare equal to null in Unity and are
		/// skipped.
		/// </summary>
		public void SetGrayOut(bool isGrayOut)
		{
			if (isGrayOut)
			{
				foreach (var target in grayOutTargets)
				{
					if (target.Target == null) continue;

					TweenColor.Begin(target.Target, 0.05f, new Color32(140, 140, 140, 255));
				}
			}
			else
			{
				foreach (var target in grayOutTargets)
				{
					if (target.Target == null) continue;

					TweenColor.Begin(target.Target, 0.05f, target.DefaultColorFunc());
				}
			}
		}

		/// <summary>
		/// Scales X and Y by 1.1 over 0.05 s. Z is left at 1.
		/// </summary>
		public void SetEnlarged(bool isEnlarged)
		{
			if (isEnlarged)
			{
				TweenScale.Begin(gameObject, 0.05f, new Vector3(1.1f, 1.1f, 1f));
			}
			else
			{
				TweenScale.Begin(gameObject, 0.05f, new Vector3(1f, 1f, 1f));
			}
		}

		public void Bounce()
		{
			// The curve rises to 1 at the midpoint and returns to 0. Starting from scale 1, the
			// card reaches 1.05 at 0.05 s and ends back at 1 at 0.1 s.
			var tweenScale = TweenScale.Begin(gameObject, 0.1f, new Vector3(1.05f, 1.05f, 1f));
			tweenScale.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f),
			                                               new Keyframe(0.5f, 1f),
			                                               new Keyframe(1.0f, 0.0f));
		}

		/// <summary>
		/// Each target pulses toward translucent gray twice over 0.4 s, following the 0,1,0,1,0
		/// curve, and ends at its starting color.
		/// </summary>
		public void Blink(Action callback = null)
		{
			var notTweened = false;
			var called = false;
			EventDelegate.Callback callback2 = () =>
			                                   {
			                                   	if (callback != null && !called)
			                                   	{
			                                   		callback();
			                                   		called = true;
			                                   	}
			                                   };

			// The callback is attached only to the first non-null target's tween, and called keeps
			// it from running more than once. With no live targets, the callback never runs.
			foreach (var target in grayOutTargets)
			{
				if (target.Target == null) continue;
				var tweenColor = TweenColor.Begin(target.Target, 0.4f,
				                                  new Color32(140, 140, 140, 200));

				tweenColor.animationCurve = new AnimationCurve(new Keyframe(0.00f, 0.0f),
				                                               new Keyframe(0.25f, 1f),
				                                               new Keyframe(0.50f, 0.0f),
				                                               new Keyframe(0.75f, 1f),
				                                               new Keyframe(1.00f, 0.0f));

				if (notTweened) continue;

				tweenColor.SetOnFinished(callback2);
				notTweened = true;
			}
		}

		public void SetDetailLabelTarget(UserCharacterModel.Properties property)
		{
			detailLabelTarget = property;
			UpdateDetailLabel();
		}

		public void SetDetailLabelTiming(SwitchingTimingInfo timingInfo)
		{

		}

		/// <summary>
		/// Reads the timer at the end of the current frame, not right away, and passes the result
		/// to SetDetailLabelTiming.
		/// </summary>
		public void SyncDetailLabelTiming()
		{
			if (detailLabelTimer != null)
			{
				StartCoroutine(GetDetailLabelSynchronizer());
			}
		}

		private void SuspendedAnimation()
		{

		}

		private void ResumedAnimation()
		{

		}

		/// <summary>
		/// With no character the label is cleared. Otherwise it shows the chosen property: level
		/// gets a "Lv." prefix (level 12 gives "Lv.12"), luck gets a "運 " prefix, and any unlisted
		/// property falls back to level.
		/// </summary>
		private void UpdateDetailLabel()
		{
			if (UserCharacter == null)
			{
				SetDetailLabel(string.Empty);
				return;
			}

			switch (detailLabelTarget)
			{
				case UserCharacterModel.Properties.Life:
					SetDetailLabel(string.Format("{0}", UserCharacter.Life));
					break;
				case UserCharacterModel.Properties.Defence:
					SetDetailLabel(string.Format("{0}", UserCharacter.Defense));
					break;
				case UserCharacterModel.Properties.Cost:
					SetDetailLabel(string.Format("{0}", UserCharacter.Cost));
					break;
				case UserCharacterModel.Properties.CharacterLevel:
					SetDetailLabel(string.Format("Lv.{0}", UserCharacter.CharacterLevel));
					break;
				case UserCharacterModel.Properties.Attack:
					SetDetailLabel(string.Format("{0}", UserCharacter.Attack));
					break;
				case UserCharacterModel.Properties.Wisdom:
					SetDetailLabel(string.Format("{0}", UserCharacter.Wisdom));
					break;
				case UserCharacterModel.Properties.BelongingTo:
					SetDetailLabel(string.Format("{0}", UserCharacter.ClanName));
					break;
				case UserCharacterModel.Properties.Luck:
					SetDetailLabel(string.Format("運 {0}", UserCharacter.Luck));
					break;
				default:
					SetDetailLabel(string.Format("Lv.{0}", UserCharacter.CharacterLevel));
					break;
			}
		}

		private IEnumerator GetDetailLabelSynchronizer()
		{
			yield return new WaitForEndOfFrame();

			SetDetailLabelTiming(detailLabelTimer());
		}

		private void SetBackgroundSprite()
		{
			this.backgroundSprite.spriteName = GetBackgroundSpriteName();
		}

		/// <summary>
		/// The previous material is destroyed first, so each refresh does not leave the material
		/// from the last call behind. A character needs both its main texture and its mask in
		/// resourceCache, or this throws. The not-selected sprite is visible only for an empty
		/// slot.
		/// </summary>
		private void SetCharacterSprite()
		{
			var removingMaterial = this.characterTexture.material;
			if (removingMaterial != null)
			{
				Destroy(removingMaterial);
			}

			if (UserCharacter != null)
			{
				var material = new Material(this.transparentColoredWithMaskShader);

				var charaPath = Path.Character.DeckMain(UserCharacter.CharacterID);
				var charaTexture = resourceCache.GetResource<Texture2D>(charaPath);
				if (charaTexture == null)
				{
					// When this runs inside GetInitializer, the exception surfaces from the
					// coroutine step that enumerates it.
					throw new Exception("No texture loaded: " + charaPath);
				}

				this.characterTexture.mainTexture = charaTexture;
				this.characterTexture.uvRect = new Rect(0.2265625f, 0.08984375f, 0.546875f, 0.8203125f);

				material.SetTexture("_BaseTex", charaTexture);

				var maskPath = Path.Character.DeckMainMask(UserCharacter.CharacterID);
				var maskTexture = resourceCache.GetResource<Texture2D>(maskPath);
				if (maskTexture == null)
				{
					throw new Exception("No texture loaded: " + maskPath);
				}
				material.SetTexture("_MaskTex", maskTexture);
				this.characterTexture.material = material;

				this.notSelectedSprite.alpha = 0f;
			}
			else
			{
				this.characterTexture.mainTexture = null;
				this.notSelectedSprite.alpha = 1f;
			}
		}

		/// <summary>
		/// Stars are created only while the grid is empty: MaxRarity children placed
		/// RarityStarInterval apart, one depth above the character texture so they draw over it.
		/// Later calls only recolor them.
		/// </summary>
		private void SetRarityStar()
		{
			if (rarityStarGrid.transform.childCount == 0)
			{
				// 星の作成
				var x = 0;
				var depth = this.characterTexture.depth + 1;
				for (byte i = 0; i < Rarity.MaxRarity; i++)
				{
					var gobj = NGUITools.AddChild(this.rarityStarGrid, this.rarityStarPrefab);
					var widget = gobj.GetComponent<UIWidget>();
					widget.depth = depth;
					gobj.transform.localPosition = new Vector3(x, 0, 0);
					x += Rarity.RarityStarInterval;
				}
			}

			// 星の点灯
			for (byte i = 0; i < Rarity.MaxRarity; i++)
			{
				var starTrans = this.rarityStarGrid.transform.GetChild(i);

				TweenColor.Begin(starTrans.gameObject, 0, GetRarityStarColorOf(i));
			}
		}

		private Color GetRarityStarColorOf(int index)
		{
			// With no character, every star is transparent.
			return
				(UserCharacter == null
				 	? new Color32(255, 255, 255, 0)
				 	: (index < UserCharacter.Rarity
				 	   	? new Color32(255, 255, 255, 255)
				 	   	: new Color32(255, 255, 255, 0)));
		}

		private void UpdateMainColor()
		{
			SetCharacterTextureColor(GetMainColor());
			SetBackgroundTextureColor(GetMainColor());
		}

		/// <summary>
		/// The gray tint matches the one SetGrayOut uses, so a cost-over card already looks grayed.
		/// </summary>
		private Color GetMainColor()
		{
			if (IsCostOver && ShowCostOver)
			{
				return new Color32(140, 140, 140, 255);
			}

			return GetDefaultColor();
		}

		private Color GetDefaultColor()
		{
			return new Color32(255, 255, 255, 255);
		}

		private void SetCharacterTextureColor(Color color)
		{
			var gobj = characterTexture.gameObject;
			TweenColor.Begin(gobj, 0, color);
		}

		private void SetBackgroundTextureColor(Color color)
		{
			var gobj = backgroundSprite.gameObject;
			TweenColor.Begin(gobj, 0, color);
		}

		private void SetDetailLabel(string detail)
		{
			if (detailLabel == null)
			{
				return;
			}

			detailLabel.text = detail;
		}

		private string GetBackgroundSpriteName()
		{
			if (UserCharacter == null)
			{
				return "CharacterBackgroundMNotSelected";
			}

			return "CharacterBackgroundM";
		}

		/// <summary>
		/// Hides the mark for an empty slot. Otherwise the sprite name is built from the ID, so ID
		/// 2 gives "AttributeMark2".
		/// </summary>
		private void UpdateAttributeMark()
		{
			if (UserCharacter == null)
			{
				attributeMarkSprite.gameObject.SetActive(false);
			}
			else
			{
				attributeMarkSprite.gameObject.SetActive(true);
				attributeMarkSprite.spriteName = GetAttributeMarkSpriteName(UserCharacter.AttributeID);
			}
		}

		private string GetClanMarkSpriteName(uint belongingTo)
		{
			return string.Format("{0}", belongingTo);
		}

		private string GetAttributeMarkSpriteName(uint attributeID)
		{
			return string.Format("AttributeMark{0}", attributeID);
		}

		/// <summary>
		/// The list is cleared and rebuilt on each refresh. The character texture and background
		/// restore to GetMainColor and keep any cost-over tint. The label restores to plain white.
		/// </summary>
		private void SetGrayOutTarget()
		{
			grayOutTargets.Clear();
			grayOutTargets.Add(new GrayOutTarget()
			                   {
			                   	DefaultColorFunc = GetMainColor,
			                   	Target = characterTexture.gameObject
			                   });
			grayOutTargets.Add(new GrayOutTarget()
			                   {
			                   	DefaultColorFunc = GetMainColor,
			                   	Target = backgroundSprite.gameObject
			                   });

			if (detailLabel != null)
			{
				grayOutTargets.Add(new GrayOutTarget()
				                   {
				                   	DefaultColorFunc = GetDefaultColor,
				                   	Target = detailLabel.gameObject
				                   });
			}

			// Only lit stars are added, so gray-out and blink never tint a hidden star into view.
			for (byte i = 0; i < Rarity.MaxRarity; i++)
			{
				if (UserCharacter != null && i < UserCharacter.Rarity)
				{
					// Each closure needs its own copy of the index. A for-loop variable is shared
					// across iterations, so capturing i directly would leave every closure seeing
					// the final value.
					var index = i;
					var starTrans = rarityStarGrid.transform.GetChild(index);
					grayOutTargets.Add(new GrayOutTarget()
					                   {
					                   	DefaultColorFunc = () => GetRarityStarColorOf(index),
					                   	Target = starTrans.gameObject
					                   });
				}
			}
		}
	}
}
