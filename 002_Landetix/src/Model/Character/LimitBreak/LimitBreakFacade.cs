using System;
using System.Collections.Generic;
using Landetix.HadoopLogs;
using Landetix.Model.Character.Evolution;

namespace Landetix.Model.Character.LimitBreak
{
	// Token: 0x020006EC RID: 1772
	public class LimitBreakFacade
	{
		// Token: 0x060026DF RID: 9951 RVA: 0x000E0679 File Offset: 0x000DE879
		public LimitBreakFacade()
		{
			// The model must exist before Reset, because Reset sets BaseCharacter, which writes
			// through to the model.
			this.limitBreakModel = new LimitBreakModel();
			this.Reset();
		}

		// Token: 0x170009C3 RID: 2499
		// (get) Token: 0x060026E0 RID: 9952 RVA: 0x000E0692 File Offset: 0x000DE892
		// (set) Token: 0x060026E1 RID: 9953 RVA: 0x000E069A File Offset: 0x000DE89A
		public UserCharacterModel BaseCharacter
		{
			get
			{
				return this.baseCharacter;
			}
			private set
			{
				// The model is updated first so it rebuilds its required items for the new
				// character before they are read.
				this.limitBreakModel.BaseCharacter = value;
				this.limitBreakModel.RetrieveRequiredItems(this.userRequiredItem);
				this.baseCharacter = value;
			}
		}

		// Token: 0x170009C4 RID: 2500
		// (get) Token: 0x060026E2 RID: 9954 RVA: 0x000E06C0 File Offset: 0x000DE8C0
		public bool HasBaseCharacter
		{
			get
			{
				return this.BaseCharacter != null;
			}
		}

		// Token: 0x170009C5 RID: 2501
		// (get) Token: 0x060026E3 RID: 9955 RVA: 0x000E06D1 File Offset: 0x000DE8D1
		// (set) Token: 0x060026E4 RID: 9956 RVA: 0x000E06D9 File Offset: 0x000DE8D9
		public IList<IUserRequiredItem> UserRequiredItem
		{
			get
			{
				return this.userRequiredItem;
			}
			private set
			{
				this.userRequiredItem = value;
			}
		}

		// Token: 0x170009C6 RID: 2502
		// (get) Token: 0x060026E5 RID: 9957 RVA: 0x000E06E4 File Offset: 0x000DE8E4
		public bool HasRequiredMaterials
		{
			get
			{
				// With an empty list this yields true, so a character needing no materials counts
				// as having them.
				foreach (IUserRequiredItem userRequiredItem in this.UserRequiredItem)
				{
					if (!userRequiredItem.HasRequiredNum)
					{
						return false;
					}
				}
				return true;
			}
		}

		// Token: 0x170009C7 RID: 2503
		// (get) Token: 0x060026E6 RID: 9958 RVA: 0x000E0744 File Offset: 0x000DE944
		public bool IsAbleToLimitBreak
		{
			get
			{
				// Also rejects a break that would leave the max level unchanged, e.g. a character
				// already at the master cap.
				return this.HasBaseCharacter && this.BaseCharacter.IsLimitBreakable && this.HasRequiredMaterials && this.BaseCharacter.CharacterMaxLevel != this.limitBreakModel.ExpectedMaxLv;
			}
		}

		// Token: 0x170009C8 RID: 2504
		// (get) Token: 0x060026E7 RID: 9959 RVA: 0x000E079B File Offset: 0x000DE99B
		public uint NextMaxLv
		{
			get
			{
				return this.limitBreakModel.ExpectedMaxLv;
			}
		}

		// Token: 0x060026E8 RID: 9960 RVA: 0x000E07A8 File Offset: 0x000DE9A8
		public UserCharacterModel SetBaseCharacter(uint id)
		{
			if (this.BaseCharacter != null)
			{
				// The previous character is removed from the builder before a new one is built.
				this.userCharacterBuilder.Remove(this.BaseCharacter);
			}
			this.BaseCharacter = this.userCharacterBuilder.BuildByID(id);
			return this.BaseCharacter;
		}

		// Token: 0x060026E9 RID: 9961 RVA: 0x000E07DA File Offset: 0x000DE9DA
		public void UnsetBaseCharacter()
		{
			if (this.BaseCharacter != null)
			{
				this.userCharacterBuilder.Remove(this.BaseCharacter);
			}
			this.BaseCharacter = null;
		}

		/// <summary>
		/// Raises the base character's max level to NextMaxLv, uses up the materials and logs the
		/// break; the facade is then empty again, ready for the next one.
		/// </summary>
		public LimitBreakResult Exec()
		{
			if (!this.IsAbleToLimitBreak)
			{
				throw new Exception("The base character can't be limit broken!");
			}
			LimitBreakResult result = new LimitBreakResult();
			// The material list is captured before ConsumeMaterials uses the materials up.
			result.MaterialItems = new List<IRequiredItem>(this.UserRequiredItem);
			result.CharacterID = this.BaseCharacter.CharacterID;
			result.CharacterInstanceID = this.BaseCharacter.InstanceID;
			result.BeforeCharacterMaxLevel = this.BaseCharacter.CharacterMaxLevel;
			IList<uint> materialItemIDs = this.GetMaterialItemIDs();

			this.BaseCharacter.CharacterMaxLevel = this.NextMaxLv;
			this.ConsumeMaterials();

			result.AfterCharacterMaxLevel = this.BaseCharacter.CharacterMaxLevel;
			result.CharacterLevel = this.BaseCharacter.CharacterLevel;
			result.CharacterLife = this.BaseCharacter.Life;
			result.CharacterAttack = this.BaseCharacter.Attack;
			result.CharacterDefense = this.BaseCharacter.Defense;
			result.CharacterWisdom = this.BaseCharacter.Wisdom;
			result.ActiveSkillName = this.BaseCharacter.BattleActiveSkillName;
			new LimitBreakLog(result.CharacterID, this.BaseCharacter.Rarity, this.BaseCharacter.CharacterLimitBreakLevel, materialItemIDs).Send();

			this.Reset();
			return result;
		}

		// Token: 0x060026EA RID: 9962 RVA: 0x000E0803 File Offset: 0x000DEA03
		private void Reset()
		{
			this.userCharacterBuilder = new UserCharacterBuilder();
			this.userRequiredItem = new List<IUserRequiredItem>();
			// Passing null resets the model so ExpectedMaxLv becomes 0.
			this.BaseCharacter = null;
		}

		// Token: 0x060026EB RID: 9963 RVA: 0x000E0828 File Offset: 0x000DEA28
		private void ConsumeMaterials()
		{
			if (this.limitBreakModel != null)
			{
				this.limitBreakModel.ConsumeAllItems();
			}
		}

		// Token: 0x060026EC RID: 9964 RVA: 0x000E0840 File Offset: 0x000DEA40
		private IList<uint> GetMaterialItemIDs()
		{
			IList<uint> materialItemIDs = new List<uint>();
			if (this.userRequiredItem != null)
			{
				// Each element is cast to the limit break material type; any other item type would
				// throw here.
				foreach (UserRequiredLimitBreakMaterialItemModel userRequiredLimitBreakMaterialItemModel in this.userRequiredItem)
				{
					materialItemIDs.Add(userRequiredLimitBreakMaterialItemModel.ID);
				}
			}
			return materialItemIDs;
		}

		// Token: 0x04001CE1 RID: 7393
		private UserCharacterModel baseCharacter;

		// Token: 0x04001CE2 RID: 7394
		private UserCharacterBuilder userCharacterBuilder;

		// Token: 0x04001CE3 RID: 7395
		private IList<IUserRequiredItem> userRequiredItem;

		// Token: 0x04001CE4 RID: 7396
		private readonly LimitBreakModel limitBreakModel;
	}
}
