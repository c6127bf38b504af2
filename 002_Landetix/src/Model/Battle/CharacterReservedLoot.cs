/*
 * Stores a loot entry's type, grade, item master-data name and element ID in plain settable
 * properties. The builder converts a list of loot models into a new list of these, one per model,
 * keeping the same order.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.WarField.Loot;

namespace Landetix.Model.Battle
{
	public class CharacterReservedLoot
	{
		public LootMasterEntry.LootType type { get; set; }
		public LootMasterEntry.LootGrade grade { get; set; }
		public string inMasterDataName { get; set; }
		public uint inElementID { get; set; }

		public CharacterReservedLoot() { }

		public CharacterReservedLoot(ILootModel lootModel)
		{
			this.type = lootModel.Type;
			this.grade = lootModel.Grade;
			// Reads through Gift and then ItemType, so both must be non-null on the loot model, or
			// this line throws.
			this.inMasterDataName = lootModel.Gift.ItemType.MasterDataName;
			this.inElementID = lootModel.Gift.ElementID;
		}
	}

	public static class CharacterReservedLootBuilder
	{
		public static List<CharacterReservedLoot> BuildByLootList(List<ILootModel> lootModels)
		{
			var reservedLoots = new List<CharacterReservedLoot>();

			foreach (var lootModel in lootModels)
			{
				reservedLoots.Add(new CharacterReservedLoot(lootModel));
			}

			return reservedLoots;
		}
	}
}
