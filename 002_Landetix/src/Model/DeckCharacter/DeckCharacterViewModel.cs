/*
 * Presents a master-data character for a deck slot display without any owned-character progress.
 * Stats are read at level 1, level and luck are fixed at 1, and with no character every number is
 * 0 and the clan name is empty. The slot ID and both cost-over flags can be changed, and each set
 * raises its change event, including the first values set by the constructor.
 */
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.SpecialFeature;
using System;
namespace Landetix.Model.DeckCharacter
{
	public class DeckCharacterViewModel : IDeckCharacterViewModel
	{
		private CharacterModel characterModel;

		private byte? slotID;

		private bool isCostOver;

		private bool showCostOver;

		public uint CharacterID
		{
			get
			{
				return (this.characterModel == null) ? 0u : this.characterModel.CharacterID;
			}
		}

		public uint CharacterLife
		{
			get
			{
				// Every stat here uses level 1, to match CharacterLevel.
				return (this.characterModel == null) ? 0u : this.characterModel.GetLifeOfLevel(1u);
			}
		}

		public uint CharacterDefense
		{
			get
			{
				return (this.characterModel == null) ? 0u : this.characterModel.GetDefenseOfLevel(1u);
			}
		}

		public uint CharacterCost
		{
			get
			{
				return (this.characterModel == null) ? 0u : this.characterModel.Cost;
			}
		}

		public uint CharacterLevel
		{
			get
			{
				return 1u;
			}
		}

		public uint CharacterAttack
		{
			get
			{
				return (this.characterModel == null) ? 0u : this.characterModel.GetAtkOfLevel(1u);
			}
		}

		public uint CharacterWisdom
		{
			get
			{
				return (this.characterModel == null) ? 0u : this.characterModel.GetWisdomOfLevel(1u);
			}
		}

		public uint CharacterClanID
		{
			get
			{
				return (this.characterModel == null) ? 0u : this.characterModel.ClanModel.ID;
			}
		}

		public string CharacterClanName
		{
			get
			{
				return (this.characterModel == null) ? string.Empty : this.characterModel.ClanName;
			}
		}

		public uint CharacterLuck
		{
			get
			{
				return 1u;
			}
		}

		public uint CharacterRarity
		{
			get
			{
				return (this.characterModel == null) ? 0u : this.characterModel.Rarity;
			}
		}

		public uint CharacterAttributeID
		{
			get
			{
				return (this.characterModel == null) ? 0u : this.characterModel.AttributeID;
			}
		}

		public byte? SlotID
		{
			get
			{
				return this.slotID;
			}
			set
			{
				this.slotID = value;
				// Fires on every assignment, even when the value has not changed.
				this.SlotIDChanged.Invoke(value);
			}
		}

		public bool IsCostOver
		{
			get
			{
				return this.isCostOver;
			}
			set
			{
				this.isCostOver = value;
				this.CostOverChanged.Invoke(value);
			}
		}

		public bool ShowCostOver
		{
			get
			{
				return this.showCostOver;
			}
			set
			{
				this.showCostOver = value;
				this.ShowCostOverChanged.Invoke(value);
			}
		}

		public bool HasCharacter
		{
			get
			{
				return this.characterModel != null;
			}
		}

		public CharacterTypeModel CurrentCharacterTypeModel
		{
			get
			{
				// Unlike the other getters, this one has no null guard. Read it only when
				// HasCharacter is true, or it throws a NullReferenceException.
				return this.characterModel.CharacterTypeModel;
			}
		}

		/// <summary>
		/// Each event starts with an empty handler, so the setters can call Invoke without a null
		/// check. Field initializers run before the constructor body, so the property sets inside
		/// the constructor can also call Invoke.
		/// </summary>
		public event Action<byte?> SlotIDChanged = delegate (byte? changedSlotID)
		{
		};

		public event Action<bool> CostOverChanged = delegate (bool changedCostOver)
		{
		};

		public event Action<bool> ShowCostOverChanged = delegate (bool changedShowCostOver)
		{
		};

		public DeckCharacterViewModel(CharacterModel characterModel, byte? slotID, bool isCostOver, bool showCostOver)
		{
			this.characterModel = characterModel;
			this.SlotID = slotID;
			this.IsCostOver = isCostOver;
			this.ShowCostOver = showCostOver;
		}

		public T GetSpecialFeature<T>() where T : class, ISpecialFeature
		{
			// Returns null for every T, because T is constrained to a reference type.
			return default(T);
		}
	}
}
