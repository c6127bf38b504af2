/*
 * Presents a user character without special features to a deck screen. Every stat comes straight
 * from the organized character with no LevelMaxModel adjustment, and every stat reads as zero or
 * an empty string when no character is held. Slot, cost-over and show-cost-over setters raise
 * their change events on every assignment. The class matches
 * SpecialFeatureUserDeckCharacterViewModel member for member, so the deck screen can use either
 * one through IDeckCharacterViewModel.
 */
using System;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.SpecialFeature;

namespace Landetix.Model.DeckCharacter
{
	public class UserDeckCharacterViewModel : IDeckCharacterViewModel
	{
		private byte? slotID;
		private bool isCostOver;
		private bool showCostOver;

		/// <summary>
		/// Initialized with empty delegates, so the setters can invoke them with no null check.
		/// </summary>
		public event Action<byte?> SlotIDChanged = delegate { };
		public event Action<bool> CostOverChanged = delegate { };
		public event Action<bool> ShowCostOverChanged = delegate { };

		/// <summary>
		/// Sets state through the properties, so each event fires once at construction, before
		/// anyone can have subscribed; a null character is allowed.
		/// </summary>
		public UserDeckCharacterViewModel(IOrganizedUserCharacter userCharacterModel, byte? slotID, bool isCostOver, bool showCostOver)
		{
			UserCharacterModel = userCharacterModel;
			SlotID = slotID;
			IsCostOver = isCostOver;
			ShowCostOver = showCostOver;
		}

		public IOrganizedUserCharacter UserCharacterModel { get; private set; }
		
		public uint CharacterID { get { return (UserCharacterModel != null) ? UserCharacterModel.CharacterID : 0; } }
		/// <summary>
		/// The plain Life value, with no special-feature adjustment, unlike the special-feature
		/// view model.
		/// </summary>
		public uint CharacterLife { get { return (UserCharacterModel != null) ? UserCharacterModel.Life : 0; } }
		public uint CharacterDefense { get { return (UserCharacterModel != null) ? UserCharacterModel.Defense : 0; } }
		public uint CharacterCost { get { return (UserCharacterModel != null) ? UserCharacterModel.Cost : 0; } }
		public uint CharacterLevel { get { return (UserCharacterModel != null) ? UserCharacterModel.CharacterLevel : 0; } }
		public uint CharacterAttack { get { return (UserCharacterModel != null) ? UserCharacterModel.Attack : 0; } }
		public uint CharacterWisdom { get { return (UserCharacterModel != null) ? UserCharacterModel.Wisdom : 0; } }
		/// <summary>
		/// Only the character is null-checked; its ClanModel is read directly.
		/// </summary>
		public uint CharacterClanID { get { return (UserCharacterModel != null) ? UserCharacterModel.ClanModel.ID : 0; } }
		public string CharacterClanName { get { return (UserCharacterModel != null) ? UserCharacterModel.ClanName : string.Empty; } }
		public uint CharacterLuck { get { return (UserCharacterModel != null) ? UserCharacterModel.Luck : 0; } }
		public uint CharacterRarity { get { return (UserCharacterModel != null) ? UserCharacterModel.Rarity : 0; } }
		public uint CharacterAttributeID { get { return (UserCharacterModel != null) ? UserCharacterModel.AttributeID : 0; } }
		
		public byte? SlotID {
			get {
				return slotID;
			}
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
		
		public bool HasCharacter { get { return UserCharacterModel != null; } }
		
		public CharacterTypeModel CurrentCharacterTypeModel {
			get {
				// With no character this returns null instead of throwing.
				return (UserCharacterModel != null) ? UserCharacterModel.CurrentCharacterTypeModel : null;
			}
		}

		/// <summary>
		/// Always null: this model carries no special features, so callers must handle a missing
		/// feature.
		/// </summary>
		public T GetSpecialFeature<T>() where T : class, ISpecialFeature
		{
			return null;
		}
	}
}
