/*
 * An immutable holder pairing an optional match type ID with a list of optional extra-feature IDs;
 * the list reference is kept as passed, not copied.
 */
using System.Collections.Generic;

namespace Landetix.Model.DeckOrganize
{
	public class ExtraFeautureParam : IExtraFeatureParam
	{
		public ExtraFeautureParam(int? matchTypeID, IList<uint?> extraFeatureList)
		{
			MatchTypeID = matchTypeID;
			ExtraFeatureList = extraFeatureList;
		}

		public int? MatchTypeID {
			private set;
			get;
		}

		public IList<uint?> ExtraFeatureList {
			private set;
			get;
		}
	}
}
