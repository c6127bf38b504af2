using System.Collections.Generic;
using Landetix.Model.Character.Evolution;

namespace Landetix.Model.Character.LimitBreak
{
	// Token: 0x020005AB RID: 1451
	public class LimitBreakResult
	{
		// Token: 0x060018FA RID: 6394 RVA: 0x000B6EF7 File Offset: 0x000B50F7
		public LimitBreakResult()
		{
		}

		// Token: 0x170005E6 RID: 1510
		// (get) Token: 0x060018FB RID: 6395 RVA: 0x000B6EFF File Offset: 0x000B50FF
		// (set) Token: 0x060018FC RID: 6396 RVA: 0x000B6F07 File Offset: 0x000B5107
		public IList<IRequiredItem> MaterialItems { get; set; }

		// Token: 0x170005E7 RID: 1511
		// (get) Token: 0x060018FD RID: 6397 RVA: 0x000B6F10 File Offset: 0x000B5110
		// (set) Token: 0x060018FE RID: 6398 RVA: 0x000B6F18 File Offset: 0x000B5118
		public uint CharacterID { get; set; }

		// Token: 0x170005E8 RID: 1512
		// (get) Token: 0x060018FF RID: 6399 RVA: 0x000B6F21 File Offset: 0x000B5121
		// (set) Token: 0x06001900 RID: 6400 RVA: 0x000B6F29 File Offset: 0x000B5129
		public uint CharacterInstanceID { get; set; }

		// Token: 0x170005E9 RID: 1513
		// (get) Token: 0x06001901 RID: 6401 RVA: 0x000B6F32 File Offset: 0x000B5132
		// (set) Token: 0x06001902 RID: 6402 RVA: 0x000B6F3A File Offset: 0x000B513A
		public uint BeforeCharacterMaxLevel { get; set; }

		// Token: 0x170005EA RID: 1514
		// (get) Token: 0x06001903 RID: 6403 RVA: 0x000B6F43 File Offset: 0x000B5143
		// (set) Token: 0x06001904 RID: 6404 RVA: 0x000B6F4B File Offset: 0x000B514B
		public uint AfterCharacterMaxLevel { get; set; }

		// Token: 0x170005EB RID: 1515
		// (get) Token: 0x06001905 RID: 6405 RVA: 0x000B6F54 File Offset: 0x000B5154
		// (set) Token: 0x06001906 RID: 6406 RVA: 0x000B6F5C File Offset: 0x000B515C
		public uint CharacterLevel { get; set; }

		// Token: 0x170005EC RID: 1516
		// (get) Token: 0x06001907 RID: 6407 RVA: 0x000B6F65 File Offset: 0x000B5165
		// (set) Token: 0x06001908 RID: 6408 RVA: 0x000B6F6D File Offset: 0x000B516D
		public uint CharacterLife { get; set; }

		// Token: 0x170005ED RID: 1517
		// (get) Token: 0x06001909 RID: 6409 RVA: 0x000B6F76 File Offset: 0x000B5176
		// (set) Token: 0x0600190A RID: 6410 RVA: 0x000B6F7E File Offset: 0x000B517E
		public uint CharacterAttack { get; set; }

		// Token: 0x170005EE RID: 1518
		// (get) Token: 0x0600190B RID: 6411 RVA: 0x000B6F87 File Offset: 0x000B5187
		// (set) Token: 0x0600190C RID: 6412 RVA: 0x000B6F8F File Offset: 0x000B518F
		public uint CharacterDefense { get; set; }

		// Token: 0x170005EF RID: 1519
		// (get) Token: 0x0600190D RID: 6413 RVA: 0x000B6F98 File Offset: 0x000B5198
		// (set) Token: 0x0600190E RID: 6414 RVA: 0x000B6FA0 File Offset: 0x000B51A0
		public uint CharacterWisdom { get; set; }

		// Token: 0x170005F0 RID: 1520
		// (get) Token: 0x0600190F RID: 6415 RVA: 0x000B6FA9 File Offset: 0x000B51A9
		// (set) Token: 0x06001910 RID: 6416 RVA: 0x000B6FB1 File Offset: 0x000B51B1
		public string ActiveSkillName { get; set; }
	}
}
