/*
 * Holds the data for one character card in the dictionary grid and binds it to a
 * ListCardCharacterController on a GameObject. Initialize fetches the controller, subscribes to
 * its input events, runs its initializer to completion and applies the stored label target.
 * BeforeDetach removes those subscriptions and clears the controller. Until Initialize runs again,
 * the badge and label methods do nothing.
 */
using UnityEngine;
using System;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Character.Controller;
using Landetix.Library.Resource;
using Landetix.Model.Character;

namespace Landetix.GameComponent.CharacterDictionary
{
	/// <summary>
	/// キャラクター図鑑のリストグリッドで使うデータオブジェクト
	/// </summary>
	public class DictionaryCharacterListGridContent : IScrollableGridContent
	{
		private IResourceCache resourceCache;
		private ListCardCharacterController listCharacterController;
		/// <summary>
		/// Passed unchanged to the controller's initializer.
		/// </summary>
		private System.Func<SwitchingTimingInfo> detailLabelTimer;
		private System.Func<SwitchingTimingInfo> badgeSpriteTimer;
		private bool isVisible;
		/// <summary>
		/// The label target is kept here while no card is attached, so Initialize can apply it
		/// later. It starts as Kana.
		/// </summary>
		private CharacterModel.Properties detailLabelTarget = CharacterModel.Properties.Kana;

		/// <summary>
		/// Each event starts with an empty delegate, so it can be raised without a null check.
		/// </summary>
		public event Action<DictionaryCharacterListGridContent, bool> Press = delegate{};
		public event Action<DictionaryCharacterListGridContent> Tapped = delegate {};
		public event Action<DictionaryCharacterListGridContent> LongTapped = delegate {};
		public event Action<DictionaryCharacterListGridContent> BeginSwipe = delegate {};
		public event Action<DictionaryCharacterListGridContent, Vector2> Dragging = delegate {};

	    /// <summary>
	    /// コンストラクタ
		/// </summary>
		public DictionaryCharacterListGridContent(
			IResourceCache resourceCache
			, CharacterModel character
			, CharacterDictionaryModel characterDictionary
			, bool isVisible
			, System.Func<SwitchingTimingInfo> detailLabelTimer
			, System.Func<SwitchingTimingInfo> badgeSpriteTimer
		) {
	    	this.resourceCache = resourceCache;
            this.IsVisible = isVisible;
			this.Character = character;
			this.CharacterDictionary = characterDictionary;
			this.detailLabelTimer = detailLabelTimer;
			this.badgeSpriteTimer = badgeSpriteTimer;
	    }
	   
        /// <summary>
	    /// WrapGrid用のコンテンツオブジェクト
	    /// </summary>
	    public CharacterDictionaryModel CharacterDictionary { get; private set; }
	    
	    /// <summary>
	    /// WrapGrid用のコンテンツオブジェクト
	    /// </summary>
	    public CharacterModel Character { get; private set; }

		/// <summary>
		/// 表示・非表示切り替え
		/// </summary>
		public bool IsVisible {
			get { return isVisible; }
			set { isVisible = value; }
		}
	    
	    /// <summary>
	    /// コンテンツ初期化済みか
	    /// </summary>
	    public bool HasOriginalContent {
	        // The content keeps no GameObject of its own, so this always reports false and
	        // OriginalContent always returns null.
	        get { return false; }
	    }

	    /// <summary>
	    /// WrapGrid用のコンテンツオブジェクト
	    /// </summary>
	    public GameObject OriginalContent {
	        get { return null; }
	    }

        /// <summary>
        /// コンテンツ初期化
        /// </summary>
	    public void Initialize(GameObject gameObject) {
			// Calling Initialize twice without BeforeDetach in between subscribes the handlers
			// twice on the same controller, and every event is then raised twice.
			this.listCharacterController = gameObject.GetComponent<ListCardCharacterController>();
			this.listCharacterController.Press += this.ContentPress;
			this.listCharacterController.Tapped += this.ContentTapped;
			this.listCharacterController.LongTapped += this.ContentLongTapped;
			this.listCharacterController.BeginSwipe += this.ContentBeginSwipe;
			this.listCharacterController.Dragging += this.ContentDragging;

			var iechnage = this.listCharacterController.GetInitializer(
				this.resourceCache
				, this.Character
				, this.CharacterDictionary
				, this.IsVisible
				, detailLabelTimer
				, badgeSpriteTimer
			);
			
			// Steps through the whole initializer enumerator in one call instead of running it as
			// a coroutine, so the card is fully set up before Initialize returns.
			while(iechnage.MoveNext()) {}
			
			// Re-applies the stored target, which also runs the label timing sync now that a
			// controller is present.
			this.SetDetailLabelTarget(this.detailLabelTarget);	}
			
		/// <summary>
		/// Unsubscribes so the old controller stops forwarding events here. It throws
		/// NullReferenceException if Initialize has not run first.
		/// </summary>
		public void BeforeDetach(GameObject gameObject) {
			this.listCharacterController.Press -= this.ContentPress;
			this.listCharacterController.Tapped -= this.ContentTapped;
			this.listCharacterController.LongTapped -= this.ContentLongTapped;
			this.listCharacterController.BeginSwipe -= this.ContentBeginSwipe;
			this.listCharacterController.Dragging -= this.ContentDragging;
			this.listCharacterController = null;
		}
		
		public void UpdateBadge()
		{
			// The badges are updated only while a card is attached.
			if (this.listCharacterController != null) {
				this.listCharacterController.UpdateBadges();
				
				// badge表示のタイミングを同期
				this.SyncBadgeSpriteTiming();
			}
		}
		
		/// <summary>
		/// These handlers re-raise the controller's events with this content object, so listeners
		/// receive the data object and not the controller.
		/// </summary>
		public void ContentPress(ListCardCharacterController listCharacterController, bool isPressed) {
			this.Press(this, isPressed);
		}
		
		public void ContentTapped(ListCardCharacterController listCharacterController) {
			this.Tapped(this);
		}
		
		public void ContentLongTapped(ListCardCharacterController listCharacterController) {
			this.LongTapped(this);
		}
		
		public void ContentBeginSwipe(ListCardCharacterController listCharacterController) {
			this.BeginSwipe(this);
		}
		
		public void ContentDragging(ListCardCharacterController listCharacterController, Vector2 delta) {
			this.Dragging(this, delta);
		}
			
		/// <summary>
		/// 表示する情報を変更
		/// </summary>
		public void SetDetailLabelTarget(CharacterModel.Properties property) {
			// The value is stored even when no card is attached.
			this.detailLabelTarget = property;
			if (this.listCharacterController != null) {
				// label表示のタイミングを同期
				this.SyncDetailLabelTiming();
			}
		}
		
		/// <summary>
		/// label表示のタイミングを一覧の他のカードと同期
		/// </summary>
		public void SyncDetailLabelTiming() {
			if (this.listCharacterController != null) {
			}
		}
		
		/// <summary>
		/// badge表示のタイミングを一覧の他のカードと同期
		/// </summary>
		public void SyncBadgeSpriteTiming() {
			if (this.listCharacterController != null) {
				this.listCharacterController.SyncBadgeSpriteTiming();
			}
		}
  }
}
