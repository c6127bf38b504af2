/*
 * Holds one loot row that links a gift ID with a grade and a type, both cast from signed 32-bit
 * values by Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LootMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public LootMasterEntry() {}

		public LootMasterEntry(IDictionary dict) : base(dict) {}

		public uint GiftID { get; private set; }

		public LootMasterEntry.LootGrade Grade { get; private set; }

		public LootMasterEntry.LootType Type { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			GiftID = Convert.ToUInt32(dict["gift_id"]);
			// The casts do not check the value, so a grade of 50 or a type of 20 is stored
			// unchanged even though no member has that number.
			Grade = (LootMasterEntry.LootGrade)Convert.ToInt32(dict["grade"]);
			Type = (LootMasterEntry.LootType)Convert.ToInt32(dict["type"]);
		}
	
		/// <summary>
		/// LIMITED through RARE take the values 0 to 13 in order of declaration (Wood 1,
		/// GradeSpecial 12). Bronze and Platinum are pinned at 101 and 104.
		/// </summary>
		public enum LootGrade
		{
			LIMITED,
			Wood,
			Iron,
			Silver,
			Gold,
			GRADE_A,
			GRADE_S,
			GRADE_SS,
			GRADE_SSS,
			GradeB,
			GradeA,
			GradeS,
			GradeSpecial,
			RARE,
			Bronze = 101,
			Platinum = 104
		}
	
		/// <summary>
		/// The members take the values 0 to 9 in order, from Flood 0 to Drop 9, so reordering them
		/// would change how the stored numbers are read.
		/// </summary>
		public enum LootType
		{
			Flood,
			GotItem,
			Capture_Chara,
			Item,
			ChibiChara,
			WarFieldCaptureCharacter,
			Rare,
			ITEM_TREASURE_BOX,
			Capture,
			Drop
		}
	}
}
