/*
 * Wraps one UserCharacterModel as an item in a scrollable grid of enhancement-material candidates.
 * It exposes the model's stats through overrides for sorting. It also keeps selection state (deck,
 * favorite, material index, luck), which persists while no GameObject is attached. Initialize
 * binds a GameObject: it fetches three controllers, hooks input events, runs their initializers to
 * completion and pushes the stored state onto them. BeforeDetach unhooks the events and drops the
 * controllers, and from then on the setters only store values. Input from the
 * ListUserCharacterController is re-raised with this item as sender, and gray-out follows
 * IsSelectable.
 */
using System;
using UnityEngine;
using Landetix.Model;
using Landetix.GameComponent.CharacterEnhancement.Controller;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Character;
using Landetix.Library;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.CharacterEnhancement.Controller
{
	public class ListedMaterialCandidateUserCharacter : CharacterScrollableGridContent<UserCharacterModel> {

		// ===================================== //
		// フィールド //
		
		private IResourceCache resourceCache;
		/// <summary>
		/// Handed to ListUserCharacterController.GetInitializer on every Initialize.
		/// </summary>
		private Func<SwitchingTimingInfo> badgeSpriteTimer;
		private ListUserCharacterController listCharacterController;
		private ListDetailedUserCharacterController listDetailedCharacterController;
		private ListMaterialCandidateCharacterController listMaterialCandidateCharacterController;
		/// <summary>
		/// Kept so a chosen detail label survives detach and is reapplied in Initialize. It
		/// defaults to CharacterLevel.
		/// </summary>
		private UserCharacterModel.Properties detailLabelTarget = UserCharacterModel.Properties.CharacterLevel;
		/// <summary>
		/// Handed to ListDetailedUserCharacterController.GetInitializer on every Initialize.
		/// </summary>
		private Func<SwitchingTimingInfo> detailLabelTimer;
		private TimeLine timeLine;
		/// <summary>
		/// Backing fields that hold their values while detached. They are forwarded to the
		/// candidate controller when attached.
		/// </summary>
		private byte? materialIndex;
		private uint? materialLuck;

		/// <summary>
		/// Only stores its arguments. No controller exists until Initialize is called with a
		/// GameObject.
		/// </summary>
		public ListedMaterialCandidateUserCharacter(IResourceCache resourceCache, UserCharacterModel userCharacter, TimeLine timeLine, Func<SwitchingTimingInfo> detailLabelTimer, Func<SwitchingTimingInfo> badgeSpriteTimer) {
			this.resourceCache = resourceCache;
			this.Character = userCharacter;
			this.timeLine = timeLine;
			this.detailLabelTimer = detailLabelTimer;
			this.badgeSpriteTimer = badgeSpriteTimer;
		}

		// ===================================== //
		// 独自プロパティ //

		/// <summary>
		/// 新しく Model を作る方式の遷移であるため、オリジナルコンテンツは存在しない。
		/// </summary>
		/// <value><c>true</c> if this instance has original content; otherwise, <c>false</c>.</value>
		public override bool HasOriginalContent {
			get {
				return false;
			}
		}

		/// <summary>
		/// 新しく Model を作る方式の遷移であるため、オリジナルコンテンツは存在しない。
		/// </summary>
		/// <value>The original content.</value>
		public override GameObject OriginalContent {
			get {
				return null;
			}
		}

		/// <summary>
		/// ユーザの有しているカードであっても，カードの登録IDを返す．
		/// ここで述べる登録IDとは，カードの図鑑IDと進化したカードの所属していたグループの図鑑IDを指す．
		/// つまりは，ユーザの持っているカードももとは同じIDを持っているため，それを返す．
		/// </summary>
		/// <value>格納IDを返す</value>
		public override uint CharacterID {
			get {
				return Character.CharacterID;
			}
		}

		/// <summary>
		/// ユニットには属さないため、常に null。
		/// </summary>
		/// <value>The unit ID.</value>
		public override byte? UnitID {
			// The setter discards its value, so UnitID stays null.
			get { return null; }
			set { }
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The date.</value>
		public override long Date {
			get {
				return Character.CreatedAt;
			}
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The rarity.</value>
		public override uint Rarity {
			get {
				return Character.Rarity;
			}
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The life.</value>
		public override uint Life {
			get {
				return Character.Life;
			}
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The deffense.</value>
		public override uint Defense {
			get {
				return Character.Defense;
			}
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The cost.</value>
		public override uint Cost {
			get {
				return Character.Cost;
			}
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The name of the clan.</value>
		public override string ClanName {
			get {
				return Character.ClanName;
			}
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The character level.</value>
		public override uint CharacterLevel {
			get {
				return Character.CharacterLevel;
			}
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The attribute I.</value>
		public override uint AttributeID {
			get {
				return Character.AttributeID;
			}
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The attack.</value>
		public override uint Attack {
			get {
				return Character.Attack;
			}
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The wisdom.</value>
		public override uint Wisdom {
			get {
				return Character.Wisdom;
			}
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The kana.</value>
		public override string Kana {
			get {
				return Character.Kana;
			}
		}

		/// <summary>
		/// ソートのための情報
		/// </summary>
		/// <value>The luck.</value>
		public override uint Luck {
			get {
				return Character.Luck;
			}
		}

		/// <summary>
		/// アセットの種類になるのに使われる
		/// </summary>
		/// <value>The character type I.</value>
		public override uint CharacterTypeID {
			get {
				return Character.CurrentCharacterTypeID;
			}
		}

		public override bool IsProtected {
			get {
				return Character.IsProtected;
			}
		}

		public override uint EnhancementMaturity {
			get {
				return Character.EnhancementMaturity;
			}
		}

		/// <summary>
		/// デッキに入っているかどうか。
		/// </summary>
		/// <value><c>true</c> if this instance is organized in a deck; otherwise, <c>false</c>.</value>
		public bool IsOrganizedInDeck { get; set; }

		/// <summary>
		/// 進化できるかどうか。
		/// </summary>
		/// <value><c>true</c> if this instance is able to be evolved; otherwise, <c>false</c>.</value>
		public bool IsAbleToBeEvolved { get; set; }

		/// <summary>
		/// お気に入りに入っているかどうか。
		/// </summary>
		/// <value><c>true</c> if this instance is favorite; otherwise, <c>false</c>.</value>
		public bool IsFavorite { get; set; }

		/// <summary>
		/// コントローラにカードがセットされているか？
		/// </summary>
		public bool IsAttached {
			// True only between Initialize and BeforeDetach, because BeforeDetach nulls this
			// reference.
			get { return listCharacterController != null; }
		}

		/// <summary>
		/// 親となっているキャラクタが素材にしているかどうか。
		/// </summary>
		/// <value>The material index.</value>
		public byte? MaterialIndex {
			get {
				return materialIndex;
			}
			// Forwarded at once when attached. Otherwise the value is only stored, and the next
			// Initialize applies it.
			set {
				this.materialIndex = value;
				UpdateSelectedMaterialIndex();
			}
		}

		/// <summary>
		/// 親となっているキャラクタが素材にしている運の値。
		/// </summary>
		/// <value>The material luck.</value>
		public uint? MaterialLuck {
			get {
				return materialLuck;
			}
			set {
				this.materialLuck = value;
				UpdateMaterialLuck();
			}
		}

		/// <summary>
		/// 選択することができるかどうか（アタッチされているかどうかに関わらず走査される）
		/// </summary>
		/// <value><c>true</c> if this instance is selectable; otherwise, <c>false</c>.</value>
		public bool IsSelectable {
			get {
				// Uses the model's IsProtected directly, the same source as the IsProtected
				// override. Example: a favorite card that is neither in a deck nor protected gives
				// false, so it is grayed out.
				return !IsOrganizedInDeck && !Character.IsProtected && !IsFavorite;
			}
		}

		/// <summary>
		/// Copied to the controller in each OnBeingDisplayed call, so it must be set before that
		/// call.
		/// </summary>
		public float beingDisplayedAnimationDelay;

		// ===================================== //
		// CharacterScrollableGridContentのオーバーライド
		
		public override void Initialize(GameObject gameObject) {			
			// All three components are expected on the attached GameObject, because the steps
			// below call into each of them without null checks.
			this.listCharacterController = gameObject.GetComponent<ListUserCharacterController>();
			this.listDetailedCharacterController = gameObject.GetComponent<ListDetailedUserCharacterController>();
			this.listMaterialCandidateCharacterController = gameObject.GetComponent<ListMaterialCandidateCharacterController>();
			
			// イベントを登録する
			listCharacterController.Press += ContentPress;
			// Each subscription has a matching removal in BeforeDetach, so events from this
			// GameObject stop reaching this item after detach.
			listCharacterController.Tapped += ContentTapped;
			listCharacterController.LongTapped += ContentLongTapped;
			listCharacterController.BeginSwipe += ContentBeginSwipe;
			listCharacterController.Dragging += ContentDragging;

			// 初期化の処理を回す．
			var ret = listCharacterController.GetInitializer(resourceCache, Character, timeLine, badgeSpriteTimer);
			// Calling MoveNext until it returns false runs the initializer fully inside this call.
			// Yielded values are ignored and no frames pass.
			while (ret.MoveNext()) { }
			
			var ret2 = listDetailedCharacterController.GetInitializer(timeLine, detailLabelTimer);
			while (ret2.MoveNext()) { }
			
			var ret3 = listMaterialCandidateCharacterController.GetInitializer(timeLine);
			while (ret3.MoveNext()) { }

			// 更新
			listCharacterController.IsOrganizedInDeck = IsOrganizedInDeck;
			// Deck and favorite flags are applied only after all three initializers have finished.
			listCharacterController.IsFavorite = IsFavorite;

			// Re-pushes stored state that may have changed while no GameObject was attached.
			UpdateSelectedMaterialIndex();
			UpdateMaterialLuck();
			SetDetailLabelTarget(detailLabelTarget);
			// Runs last, graying out the card according to IsSelectable.
			UpdateView();
		}

		public override void BeforeDetach(GameObject gameObject) {
			// Must mirror the subscriptions in Initialize one for one.
			listCharacterController.Press -= ContentPress;
			listCharacterController.Tapped -= ContentTapped;
			listCharacterController.LongTapped -= ContentLongTapped;
			listCharacterController.BeginSwipe -= ContentBeginSwipe;
			listCharacterController.Dragging -= ContentDragging;
			
			// Clearing the references makes IsAttached false and turns the Update*, Sync* and
			// display methods into no-ops.
			listCharacterController = null;
			listDetailedCharacterController = null;
			listMaterialCandidateCharacterController = null;
		}

		// ===================================== //
		// イベント //
		
		public event Action<ListedMaterialCandidateUserCharacter, ListUserCharacterController, bool> Press = (a, b, c) => {};
		/// <summary>
		/// Each event starts with an empty handler, so the Content* methods can raise it without a
		/// null check.
		/// </summary>
		public event Action<ListedMaterialCandidateUserCharacter, ListUserCharacterController> Tapped = (a, b) => {};
		public event Action<ListedMaterialCandidateUserCharacter, ListUserCharacterController> LongTapped = (a, b) => {};
		public event Action<ListedMaterialCandidateUserCharacter, ListUserCharacterController> BeginSwipe = (a, b) => {};
		public event Action<ListedMaterialCandidateUserCharacter, ListUserCharacterController, Vector2> Dragging = (a, b, c) => {};
		
		public void ContentPress(ListUserCharacterController listCharacterController, bool isPressed)
		{
			// Re-raises with this item added, so listeners get both the data item and the
			// controller that fired.
			Press(this, listCharacterController, isPressed);
		}
		
		public void ContentTapped(ListUserCharacterController listCharacterController)
		{
			Tapped(this, listCharacterController);
		}
		
		public void ContentLongTapped(ListUserCharacterController listCharacterController)
		{
			LongTapped(this, listCharacterController);
		}
		
		public void ContentBeginSwipe(ListUserCharacterController listCharacterController)
		{
			BeginSwipe(this, listCharacterController);
		}
		
		public void ContentDragging(ListUserCharacterController listCharacterController, Vector2 delta)
		{
			Dragging(this, listCharacterController, delta);
		}

		// ===================================== //
		// 更新 //

		public void UpdateSelectedMaterialIndex() {
			// When detached, MaterialIndex has already stored the value, and Initialize forwards
			// it later.
			if (listMaterialCandidateCharacterController != null) {
				listMaterialCandidateCharacterController.MaterialIndex = MaterialIndex;
			}
		}

		public void UpdateMaterialLuck() {
			if (listMaterialCandidateCharacterController != null) {
				listMaterialCandidateCharacterController.MaterialLuck = MaterialLuck;
			}
		}

		public void SetDetailLabelTarget(UserCharacterModel.Properties property) {
			// Stored even when detached. The timing sync afterward does nothing unless a detailed
			// controller is attached.
			this.detailLabelTarget = property;
			if (listDetailedCharacterController != null) {
				listDetailedCharacterController.DetailLabelTarget = property;
			}
			SyncDetailLabelTiming();
		}

		public void SyncDetailLabelTiming() {
			if (listDetailedCharacterController != null) {
				listDetailedCharacterController.SyncDetailLabelTiming();
			}
		}

		public void OnUpdateView() {
			if (listCharacterController != null) {
				// Refreshes this item's gray-out first, then asks the controller to refresh its
				// own view.
				UpdateView();
				listCharacterController.UpdateView();
			}
		}

		public void OnBeingDisplayed() {
			if (listCharacterController != null) {
				// The delay is copied before OnBeingDisplayed so that call already uses it.
				listCharacterController.BeingDisplayedAnimationDelay = beingDisplayedAnimationDelay;
				listCharacterController.OnBeingDisplayed();
			}
		}

		void UpdateView() {
			if (listCharacterController != null) {
				// A card that is in a deck, protected or a favorite is grayed out.
				listCharacterController.SetGrayOut(!IsSelectable);
			}
		}
	}
}
