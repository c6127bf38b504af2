/*
 * Holds the combo state for one active-skill action: the combo kind bits, the participating
 * character ids, display data for effects and logs, and the damage multiplier that the skill
 * creator applies to physical and wis damage.
 */
using Landetix.Dao.MasterData;
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
	public class ActiveSkillComboInfo
	{
		private const float damageScale2nd = 1.1f;
		private const float damageScale3rd = 1.2f;
		
		public const int comboNumMax  = 3;	// 最大で何人まで2nd,3rdに参加できるか
		public ActiveSkillComboType comboType;
		public int comboIndex = -1;
		public List<int> comboCharaIds = new List<int>(); //!< 自身も含む
		public List<int> comboBattleCharaIds = new List<int>(); //!< 自身も含む
		public PawnAttribute attribute;
		public Side side;	// 演出や、ログの表示用
		public string clanName = string.Empty;	// for 演出, ログの表示
		public int clanId	= -1;	// for ログの表示
		
		/// <summary>
		/// Bit 2 of the combo type marks a clan combo and bit 1 marks a pawn-attribute combo, so
		/// both can be true at once.
		/// </summary>
		public bool IsComboClan { get { return ((int)comboType & 2) > 0; } }
		public bool IsComboPawnAttribute { get { return ((int)comboType & 1) > 0; } }
		public int comboCount { get { return comboCharaIds.Count; } }

		public float DamageCoeff
		{
			get
			{
				// Index 0 or the default -1 gives 1.0, index 1 gives 1.1, and any index of 2 or
				// more gives 1.2.
				if (comboIndex <= 0) {
					return 1.0f;
				} else if (comboIndex == 1) {
					return damageScale2nd;
				} else {
					return damageScale3rd;
				}
			}
		}
		
		public ActiveSkillComboInfo Clone()
		{
			ActiveSkillComboInfo info = new ActiveSkillComboInfo ();
			info.comboIndex = this.comboIndex;
			info.comboType = this.comboType;
			info.comboCharaIds = new List<int>(this.comboCharaIds);
			info.comboBattleCharaIds = new List<int>(this.comboBattleCharaIds);
			info.attribute = this.attribute;
			info.clanName = this.clanName;
			info.clanId = this.clanId;
			info.side = (this.side == null) ? null : this.side.Clone();
			
			return info;
		}
	}
}
