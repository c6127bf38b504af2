using System;
using System.Collections.Generic;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
	// Token: 0x02000364 RID: 868
	public class EvolvedCharacterStatusViewModel : ICharacterStatusViewModel
	{
		// Token: 0x0600104E RID: 4174 RVA: 0x000780EA File Offset: 0x000762EA
		public EvolvedCharacterStatusViewModel(CharacterModel character, uint luck, IList<ITraitViewModel> innateTraitViewModels, IList<ITraitViewModel> inheritedTraitViewModels, IList<IResistanceViewModel> resistanceViewModels)
		{
			// Shows the character as freshly evolved, so level-based stats are read at level 1.
			this.character = character;
			this.CharacterLuck = luck;
			this.InnateTraitViewModels = innateTraitViewModels;
			this.InheritedTraitViewModels = inheritedTraitViewModels;
			this.ResistanceViewModels = resistanceViewModels;
			// Always starts in the simple character-type view.
			this.BaseCharacterCharacterTypeViewType = BaseCharacterCharacterTypeViewType.Simple;
		}

		// Token: 0x1400007E RID: 126
		// (add) Token: 0x0600104F RID: 4175 RVA: 0x00078118 File Offset: 0x00076318
		// (remove) Token: 0x06001050 RID: 4176 RVA: 0x00078130 File Offset: 0x00076330
		public event Action<ICharacterTypeViewModel> CharacterTypeTapped = delegate(ICharacterTypeViewModel a)
		{
		};

		// Token: 0x17000298 RID: 664
		// (get) Token: 0x06001051 RID: 4177 RVA: 0x00078148 File Offset: 0x00076348
		// (set) Token: 0x06001052 RID: 4178 RVA: 0x00078150 File Offset: 0x00076350
		public uint? FormerLife { get; set; }

		// Token: 0x17000299 RID: 665
		// (get) Token: 0x06001053 RID: 4179 RVA: 0x00078159 File Offset: 0x00076359
		// (set) Token: 0x06001054 RID: 4180 RVA: 0x00078161 File Offset: 0x00076361
		public uint? FormerAttack { get; set; }

		// Token: 0x1700029A RID: 666
		// (get) Token: 0x06001055 RID: 4181 RVA: 0x0007816A File Offset: 0x0007636A
		// (set) Token: 0x06001056 RID: 4182 RVA: 0x00078172 File Offset: 0x00076372
		public uint? FormerWisdom { get; set; }

		// Token: 0x1700029B RID: 667
		// (get) Token: 0x06001057 RID: 4183 RVA: 0x0007817B File Offset: 0x0007637B
		// (set) Token: 0x06001058 RID: 4184 RVA: 0x00078183 File Offset: 0x00076383
		public uint? FormerLuck { get; set; }

		// Token: 0x1700029C RID: 668
		// (get) Token: 0x06001059 RID: 4185 RVA: 0x0007818C File Offset: 0x0007638C
		// (set) Token: 0x0600105A RID: 4186 RVA: 0x00078194 File Offset: 0x00076394
		public uint? FormerDefense { get; set; }

		// Token: 0x1700029D RID: 669
		// (get) Token: 0x0600105B RID: 4187 RVA: 0x0007819D File Offset: 0x0007639D
		public uint CharacterID
		{
			get
			{
				return this.character.CharacterID;
			}
		}

		// Token: 0x1700029E RID: 670
		// (get) Token: 0x0600105C RID: 4188 RVA: 0x000781AA File Offset: 0x000763AA
		public uint CharacterAttributeID
		{
			get
			{
				return this.character.AttributeID;
			}
		}

		// Token: 0x1700029F RID: 671
		// (get) Token: 0x0600105D RID: 4189 RVA: 0x000781B7 File Offset: 0x000763B7
		public uint CharacterBelongingTo
		{
			get
			{
				return this.character.BelongingTo;
			}
		}

		// Token: 0x170002A0 RID: 672
		// (get) Token: 0x0600105E RID: 4190 RVA: 0x000781C4 File Offset: 0x000763C4
		public uint CharacterRarity
		{
			get
			{
				return this.character.Rarity;
			}
		}

		// Token: 0x170002A1 RID: 673
		// (get) Token: 0x0600105F RID: 4191 RVA: 0x000781D1 File Offset: 0x000763D1
		public string CharacterName
		{
			get
			{
				return this.character.Name;
			}
		}

		// Token: 0x170002A2 RID: 674
		// (get) Token: 0x06001060 RID: 4192 RVA: 0x000781DE File Offset: 0x000763DE
		public string CharacterNickname
		{
			get
			{
				return this.character.Nickname;
			}
		}

		// Token: 0x170002A3 RID: 675
		// (get) Token: 0x06001061 RID: 4193 RVA: 0x000781EB File Offset: 0x000763EB
		public uint CharacterCurrentLevel
		{
			get
			{
				// An evolved character is shown at level 1, not at the user's current level.
				return 1u;
			}
		}

		// Token: 0x170002A4 RID: 676
		// (get) Token: 0x06001062 RID: 4194 RVA: 0x000781EE File Offset: 0x000763EE
		public uint CharacterTypeMaturityMax
		{
			get
			{
				// Read through the Character property, which can be replaced after construction.
				return this.Character.CharacterTypeMaturityMax;
			}
		}

		// Token: 0x170002A5 RID: 677
		// (get) Token: 0x06001063 RID: 4195 RVA: 0x000781FB File Offset: 0x000763FB
		public uint CharacterTypeMaturity
		{
			get
			{
				// Maturity restarts at zero after evolution.
				return 0u;
			}
		}

		// Token: 0x170002A6 RID: 678
		// (get) Token: 0x06001064 RID: 4196 RVA: 0x000781FE File Offset: 0x000763FE
		public bool IsCharacterOnMaturePhase
		{
			get
			{
				// A freshly evolved character is never in the mature phase.
				return false;
			}
		}

		// Token: 0x170002A7 RID: 679
		// (get) Token: 0x06001065 RID: 4197 RVA: 0x00078201 File Offset: 0x00076401
		public uint CharacterLife
		{
			get
			{
				// Only life adds the luck bonus; attack, wisdom and defense use the bare level 1
				// value.
				return this.character.GetLifeOfLevel(1u) + this.character.GetLuckLifeBonusOfLuck(this.CharacterLuck);
			}
		}

		// Token: 0x170002A8 RID: 680
		// (get) Token: 0x06001066 RID: 4198 RVA: 0x00078220 File Offset: 0x00076420
		public uint CharacterAttack
		{
			get
			{
				return this.character.GetAtkOfLevel(1u);
			}
		}

		// Token: 0x170002A9 RID: 681
		// (get) Token: 0x06001067 RID: 4199 RVA: 0x00078233 File Offset: 0x00076433
		public uint CharacterWisdom
		{
			get
			{
				return this.character.GetWisdomOfLevel(1u);
			}
		}

		// Token: 0x170002AA RID: 682
		// (get) Token: 0x06001068 RID: 4200 RVA: 0x00078246 File Offset: 0x00076446
		public uint CharacterDefense
		{
			get
			{
				return this.character.GetDefenseOfLevel(1u);
			}
		}

		// Token: 0x170002AB RID: 683
		// (get) Token: 0x06001069 RID: 4201 RVA: 0x00078259 File Offset: 0x00076459
		public uint CharacterMaxLuck
		{
			get
			{
				return this.character.LuckMax;
			}
		}

		// Token: 0x170002AC RID: 684
		// (get) Token: 0x0600106A RID: 4202 RVA: 0x00078266 File Offset: 0x00076466
		// (set) Token: 0x0600106B RID: 4203 RVA: 0x0007826E File Offset: 0x0007646E
		public uint CharacterLuck { get; private set; }

		// Token: 0x170002AD RID: 685
		// (get) Token: 0x0600106C RID: 4204 RVA: 0x00078277 File Offset: 0x00076477
		public CharacterTypeModel CharacterTypeModel
		{
			get
			{
				return this.character.CharacterTypeModel;
			}
		}

		// Token: 0x170002AE RID: 686
		// (get) Token: 0x0600106D RID: 4205 RVA: 0x00078284 File Offset: 0x00076484
		public uint CharacterAttackRankID
		{
			get
			{
				return this.character.RankOfAttack.ID;
			}
		}

		// Token: 0x170002AF RID: 687
		// (get) Token: 0x0600106E RID: 4206 RVA: 0x00078291 File Offset: 0x00076491
		public uint CharacterDefenseRankID
		{
			get
			{
				return this.character.RankOfDefense.ID;
			}
		}

		// Token: 0x170002B0 RID: 688
		// (get) Token: 0x0600106F RID: 4207 RVA: 0x0007829E File Offset: 0x0007649E
		public uint CharacterWisdomRankID
		{
			get
			{
				return this.character.RankOfWisdom.ID;
			}
		}

		// Token: 0x170002B1 RID: 689
		// (get) Token: 0x06001070 RID: 4208 RVA: 0x000782AB File Offset: 0x000764AB
		public uint CharacterMaxLevel
		{
			get
			{
				return this.character.EnhancementLevelMax;
			}
		}

		// Token: 0x170002B2 RID: 690
		// (get) Token: 0x06001071 RID: 4209 RVA: 0x000782B8 File Offset: 0x000764B8
		public uint CharacterExpDiffForCurrentLevel
		{
			get
			{
				// Experience needed to leave level 1, paired with zero experience gained so far.
				return this.character.GetRequiredExpDiffOfLevel(1u);
			}
		}

		// Token: 0x170002B3 RID: 691
		// (get) Token: 0x06001072 RID: 4210 RVA: 0x000782CB File Offset: 0x000764CB
		public uint CharacterExpForCurrentLevel
		{
			get
			{
				// Experience within the current level is always zero for a fresh level 1
				// character.
				return 0u;
			}
		}

		// Token: 0x170002B4 RID: 692
		// (get) Token: 0x06001073 RID: 4211 RVA: 0x000782CE File Offset: 0x000764CE
		public string BattleSkillName
		{
			get
			{
				return this.character.BattleActiveSkillName;
			}
		}

		// Token: 0x170002B5 RID: 693
		// (get) Token: 0x06001074 RID: 4212 RVA: 0x000782DB File Offset: 0x000764DB
		// (set) Token: 0x06001075 RID: 4213 RVA: 0x000782E3 File Offset: 0x000764E3
		public IList<ITraitViewModel> InnateTraitViewModels { get; private set; }

		// Token: 0x170002B6 RID: 694
		// (get) Token: 0x06001076 RID: 4214 RVA: 0x000782EC File Offset: 0x000764EC
		// (set) Token: 0x06001077 RID: 4215 RVA: 0x000782F4 File Offset: 0x000764F4
		public IList<ITraitViewModel> InheritedTraitViewModels { get; private set; }

		// Token: 0x170002B7 RID: 695
		// (get) Token: 0x06001078 RID: 4216 RVA: 0x000782FD File Offset: 0x000764FD
		// (set) Token: 0x06001079 RID: 4217 RVA: 0x00078305 File Offset: 0x00076505
		public IList<IResistanceViewModel> ResistanceViewModels { get; private set; }

		// Token: 0x170002B8 RID: 696
		// (get) Token: 0x0600107A RID: 4218 RVA: 0x0007830E File Offset: 0x0007650E
		public uint ExpAdded
		{
			get
			{
				// This view shows no gains, so the added values are all zero.
				return 0u;
			}
		}

		// Token: 0x170002B9 RID: 697
		// (get) Token: 0x0600107B RID: 4219 RVA: 0x00078311 File Offset: 0x00076511
		public uint MaturityAdded
		{
			get
			{
				return 0u;
			}
		}

		// Token: 0x170002BA RID: 698
		// (get) Token: 0x0600107C RID: 4220 RVA: 0x00078314 File Offset: 0x00076514
		public uint MaxLevelAdded
		{
			get
			{
				return 0u;
			}
		}

		// Token: 0x170002BB RID: 699
		// (get) Token: 0x0600107D RID: 4221 RVA: 0x00078317 File Offset: 0x00076517
		public bool IsInheritedTraitSlotOpened
		{
			get
			{
				// The inherited trait slot is never shown as newly opened here.
				return false;
			}
		}

		// Token: 0x170002BC RID: 700
		// (get) Token: 0x0600107E RID: 4222 RVA: 0x0007831A File Offset: 0x0007651A
		// (set) Token: 0x0600107F RID: 4223 RVA: 0x00078322 File Offset: 0x00076522
		public byte? UnitID { get; set; }

		// (get) Token: 0x06001080 RID: 4224 RVA: 0x0007832B File Offset: 0x0007652B
		// (set) Token: 0x06001081 RID: 4225 RVA: 0x00078333 File Offset: 0x00076533
		public CharacterModel Character
		{
			get
			{
				return this.character;
			}
			set
			{
				// Replacing the character changes every derived stat, since they are read on each
				// access.
				this.character = value;
			}
		}

		// Token: 0x170002C0 RID: 704
		// (get) Token: 0x06001082 RID: 4226 RVA: 0x0007833C File Offset: 0x0007653C
		// (set) Token: 0x06001083 RID: 4227 RVA: 0x00078344 File Offset: 0x00076544
		public BaseCharacterCharacterTypeViewType BaseCharacterCharacterTypeViewType { get; private set; }

		// Token: 0x06001084 RID: 4228 RVA: 0x0007834D File Offset: 0x0007654D
		public void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel)
		{
			// The event starts with an empty handler, so raising it needs no null check.
			this.CharacterTypeTapped(characterTypeViewModel);
		}

		// Token: 0x0400158C RID: 5516
		private CharacterModel character;
	}
}
