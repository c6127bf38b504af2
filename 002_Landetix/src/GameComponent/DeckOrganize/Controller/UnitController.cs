/*
 * Builds and drives a row of deck character cards for one unit. On first initialization it creates
 * one card per slot ID in the grid, lays them out left to right and subscribes to each card's
 * input events. Each initialization pass then refreshes the unit sprite, the four stat totals and
 * the leader skill text, drains every card initializer plus the optional cost badge's before
 * returning, and selects the requested slot. The slot-to-card map built there is the shared state
 * that later members read, so GetInitializer must run before most of them. Card input is re-raised
 * through this controller's own events, and taps also move the selection frame.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Deck.Controller;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.DeckCharacter;
using Landetix.Model.DeckUnit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.DeckOrganize.Controller
{
	public class UnitController : GameBehaviour
	{

		#region UI プロパティ

		[SerializeField]
		private GameObject deckCharaPrefab;

		[SerializeField]
		private GameObject deckLeaderCharaPrefab;

		[SerializeField]
		private GameObject charactersGrid;

		[SerializeField]
		private UILabel leaderSkillLabel;

		[SerializeField]
		private UILabel totalLifeLabel;

		[SerializeField]
		private UILabel totalAttackLabel;

		[SerializeField]
		private UILabel totalDefenseLabel;

		[SerializeField]
		private UILabel totalWisdomLabel;

		[SerializeField]
		private UISprite unitLabelSprite;

		[SerializeField]
		private GameObject selectedFrameSprite;

		/// <summary>
		/// Truncated to int when applied to the frame widget, so fractional sizes are dropped.
		/// </summary>
		[SerializeField]
		private Vector2 selectedFrameSizeForCharacter = new Vector2(142, 198);

		/// <summary>
		/// Added to the frame position after it is centered on the selected card.
		/// </summary>
		[SerializeField]
		private Vector3 selectedFrameOffsetForCharacter = Vector3.one;

		/// <summary>
		/// Gap in pixels added between neighbouring cards when the row is laid out.
		/// </summary>
		[SerializeField]
		private int gridMargin = 2;

		[SerializeField]
		private UIAtlas deckUIAtlas;

		#endregion

		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check even
		/// when nobody subscribed.
		/// </summary>
		public event Action<UnitController, SpecialFeatureUserDeckCharacterController> CharacterTapped = (a, b) => { };

		public event Action<UnitController, SpecialFeatureUserDeckCharacterController> CharacterLongTapped = (a, b) => { };

		public event Action<UnitController, SpecialFeatureUserDeckCharacterController, bool> CharacterPress = (a, b, c) => { };

		public event Action<UnitController, SpecialFeatureUserDeckCharacterController, Vector2> CharacterDragging = (a, b, c) => { };

		/// <summary>
		/// Carries the slot ID, the character previously in the slot and the one just placed there.
		/// </summary>
		public event Action<byte, IOrganizedSpecialFeatureUserCharacter, IOrganizedSpecialFeatureUserCharacter> CharacterSetToSlot = (a, b, c) => { };

		/// <summary>
		/// True when the slot passed to SelectCharacter equals the previously selected one.
		/// </summary>
		public event Action<bool> CharacterSelected = (a) => { };

		/// <summary>
		/// Raised at the end of GetInitializer, once every card and the badge are loaded and the slot is selected.
		/// </summary>
		public event Action Initialized = () => { };

		[SerializeField]
		private DeckSpriteBadgeController deckSpriteBadgeController;
		/// <summary>
		/// Built once by the first GetInitializer call and keyed by slot ID, so the set of cards is
		/// fixed by that call's SlotIds.
		/// </summary>
		private IDictionary<byte, SpecialFeatureUserDeckCharacterController> characterControllerMap;

		private byte selectedSlotID = 0;

		private IResourceCache resourceCache;

		private TimeLine timeLine;

		private uint maxCost;

		/// <summary>
		/// Null means no rarity cost limit is passed on to the badge.
		/// </summary>
		private uint? maxRarityCost;

		private UIAtlas additiveDeckUIAtlas;

		public TmpSpecialFeatureUserDeckUnitViewModel DeckUnitViewModel
		{
			get;
			private set;
		}

		/// <summary>
		/// Write-only and enumerates the map without a null check, so it must be set only after
		/// GetInitializer has run.
		/// </summary>
		public bool IsLongTapIconEnabled
		{
			set
			{
				foreach (SpecialFeatureUserDeckCharacterController chara in characterControllerMap.Values)
					chara.IsLongTapIconEnabled = value;
			}
		}
		
		public IEnumerator GetInitializer(IResourceCache resourceCache,
			TmpSpecialFeatureUserDeckUnitViewModel deckUnitViewModel,
			uint maxCost,
			byte selectedSlotID,
			TimeLine timeLine,
			UIAtlas additiveDeckUIAtlas,
			
			Func<SwitchingTimingInfo> detailLabelTimer = null, 
			Func<SwitchingTimingInfo> markSpriteTimer = null,
			uint? maxRarityCost = null)
		{

			this.resourceCache = resourceCache;
			this.DeckUnitViewModel = deckUnitViewModel;
			// Cleared before selection, so the CharacterSelected event at the end reports true
			// only when the requested slot is 0.
			this.selectedSlotID = 0;
			this.maxCost = maxCost;
			this.timeLine = timeLine;
			this.additiveDeckUIAtlas = additiveDeckUIAtlas;
			this.maxRarityCost = maxRarityCost;

			// Later calls skip this block and reuse the existing cards, re-initializing them with
			// the new view model below.
			if (this.characterControllerMap == null)
			{
				this.characterControllerMap = new Dictionary<byte, SpecialFeatureUserDeckCharacterController>();
				// Running x is the center of each new card: for widths of 140 and a margin of 2,
				// centers land at 70 and 212. Integer division drops half pixels for odd widths.
				var x = 0;

				foreach (var slotID in this.DeckUnitViewModel.DeckUnitModel.SlotIds)
				{
					// Slot 1 gets the leader prefab and every other slot gets the ordinary card
					// prefab.
					var prefab = this.GetPrefabForSlotID(slotID);
					var deckChara = (GameObject)NGUITools.AddChild(this.charactersGrid, prefab);
					x += deckChara.GetComponent<UIWidget>().width / 2;

					var characterController = deckChara.GetComponent<SpecialFeatureUserDeckCharacterController>();
					this.characterControllerMap[slotID] = characterController;
					characterController.Tapped += ChildCharacterTapped;
					characterController.LongTapped += ChildCharacterLongTapped;
					characterController.Dragging += ChildCharacterDragging;
					characterController.Press += ChildCharacterPress;

					deckChara.transform.localPosition = new Vector3(x, 0, 0);
					x += deckChara.GetComponent<UIWidget>().width / 2 + this.gridMargin;

					var dragController = deckChara.GetComponent<UIMultipleEventDragScrollView>();
					// Drag scrolling is switched off on every card; drag input reaches listeners
					// through the Dragging event instead.
					dragController.isDragEnabled = false;
					dragController.isHoldDragStartEnabled = false;
				}
			}

			this.SetUnitLabelSprite();
			this.UpdateTotalLifeLabel();
			this.UpdateTotalAttackLabel();
			this.UpdateTotalDefenseLabel();
			this.UpdateTotalWisdomLabel();
			this.SetLeaderSkillLabel();
			// Runs before the cards are re-initialized below, so on the first pass it only touches
			// cards whose view model and character already exist.
			this.UpdateCharacterView();
			this.SetCharacterBackgroundEnabled(true);
            this.SetTextOutlined(true);

			List<IEnumerator> coroutines = new List<IEnumerator>();
			foreach(var slotID in this.DeckUnitViewModel.DeckUnitModel.SlotIds)
			{
				var viewModel = new SpecialFeatureUserDeckCharacterViewModel(
					DeckUnitViewModel.DeckUnitModel.GetCharacter(slotID), slotID, false, false);
				var characterController = characterControllerMap[slotID];
				
				coroutines.Add(characterController.GetInitializer(
					this.resourceCache, additiveDeckUIAtlas, viewModel, timeLine, detailLabelTimer));

			}

			if (deckSpriteBadgeController != null)
			{
				coroutines.Add(deckSpriteBadgeController.GetInitializer(resourceCache,
					DeckUnitViewModel.DeckUnitModel, maxCost, detailLabelTimer, maxRarityCost));
			}
			
			// The combined enumerator is advanced until it ends, so all card and badge
			// initializers finish inside this coroutine's first step.
			var initializer = Enumerator.GetParallelized(coroutines);
			while(initializer.MoveNext()) {}

			// The parameter, not the cleared field, decides which slot is selected.
			this.SelectCharacter(selectedSlotID);
			Initialized();
			
			yield break;
		}

		/// <summary>
		/// Moves the selection frame onto the card for the slot, or hides it by alpha when the slot
		/// has no card. The stored selection changes in both cases.
		/// </summary>
		public void SelectCharacter(byte slotID)
		{
			var oldslotID = selectedSlotID;
			this.selectedSlotID = slotID;
			var selectedFrame = selectedFrameSprite.GetComponent<UIWidget>();

			if (characterControllerMap.ContainsKey(selectedSlotID))
			{
				var selectedCharacterController = characterControllerMap[selectedSlotID];
				var selectedCharacterWidget = selectedCharacterController.gameObject.GetComponent<UIWidget>();
				// Converts the card widget's center from the card's space to world space, then
				// into this controller's space, and uses the result as the frame's local position.
				var localPos = selectedCharacterController.gameObject.transform.TransformPoint(selectedCharacterWidget.localCenter);
				var pos = gameObject.transform.InverseTransformPoint(localPos);
				selectedFrameSprite.transform.localPosition = pos;
				selectedFrame.alpha = 1;
				selectedFrame.width = (int)selectedFrameSizeForCharacter.x;
				selectedFrame.height = (int)selectedFrameSizeForCharacter.y;
				selectedFrameSprite.transform.localPosition += this.selectedFrameOffsetForCharacter;
			}
			else
			{
				selectedFrame.alpha = 0;
			}

			this.CharacterSelected(slotID == oldslotID ? true : false);
		}

		/// <summary>
		/// Unlike GetInitializer, this also refreshes the cost badge, but it does not touch card
		/// backgrounds or text outlines.
		/// </summary>
		public void UpdateView()
		{
			this.SetUnitLabelSprite();
			this.UpdateTotalLifeLabel();
			this.UpdateTotalAttackLabel();
			this.UpdateTotalDefenseLabel();
			this.UpdateTotalWisdomLabel();
			this.SetLeaderSkillLabel();
			this.UpdateCostLabel();
			this.UpdateCharacterView();
		}

		// CharactersGridを再表示実行
		public void UpdateCharacterView(uint? instanceID = null)
		{
			// Cards with no view model or an empty slot are skipped. With an instance ID, only the
			// card holding that character is refreshed; null refreshes every filled card.
			foreach (var charaController in this.characterControllerMap.Values)
			{
				if (charaController.ViewModel == null) continue;
				if (!charaController.ViewModel.HasCharacter) continue;
				if (instanceID.HasValue && charaController.ViewModel.SpecialFeatureUserCharacterModel.InstanceID != instanceID.Value) continue;
				charaController.UpdateView();
			}
		}

		public void UpdateCostLabel()
		{
			// The badge is optional, so there is nothing to refresh when none is assigned.
			if (deckSpriteBadgeController == null)
				return;
			deckSpriteBadgeController.UpdateView();
		}

		public void SetCharacterBackgroundEnabled(bool isEnabled)
		{
			foreach (var chara in characterControllerMap.Values)
			{
				if (chara == null)
					continue;
				chara.IsBackgroundEnabled = isEnabled;
			}
		}

        public void SetTextOutlined(bool isEnabled)
        {
            foreach (var chara in characterControllerMap.Values)
            {
                if (chara == null)
                    continue;
                chara.IsTextOutlined = isEnabled;
            }
        }

		public byte GetSelectedSlotID()
		{
			return this.selectedSlotID;
		}

		public byte? GetNextSlotID()
		{
			// Relies on the unit model to choose the slot after the current one.
			return this.DeckUnitViewModel.DeckUnitModel.GetNextSlotID(this.selectedSlotID);
		}

		public IOrganizedSpecialFeatureUserCharacter GetSelectedSlotUserCharacterModel()
		{
			return this.GetUserCharacterModel(this.GetSelectedSlotID());
		}

		public IOrganizedSpecialFeatureUserCharacter GetUserCharacterModel(byte slotID)
		{
			// Throws KeyNotFoundException for a slot ID that has no card.
			return this.characterControllerMap[slotID].ViewModel.SpecialFeatureUserCharacterModel;
		}

		/// <summary>
		/// Re-initializes one card synchronously with the new character. Only the life total and
		/// leader skill text are refreshed; the other totals and the badge wait for UpdateView.
		/// </summary>
		public void SetSlotTo(byte slotID, IOrganizedSpecialFeatureUserCharacter userCharacterModel)
		{
			var characterController = this.characterControllerMap[slotID];
			// Read before re-initialization so the event can report both the outgoing and the
			// incoming character.
			var old = characterController.ViewModel.SpecialFeatureUserCharacterModel;
			var viewmodel = new SpecialFeatureUserDeckCharacterViewModel(
				userCharacterModel, slotID, false, false);
			// No detail label timer is passed here, unlike during full initialization.
			var initializer = characterController.GetInitializer(resourceCache, additiveDeckUIAtlas, viewmodel, timeLine);
			while(initializer.MoveNext()) {}
			this.UpdateTotalLifeLabel();
			this.SetLeaderSkillLabel();
			CharacterSetToSlot(slotID, old, userCharacterModel);
		}

		public void SetDetailLabelTarget(UserCharacterModel.Properties property)
		{
			// Safe to call before initialization; it simply does nothing then.
			if (characterControllerMap == null) return;
			foreach(var chara in this.characterControllerMap.Values)
			{
				if (chara == null)
					continue;
				chara.DetailLabelTarget = property;
			}
		}

		public void SyncAllMarkAnimation()
		{
			foreach (var chara in this.characterControllerMap.Values)
			{
				if (chara == null)
					continue;
				chara.SyncDetailLabelTiming();
			}
		}

		public void SetMarkSpriteTiming(SwitchingTimingInfo timingInfo)
		{
			if (characterControllerMap == null) return;
			foreach (SpecialFeatureUserDeckCharacterController chara in this.characterControllerMap.Values)
			{
				if (chara == null)
					continue;
			}
		}

		/// <summary>
		/// With null, clan names are hidden on every card. Otherwise they are shown only on cards
		/// whose clan matches, for example clan 5 shows names on clan-5 cards and hides the rest.
		/// </summary>
		public void SetShownClanID(uint? clanID)
		{
			foreach (var chara in this.characterControllerMap.Values)
			{
				if (clanID.HasValue && chara.ViewModel.CharacterClanID == clanID.Value)
					chara.IsClanNameShown = true;
				else
					chara.IsClanNameShown = false;
			}
		}

		public void SetEmphasizedAttributeID(uint? attributeID)
		{
			foreach (var chara in this.characterControllerMap.Values)
			{
				// Reads ViewModel without a null check, so every card must already be initialized.
				if (attributeID.HasValue && chara.ViewModel.CharacterAttributeID == attributeID.Value)
					chara.IsAttributeMarkEmphasized = true;
				else
					chara.IsAttributeMarkEmphasized = false;
			}
		}

		/// <summary>
		/// Selection is updated before the tap is re-raised, so listeners see the tapped slot as
		/// selected. A card without a slot ID leaves the selection unchanged but still raises the
		/// event.
		/// </summary>
		private void ChildCharacterTapped(SpecialFeatureUserDeckCharacterController characterController)
		{
			var slotID = characterController.ViewModel.SlotID;
			if (slotID != null)
			{
				this.SelectCharacter(slotID.Value);
			}
			this.CharacterTapped(this, characterController);
		}

		private void ChildCharacterLongTapped(SpecialFeatureUserDeckCharacterController characterController)
		{
			this.CharacterLongTapped(this, characterController);
		}

		private void ChildCharacterDragging(SpecialFeatureUserDeckCharacterController characterController, Vector2 delta)
		{
			this.CharacterDragging(this, characterController, delta);
		}
		
		private void ChildCharacterPress(SpecialFeatureUserDeckCharacterController characterController, bool isPressed)
		{
			this.CharacterPress(this, characterController, isPressed);
		}

		/// <summary>
		/// The label shows the prospected total. It is green when that is above the current total
		/// and red when below. When they are equal, it uses the outlined style and deck colors; for
		/// example, a current total of 1000 with a prospected 1200 shows "1200" in green.
		/// </summary>
		private void UpdateTotalLifeLabel()
		{
			this.totalLifeLabel.text = this.GetTotalLifeLabel(this.DeckUnitViewModel.TotalProspectedLife);

			if (DeckUnitViewModel.TotalLife < DeckUnitViewModel.TotalProspectedLife)
			{
				totalLifeLabel.effectStyle = UILabel.Effect.None;
				totalLifeLabel.color = Color.green;
			}
			else if (DeckUnitViewModel.TotalProspectedLife < DeckUnitViewModel.TotalLife)
			{
				totalLifeLabel.effectStyle = UILabel.Effect.None;
				totalLifeLabel.color = Color.red;
			}
			else
			{
				totalLifeLabel.effectStyle = UILabel.Effect.Outline8;
				totalLifeLabel.color = GameColor.Deck.TotalLifeColor;
				totalLifeLabel.effectColor = GameColor.Deck.TotalLifeOutlineColor;
			}
		}

		/// <summary>
		/// Same comparison and coloring scheme as the life total, applied to attack.
		/// </summary>
		private void UpdateTotalAttackLabel()
		{
			this.totalAttackLabel.text = this.GetTotalAttackLabel(this.DeckUnitViewModel.TotalProspectedAttack);

			if (DeckUnitViewModel.TotalAttack < DeckUnitViewModel.TotalProspectedAttack)
			{
				totalAttackLabel.effectStyle = UILabel.Effect.None;
				totalAttackLabel.color = Color.green;
			}
			else if (DeckUnitViewModel.TotalProspectedAttack < DeckUnitViewModel.TotalAttack)
			{
				totalAttackLabel.effectStyle = UILabel.Effect.None;
				totalAttackLabel.color = Color.red;
			}
			else
			{
				totalAttackLabel.effectStyle = UILabel.Effect.Outline8;
				totalAttackLabel.color = GameColor.Deck.TotalAttackColor;
				totalAttackLabel.effectColor = GameColor.Deck.TotalAttackOutlineColor;
			}
		}

		/// <summary>
		/// Same comparison and coloring scheme as the life total, applied to defense.
		/// </summary>
		private void UpdateTotalDefenseLabel()
		{
			this.totalDefenseLabel.text = this.GetTotalDefenseLabel(this.DeckUnitViewModel.TotalProspectedDefense);

			if (DeckUnitViewModel.TotalDefense < DeckUnitViewModel.TotalProspectedDefense)
			{
				totalDefenseLabel.effectStyle = UILabel.Effect.None;
				totalDefenseLabel.color = Color.green;
			}
			else if (DeckUnitViewModel.TotalProspectedDefense < DeckUnitViewModel.TotalDefense)
			{
				totalDefenseLabel.effectStyle = UILabel.Effect.None;
				totalDefenseLabel.color = Color.red;
			}
			else
			{
				totalDefenseLabel.effectStyle = UILabel.Effect.Outline8;
				totalDefenseLabel.color = GameColor.Deck.TotalDefenseColor;
				totalDefenseLabel.effectColor = GameColor.Deck.TotalDefenseOutlineColor;
			}
		}

		/// <summary>
		/// Same comparison and coloring scheme as the life total, applied to wisdom.
		/// </summary>
		private void UpdateTotalWisdomLabel()
		{
			this.totalWisdomLabel.text = this.GetTotalWisdomLabel(this.DeckUnitViewModel.TotalProspectedWisdom);

			if (DeckUnitViewModel.TotalWisdom < DeckUnitViewModel.TotalProspectedWisdom)
			{
				totalWisdomLabel.effectStyle = UILabel.Effect.None;
				totalWisdomLabel.color = Color.green;
			}
			else if (DeckUnitViewModel.TotalProspectedWisdom < DeckUnitViewModel.TotalWisdom)
			{
				totalWisdomLabel.effectStyle = UILabel.Effect.None;
				totalWisdomLabel.color = Color.red;
			}
			else
			{
				totalWisdomLabel.effectStyle = UILabel.Effect.Outline8;
				totalWisdomLabel.color = GameColor.Deck.TotalWisdomColor;
				totalWisdomLabel.effectColor = GameColor.Deck.TotalWisdomOutlineColor;
			}
		}

		private void SetLeaderSkillLabel()
		{
			// When the unit has no leader character, localized placeholder text is shown instead
			// of a skill name.
			if (DeckUnitViewModel.DeckUnitModel.GetLeaderCharacter() != null)
			{
				this.leaderSkillLabel.text = this.GetLeaderSkillLabel(
					DeckUnitViewModel.DeckUnitModel.GetLeaderCharacter().BattlePassiveSkillName);
			}
			else
			{
				this.leaderSkillLabel.text = this.GetNoLeaderLabel();
			}
		}

		private void SetUnitLabelSprite()
		{
			// The atlas is reassigned on every refresh so the sprite name below is always looked
			// up in the deck atlas.
			this.unitLabelSprite.atlas = this.deckUIAtlas;
			this.unitLabelSprite.spriteName = this.GetUnitLabelSpriteName(this.DeckUnitViewModel.DeckUnitModel.UnitID);
		}

		private GameObject GetPrefabForSlotID(byte slotID)
		{
			switch (slotID)
			{
				case 1:
					return deckLeaderCharaPrefab;
				default:
					return deckCharaPrefab;
			}
		}

		private string GetTotalLifeLabel(uint life)
		{
			return String.Format("{0}", life);
		}

		private string GetTotalAttackLabel(uint attack)
		{
			return String.Format("{0}", attack);
		}

		private string GetTotalDefenseLabel(uint defense)
		{
			return String.Format("{0}", defense);
		}

		private string GetTotalWisdomLabel(uint wisdom)
		{
			return String.Format("{0}", wisdom);
		}

		private string GetLeaderSkillLabel(string leaderSkillName)
		{
			return String.Format("{0}", leaderSkillName);
		}

		private string GetLeaderSkillExplanationLabel(string leaderSkillExplanation)
		{
			return String.Format("{0}", leaderSkillExplanation);
		}

		private string GetNoLeaderLabel()
		{
			return TeldaRel.Localize.Text.Get("deck.ui.no_leader");
		}

		private string GetUnitLabelSpriteName(byte unitIndex)
		{
			// Unit ID 3, for example, selects the sprite named "Unit3".
			return "Unit" + unitIndex;
		}
	}
}
