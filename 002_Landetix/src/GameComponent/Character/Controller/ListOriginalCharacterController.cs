/*
 * Drives one character cell in an NGUI list. It fills the cell's background, frame, thumbnail,
 * attribute mark and rarity stars from a CharacterModel, and re-raises input callbacks as events
 * that carry the cell itself. GetInitializer is the entry point: it stores the resource cache and
 * model, runs each update step, then rebuilds the shared gray-out list. That rebuild must come
 * after UpdateRarityStar because it reads the star children that step creates. SetGrayOut and
 * Blink tween every entry in that list, while SetEnlarged and Bounce tween the cell's scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
	public class ListOriginalCharacterController : GameBehaviour
	{
		/// <summary>
		/// One widget to dim, plus how to restore it: DefaultColorFunc is evaluated when
		/// SetGrayOut(false) runs, and Mode chooses between a fixed gray and a darkened copy of the
		/// widget's current color.
		/// </summary>
		public class GrayOutTarget
		{
			public enum GrayOutMode
			{
				Override,
				Blend
			}

			public Func<Color> DefaultColorFunc { get; set; }

			public GameObject Target { get; set; }

			public GrayOutMode Mode { get; set; }
		}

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
		private GameObject rarityStarPrefab;

		[SerializeField]
		private Shader transparentColoredWithMaskShader;

		private IResourceCache resourceCache;

		private CharacterModel character;

		[SerializeField]
		private bool changeDynamicBackgroundSprite = true;

		[SerializeField]
		private bool changeDynamicFrameSprite = true;

		/// <summary>
		/// Empty until GetInitializer runs, so SetGrayOut and Blink do nothing on an uninitialized
		/// cell.
		/// </summary>
		private IList<GrayOutTarget> grayOutTargets = new List<GrayOutTarget>();

		public CharacterModel Character
		{
			get
			{
				return character;
			}
			// CharacterSet fires only when the reference actually changes; GetInitializer writes
			// the field directly, so initialization never raises it.
			private set
			{
				if (character != value)
				{
					character = value;
					if (this.CharacterSet != null)
					{
						this.CharacterSet(value);
					}
				}
			}
		}

		public Vector3 WorldCharacterCenter
		{
			get
			{
				return characterTexture.worldCenter;
			}
		}

		/// <summary>
		/// Every event starts with an empty delegate, so the On* forwarders can invoke them without
		/// null checks.
		/// </summary>
		public event Action Initialized = delegate
		{
		};

		public event Action<CharacterModel> CharacterSet = delegate
		{
		};

		public event Action<ListOriginalCharacterController, bool> Press = delegate
		{
		};

		public event Action<ListOriginalCharacterController> Tapped = delegate
		{
		};

		public event Action<ListOriginalCharacterController> LongTapped = delegate
		{
		};

		public event Action<ListOriginalCharacterController> BeginSwipe = delegate
		{
		};

		public event Action<ListOriginalCharacterController, Vector2> Dragging = delegate
		{
		};

		/// <summary>
		/// Nothing runs until the caller steps the enumerator once, and all work happens in that
		/// single step; Initialized can fire before the thumbnail appears, because that is finished
		/// in load callbacks.
		/// </summary>
		public IEnumerator GetInitializer(IResourceCache resourceCache, CharacterModel character)
		{
			this.resourceCache = resourceCache;
			this.character = character;
			UpdateBackgroundSprite();
			UpdateCharacterSprite();
			UpdateFrameSprite();
			InitializeAttributeMark();
			UpdateRarityStar();
			// Must follow UpdateRarityStar: building the list calls GetChild on the star grid and
			// would fail if the stars did not exist yet.
			UpdateGrayOutTarget();
			this.Initialized();
			yield break;
		}

		public void OnTap()
		{
			this.Tapped(this);
		}

		public void OnLongTap()
		{
			this.LongTapped(this);
		}

		public void OnBeginSwipe()
		{
			this.BeginSwipe(this);
		}

		public void OnDragging(Vector2 delta)
		{
			this.Dragging(this, delta);
		}

		public void OnPress(bool isDown)
		{
			this.Press(this, isDown);
		}

		public void SetGrayOut(bool isGrayOut)
		{
			if (isGrayOut)
			{
				foreach (GrayOutTarget grayTarget in grayOutTargets)
				{
					// Unity's overloaded == treats destroyed objects as null, so targets destroyed
					// since the list was built are skipped.
					if (!(grayTarget.Target == null))
					{
						UIWidget widget = grayTarget.Target.gameObject.GetComponent<UIWidget>();
						Color color;
						switch (grayTarget.Mode)
						{
						// Subtracts 115/255 from each channel and leaves alpha alone, e.g. white
						// 1.0 becomes about 0.549, the same as the Override gray 140/255; this
						// path needs a UIWidget on the target.
						case GrayOutTarget.GrayOutMode.Blend:
						{
							Color blendColor = widget.color;
							blendColor.r -= 0.4509804f;
							blendColor.g -= 0.4509804f;
							blendColor.b -= 0.4509804f;
							color = blendColor;
							break;
						}
						case GrayOutTarget.GrayOutMode.Override:
							color = new Color32(140, 140, 140, byte.MaxValue);
							break;
						default:
							throw new Exception("Invalid mode!");
						}
						TweenColor.Begin(grayTarget.Target, 0.05f, color);
					}
				}
			}
			else
			{
				// Restores each target to its DefaultColorFunc result evaluated now, so a star
				// returns to the color matching the current rarity.
				foreach (GrayOutTarget grayOutTarget in grayOutTargets)
				{
					if (!(grayOutTarget.Target == null))
					{
						TweenColor.Begin(grayOutTarget.Target, 0.05f, grayOutTarget.DefaultColorFunc());
					}
				}
			}
		}

		public void SetEnlarged(bool isEnlarged)
		{
			if (isEnlarged)
			{
				// Scales the whole cell to 110% in x and y over 0.05 s; z stays 1.
				TweenScale.Begin(base.gameObject, 0.05f, new Vector3(1.1f, 1.1f, 1f));
			}
			else
			{
				TweenScale.Begin(base.gameObject, 0.05f, new Vector3(1f, 1f, 1f));
			}
		}

		public void Bounce()
		{
			TweenScale tweenScale = TweenScale.Begin(base.gameObject, 0.1f, new Vector3(1.05f, 1.05f, 1f));
			// The curve goes 0, 1, 0, so the cell swells toward 1.05 at mid-tween and ends at the
			// scale it started from.
			tweenScale.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		}

		/// <summary>
		/// The curve peaks at 0.25 and 0.75, so every target flashes twice toward translucent gray
		/// within 0.4 s and ends at its starting color. The callback is attached only to the first
		/// live target's tween, and the called flag stops it from running twice. If no target is
		/// live, it never runs.
		/// </summary>
		public void Blink(Action callback = null)
		{
			bool finishedCallbackSet = false;
			bool called = false;
			EventDelegate.Callback onFinished = delegate
			{
				if (callback != null && !called)
				{
					callback();
					called = true;
				}
			};
			foreach (GrayOutTarget grayOutTarget in grayOutTargets)
			{
				if (!(grayOutTarget.Target == null))
				{
					TweenColor tweenColor = TweenColor.Begin(grayOutTarget.Target, 0.4f, new Color32(140, 140, 140, 200));
					tweenColor.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.5f, 0f), new Keyframe(0.75f, 1f), new Keyframe(1f, 0f));
					if (!finishedCallbackSet)
					{
						tweenColor.SetOnFinished(onFinished);
						finishedCallbackSet = true;
					}
				}
			}
		}

		/// <summary>
		/// Sets atlas and sprite directly; unlike the private overload, changeDynamicFrameSprite is
		/// not consulted, and nothing happens when no frame sprite is assigned.
		/// </summary>
		public void UpdateFrameSprite(UIAtlas atlas, string spriteName)
		{
			if (!(frameSprite == null))
			{
				frameSprite.atlas = atlas;
				frameSprite.spriteName = spriteName;
			}
		}

		private void InitializeAttributeMark()
		{
			if (Character == null)
			{
				// A cell with no character shows no attribute mark.
				attributeMarkSprite.spriteName = string.Empty;
			}
			else
			{
				attributeMarkSprite.spriteName = GetAttributeMarkSpriteName(Character.AttributeID);
			}
		}

		private void UpdateBackgroundSprite()
		{
			if (changeDynamicBackgroundSprite)
			{
				if (Character == null)
				{
					backgroundSprite.spriteName = GetBackgroundSpriteName(null);
				}
				else
				{
					backgroundSprite.spriteName = GetBackgroundSpriteName(Character.AttributeID);
				}
			}
		}

		private void UpdateCharacterSprite()
		{
			// Destroys the texture's current material, because a new masked material is created
			// for each loaded character.
			Material material = characterTexture.material;
			if (material != null)
			{
				UnityEngine.Object.Destroy(material);
			}
			if (Character == null)
			{
				characterTexture.mainTexture = null;
				return;
			}
			Texture2D baseTex = null;
			Texture2D maskTex = null;
			// Captured at request time so that loads finishing after the model has changed to
			// another character are ignored.
			uint characterID = Character.CharacterID;
			Action<Texture2D, int> textureLoaded = delegate(Texture2D texture, int type)
			{
				switch (type)
				{
				case 0:
					baseTex = texture;
					break;
				case 1:
					maskTex = texture;
					break;
				default:
					throw new Exception(string.Format("Invalid type parameter! type: {0}", type));
				}
				// Whichever of the two loads arrives second builds the material; until both
				// textures are present nothing is assigned.
				if (baseTex != null && maskTex != null && Character != null && Character.CharacterID == characterID)
				{
					Material maskedMaterial = new Material(transparentColoredWithMaskShader);
					characterTexture.mainTexture = baseTex;
					maskedMaterial.SetTexture("_BaseTex", baseTex);
					maskedMaterial.SetTexture("_MaskTex", maskTex);
					characterTexture.material = maskedMaterial;
				}
			};
			this.resourceCache.GetResourceAsync<Texture2D>(Path.Character.Thumbnail(Character.CharacterID), delegate(Texture2D texture)
			{
				textureLoaded(texture, 0);
			});
			this.resourceCache.GetResourceAsync<Texture2D>(Path.Character.ThumbnailMask(Character.CharacterID), delegate(Texture2D texture)
			{
				textureLoaded(texture, 1);
			});
		}

		private void UpdateFrameSprite()
		{
			if (!(frameSprite == null) && changeDynamicFrameSprite)
			{
				if (Character == null)
				{
					frameSprite.spriteName = GetFrameSpriteName(null);
				}
				else
				{
					frameSprite.spriteName = GetFrameSpriteName(Character.AttributeID);
				}
			}
		}

		private void UpdateRarityStar()
		{
			// Stars are built only once, MaxRarity of them, spaced RarityStarInterval apart from x
			// = 0 and drawn one depth above the thumbnail; later calls reuse them.
			if (rarityStarGrid.transform.childCount == 0)
			{
				int x = 0;
				int depth = characterTexture.depth + 1;
				for (byte i = 0; i < Rarity.MaxRarity; i = (byte)(i + 1))
				{
					GameObject star = NGUITools.AddChild(rarityStarGrid, rarityStarPrefab);
					UIWidget starWidget = star.GetComponent<UIWidget>();
					starWidget.depth = depth;
					star.transform.localPosition = new Vector3(x, 0f, 0f);
					x += Rarity.RarityStarInterval;
				}
			}
			// Tints instantly (duration 0); e.g. with Rarity 3 stars 0 to 2 turn opaque white and
			// the rest turn fully transparent.
			for (byte i = 0; i < Rarity.MaxRarity; i = (byte)(i + 1))
			{
				Transform child = rarityStarGrid.transform.GetChild(i);
				TweenColor.Begin(child.gameObject, 0f, GetRarityStarColorOf(i));
			}
		}

		private Color GetRarityStarColorOf(int index)
		{
			// With no character every star is transparent.
			return (Color)((Character == null) ? new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 0) : ((index < Character.Rarity) ? new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue) : new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 0)));
		}

		private void UpdateMainColor()
		{
			SetCharacterTextureColor(GetMainColor());
			SetBackgroundTextureColor(GetMainColor());
		}

		private Color GetMainColor()
		{
			return GetDefaultColor();
		}

		private Color GetDefaultColor()
		{
			// Opaque white, which leaves a widget's own colors unchanged.
			return new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
		}

		private void SetCharacterTextureColor(Color color)
		{
			TweenColor.Begin(characterTexture.gameObject, 0f, color);
		}

		private void SetBackgroundTextureColor(Color color)
		{
			TweenColor.Begin(backgroundSprite.gameObject, 0f, color);
		}

		private string GetBackgroundSpriteName(uint? attributeID)
		{
			if (!attributeID.HasValue)
			{
				return "CharacterBackgroundS";
			}
			return "CharacterBackgroundS";
		}

		private string GetFrameSpriteName(uint? attributeID)
		{
			if (!attributeID.HasValue)
			{
				// The simple frame is used when no character is shown.
				return "CharacterFrameSimpleS";
			}
			return "CharacterFrameS";
		}

		private string GetAttributeMarkSpriteName(uint attributeID)
		{
			// Only IDs 2 through 7 have their own mark; any other value, e.g. 9 or 0, falls back
			// to "AttributeMark2".
			if (2 <= attributeID && attributeID <= 7)
			{
				return string.Format("AttributeMark{0}", attributeID);
			}
			return string.Format("AttributeMark{0}", 2);
		}

		private string GetClanMarkSpriteName(uint belongingTo)
		{
			return string.Format("{0}", belongingTo);
		}

		private void UpdateGrayOutTarget()
		{
			// Cleared first so that repeated initialization does not stack duplicate targets.
			grayOutTargets.Clear();
			grayOutTargets.Add(new GrayOutTarget
			{
				DefaultColorFunc = GetMainColor,
				Target = characterTexture.gameObject,
				Mode = GrayOutTarget.GrayOutMode.Override
			});
			grayOutTargets.Add(new GrayOutTarget
			{
				DefaultColorFunc = GetMainColor,
				Target = backgroundSprite.gameObject,
				Mode = GrayOutTarget.GrayOutMode.Override
			});
			grayOutTargets.Add(new GrayOutTarget
			{
				DefaultColorFunc = GetDefaultColor,
				Target = attributeMarkSprite.gameObject,
				Mode = GrayOutTarget.GrayOutMode.Override
			});
			// Only lit stars (index below Rarity) are added, so graying out or blinking never
			// tints the transparent stars into view.
			for (byte starIndex = 0; starIndex < Rarity.MaxRarity; starIndex = (byte)(starIndex + 1))
			{
				if (!(Character == null) && starIndex < Character.Rarity)
				{
					// Copies the loop index so that each star's closure keeps its own value
					// instead of sharing the loop variable.
					byte i = starIndex;
					Transform child = rarityStarGrid.transform.GetChild(i);
					grayOutTargets.Add(new GrayOutTarget
					{
						DefaultColorFunc = delegate
						{
							return GetRarityStarColorOf(i);
						},
						Target = child.gameObject,
						Mode = GrayOutTarget.GrayOutMode.Override
					});
				}
			}
		}
	}
}
