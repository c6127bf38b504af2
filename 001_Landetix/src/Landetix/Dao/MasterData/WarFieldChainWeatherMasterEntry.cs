/*
 * Reads one weather row: its group, map group and weather code, plus weights keyed by other
 * weather codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainWeatherMasterEntry : TeldaRel.Transaction.DaoEntry, IWarFieldChainWeatherData
	{
		public WarFieldChainWeatherMasterEntry() {}

		public WarFieldChainWeatherMasterEntry(IDictionary dict) : base(dict) {}

		public uint WeatherGroup { get; private set; }

		public uint MapGroup { get; private set; }

		public byte Weather { get; private set; }

		public Dictionary<byte, uint> TransitionWeightMap { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			WeatherGroup = Convert.ToUInt32(dict["weather_group"]);
			MapGroup = Convert.ToUInt32(dict["map_group"]);
			Weather = Convert.ToByte(dict["weather"]);
			TransitionWeightMap = new Dictionary<byte, uint>();
			// The column may arrive as an already-parsed dictionary or as JSON text. Text is
			// parsed with MiniJSON, and anything that yields no dictionary leaves the map empty.
			foreach (DictionaryEntry weight in (dict["transition_weight_map"] as IDictionary ?? MiniJSON.Json.Deserialize(Convert.ToString(dict["transition_weight_map"])) as IDictionary) ?? new Hashtable())
			{
				// JSON object keys are strings, so {"2": 30} gives TransitionWeightMap[2] = 30. A
				// later key that converts to the same byte overwrites an earlier one.
				TransitionWeightMap[Convert.ToByte(weight.Key)] = Convert.ToUInt32(weight.Value);
			}
		}
	}
}
