/*
 * Adapts one UserCharacterModel into a cell of a scrollable character grid. The property overrides
 * forward values from the model to the grid base class, for example for sorting. Initialize
 * attaches a ListCardCharacterController found on the given GameObject, and BeforeDetach releases
 * it. While attached, card input events are re-raised with this content as the sender. The chosen
 * detail-label property is stored here, so it survives detaching and is reapplied on the next
 * Initialize. The timing functions passed to the constructor are handed to the controller to drive
 * detail-label and badge switching.
 */
namespace Landetix.GameComponent.CharacterOwnList
{
	using MateAnimatorExt;
	using TeldaRel;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using Landetix.Library;
	using Landetix.Library.Resource;
	using Landetix.GameComponent.Character;
	using Landetix.GameComponent.Character.Controller;
	using Landetix.GameComponent.Common;
	using Landetix.GameComponent.Hud;
	using Landetix.GameComponent.Tutorial;
	using Landetix.Model;
	using Landetix.Model.Character;
	using Landetix.Model.Deck;
	using Landetix.Model.Tutorial;
	using Landetix.GameComponent.Common.UI;

	public class CharacterOwnListGridContent : Landetix.GameComponent.Character.CharacterScrollableGridContent<Landetix.Model.Character.UserCharacterModel>
	{
		private IResourceCache resourceCache;
		private ListCardCharacterController listUserCharacterController;
		private Func<SwitchingTimingInfo> detailLabelTimer;
		private Func<SwitchingTimingInfo> badgeSpriteTimer;
		private bool isOrganized;
		private bool isFavorite;
		/// <summary>
		/// Defaults to CharacterLevel. It is kept while no controller is attached and pushed to the
		/// controller on every Initialize.
		/// </summary>
		private Model.Character.UserCharacterModel.Properties detailLabelTarget = Model.Character.UserCharacterModel.Properties.CharacterLevel;
		/// <summary>
		/// Empty default handlers let the Content* methods invoke these without null checks.
		/// </summary>
		public event Action<CharacterOwnListGridContent, bool> Press = (content, isPressed) => {};
		public event Action<CharacterOwnListGridContent> Tapped = (content) => {};
		public event Action<CharacterOwnListGridContent> LongTapped = (content) => {};
		public event Action<CharacterOwnListGridContent> BeginSwipe = (content) => {};
		public event Action<CharacterOwnListGridContent, Vector2> Dragging = (content, delta) => {};
		public CharacterOwnListGridContent(IResourceCache resourceCache, UserCharacterModel userCharacter, Func<SwitchingTimingInfo> detailLabelTimer, Func<SwitchingTimingInfo> badgeSpriteTimer, bool isOrganized, bool isFavorite)
		{
			this.resourceCache = resourceCache;
			this.Character = userCharacter;
			this.detailLabelTimer = detailLabelTimer;
			this.badgeSpriteTimer = badgeSpriteTimer;
			this.isOrganized = isOrganized;
			this.isFavorite = isFavorite;
		}

		/// <summary>
		/// Reports no original content, which matches OriginalContent returning null.
		/// </summary>
		public override bool HasOriginalContent {
			get {
				return false;
			}
		}

		public override GameObject OriginalContent {
			get {
				// 使わない
				return null;
			}
		}

		public override uint CharacterID {
			get {
				return this.Character.CharacterID;
			}
		}

		/// <summary>
		/// Always null; the setter discards any value it is given.
		/// </summary>
		public override byte? UnitID {
			get {
				return null;
			}
			set {
			}
		}

		/// <summary>
		/// The grid's date is the character's creation time.
		/// </summary>
		public override long Date {
			get {
				return this.Character.CreatedAt;
			}
		}

		public override uint Rarity {
			get {
				return this.Character.Rarity;
			}
		}

		public override uint Life {
			get {
				return this.Character.Life;
			}
		}

		public override uint Defense {
			get {
				return this.Character.Defense;
			}
		}

		public override uint Cost {
			get {
				return this.Character.Cost;
			}
		}

		public override string ClanName {
			get {
				return this.Character.ClanName;
			}
		}

		public override uint CharacterLevel {
			get {
				return this.Character.CharacterLevel;
			}
		}

		public override uint AttributeID {
			get {
				return this.Character.AttributeID;
			}
		}

		public override uint Attack {
			get {
				return this.Character.Attack;
			}
		}

		public override uint Wisdom {
			get {
				return this.Character.Wisdom;
			}
		}

		public override string Kana {
			get {
				return this.Character.Kana;
			}
		}

		public override uint Luck {
			get {
				return this.Character.Luck;
			}
		}

		/// <summary>
		/// Maps to the character's current type ID.
		/// </summary>
		public override uint CharacterTypeID {
			get {
				return this.Character.CurrentCharacterTypeID;
			}
		}

		public override bool IsProtected {
			get {
				return this.Character.IsProtected;
			}
		}

		public override uint EnhancementMaturity {
			get {
				return this.Character.EnhancementMaturity;
			}
		}

		/// <summary>
		/// Handlers are attached before the controller is initialized, and its initializer is
		/// drained synchronously. The stored detail-label target is applied afterwards so the card
		/// shows the last chosen property.
		/// </summary>
		public override void Initialize(GameObject gameObject)
		{
			this.listUserCharacterController = gameObject.GetComponent<ListCardCharacterController> ();
			this.listUserCharacterController.Press += this.ContentPress;
			this.listUserCharacterController.Tapped += this.ContentTapped;
			this.listUserCharacterController.LongTapped += this.ContentLongTapped;
			this.listUserCharacterController.BeginSwipe += this.ContentBeginSwipe;
			this.listUserCharacterController.Dragging += this.ContentDragging;
			
			// コントローラーを初期化
			IEnumerator cardInitializer = this.listUserCharacterController.GetInitializer (resourceCache, this.Character, true, isOrganized, isFavorite, this.detailLabelTimer, this.badgeSpriteTimer);
			while (cardInitializer.MoveNext()) {}
			
			this.SetDetailLabelTarget(this.detailLabelTarget);
		}

		/// <summary>
		/// Removes exactly the five handlers added in Initialize. Nulling the controller makes
		/// UpdateBadge and the Sync methods do nothing until the next Initialize.
		/// </summary>
		public override void BeforeDetach(GameObject gameObject)
		{
			// Event
			this.listUserCharacterController.Press -= this.ContentPress;
			this.listUserCharacterController.Tapped -= this.ContentTapped;
			this.listUserCharacterController.LongTapped -= this.ContentLongTapped;
			this.listUserCharacterController.BeginSwipe -= this.ContentBeginSwipe;
			this.listUserCharacterController.Dragging -= this.ContentDragging;
			this.listUserCharacterController = null;
		}
		public void UpdateBadge()
		{
			if (this.listUserCharacterController != null) {
				this.listUserCharacterController.UpdateBadges ();
				this.SyncBadgeSpriteTiming ();
			}
		}
		public void SyncBadgeSpriteTiming()
		{
			if (this.listUserCharacterController != null) {
				this.listUserCharacterController.SyncBadgeSpriteTiming ();
			}
		}
		/// <summary>
		/// The controller argument is ignored; listeners receive this content instead, so they can
		/// reach its Character.
		/// </summary>
		public void ContentPress(ListCardCharacterController ListCardCharacterController, bool isPressed)
		{
			this.Press.Invoke (this, isPressed);
		}
		public void ContentTapped(ListCardCharacterController ListCardCharacterController)
		{
			this.Tapped.Invoke (this);
		}
		public void ContentLongTapped(ListCardCharacterController ListCardCharacterController)
		{
			this.LongTapped.Invoke (this);
		}
		public void ContentBeginSwipe(ListCardCharacterController ListCardCharacterController)
		{
			this.BeginSwipe.Invoke (this);
		}
		public void ContentDragging(ListCardCharacterController ListCardCharacterController, Vector2 delta)
		{
			this.Dragging.Invoke (this, delta);
		}
		/// <summary>
		/// Stores the value even while detached, and syncs timing right away only when a controller
		/// is attached.
		/// </summary>
		public void SetDetailLabelTarget(UserCharacterModel.Properties property)
		{
			this.detailLabelTarget = property;
			if (this.listUserCharacterController != null) {
				this.listUserCharacterController.DetailLabelTarget = property;
				this.SyncDetailLabelTiming ();
			}
		}
		public void SyncDetailLabelTiming()
		{
			if (this.listUserCharacterController != null) {
				this.listUserCharacterController.SyncDetailLabelTiming ();
			}
		}
	}
}
