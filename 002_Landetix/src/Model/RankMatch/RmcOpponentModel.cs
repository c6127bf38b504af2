/*
 * Holds one rank-match opponent: player ID, name, main unit strength, its unit, city power-up
 * params keyed by attribute ID, and a rival flag. Characters and TotalMaxLife are read through the
 * unit model. ToOpponentData flattens the opponent into stored opponent data, turning each slotted
 * character into MinimalCharacterData.
 */
using System;
using System.Collections.Generic;

using Landetix.Dao.PlayerData;

namespace Landetix.Model.RankMatch
{
    public class RmcOpponentModel
    {
		public RmcOpponentModel(uint playerID, string name, uint mainUnitStrength,
			RmcOpponentUnitModel unitModel,
			Dictionary<uint, MinimalCityPowerUpParam> cityPowerUpParams,
			bool isRival)
		{
		    this.PlayerID = playerID;
		    this.Name = name;
		    this.MainUnitStrength = mainUnitStrength;
		    this.UnitModel = unitModel;
		    this.CityPowerUpParams = cityPowerUpParams;
		    this.IsRival = isRival;
		}

		public uint PlayerID { get; private set; }
		/// <summary>
		/// Name and IsRival stay settable after construction; the other values are fixed.
		/// </summary>
		public string Name { get; set; }
		public uint MainUnitStrength { get; private set; }
		public RmcOpponentUnitModel UnitModel { get; private set; }
		public Dictionary<byte, IRmcCharacterModel> Characters
		{
			get { return this.UnitModel.Characters; }
		}
		public Dictionary<uint, MinimalCityPowerUpParam> CityPowerUpParams { get; private set; }
		public bool IsRival { get; set; }
		public uint TotalMaxLife {
			get { return this.UnitModel.TotalMaxLife; }
		}
		
		public override string ToString()
		{
			var characterStrings = new List<string>();
			foreach (var pair in this.Characters)
			{
				var characterString = string.Format("[SlotID:{0}, IRmcCharacterModel:{1}]",
					pair.Key, pair.Value);
				characterStrings.Add(characterString);
			}
			// Sorting the formatted strings makes the output independent of dictionary iteration
			// order.
			characterStrings.Sort();
			var joinedCharacterString = string.Join(",", characterStrings.ToArray());

			var cityPowerUpParamsStrings = new List<string>();
			var joinedCityPowerUpParamString = string.Empty;
			// Null params are allowed and produce an empty string in the output.
			if (this.CityPowerUpParams != null)
			{
				foreach (var pair in this.CityPowerUpParams)
				{
					cityPowerUpParamsStrings.Add(
						string.Format("[AttributeID:{0}, MinimalCityPowerUpParam:{1}]", pair.Key, pair.Value));
				}
				joinedCityPowerUpParamString = "[ " + string.Join(", ", cityPowerUpParamsStrings.ToArray()) + " ]";
			}

			return string.Format("[RmcOpponentModel: PlayerID={0}, Name={1}, MainUnitStrength={2}, UnitModel={3}, Characters={4}, CityPowerUpParams={5}, IsRival={6}, TotalMaxLife={7}]", PlayerID, Name, MainUnitStrength, UnitModel, joinedCharacterString, joinedCityPowerUpParamString, IsRival, TotalMaxLife);
		}
		
		public UserRankMatchDataEntry.OpponentData ToOpponentData()
		{
			return new UserRankMatchDataEntry.OpponentData(
				this.PlayerID, this.Name, this.MainUnitStrength,
				ConvertCharacterModelsDict(this.Characters), this.CityPowerUpParams,
				this.IsRival);
		}

		/// <summary>
		/// Keeps each slot key and copies ID, exp, luck, limit break level, current type ID,
		/// matured type IDs and inherited traits; matured type effects are not part of the copied
		/// data.
		/// </summary>
		private Dictionary<byte, MinimalCharacterData> ConvertCharacterModelsDict(Dictionary<byte, IRmcCharacterModel> characters)
		{
			var ret = new Dictionary<byte, MinimalCharacterData>();
			foreach (var pair in characters)
			{
				var slotID = pair.Key;
				var character = pair.Value;
				
				var data = new MinimalCharacterData(character.CharacterID, character.CharacterExp,
					character.Luck, character.CharacterLimitBreakLevel,
					character.CurrentCharacterTypeID, character.MaturedCharacterTypeIDs, character.GetInheritedTraits());

				ret.Add(slotID, data);
			}
			
			return ret;
		}
    }
}
