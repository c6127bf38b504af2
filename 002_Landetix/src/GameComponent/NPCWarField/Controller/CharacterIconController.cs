/*
 * Builds and refreshes a character icon made of a thumbnail, a mark sprite that alternates between
 * an attribute mark and a clan mark, and a row of rarity stars. Initialize looks up child widgets
 * and atlases once and then fills every part from the view model, so it can be called again with
 * another character, or with null, to reuse the same objects. Dim and Undim tween a widget list
 * that is collected at the end of Initialize. SuspendAnimation and ResumeAnimation stop and
 * restart the mark sprite, and resuming can realign its timing with another icon's mark sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// キャラクターアイコンコントローラのクラスです。
	/// </summary>
	public class CharacterIconController : GameBehaviour
	{
		/// <summary>
		/// キャラクターアイコンの表示情報を提供するインターフェイスです。
		/// </summary>
		public interface ICharacterIconViewModel
		{
			/// <summary>
			/// キャラクターのIDを取得します。
			/// </summary>
			uint CharacterID { get; }
			/// <summary>
			/// キャラクターの属性IDを取得します。
			/// </summary>
			uint AttributeID { get; }
			/// <summary>
			/// キャラクターの所属陣営を取得します。
			/// </summary>
			uint BelongingTo { get; }
			/// <summary>
			/// キャラクターのレアリティを取得します。
			/// </summary>
			uint Rarity { get; }
		}
		
		/// <summary>
		/// Atlas for attribute marks, assigned in the inspector; unlike the other references, the
		/// shown code never looks it up.
		/// </summary>
		[SerializeField]
		private UIAtlas attributeMarkAtlas;
		private GameObject rarityStarPrefab;
		private UISprite backgroundSprite;
		private UI2DSprite characterSprite;
		private GameObject rarityStarGrid;
		/// <summary>
		/// Widgets that Dim and Undim tween. The list is rebuilt on each Initialize because the set
		/// of visible stars depends on the rarity.
		/// </summary>
		private List<UIWidget> colorChangeTargetWidgets;
		private IResourceCache resourceCache;
		/// <summary>
		/// Two-entry list shared with SwitchingMarkSprite.Sprites: index 0 is the attribute mark
		/// and index 1 is the clan mark. Changing a SpriteName here changes what the switching
		/// sprite shows.
		/// </summary>
		private IList<SwitchingSprite> switchingMark;
		private UIAtlas clanMarkAtlas;
		/// <summary>
		/// Mark sprite of another icon whose switch timing this icon copies when its animation
		/// resumes; null when the icon runs on its own.
		/// </summary>
		private UISwitchingSprite syncSourceSwitchingMarkSprite;
		private ICharacterIconViewModel character;

		/// <summary>
		/// 同期しているマークスプライトを取得します。
		/// </summary>
		public UISwitchingSprite SwitchingMarkSprite
		{
			get;
			private set;
		}

		/// <summary>
		/// コントローラを初期化します。
		/// </summary>
		/// <param name="character">キャラクター</param>
		/// <param name="syncSourceSwitchingMark">
		/// 別のアイコンコントローラと同期する場合はその同期元となるスプライト。
		/// それ以外は null を指定してください。
		/// </param>
		/// <param name="resourceCache">利用するリソースキャッシュ</param>
		public void Initialize(ICharacterIconViewModel character, UISwitchingSprite syncSourceSwitchingMark, IResourceCache resourceCache)
		{
			// The cache is stored first because the clan atlas lookup and the thumbnail helper
			// both use it.
			this.resourceCache = resourceCache;
			
			this.character = character;
			this.syncSourceSwitchingMarkSprite = syncSourceSwitchingMark;
			
			// Each lookup below runs only while its field is still null, so repeated Initialize
			// calls reuse the same children and assets.
			if (this.rarityStarPrefab == null)
			{
				this.rarityStarPrefab = Resources.Load<GameObject>("Prefabs/WarField/RarityStar");
			}
			
			if (this.backgroundSprite == null)
			{
				this.backgroundSprite = transform.FindChild("BackgroundSprite").GetComponent<UISprite>();
			}
			
			if (this.characterSprite == null)
			{
				this.characterSprite = transform.FindChild("CharacterSprite").GetComponent<UI2DSprite>();
			}
			
			if (this.SwitchingMarkSprite == null)
			{
				this.SwitchingMarkSprite = transform.FindChild("SwitchingMarkSprite").GetComponent<UISwitchingSprite>();
			}

			if (this.rarityStarGrid == null)
			{
				this.rarityStarGrid = transform.FindChild("RarityStarGrid").gameObject;
			}

			if (this.clanMarkAtlas == null)
			{
				var resource = this.resourceCache.GetResource<GameObject>(Path.Character.ClanMarkPrefab());
				this.clanMarkAtlas = resource.GetComponent<UIAtlas>();
			}

			// Order matters here: the clan atlas must be loaded before InitializeSwitchingMark
			// captures it, the character sprite must be found before SetRarityStar reads its
			// depth, and the stars must exist before the widget list is collected.
			SetCharacterSprite();
			InitializeSwitchingMark();
			SetRarityStar();
			this.colorChangeTargetWidgets = this.GetColorChangeTargetWidgets();
		}

		/// <summary>
		/// アイコンをディム（無効表示）化します。
		/// </summary>
		public void Dim()
		{
			// Each widget is tweened over 0.05 seconds to a fixed opaque colour. Hidden rarity
			// stars are not in the list, so dimming cannot make them visible.
			foreach (var widget in this.colorChangeTargetWidgets)
			{
				var dimColor = new Color32(0x8C, 0x8C, 0x8C, 0xFF);
				TweenColor.Begin(widget.gameObject, 0.05f, dimColor);
			}
		}

		/// <summary>
		/// アイコンのディム（無効表示）化を解除します。
		/// </summary>
		public void Undim()
		{
			foreach (var widget in this.colorChangeTargetWidgets)
			{
				// Tweening to white returns the widgets to their unmodulated colour. Stars above
				// the rarity stay transparent because they are not in the list.
				TweenColor.Begin(widget.gameObject, 0.05f, Color.white);
			}
		}

		/// <summary>
		/// キャラクターアイコンのアニメーションを一時的に停止します。
		/// </summary>
		public void SuspendAnimation()
		{
			this.SwitchingMarkSprite.Stopped = true;
		}

		/// <summary>
		/// キャラクターアイコンのアニメーションを再開します。
		/// </summary>
		public void ResumeAnimation()
		{
			this.SwitchingMarkSprite.Stopped = false;
			// Timing is realigned after restarting so that an icon that was stopped does not drift
			// from its sync source.
			this.SyncMarkSpriteTiming();
		}

		/// <summary>
		/// SwitchingMarkSprite と syncSourceSwitchingMarkSprite を同期します。
		/// </summary>
		private void SyncMarkSpriteTiming()
		{
			// Syncing is skipped when there is no source, or when the source is this icon's own
			// sprite, which would only copy the timing onto itself.
			if (this.syncSourceSwitchingMarkSprite != null && this.syncSourceSwitchingMarkSprite != SwitchingMarkSprite)
			{
				this.StartCoroutine(GetMarkSpriteSynchronizer());
			}
		}
		
		private IEnumerator GetMarkSpriteSynchronizer()
		{
			// Waiting until the end of the frame lets both sprites finish this frame's updates
			// before the source's timing is copied.
			yield return new WaitForEndOfFrame();
			
			this.SwitchingMarkSprite.SetTimingInfo(this.syncSourceSwitchingMarkSprite.GetTimingInfo());
		}
		
		private void LoadClanMarkAtlas()
		{
			if (this.clanMarkAtlas == null)
			{
				var resource = this.resourceCache.GetResource<GameObject>(Path.Character.ClanMarkPrefab());
				this.clanMarkAtlas = resource.GetComponent<UIAtlas>();
			}
		}
		
		private void InitializeSwitchingMark()
		{
			// The list is built and handed to the switching sprite only once; later calls only
			// rename its two entries.
			if (this.switchingMark == null)
			{
				this.switchingMark = new List<SwitchingSprite>();
				this.switchingMark.Add(new SwitchingSprite()
				{
					Atlas = this.attributeMarkAtlas,
					SpriteName = string.Empty,
				});
				this.switchingMark.Add(new SwitchingSprite() {
					Atlas = this.clanMarkAtlas,
					SpriteName = string.Empty,
				});
				this.SwitchingMarkSprite.Sprites = this.switchingMark;
			}
			
			// With no character, both marks get empty names, which clears the icon so it can be
			// reused.
			if (this.character == null)
			{
				this.switchingMark[0].SpriteName = string.Empty;
				this.switchingMark[1].SpriteName = string.Empty;
			}
			else
			{
				this.switchingMark[0].SpriteName = GetAttributeMarkSpriteName(this.character.AttributeID);
				this.switchingMark[1].SpriteName = GetClanMarkSpriteName(this.character.BelongingTo);
			}
		}

		private void SetCharacterSprite()
		{
			if (this.character != null)
			{
				var helper = new CharacterSpriteHelper(this.resourceCache);
				helper.LoadThumbnail(this.characterSprite, this.character.CharacterID);
			}
			else
			{
				this.characterSprite.mainTexture = null;
			}
		}
		
		private void SetRarityStar()
		{
			// Stars are created only when the grid is empty. After that, the grid must hold at
			// least MaxRarity children, because the loop below reads them by index.
			if (this.rarityStarGrid.transform.childCount == 0)
			{
				var x = 0;
				// One above the character sprite, so the stars draw over the thumbnail.
				var depth = this.characterSprite.depth + 1;
				for (byte i = 0; i < Character.Rarity.MaxRarity; i++)
				{
					var rarityStarGameObject = NGUITools.AddChild(this.rarityStarGrid, this.rarityStarPrefab);
					var widget = rarityStarGameObject.GetComponent<UIWidget>();
					widget.depth = depth;
					rarityStarGameObject.transform.localPosition = new Vector3(x, 0, 0);
					// Stars are laid out from left to right: with an interval of 20 they sit at x
					// = 0, 20, 40 and so on.
					x += Character.Rarity.RarityStarInterval;
				}
			}
			
			for (byte i = 0; i < Character.Rarity.MaxRarity; i++)
			{
				var rarityStar = this.rarityStarGrid.transform.GetChild(i);
				// A duration of 0 applies the colour at once. Stars at or above the rarity get
				// alpha 0, so they stay in place but are invisible.
				TweenColor.Begin(rarityStar.gameObject, 0, GetRarityStarColorOf(i));
			}
		}
		
		private Color GetRarityStarColorOf(int index)
		{
			if (this.character == null)
			{
				return new Color32(0xFF, 0xFF, 0xFF, 0x00);
			}
			
			// For Rarity 3, indices 0, 1 and 2 are opaque and every later index is transparent.
			return index < this.character.Rarity
				? new Color32(0xFF, 0xFF, 0xFF, 0xFF)
				: new Color32(0xFF, 0xFF, 0xFF, 0x00);
		}

		private string GetAttributeMarkSpriteName(uint attributeID)
		{
			// For AttributeID 3 this yields "AttributeMark3".
			return string.Format("AttributeMark{0}", (object)attributeID);
		}

		private string GetClanMarkSpriteName(uint belongingTo)
		{
			// Clan sprites are named by the bare number, so BelongingTo 12 yields "12".
			return string.Format("{0}", belongingTo);
		}

		private List<UIWidget> GetColorChangeTargetWidgets()
		{
			var widgets = new List<UIWidget>()
			{
				this.characterSprite.GetComponent<UIWidget>(),
				this.backgroundSprite.GetComponent<UIWidget>(),
				this.SwitchingMarkSprite.GetComponent<UIWidget>(),
			};
			
			for (byte i = 0; i < Character.Rarity.MaxRarity; i++)
			{
				// Only visible stars are added. With a null character no star is added, so Dim
				// touches only the three base widgets.
				if (this.character != null && i < this.character.Rarity)
				{
					var index = i;
					var rarityStar = this.rarityStarGrid.transform.GetChild(index);
					widgets.Add(rarityStar.GetComponent<UIWidget>());
				}
			}
			
			return widgets;
		}
	}
}
