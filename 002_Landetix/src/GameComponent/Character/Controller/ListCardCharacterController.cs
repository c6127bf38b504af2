using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using SwitchingSprite = Landetix.GameComponent.Common.UI.SwitchingSprite;

namespace Landetix.GameComponent.Character.Controller
{
	/// <summary>
	/// A character card of the scrollable lists: the owned characters and the dictionary. It shows
	/// the thumbnail (a dictionary character not yet met stays covered), a detail label switching
	/// between the level and the chosen property, and the owned character's badges, which take
	/// turns on the switching sprite. Input on the card is raised with the card as the sender.
	/// </summary>
	public class ListCardCharacterController : GameBehaviour
	{
		[SerializeField]
		private UITexture characterTexture;

		[SerializeField]
		private GameObject hiddenCover;

		[SerializeField]
		private UISwitchingLabel switchingDetailLabel;

		[SerializeField]
		private UISwitchingSprite switchingBadgeSprite;

		private IResourceCache resourceCache;

		private UserCharacterModel userCharacter;

		private uint characterID;

		private bool isOrganized;

		private bool isFavorite;

		private Func<SwitchingTimingInfo> detailLabelTimer;

		private Func<SwitchingTimingInfo> badgeSpriteTimer;

		private UserCharacterModel.Properties detailLabelTarget = UserCharacterModel.Properties.CharacterLevel;

		private IList<SwitchingText> detailTexts = new List<SwitchingText>();

		private IList<SwitchingSprite> badgeSprites = new List<SwitchingSprite>();

		public event Action<ListCardCharacterController, bool> Press = delegate {};

		public event Action<ListCardCharacterController> Tapped = delegate {};

		public event Action<ListCardCharacterController> LongTapped = delegate {};

		public event Action<ListCardCharacterController> BeginSwipe = delegate {};

		public event Action<ListCardCharacterController, Vector2> Dragging = delegate {};

		public UserCharacterModel.Properties DetailLabelTarget
		{
			get { return this.detailLabelTarget; }
			set
			{
				this.detailLabelTarget = value;
				this.UpdateDetailLabel();
			}
		}

		/// <summary> A card of an owned character. </summary>
		public IEnumerator GetInitializer(IResourceCache resourceCache, UserCharacterModel userCharacter, bool isVisible, bool isOrganized, bool isFavorite, Func<SwitchingTimingInfo> detailLabelTimer, Func<SwitchingTimingInfo> badgeSpriteTimer)
		{
			this.userCharacter = userCharacter;
			this.isOrganized = isOrganized;
			this.isFavorite = isFavorite;
			this.Setup(resourceCache, userCharacter.CharacterID, isVisible, detailLabelTimer, badgeSpriteTimer);
			yield break;
		}

		/// <summary> A card of the dictionary: the thumbnail only, covered until the character is met. </summary>
		public IEnumerator GetInitializer(IResourceCache resourceCache, CharacterModel character, CharacterDictionaryModel characterDictionary, bool isVisible, Func<SwitchingTimingInfo> detailLabelTimer, Func<SwitchingTimingInfo> badgeSpriteTimer)
		{
			this.userCharacter = null;
			this.isOrganized = false;
			this.isFavorite = false;
			this.Setup(resourceCache, characterDictionary.CharacterID, isVisible, detailLabelTimer, badgeSpriteTimer);
			yield break;
		}

		private void Setup(IResourceCache resourceCache, uint characterID, bool isVisible, Func<SwitchingTimingInfo> detailLabelTimer, Func<SwitchingTimingInfo> badgeSpriteTimer)
		{
			this.resourceCache = resourceCache;
			this.detailLabelTimer = detailLabelTimer;
			this.badgeSpriteTimer = badgeSpriteTimer;
			this.switchingDetailLabel.Texts = this.detailTexts;
			this.switchingBadgeSprite.Sprites = this.badgeSprites;
			this.hiddenCover.SetActive(!isVisible);
			this.characterTexture.mainTexture = null;
			this.characterID = characterID;
			if (isVisible)
			{
				// A card reused for another character before the load ends keeps the newer one.
				this.resourceCache.GetResourceAsync<Texture2D>(Landetix.Library.Resource.Path.Character.Thumbnail(characterID), texture =>
				{
					if (!this.hiddenCover.activeSelf && this.characterID == characterID)
					{
						this.characterTexture.mainTexture = texture;
					}
				});
			}
			this.UpdateBadges();
			this.UpdateDetailLabel();
		}

		/// <summary>
		/// The owned character's badges in the order deck, favourite, protected, new; with more
		/// than one they take turns.
		/// </summary>
		public void UpdateBadges()
		{
			this.badgeSprites.Clear();
			if (this.userCharacter != null)
			{
				this.AddBadge(this.isOrganized, "OrganizedBadge");
				this.AddBadge(this.isFavorite, "FavoriteBadge");
				this.AddBadge(this.userCharacter.IsProtected, "ProtectedBadge");
				this.AddBadge(this.userCharacter.IsNew, "NewBadge");
			}
			this.switchingBadgeSprite.gameObject.SetActive(this.badgeSprites.Count > 0);
			this.switchingBadgeSprite.ResetAnimation();
			this.SyncBadgeSpriteTiming();
		}

		private void AddBadge(bool shown, string spriteName)
		{
			if (shown)
			{
				this.badgeSprites.Add(new SwitchingSprite { Atlas = this.switchingBadgeSprite.Sprite.atlas, SpriteName = spriteName, LocalPosition = Vector3.zero });
			}
		}

		public void SyncBadgeSpriteTiming()
		{
			if (this.badgeSpriteTimer != null && this.gameObject.activeInHierarchy)
			{
				this.StartCoroutine(this.GetTimingSynchronizer(() => this.switchingBadgeSprite.SetTimingInfo(this.badgeSpriteTimer())));
			}
		}

		public void SyncDetailLabelTiming()
		{
			if (this.detailLabelTimer != null && this.gameObject.activeInHierarchy)
			{
				this.StartCoroutine(this.GetTimingSynchronizer(() => this.switchingDetailLabel.SetTimingInfo(this.detailLabelTimer())));
			}
		}

		/// <summary> The shared timing is applied at the end of the frame, once the lists are rebuilt. </summary>
		private IEnumerator GetTimingSynchronizer(Action apply)
		{
			yield return new WaitForEndOfFrame();
			apply();
		}

		/// <summary> The level, then the chosen property; rarity and the level itself show the level alone. </summary>
		private void UpdateDetailLabel()
		{
			this.detailTexts.Clear();
			if (this.userCharacter != null)
			{
				this.detailTexts.Add(new SwitchingText { Text = string.Format("Lv.{0}", this.userCharacter.CharacterLevel), Color = Color.white });
				string property = this.GetPropertyText(this.detailLabelTarget);
				if (property != null)
				{
					this.detailTexts.Add(new SwitchingText { Text = property, Color = Color.white });
				}
			}
			this.switchingDetailLabel.ResetAnimation();
			this.switchingDetailLabel.UpdateContent();
			this.SyncDetailLabelTiming();
		}

		private string GetPropertyText(UserCharacterModel.Properties property)
		{
			switch (property)
			{
			case UserCharacterModel.Properties.Life:
				return this.userCharacter.Life.ToString();
			case UserCharacterModel.Properties.Defence:
				return this.userCharacter.Defense.ToString();
			case UserCharacterModel.Properties.Cost:
				return this.userCharacter.Cost.ToString();
			case UserCharacterModel.Properties.Attack:
				return this.userCharacter.Attack.ToString();
			case UserCharacterModel.Properties.Wisdom:
				return this.userCharacter.Wisdom.ToString();
			case UserCharacterModel.Properties.Luck:
				return this.userCharacter.Luck.ToString();
			case UserCharacterModel.Properties.BelongingTo:
				return this.userCharacter.ClanName;
			case UserCharacterModel.Properties.Kana:
				return this.userCharacter.Kana;
			default:
				return null;
			}
		}

		public void OnPress(bool isDown)
		{
			this.Press(this, isDown);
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
	}
}
