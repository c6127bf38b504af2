/*
 * Wraps one special-feature user character as an entry in a scrollable character grid, exposing
 * its stats through the grid content base class and holding per-entry display flags such as
 * cost-over, selection and unit membership. Life, Defense, CharacterLevel, Attack and Wisdom come
 * from the character's LevelMaxModel feature when it has one, and from the character itself
 * otherwise. Flag setters store the value and forward it to a
 * ListSpecialFeatureCharacterController only while one is attached. Initialize binds the
 * controller from a GameObject, replays the stored flags, events and detail label into it, and
 * BeforeDetach unhooks the events and drops it, so flags changed while detached take effect at the
 * next Initialize.
 */
using System;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.SpecialFeature.Character;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.DeckOrganize.Controller;

namespace Landetix.Model.DeckOrganize
{
	public class ListedSpecialFeatureUserCharacterModel : CharacterScrollableGridContent<SpecialFeatureUserCharacterModel>
	{
		/// <summary>
		/// Held only to be handed to the controller's initializer in Initialize.
		/// </summary>
		IResourceCache resourceCache;
		/// <summary>
		/// Starts at CharacterLevel and is kept so Initialize can reapply the last chosen label
		/// after the view is rebound.
		/// </summary>
		UserCharacterModel.Properties detailLabelTarget = UserCharacterModel.Properties.CharacterLevel;
		
		/// <summary>
		/// These backing fields are the source of truth while no controller is attached; the unset
		/// display flags start false.
		/// </summary>
		byte? unitID;
		bool isCostOver;
		bool isRarityCostOver;
		bool isSameName;
		bool isOrganizable;
		bool isClanMarkShown;
		bool isSelected;
		bool isCharacterTypeShown;
		bool isAttributeMarkEmphasized;
		
		/// <summary>
		/// Non-null only between Initialize and BeforeDetach; every forwarding setter checks it.
		/// </summary>
		ListSpecialFeatureCharacterController listCharacterController;
		Func<SwitchingTimingInfo> detailLabelTimer;
		TimeLine timeLine;
		
		UIAtlas additiveDeckUIAtlas;
		
		/// <summary>
		/// The empty default delegate means none of these events is ever null when Initialize adds
		/// it to the controller. Initialize adds the events' current delegate values, so handlers
		/// subscribed afterwards reach the controller only at the next Initialize.
		/// </summary>
		public event Action<ListSpecialFeatureCharacterController, bool> Press = delegate {};
		public event Action<ListSpecialFeatureCharacterController> Tapped = delegate {};
		public event Action<ListSpecialFeatureCharacterController> LongTapped = delegate {};
		public event Action<ListSpecialFeatureCharacterController> BeginSwipe = delegate {};
		public event Action<ListSpecialFeatureCharacterController, UnityEngine.Vector2> Dragging = delegate {};
		
		
		/// <summary>
		/// Assigns through the properties, but no controller exists yet, so only the backing fields
		/// change here.
		/// </summary>
		public ListedSpecialFeatureUserCharacterModel (
			IResourceCache resourceCache,
			byte? unitID,
			bool isCostOVer,
			bool isOrganizable,
			SpecialFeatureUserCharacterModel userCharacter,
			TimeLine timeLine,
			Func<SwitchingTimingInfo> detailLabelTimer,
			UIAtlas additiveDeckUIAtlas,
			bool isRarityCostOver
		) {
			this.resourceCache = resourceCache;
			this.UnitID = unitID;
			this.IsCostOver = isCostOVer;
			this.IsOrganizable = isOrganizable;
			this.Character = userCharacter;
			this.timeLine = timeLine;
			this.detailLabelTimer = detailLabelTimer;
			this.additiveDeckUIAtlas = additiveDeckUIAtlas;
			this.IsRarityCostOver = isRarityCostOver;
		}
		
		/// <summary>
		/// Entries never supply a ready-made GameObject, so OriginalContent is always null.
		/// </summary>
		public override bool HasOriginalContent {
			get { return false; }
		}
		
		public override UnityEngine.GameObject OriginalContent {
			get { return null; }
		}
		
		public override uint CharacterID {
			get { return Character.CharacterID; }
		}
		
		public override long Date {
			get {
				return Character.CreatedAt;
			}
		}
		
		public override uint Rarity {
			get { return Character.Rarity; }
		}
		
		public override uint Life {
			get {
				// With a LevelMaxModel feature the life shown is the feature's computed value for
				// this character rather than its stored Life; the same choice is made for Defense,
				// CharacterLevel, Attack and Wisdom.
				if (Character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
					return Character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterLife(Character);
				else
					return Character.Life;
			}
		}
		
		public override uint Defense {
			get {
				if (Character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
					return Character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterDefense(Character);
				else
					return Character.Defense;
			}
		}
		
		public override uint Cost {
			get { return Character.Cost; }
		}
		
		public override string ClanName {
			get { return Character.ClanName; }
		}
		
		public override uint CharacterLevel {
			get {
				if (Character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
					return Character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterLevel(Character);
				else
					return Character.CharacterLevel;
			}
		}
		
		public override uint AttributeID {
			get { return Character.AttributeID; }
		}
		
		public override uint Attack {
			get {
				if (Character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
					return Character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterAttack(Character);
				else
					return Character.Attack;
			}
		}
		
		public override uint Wisdom {
			get {
				if (Character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
					return Character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterWisdom(Character);
				else
					return Character.Wisdom;
			}
		}
		
		public override string Kana {
			get { return Character.Kana; }
		}
		
		public override uint Luck {
			get {
				return Character.Luck;
			}
		}
		
		/// <summary>
		/// Reports the character's current type, not any fixed base type.
		/// </summary>
		public override uint CharacterTypeID {
			get { return Character.CurrentCharacterTypeID; }
		}
		
		public override bool IsProtected {
			get {
				return this.Character.IsProtected;
			}
		}
		
		public override uint EnhancementMaturity {
			get {
				return Character.EnhancementMaturity;
			}
		}
		
		#region direct proxy

		public override byte? UnitID {
			get { return unitID; }
			set {
				unitID = value;
				if (listCharacterController != null) listCharacterController.UnitID = value;
			}
		}
		
		public bool IsCostOver {
			get {
				return isCostOver;
			}
			
			set {
				isCostOver = value;
				if (listCharacterController != null) listCharacterController.IsCostOver = value;
			}
		}
		
		public bool IsRarityCostOver {
			get {
				return isRarityCostOver;
			}
			
			set {
				isRarityCostOver = value;
				if (listCharacterController != null) listCharacterController.IsRarityCostOver = value;
			}
		}
		
		public bool IsSameName {
			get {
				return isSameName;
			}
			
			set {
				isSameName = value;
				if (listCharacterController != null) listCharacterController.IsSameName = value;
			}
		}
		
		public bool IsOrganizable {
			get {
				return isOrganizable;
			}
			set {
				isOrganizable = value;
				if (listCharacterController != null) listCharacterController.IsOrganizable = value;
			}
		}
		
		public bool IsClanMarkShown {
			get {
				return isClanMarkShown;
			}
			set {
				isClanMarkShown = value;
				// The model's clan-mark flag drives the controller's IsClanNameShown.
				if (listCharacterController != null) listCharacterController.IsClanNameShown = value;
			}
		}
		
		public bool IsSelected {
			get {
				return isSelected;
			}
			set {
				isSelected = value;
				if (listCharacterController != null) listCharacterController.IsSelected = value;
			}
		}
		
		public bool IsCharacterTypeShown {
			get {
				return this.isCharacterTypeShown;
			}
			set {
				this.isCharacterTypeShown = value;
				if (this.listCharacterController != null) this.listCharacterController.IsCharacterTypeShown = value;
			}
		}
		public bool IsAttributeMarkEmphasized {
			get {
				return isAttributeMarkEmphasized;
			}
			set {
				isAttributeMarkEmphasized = value;
				if (listCharacterController != null) listCharacterController.IsAttributeMarkEmphasized = value;
			}
		}
		
		#endregion
		
		/// <summary>
		/// Order matters: flags and events are pushed first, then the initializer is run, and only
		/// then is the detail label applied, because SetDetailLabelTarget does nothing without a
		/// bound controller. UnitID, cost-over, same-name, organizable and rarity-cost-over reach
		/// the controller through the initializer rather than through direct assignment.
		/// </summary>
		public override void Initialize (UnityEngine.GameObject gameObject) {
			this.listCharacterController = gameObject.GetComponent<ListSpecialFeatureCharacterController>();
			// Cost-over, rarity-cost-over and unit ID indicators are switched on for every entry;
			// their values come through the initializer.
			listCharacterController.ShowCostOver = true;
			listCharacterController.ShowRarityCostOver = true;
			listCharacterController.ShowUnitID = true;
			listCharacterController.IsCharacterTypeShown = isCharacterTypeShown;
			listCharacterController.IsSelected = isSelected;
			listCharacterController.IsAttributeMarkEmphasized = isAttributeMarkEmphasized;
			
			listCharacterController.IsClanNameShown = isClanMarkShown;
			
			listCharacterController.Press += Press;
			listCharacterController.Tapped += Tapped;
			listCharacterController.LongTapped += LongTapped;
			listCharacterController.BeginSwipe += BeginSwipe;
			listCharacterController.Dragging += Dragging;

			var initializer = listCharacterController.GetInitializer(this.resourceCache, 
				UnitID,
				IsCostOver,
				IsSameName,
				IsOrganizable,
				Character,
				additiveDeckUIAtlas,
				timeLine,
				detailLabelTimer,
				IsRarityCostOver);

			// The initializer enumerator is drained synchronously instead of running as a
			// coroutine, so the controller is fully set up before this method returns.
			while(initializer.MoveNext()) {
			}
			
			// Reapplies the remembered target, which also resyncs the label timing.
			SetDetailLabelTarget(this.detailLabelTarget);
		}
		
		/// <summary>
		/// Removes the same delegates that Initialize added and clears the reference, after which
		/// setters only update the backing fields.
		/// </summary>
		public override void BeforeDetach (UnityEngine.GameObject gameObject) {
			listCharacterController.Press -= Press;
			listCharacterController.Tapped -= Tapped;
			listCharacterController.LongTapped -= LongTapped;
			listCharacterController.BeginSwipe -= BeginSwipe;
			listCharacterController.Dragging -= Dragging;
			
			this.listCharacterController = null;
		}
		
		/// <summary>
		/// The property is stored even when detached so it survives recycling of the grid cell.
		/// </summary>
		public void SetDetailLabelTarget (UserCharacterModel.Properties property) {
			this.detailLabelTarget = property;
			
			if (this.listCharacterController != null) {
					this.listCharacterController.SetDetailLabelTarget(property);
					this.SyncDetailLabelTiming();
			}
		}
		
		public void SyncDetailLabelTiming () {
			if (this.listCharacterController != null) this.listCharacterController.SyncDetailLabelTiming();
		}
		
		/// <summary>
		/// Has no effect while no controller is attached.
		/// </summary>
		public void OnUpdateView () {
			if (this.listCharacterController != null) this.listCharacterController.UpdateView();
		}
	}
}
