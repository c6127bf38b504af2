/*
 * Builds and drives the on-screen row of one deck unit's characters. GetInitializer must run
 * first: it stores the unit model, fills the unit sprite and stat and leader labels, creates one
 * child character view per slot laid out left to right on the grid, subscribes to each child's
 * input events, and starts every child initializer and the optional badge initializer as one
 * routine. Each child event is raised again with this controller as its first argument, so a
 * listener learns both the unit and the character. Later calls such as UpdateUserCharacter,
 * ForEachCharacter and the sync methods re-read the same model and walk the slot-to-controller map
 * built during initialization.
 */
using UnityEngine;
using System.Collections;
using Landetix.Library;
using Landetix.Library.Resource;
using System;
using MateAnimatorExt;
using Landetix.Model.Character;
using Landetix.Model.DeckUnit;
using Landetix.Model.Animation;
using System.Collections.Generic;
using Landetix.Model.DeckCharacter;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Localize;
using Landetix.GameComponent.Tutorial;

namespace Landetix.GameComponent.Deck.Controller {
	/// <summary>
	/// 編成ユニット表示コンポーネント
	/// </summary>
	public class UnitController : GameBehaviour {
		/// <summary>
		/// Slot 1 gets the leader prefab; every other slot gets this one (see GetPrefabForSlotID).
		/// </summary>
		[SerializeField] private GameObject deckCharaPrefab;
		[SerializeField] private GameObject deckLeaderCharaPrefab;

		/// <summary>
		/// グリッド格納オブジェクト
		/// </summary>
		[SerializeField] private GameObject charactersGrid;

		[SerializeField] private UILabel leaderSkillLabel;
		[SerializeField] private UILabel totalLifeLabel;
		[SerializeField] private UILabel totalAttackLabel;
		[SerializeField] private UILabel totalDefenseLabel;
		[SerializeField] private UILabel totalWisdomLabel;
		[SerializeField] private UISprite unitLabelSprite;
		[SerializeField] private UIAtlas deckUIAtlas;
		[SerializeField] private DeckSpriteBadgeController deckSpriteBadgeController;
		/// <summary>
		/// Horizontal gap, in grid-local units, added between neighbouring character widgets during
		/// layout.
		/// </summary>
		[SerializeField] private int gridMargin = 12;

		public IDeckUnit<IOrganizedUserCharacter, IUserCharacter> DeckUnitModel { get; private set; }

		/// <summary>
		/// Keyed by slot ID and filled only by GetInitializer; until then it is null, so members
		/// that read it throw if called first.
		/// </summary>
		private IDictionary<byte, UserDeckCharacterController> characterControllerMap;

		/// <summary>
		/// Copies of the initializer's limits; the badge controller receives the same values
		/// directly from the initializer.
		/// </summary>
		private uint maxCost;
		private uint? maxRarityCost;

		/// <summary>
		/// Needs a UIWidget on this GameObject; without one this throws.
		/// </summary>
		public Vector3 WorldCenter {
			get {
				return this.GetComponent<UIWidget>().worldCenter;
			}
		}

		/// <summary>
		/// Whether the unit is shown locked (masked). Nothing in the project sets it, so it stays
		/// false unless a caller sets it.
		/// </summary>
		public bool IsLocked { get; set; }

		/// <summary>
		/// Write-only; forwards the flag to every child created so far.
		/// </summary>
		public bool IsLongTapIconEnabled {
			set {
				foreach(UserDeckCharacterController userDeckCharacterController in this.characterControllerMap.Values) {
					userDeckCharacterController.IsLongTapIconEnabled = value;
				}
			}
		}

		/// <summary>
		/// Each event starts with an empty handler, so raising it never needs a null check even
		/// with no subscribers.
		/// </summary>
		public event Action<UnitController, UserDeckCharacterController> CharacterTapped = (a, b) => { };

		public event Action<UnitController, UserDeckCharacterController> CharacterLongTapped = (a, b) => { };

		public event Action<UnitController, UserDeckCharacterController> CharacterBeginSwipe = (a, b) => { };

		public event Action<UnitController, UserDeckCharacterController, bool> CharacterPress = (a, b, c) => { };

		public event Action<UnitController, UserDeckCharacterController> CharacterDragStarted = (a, b) => { };

		public event Action<UnitController, UserDeckCharacterController, Vector2> CharacterDragging = (a, b, c) => { };

		public event Action<UnitController, UserDeckCharacterController, GameObject> CharacterDropped = (a, b, c) => { };

		/// <summary>
		/// The pivot of this unit's widget.
		/// </summary>
		public UIWidget.Pivot Pivot {
			set {
				this.GetComponent<UIWidget>().pivot = value;
			}
		}

		/// <summary>
		/// Hands each character event of this unit on to the given handlers.
		/// </summary>
		public void SetActionEventDelegate(
			Action<UnitController, UserDeckCharacterController> tapped,
			Action<UnitController, UserDeckCharacterController> longTapped,
			Action<UnitController, UserDeckCharacterController> beginSwipe,
			Action<UnitController, UserDeckCharacterController> dragStarted,
			Action<UnitController, UserDeckCharacterController, Vector2> dragging,
			Action<UnitController, UserDeckCharacterController, bool> press,
			Action<UnitController, UserDeckCharacterController, GameObject> dropped) {
			// Handlers are added, not replaced: calling this twice makes each event fire both
			// sets, and a null argument leaves that event as it was.
			this.CharacterTapped += tapped;
			this.CharacterLongTapped += longTapped;
			this.CharacterBeginSwipe += beginSwipe;
			this.CharacterDragStarted += dragStarted;
			this.CharacterDragging += dragging;
			this.CharacterPress += press;
			this.CharacterDropped += dropped;
		}

		/// <summary>
		/// Coroutine; as an iterator, none of its body runs until the caller starts or iterates it.
		/// detailLabelTimer and maxRarityCost are only passed on to the children and the badge.
		/// </summary>
		public IEnumerator GetInitializer(
			IResourceCache resourceCache, 
			IDeckUnit<IOrganizedUserCharacter, IUserCharacter> deckUnitModel, 
			uint maxCost,
			TimeLine timeLine,
			Func<SwitchingTimingInfo> detailLabelTimer = null,
			uint? maxRarityCost = null) {

			this.characterControllerMap = new Dictionary<byte, UserDeckCharacterController>();
			this.DeckUnitModel = deckUnitModel;
			this.maxCost = maxCost;
			this.maxRarityCost = maxRarityCost;
			// The unit sprite and leader label are used without a null check, so those fields must
			// be assigned; the four stat labels are optional.
			this.UpdateUnitLabelSprite();
			this.UpdateTotalLifeLabel();
			this.UpdateTotalAttackLabel();
			this.UpdateTotalDefenseLabel();
			this.UpdateTotalWisdomLabel();
			this.UpdateLeaderSkillLabel();

			var coroutines = new List<IEnumerator>();

			// Running left edge for layout. With widths 100 and gridMargin 12: first center 50, x
			// becomes 112, second center 162, third 274. Widths are halved with integer division,
			// so width 101 counts as 50 on each side.
			int x = 0;
			foreach(var slotID in deckUnitModel.SlotIds) {
				var userCharacter = deckUnitModel.GetCharacter(slotID);
				var prefab = this.GetPrefabForSlotID(slotID);

				var deckChara = NGUITools.AddChild(this.charactersGrid, prefab);
				x += deckChara.GetComponent<UIWidget>().width / 2;
				UserDeckCharacterViewModel viewModel = new UserDeckCharacterViewModel(
					userCharacter, (byte?)slotID, false, false 
				);

				var characterController = deckChara.GetComponent<UserDeckCharacterController>();
				// A repeated slot ID would overwrite the map entry while the earlier child stays
				// in the grid and wired to these events.
				this.characterControllerMap[slotID] = characterController;

				characterController.Tapped += this.ChildCharacterTapped;
				characterController.LongTapped += this.ChildCharacterLongTapped;
				characterController.BeginSwipe += this.ChildCharacterBeginSwipe;
				characterController.DragStarted += this.ChildCharacterDragStarted;
				characterController.Dragging += this.ChildCharacterDragging;
				characterController.Press += this.ChildCharacterPress;
				characterController.Dropped += this.ChildCharacterDropped;


				// Only builds the child's initializer; it runs later together with the others.
				coroutines.Add(characterController.GetInitializer(resourceCache, viewModel, timeLine, detailLabelTimer));

				// Safe to position before the child initializes, since its initializer has not
				// started yet.
				deckChara.transform.localPosition = new Vector3(x, 0, 0);
				x +=  deckChara.GetComponent<UIWidget>().width / 2 + this.gridMargin;
			}

			if(this.deckSpriteBadgeController != null) {
				coroutines.Add(this.deckSpriteBadgeController.GetInitializer(resourceCache, deckUnitModel, maxCost, detailLabelTimer, maxRarityCost));
			}

			// Yielding the started routine makes the caller's wait end only when the combined
			// child and badge initialization finishes.
			yield return this.StartCoroutine(Enumerator.GetParallelized(coroutines));
		}

		/// <summary>
		/// Refreshes only the children's view models and the stat and leader labels; the unit
		/// sprite, layout and badge are left as they were. Every current slot must have existed at
		/// initialization, otherwise the map lookup throws KeyNotFoundException.
		/// </summary>
		public void UpdateUserCharacter() {
			foreach(var slotID in DeckUnitModel.SlotIds) {
				UserDeckCharacterController characterController = this.characterControllerMap[slotID];
				UserDeckCharacterViewModel viewModel = new UserDeckCharacterViewModel(
					DeckUnitModel.GetCharacter(slotID), (byte?)slotID, false, false 
				);
				characterController.ViewModel = viewModel;
			}
			UpdateTotalLifeLabel();
			UpdateTotalAttackLabel();
			UpdateTotalDefenseLabel();
			UpdateTotalWisdomLabel();
			UpdateLeaderSkillLabel();
		}

		/// <summary>
		/// Visits slots in the model's SlotIds order and skips null entries; a slot missing from
		/// the map throws KeyNotFoundException.
		/// </summary>
		public void ForEachCharacter(Action<byte, UserDeckCharacterController> each) {
			foreach(byte slotID in DeckUnitModel.SlotIds) {
				UserDeckCharacterController characterController = this.characterControllerMap[slotID];
				if(characterController != null) {
					each(slotID, characterController);
				}
			}
		}

		/// <summary>
		/// Calls SyncDetailLabelTiming on every child, in map order.
		/// </summary>
		public void SyncAllMarkAnimation() {
			foreach(var characterController in this.characterControllerMap.Values) {
				characterController.SyncDetailLabelTiming();
			}
		}

		public void SyncMarkSpriteTiming() {
			foreach(var characterController in this.characterControllerMap.Values) {
				if(characterController != null) {
				}
			}
		}

		/// <summary>
		/// Same as SyncAllMarkAnimation but skips null entries.
		/// </summary>
		public void SyncDetailLabelTiming() {
			foreach(var characterController in this.characterControllerMap.Values) {
				if(characterController != null) {
					characterController.SyncDetailLabelTiming();
				}
			}
		}

		/// <summary>
		/// No-op when no badge controller is assigned.
		/// </summary>
		public void UpdateCostLabel() {
			if(this.deckSpriteBadgeController == null) {
				return;
			}
			this.deckSpriteBadgeController.UpdateView();
		}

		/// <summary>
		/// Marks the chosen character's object for the first-unit-selection tutorial mask; an
		/// unknown slot throws KeyNotFoundException instead of being ignored.
		/// </summary>
		public void RegisterCharacterColliderForTutorial(byte slotID) {
			if(this.characterControllerMap.ContainsKey(slotID)) {
				TutorialDirector.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.FirstUnitSelection, this.characterControllerMap[slotID].gameObject);
			} else {
				throw new KeyNotFoundException("slotID:" + slotID + "is invalid");
			}
		}

		/// <summary>
		/// Each stat label is optional: a missing label is skipped rather than treated as an error.
		/// </summary>
		private void UpdateTotalLifeLabel() {
			if(this.totalLifeLabel == null) {
				return;
			}
			this.totalLifeLabel.text = this.GetTotalLifeLabel(this.DeckUnitModel.TotalLife);
		}

		private void UpdateTotalAttackLabel() {
			if(this.totalAttackLabel == null) {
				return;
			}
			this.totalAttackLabel.text = GetTotalAttackLabel(this.DeckUnitModel.TotalAttack);
		}

		private void UpdateTotalDefenseLabel() {
			if(this.totalDefenseLabel == null) {
				return;
			}
			this.totalDefenseLabel.text =  GetTotalDefenseLabel(this.DeckUnitModel.TotalDefense);
		}

		private void UpdateTotalWisdomLabel() {
			if(this.totalWisdomLabel == null) {
				return;
			}
			this.totalWisdomLabel.text = GetTotalWisdomLabel(this.DeckUnitModel.TotalWisdom);
		}

		private void UpdateLeaderSkillLabel() {
			// With no leader, the label falls back to the localized "no leader" text.
			if(this.DeckUnitModel.GetLeaderCharacter() != null) {
				this.leaderSkillLabel.text = GetLeaderSkillLabel(this.DeckUnitModel.GetLeaderCharacter().BattlePassiveSkillName);
			} else {
				this.leaderSkillLabel.text = GetNoLeaderLabel();
			}
		}

		/// <summary>
		/// Each ChildCharacter handler raises the matching public event with this unit added as the
		/// first argument.
		/// </summary>
		private void ChildCharacterTapped(UserDeckCharacterController characterController) {
			this.CharacterTapped(this, characterController);
		}

		private void ChildCharacterLongTapped(UserDeckCharacterController characterController) {
			this.CharacterLongTapped(this, characterController);
		}

		private void ChildCharacterBeginSwipe(UserDeckCharacterController characterController) {
			this.CharacterBeginSwipe(this, characterController);
		}

		private void ChildCharacterDragStarted(UserDeckCharacterController characterController) {
			this.CharacterDragStarted(this, characterController);
		}

		private void ChildCharacterDragging(UserDeckCharacterController characterController, Vector2 delta) {
			this.CharacterDragging(this, characterController, delta);
		}

		private void ChildCharacterPress(UserDeckCharacterController characterController, bool isPressed) {
			this.CharacterPress(this, characterController, isPressed);
		}

		private void ChildCharacterDropped(UserDeckCharacterController characterController, GameObject dropped) {
			this.CharacterDropped(this, characterController, dropped);
		}

		private void UpdateUnitLabelSprite() {
			this.unitLabelSprite.atlas = this.deckUIAtlas;
			// Example: unit ID 3 selects sprite "Unit3" from deckUIAtlas.
			this.unitLabelSprite.spriteName = this.GetUnitLabelSpriteName(this.DeckUnitModel.UnitID);
		}

		private GameObject GetPrefabForSlotID(byte slotID) {
			// Slot 1 is treated as the leader slot.
			switch(slotID) {
			case 1:
				return this.deckLeaderCharaPrefab;
			default:
				return this.deckCharaPrefab;
			}
		}
			
		/// <summary>
		/// 合計HPラベル文字列の取得
		/// </summary>
		/// <returns>合計HPラベル文字列</returns>
		/// <param name="life">HP</param>
		private string GetTotalLifeLabel(uint life) {
			// Plain decimal with no grouping: 12345 becomes "12345".
			return string.Format("{0}", life);
		}

		/// <summary>
		/// 合計攻撃力ラベル文字列の取得
		/// </summary>
		/// <returns>合計攻撃力ラベル文字列</returns>
		/// <param name="attack">攻撃力</param>
		private string GetTotalAttackLabel(uint attack) {
			return string.Format("{0}", attack);
		}

		/// <summary>
		/// 合計防御力ラベル文字列の取得
		/// </summary>
		/// <returns>合計防御力ラベル文字列</returns>
		/// <param name="defense">防御力</param>
		private string GetTotalDefenseLabel(uint defense) {
			return string.Format("{0}", defense);
		}

		/// <summary>
		/// 合計知力ラベル文字列の取得
		/// </summary>
		/// <returns>合計知力ラベル文字列</returns>
		/// <param name="wisdom">知力</param>
		private string GetTotalWisdomLabel(uint wisdom) {
			return string.Format("{0}", wisdom);
		}

		/// <summary>
		/// リーダースキル名ラベル文字列の取得
		/// </summary>
		/// <returns>リーダースキル名ラベル文字列</returns>
		/// <param name="leaderSkillName">リーダースキル名</param>
		private string GetLeaderSkillLabel(string leaderSkillName) {
			return string.Format("{0}", leaderSkillName);
		}

		/// <summary>
		/// リーダースキル説明ラベル文字列の取得
		/// </summary>
		/// <returns>リーダースキル説明ラベル文字列</returns>
		/// <param name="leaderSkillExplanation">リーダースキル説明</param>
		private string GetLeaderSkillExplanationLabel(string leaderSkillExplanation) {
			return String.Format("{0}", leaderSkillExplanation);
		}

		/// <summary>
		/// Localized through the key "deck.ui.no_leader".
		/// </summary>
		private string GetNoLeaderLabel() {
			return Text.Get("deck.ui.no_leader");
		}

		private string GetUnitLabelSpriteName(byte unitID) {
			return "Unit" + unitID;
		}

	}
}
