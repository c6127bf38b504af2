/*
 * Implements the rank strategy by passing every value to one CharacterParameterRankBuilder created
 * in the constructor, which looks the value up in the rank master.
 */
using Landetix.Dao;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character
{
	public class CharacterParameterRankStrategy : ICharacterParameterRankStrategy
	{
		private CharacterParameterRankBuilder builder;
		
		public CharacterParameterRankStrategy ()
		{
			this.builder = new CharacterParameterRankBuilder();
		}

		public CharacterParameterRankModel EnrankValue(uint value)
		{
			return this.builder.BuildByParameterValue(value);
		}
	}
}
