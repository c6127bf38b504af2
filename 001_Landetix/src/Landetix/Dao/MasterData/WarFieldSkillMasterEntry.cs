/*
 * Holds one war field skill row, read by Init from a dictionary with snake_case keys. It keeps the
 * name and description, image ID, action count, duration in rounds, required rank, target type and
 * type, and a minimum and maximum effect rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldSkillMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldSkillMasterEntry() {}

		public WarFieldSkillMasterEntry(IDictionary dict) : base(dict) {}

		public uint ActionCount { get; private set; }

		public string Description { get; private set; }

		public uint DurationRound { get; private set; }

		public uint ImageID { get; private set; }

		public float MaxEffectRate { get; private set; }

		public float MinEffectRate { get; private set; }

		public string Name { get; private set; }

		public int RequiredRank { get; private set; }

		public uint TargetType { get; private set; }

		public uint Type { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ActionCount = Convert.ToUInt32(dict["action_count"]);
			Description = Convert.ToString(dict["description"]);
			DurationRound = Convert.ToUInt32(dict["duration_round"]);
			ImageID = Convert.ToUInt32(dict["image_id"]);
			// Effect rates are read as float, so a double value in the row is narrowed to float
			// precision.
			MaxEffectRate = Convert.ToSingle(dict["max_effect_rate"]);
			MinEffectRate = Convert.ToSingle(dict["min_effect_rate"]);
			Name = Convert.ToString(dict["name"]);
			// RequiredRank is the only signed column here, so a negative rank reads without an
			// overflow.
			RequiredRank = Convert.ToInt32(dict["required_rank"]);
			TargetType = Convert.ToUInt32(dict["target_type"]);
			Type = Convert.ToUInt32(dict["type"]);
		}
	}
}
