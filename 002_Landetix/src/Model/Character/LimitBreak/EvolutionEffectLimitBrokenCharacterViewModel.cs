using Landetix.Model.Character.Evolution;

namespace Landetix.Model.Character.LimitBreak
{
	// Token: 0x020005AE RID: 1454
	public class EvolutionEffectLimitBrokenCharacterViewModel : IEvolutionEffectCharacterViewModel
	{
		// Token: 0x06001910 RID: 6416 RVA: 0x000B7090 File Offset: 0x000B5290
		public EvolutionEffectLimitBrokenCharacterViewModel(uint characterID, uint characterLevel, uint characterMaxLevel, uint life, uint attack, uint defense, uint wisdom, string activeSkillName)
		{
			// Immutable snapshot of the character after limit break, used for the evolution
			// effect.
			this.CharacterID = characterID;
			this.CharacterLevel = characterLevel;
			this.CharacterMaxLevel = characterMaxLevel;
			this.Life = life;
			// The attack argument is stored as Atk.
			this.Atk = attack;
			this.Defense = defense;
			this.Wisdom = wisdom;
			this.ActiveSkillName = activeSkillName;
		}

		// Token: 0x170005FC RID: 1532
		// (get) Token: 0x06001911 RID: 6417 RVA: 0x000B70E0 File Offset: 0x000B52E0
		// (set) Token: 0x06001912 RID: 6418 RVA: 0x000B70E8 File Offset: 0x000B52E8
		public uint CharacterID { get; private set; }

		// Token: 0x170005FD RID: 1533
		// (get) Token: 0x06001913 RID: 6419 RVA: 0x000B70F1 File Offset: 0x000B52F1
		// (set) Token: 0x06001914 RID: 6420 RVA: 0x000B70F9 File Offset: 0x000B52F9
		public uint CharacterLevel { get; private set; }

		// Token: 0x170005FE RID: 1534
		// (get) Token: 0x06001915 RID: 6421 RVA: 0x000B7102 File Offset: 0x000B5302
		// (set) Token: 0x06001916 RID: 6422 RVA: 0x000B710A File Offset: 0x000B530A
		public uint CharacterMaxLevel { get; private set; }

		// Token: 0x170005FF RID: 1535
		// (get) Token: 0x06001917 RID: 6423 RVA: 0x000B7113 File Offset: 0x000B5313
		// (set) Token: 0x06001918 RID: 6424 RVA: 0x000B711B File Offset: 0x000B531B
		public uint Life { get; private set; }

		// Token: 0x17000600 RID: 1536
		// (get) Token: 0x06001919 RID: 6425 RVA: 0x000B7124 File Offset: 0x000B5324
		// (set) Token: 0x0600191A RID: 6426 RVA: 0x000B712C File Offset: 0x000B532C
		public uint Atk { get; private set; }

		// Token: 0x17000601 RID: 1537
		// (get) Token: 0x0600191B RID: 6427 RVA: 0x000B7135 File Offset: 0x000B5335
		// (set) Token: 0x0600191C RID: 6428 RVA: 0x000B713D File Offset: 0x000B533D
		public uint Defense { get; private set; }

		// Token: 0x17000602 RID: 1538
		// (get) Token: 0x0600191D RID: 6429 RVA: 0x000B7146 File Offset: 0x000B5346
		// (set) Token: 0x0600191E RID: 6430 RVA: 0x000B714E File Offset: 0x000B534E
		public uint Wisdom { get; private set; }

		// Token: 0x17000603 RID: 1539
		// (get) Token: 0x0600191F RID: 6431 RVA: 0x000B7157 File Offset: 0x000B5357
		// (set) Token: 0x06001920 RID: 6432 RVA: 0x000B715F File Offset: 0x000B535F
		public string ActiveSkillName { get; private set; }
	}
}
