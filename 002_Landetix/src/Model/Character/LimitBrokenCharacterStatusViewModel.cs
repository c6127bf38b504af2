using System;
using System.Collections.Generic;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
	// Token: 0x020006D3 RID: 1747
	public class LimitBrokenCharacterStatusViewModel : ICharacterStatusViewModel
	{
		// Token: 0x06002600 RID: 9728 RVA: 0x000DA084 File Offset: 0x000D8284
		public LimitBrokenCharacterStatusViewModel(IUserCharacter character, uint maxLv, IList<ITraitViewModel> innateTraitViewModels, IList<ITraitViewModel> inheritedTraitViewModels, IList<IResistanceViewModel> resistanceViewModels)
		{
			// The new cap may equal the current one but never be lower, which keeps MaxLevelAdded
			// from underflowing.
			if (maxLv < character.CharacterMaxLevel)
			{
				throw new Exception(string.Format("maxLv {0} is MUST BE equal or more than the currenct MaxLevel {1}", maxLv, character.CharacterMaxLevel));
			}
			this.character = character;
			this.afterMaxLv = maxLv;
			this.InnateTraitViewModels = innateTraitViewModels;
			this.InheritedTraitViewModels = inheritedTraitViewModels;
			this.ResistanceViewModels = resistanceViewModels;
			this.BaseCharacterCharacterTypeViewType = BaseCharacterCharacterTypeViewType.Simple;
		}

		// Token: 0x1400008B RID: 139
		// (add) Token: 0x06002601 RID: 9729 RVA: 0x000DA0F0 File Offset: 0x000D82F0
		// (remove) Token: 0x06002602 RID: 9730 RVA: 0x000DA108 File Offset: 0x000D8308
		public event Action<ICharacterTypeViewModel> CharacterTypeTapped = delegate(ICharacterTypeViewModel a)
		{
		};

		// Token: 0x17000934 RID: 2356
		// (get) Token: 0x06002603 RID: 9731 RVA: 0x000DA120 File Offset: 0x000D8320
		// (set) Token: 0x06002604 RID: 9732 RVA: 0x000DA128 File Offset: 0x000D8328
		public uint? FormerLife { get; set; }

		// Token: 0x17000935 RID: 2357
		// (get) Token: 0x06002605 RID: 9733 RVA: 0x000DA131 File Offset: 0x000D8331
		// (set) Token: 0x06002606 RID: 9734 RVA: 0x000DA139 File Offset: 0x000D8339
		public uint? FormerAttack { get; set; }

		// Token: 0x17000936 RID: 2358
		// (get) Token: 0x06002607 RID: 9735 RVA: 0x000DA142 File Offset: 0x000D8342
		// (set) Token: 0x06002608 RID: 9736 RVA: 0x000DA14A File Offset: 0x000D834A
		public uint? FormerWisdom { get; set; }

		// Token: 0x17000937 RID: 2359
		// (get) Token: 0x06002609 RID: 9737 RVA: 0x000DA153 File Offset: 0x000D8353
		// (set) Token: 0x0600260A RID: 9738 RVA: 0x000DA15B File Offset: 0x000D835B
		public uint? FormerLuck { get; set; }

		// Token: 0x17000938 RID: 2360
		// (get) Token: 0x0600260B RID: 9739 RVA: 0x000DA164 File Offset: 0x000D8364
		// (set) Token: 0x0600260C RID: 9740 RVA: 0x000DA16C File Offset: 0x000D836C
		public uint? FormerDefense { get; set; }

		// Token: 0x17000939 RID: 2361
		// (get) Token: 0x0600260D RID: 9741 RVA: 0x000DA175 File Offset: 0x000D8375
		public uint CharacterID
		{
			get
			{
				return this.character.CharacterID;
			}
		}

		// Token: 0x1700093A RID: 2362
		// (get) Token: 0x0600260E RID: 9742 RVA: 0x000DA182 File Offset: 0x000D8382
		public uint CharacterAttributeID
		{
			get
			{
				return this.character.AttributeID;
			}
		}

		// Token: 0x1700093B RID: 2363
		// (get) Token: 0x0600260F RID: 9743 RVA: 0x000DA18F File Offset: 0x000D839F
		public uint CharacterBelongingTo
		{
			get
			{
				return this.character.BelongingTo;
			}
		}

		// Token: 0x1700093C RID: 2364
		// (get) Token: 0x06002610 RID: 9744 RVA: 0x000DA19C File Offset: 0x000D839C
		public uint CharacterRarity
		{
			get
			{
				return this.character.Rarity;
			}
		}

		// Token: 0x1700093D RID: 2365
		// (get) Token: 0x06002611 RID: 9745 RVA: 0x000DA1A9 File Offset: 0x000D83A9
		public string CharacterName
		{
			get
			{
				return this.character.Name;
			}
		}

		// Token: 0x1700093E RID: 2366
		// (get) Token: 0x06002612 RID: 9746 RVA: 0x000DA1B6 File Offset: 0x000D83B6
		public string CharacterNickname
		{
			get
			{
				return this.character.Nickname;
			}
		}

		// Token: 0x1700093F RID: 2367
		// (get) Token: 0x06002613 RID: 9747 RVA: 0x000DA1C3 File Offset: 0x000D83C3
		public uint CharacterCurrentLevel
		{
			get
			{
				// Unlike the evolved view, current stats and level come from the user's character.
				return this.character.CharacterLevel;
			}
		}

		// Token: 0x17000940 RID: 2368
		// (get) Token: 0x06002614 RID: 9748 RVA: 0x000DA1D0 File Offset: 0x000D83D0
		public uint CharacterTypeMaturityMax
		{
			get
			{
				return this.character.CurrentCharacterTypeMaturityMax;
			}
		}

		// Token: 0x17000941 RID: 2369
		// (get) Token: 0x06002615 RID: 9749 RVA: 0x000DA1DD File Offset: 0x000D83DD
		public uint CharacterTypeMaturity
		{
			get
			{
				return this.character.CharacterTypeMaturity;
			}
		}

		// Token: 0x17000942 RID: 2370
		// (get) Token: 0x06002616 RID: 9750 RVA: 0x000DA1EA File Offset: 0x000D83EA
		public bool IsCharacterOnMaturePhase
		{
			get
			{
				return this.character.IsCharacterOnMaturePhase;
			}
		}

		// Token: 0x17000943 RID: 2371
		// (get) Token: 0x06002617 RID: 9751 RVA: 0x000DA1F7 File Offset: 0x000D83F7
		public uint CharacterLife
		{
			get
			{
				return this.character.Life;
			}
		}

		// Token: 0x17000944 RID: 2372
		// (get) Token: 0x06002618 RID: 9752 RVA: 0x000DA204 File Offset: 0x000D8404
		public uint CharacterAttack
		{
			get
			{
				return this.character.Attack;
			}
		}

		// Token: 0x17000945 RID: 2373
		// (get) Token: 0x06002619 RID: 9753 RVA: 0x000DA211 File Offset: 0x000D8411
		public uint CharacterWisdom
		{
			get
			{
				return this.character.Wisdom;
			}
		}

		// Token: 0x17000946 RID: 2374
		// (get) Token: 0x0600261A RID: 9754 RVA: 0x000DA21E File Offset: 0x000D841E
		public uint CharacterDefense
		{
			get
			{
				return this.character.Defense;
			}
		}

		// Token: 0x17000947 RID: 2375
		// (get) Token: 0x0600261B RID: 9755 RVA: 0x000DA22B File Offset: 0x000D842B
		public uint CharacterMaxLuck
		{
			get
			{
				return this.character.LuckMax;
			}
		}

		// Token: 0x17000948 RID: 2376
		// (get) Token: 0x0600261C RID: 9756 RVA: 0x000DA238 File Offset: 0x000D8438
		public uint CharacterLuck
		{
			get
			{
				return this.character.Luck;
			}
		}

		// Token: 0x17000949 RID: 2377
		// (get) Token: 0x0600261D RID: 9757 RVA: 0x000DA245 File Offset: 0x000D8445
		public CharacterTypeModel CharacterTypeModel
		{
			get
			{
				return this.character.CharacterTypeModel;
			}
		}

		// Token: 0x1700094A RID: 2378
		// (get) Token: 0x0600261E RID: 9758 RVA: 0x000DA252 File Offset: 0x000D8452
		public uint CharacterAttackRankID
		{
			get
			{
				return this.character.RankOfAttack.ID;
			}
		}

		// Token: 0x1700094B RID: 2379
		// (get) Token: 0x0600261F RID: 9759 RVA: 0x000DA25F File Offset: 0x000D845F
		public uint CharacterDefenseRankID
		{
			get
			{
				return this.character.RankOfDefense.ID;
			}
		}

		// Token: 0x1700094C RID: 2380
		// (get) Token: 0x06002620 RID: 9760 RVA: 0x000DA26C File Offset: 0x000D846C
		public uint CharacterWisdomRankID
		{
			get
			{
				return this.character.RankOfWisdom.ID;
			}
		}

		// Token: 0x1700094D RID: 2381
		// (get) Token: 0x06002621 RID: 9761 RVA: 0x000DA279 File Offset: 0x000D8479
		public uint CharacterMaxLevel
		{
			get
			{
				// Shows the cap after the break, not the character's current cap.
				return this.afterMaxLv;
			}
		}

		// Token: 0x1700094E RID: 2382
		// (get) Token: 0x06002622 RID: 9762 RVA: 0x000DA281 File Offset: 0x000D8481
		public uint CharacterExpDiffForCurrentLevel
		{
			get
			{
				// Below the level model's max it returns the experience to the next level; at the
				// max it returns 0.
				if (this.character.CharacterLevel < this.character.CharacterLevelModel.MaxLevel)
				{
					return this.character.CharacterModel.GetRequiredExpDiffOfLevel(this.character.CharacterLevel);
				}
				return 0u;
			}
		}

		// Token: 0x1700094F RID: 2383
		// (get) Token: 0x06002623 RID: 9763 RVA: 0x000DA2BD File Offset: 0x000D84BD
		public uint CharacterExpForCurrentLevel
		{
			get
			{
				return this.character.CharacterExpOfCurrentLevel;
			}
		}

		// Token: 0x17000950 RID: 2384
		// (get) Token: 0x06002624 RID: 9764 RVA: 0x000DA2CA File Offset: 0x000D84CA
		public string BattleSkillName
		{
			get
			{
				return this.character.BattleActiveSkillName;
			}
		}

		// Token: 0x17000951 RID: 2385
		// (get) Token: 0x06002625 RID: 9765 RVA: 0x000DA2D7 File Offset: 0x000D84D7
		// (set) Token: 0x06002626 RID: 9766 RVA: 0x000DA2DF File Offset: 0x000D84DF
		public IList<ITraitViewModel> InnateTraitViewModels { get; private set; }

		// Token: 0x17000952 RID: 2386
		// (get) Token: 0x06002627 RID: 9767 RVA: 0x000DA2E8 File Offset: 0x000D84E8
		// (set) Token: 0x06002628 RID: 9768 RVA: 0x000DA2F0 File Offset: 0x000D84F0
		public IList<ITraitViewModel> InheritedTraitViewModels { get; private set; }

		// Token: 0x17000953 RID: 2387
		// (get) Token: 0x06002629 RID: 9769 RVA: 0x000DA2F9 File Offset: 0x000D84F9
		// (set) Token: 0x0600262A RID: 9770 RVA: 0x000DA301 File Offset: 0x000D8501
		public IList<IResistanceViewModel> ResistanceViewModels { get; private set; }

		// Token: 0x17000954 RID: 2388
		// (get) Token: 0x0600262B RID: 9771 RVA: 0x000DA30A File Offset: 0x000D850A
		public uint ExpAdded
		{
			get
			{
				return 0u;
			}
		}

		// Token: 0x17000955 RID: 2389
		// (get) Token: 0x0600262C RID: 9772 RVA: 0x000DA30D File Offset: 0x000D850D
		public uint MaturityAdded
		{
			get
			{
				return 0u;
			}
		}

		// Token: 0x17000956 RID: 2390
		// (get) Token: 0x0600262D RID: 9773 RVA: 0x000DA310 File Offset: 0x000D8510
		public uint MaxLevelAdded
		{
			get
			{
				// The constructor check keeps this non-negative: 70 after and 60 before gives 10.
				return this.afterMaxLv - this.character.CharacterMaxLevel;
			}
		}

		// Token: 0x17000957 RID: 2391
		// (get) Token: 0x0600262E RID: 9774 RVA: 0x000DA323 File Offset: 0x000D8523
		public bool IsInheritedTraitSlotOpened
		{
			get
			{
				// A limit break never opens an inherited trait slot in this view.
				return false;
			}
		}

		// Token: 0x17000958 RID: 2392
		// (get) Token: 0x0600262F RID: 9775 RVA: 0x000DA326 File Offset: 0x000D8526
		// (set) Token: 0x06002630 RID: 9776 RVA: 0x000DA32E File Offset: 0x000D852E
		public byte? UnitID { get; set; }

		// Token: 0x17000959 RID: 2393
		// (get) Token: 0x06002631 RID: 9777 RVA: 0x000DA337 File Offset: 0x000D8537
		public CharacterModel Character
		{
			get
			{
				return this.character.CharacterModel;
			}
		}

		// Token: 0x1700095A RID: 2394
		// (get) Token: 0x06002632 RID: 9778 RVA: 0x000DA344 File Offset: 0x000D8544
		// (set) Token: 0x06002633 RID: 9779 RVA: 0x000DA34C File Offset: 0x000D854C
		public BaseCharacterCharacterTypeViewType BaseCharacterCharacterTypeViewType { get; private set; }

		// Token: 0x06002634 RID: 9780 RVA: 0x000DA355 File Offset: 0x000D8555
		public void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel)
		{
			// Safe to raise without a null check because the event starts with an empty handler.
			this.CharacterTypeTapped(characterTypeViewModel);
		}

		// Token: 0x04001CBA RID: 7354
		private IUserCharacter character;

		// Token: 0x04001CBB RID: 7355
		private uint afterMaxLv;
	}
}
