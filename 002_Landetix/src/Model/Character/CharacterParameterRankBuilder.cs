using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character
{
	/// <summary>
	/// Maps a raw stat value to its rank entry from the character parameter rank master.
	/// </summary>
	public class CharacterParameterRankBuilder
	{
		public CharacterParameterRankBuilder ()
		{
		}
		
		/// <summary>
		/// Assumes master entries are in ascending LowerThreshold order; the last entry whose
		/// threshold is at or below value wins. If value is below the first threshold, the first
		/// (lowest) entry is used.
		/// </summary>
		public CharacterParameterRankModel BuildByParameterValue(uint value)
		{
			CharacterParameterRankMaster master = TeldaRel.Transaction.Dao.GetInstance<CharacterParameterRankMaster>();
			CharacterParameterRankMasterEntry foundEntry = null;
			
			foreach(CharacterParameterRankMasterEntry entry in master.Entries<CharacterParameterRankMasterEntry>())
			{
				if(value < entry.LowerThreshold)
				{
					if(foundEntry == null)
					{
						foundEntry = entry;
					}
					// Stops early because later entries have higher thresholds under the ordering
					// assumption.
					break;
				}
				
				foundEntry = entry;
			}
			
			return new CharacterParameterRankModel(foundEntry);
		}
		
	}
}
