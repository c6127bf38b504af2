/*
 * Presents an enemy character to the same slot display contract used for player characters. Stats
 * come straight from the enemy's own values (maximum life, attack, defense and wisdom) rather than
 * from a level lookup. Cost is always 0, level and luck are always 1, and a null enemy gives zeros
 * and an empty clan name. The slot ID and cost-over flags can be set, and each set raises a change
 * event.
 */
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.SpecialFeature;
using Landetix.Model.WarField;
using System;
namespace Landetix.Model.DeckCharacter
{
	public class DeckEnemyCharacterViewModel : IDeckCharacterViewModel
	{
		private EnemyCharacter enemyCharacterModel;

		private byte? slotID;

		private bool isCostOver;

		private bool showCostOver;

		public uint CharacterID
		{
			get
			{
				return (this.enemyCharacterModel == null) ? 0u : this.enemyCharacterModel.CharacterID;
			}
		}

		public uint CharacterLife
		{
			get
			{
				// Shows maximum life, not current life.
				return (this.enemyCharacterModel == null) ? 0u : this.enemyCharacterModel.MaxLife;
			}
		}

		public uint CharacterDefense
		{
			get
			{
				return (this.enemyCharacterModel == null) ? 0u : this.enemyCharacterModel.Def;
			}
		}

		public uint CharacterCost
		{
			get
			{
				// Fixed at 0 for every enemy, whereas the player view model reads the character's
				// own cost.
				return 0u;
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
				return (this.enemyCharacterModel == null) ? 0u : this.enemyCharacterModel.Atk;
			}
		}

		public uint CharacterWisdom
		{
			get
			{
				return (this.enemyCharacterModel == null) ? 0u : this.enemyCharacterModel.Wis;
			}
		}

		public uint CharacterClanID
		{
			get
			{
				return (this.enemyCharacterModel == null) ? 0u : this.enemyCharacterModel.Clan.ID;
			}
		}

		public string CharacterClanName
		{
			get
			{
				return (this.enemyCharacterModel == null) ? string.Empty : this.enemyCharacterModel.Clan.Name;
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
				return (this.enemyCharacterModel == null) ? 0u : this.enemyCharacterModel.Rarity;
			}
		}

		public uint CharacterAttributeID
		{
			get
			{
				return (this.enemyCharacterModel == null) ? 0u : this.enemyCharacterModel.AttributeID;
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
				return this.enemyCharacterModel != null;
			}
		}

		public CharacterTypeModel CurrentCharacterTypeModel
		{
			get
			{
				// No null guard here, so read it only when HasCharacter is true, or it throws a
				// NullReferenceException.
				return this.enemyCharacterModel.CharacterTypeModel;
			}
		}

		/// <summary>
		/// The empty default handler lets every setter call Invoke without a null check, including
		/// the setters called from the constructor.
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

		public DeckEnemyCharacterViewModel(EnemyCharacter enemyCharacterModel, byte? slotID, bool isCostOver, bool showCostOver)
		{
			this.enemyCharacterModel = enemyCharacterModel;
			// Setting values through the properties raises each change event once during
			// construction. At that point only the default empty handlers are attached.
			this.SlotID = slotID;
			this.IsCostOver = isCostOver;
			this.ShowCostOver = showCostOver;
		}

		public T GetSpecialFeature<T>() where T : class, ISpecialFeature
		{
			// Always returns null, so enemies expose no special features through this view.
			return default(T);
		}
	}
}
