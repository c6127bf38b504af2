/*
 * Presents one organized special-feature user character to a deck screen: stat getters fall back
 * to zero or an empty string when no character is held, and life, defense, level, attack and
 * wisdom are routed through the character's LevelMaxModel feature when it has one. Slot, cost-over
 * and show-cost-over are plain values whose setters raise a change event on every assignment,
 * including when the value is unchanged. Listeners subscribe to those events and re-render from
 * the getters, which recompute on each read instead of caching.
 */
using System;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.SpecialFeature;
using Landetix.Model.SpecialFeature.Character;

namespace Landetix.Model.DeckCharacter
{
	public class SpecialFeatureUserDeckCharacterViewModel : IDeckCharacterViewModel
	{
		/// <summary>
		/// Null means the character currently occupies no slot; the value is stored as given and
		/// not checked here.
		/// </summary>
		private byte? slotID;
		private bool isCostOver;
		private bool showCostOver;

		/// <summary>
		/// Each event starts with an empty delegate, so the setters can invoke it with no null
		/// check even when nothing has subscribed.
		/// </summary>
		public event Action<byte?> SlotIDChanged = delegate { };
		public event Action<bool> CostOverChanged = delegate { };
		public event Action<bool> ShowCostOverChanged = delegate { };

		/// <summary>
		/// Assigns through the properties, so each event fires once during construction, but only
		/// the empty handlers receive it because nobody can subscribe yet; a null character is
		/// accepted and makes HasCharacter false.
		/// </summary>
		public SpecialFeatureUserDeckCharacterViewModel(IOrganizedSpecialFeatureUserCharacter userCharacterModel, byte? slotID, bool isCostOver, bool showCostOver)
		{
			SpecialFeatureUserCharacterModel = userCharacterModel;
			SlotID = slotID;
			IsCostOver = isCostOver;
			ShowCostOver = showCostOver;
		}

		public IOrganizedSpecialFeatureUserCharacter SpecialFeatureUserCharacterModel { get; private set; }

		public uint CharacterID { get { return (SpecialFeatureUserCharacterModel != null) ? SpecialFeatureUserCharacterModel.CharacterID : 0; } }
		/// <summary>
		/// When the character has a LevelMaxModel in any context, life comes from that feature,
		/// given the character and its type-effect model; otherwise it is the stored Life, so the
		/// deck screen shows the capped-level value.
		/// </summary>
		public uint CharacterLife {
			get {
				if (SpecialFeatureUserCharacterModel == null) {
					return 0;
				}
				if (SpecialFeatureUserCharacterModel.HasSpecialFeatureAcrossContexts<LevelMaxModel>()) {
					return SpecialFeatureUserCharacterModel.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterLife (SpecialFeatureUserCharacterModel, SpecialFeatureUserCharacterModel.CharacterTypeEffectApplicationModel);
				}
				else {
					return SpecialFeatureUserCharacterModel.Life;
				}
			}
		}
		
		public uint CharacterDefense {
			get {
				if (SpecialFeatureUserCharacterModel == null) {
					return 0;
				}
				if (SpecialFeatureUserCharacterModel.HasSpecialFeatureAcrossContexts<LevelMaxModel>()) {
					return SpecialFeatureUserCharacterModel.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterDefense (SpecialFeatureUserCharacterModel, SpecialFeatureUserCharacterModel.CharacterTypeEffectApplicationModel);
				}
				else {
					return SpecialFeatureUserCharacterModel.Defense;
				}
			}
		}
		
		/// <summary>
		/// Cost, luck, rarity and attribute are always the raw values; only the five stats with a
		/// LevelMaxModel branch are adjusted.
		/// </summary>
		public uint CharacterCost { get { return (SpecialFeatureUserCharacterModel != null) ? SpecialFeatureUserCharacterModel.Cost : 0; } }
		
		public uint CharacterLevel {
			get {
				if (SpecialFeatureUserCharacterModel == null) {
					return 0;
				}
				if (SpecialFeatureUserCharacterModel.HasSpecialFeatureAcrossContexts<LevelMaxModel>()) {
					// Unlike the other adjusted stats, level is computed from the character alone,
					// without the type-effect model.
					return SpecialFeatureUserCharacterModel.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterLevel (SpecialFeatureUserCharacterModel);
				}
				else {
					return SpecialFeatureUserCharacterModel.CharacterLevel;
				}
			}
		}
		
		public uint CharacterAttack {
			get {
				if (SpecialFeatureUserCharacterModel == null) {
					return 0;
				}
				if (SpecialFeatureUserCharacterModel.HasSpecialFeatureAcrossContexts<LevelMaxModel>()) {
					return SpecialFeatureUserCharacterModel.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterAttack (SpecialFeatureUserCharacterModel, SpecialFeatureUserCharacterModel.CharacterTypeEffectApplicationModel);
				}
				else {
					return SpecialFeatureUserCharacterModel.Attack;
				}
			}
		}
		
		public uint CharacterWisdom {
			get {
				if (SpecialFeatureUserCharacterModel == null) {
					return 0;
				}
				if (SpecialFeatureUserCharacterModel.HasSpecialFeatureAcrossContexts<LevelMaxModel>()) {
					return SpecialFeatureUserCharacterModel.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterWisdom (SpecialFeatureUserCharacterModel, SpecialFeatureUserCharacterModel.CharacterTypeEffectApplicationModel);
				}
				else {
					return SpecialFeatureUserCharacterModel.Wisdom;
				}
			}
		}
		
		/// <summary>
		/// The null check covers only the character; ClanModel itself is read without a check.
		/// </summary>
		public uint CharacterClanID { get { return (SpecialFeatureUserCharacterModel != null) ? SpecialFeatureUserCharacterModel.ClanModel.ID : 0; } }
		
		public string CharacterClanName { get { return (SpecialFeatureUserCharacterModel != null) ? SpecialFeatureUserCharacterModel.ClanName : string.Empty; } }
		public uint CharacterLuck { get { return (SpecialFeatureUserCharacterModel != null) ? SpecialFeatureUserCharacterModel.Luck : 0; } }
		public uint CharacterRarity { get { return (SpecialFeatureUserCharacterModel != null) ? SpecialFeatureUserCharacterModel.Rarity : 0; } }
		public uint CharacterAttributeID { get { return (SpecialFeatureUserCharacterModel != null) ? SpecialFeatureUserCharacterModel.AttributeID : 0; } }
		
		public byte? SlotID {
			get {
				return slotID;
			}
			// Stores, then notifies with the new value, so a handler reading SlotID sees the
			// updated slot.
			set {
				slotID = value;
				SlotIDChanged (value);
			}
		}

		public bool IsCostOver {
			get {
				return isCostOver;
			}
			set {
				isCostOver = value;
				CostOverChanged (value);
			}
		}
		
		public bool ShowCostOver {
			get {
				return showCostOver;
			}
			set {
				showCostOver = value;
				ShowCostOverChanged (value);
			}
		}
		
		public bool HasCharacter { get { return SpecialFeatureUserCharacterModel != null; } }
		
		public CharacterTypeModel CurrentCharacterTypeModel {
			get {
				return SpecialFeatureUserCharacterModel.CurrentCharacterTypeModel;
			}
		}

		/// <summary>
		/// Looks the feature up across every context of the character; with no character it returns
		/// default(T), which is null because T is constrained to a class.
		/// </summary>
		public T GetSpecialFeature<T>() where T : class, ISpecialFeature
		{
			if (HasCharacter) {
				return SpecialFeatureUserCharacterModel.GetSpecialFeatureAcrossContexts<T>();
			} else {
				return default(T);
			}
		}
	}
}
