/*
 * Looks up extra-feature rows by character. FindByCharacterID returns only the first entry whose
 * CharacterID matches, so any further rows for the same character are never returned.
 */
using System.Collections;

namespace Landetix.Dao.MasterData
{
	public class CharacterExtraFeatureMaster : TeldaRel.Transaction.ImmutableDaoBase<CharacterExtraFeatureMasterEntry>
	{
		public CharacterExtraFeatureMaster(IList list) : base(list) {}
		public CharacterExtraFeatureMaster(IDictionary dict) : base(dict) {}

		public CharacterExtraFeatureMasterEntry FindByCharacterID(uint characterID)
		{
			return GetFirstMatchedEntry<CharacterExtraFeatureMasterEntry>(e => e.CharacterID == characterID);
		}
	}
}
