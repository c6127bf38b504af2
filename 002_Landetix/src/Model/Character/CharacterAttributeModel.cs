/*
 * Exposes attribute master entries as models whose getters read straight from the wrapped entry.
 * The builder makes them singly by ID, or as every entry allowed in a deck.
 */
namespace Landetix.Model.Character
{
	using System.Collections.Generic;
	using Landetix.Dao.MasterData;

	public class CharacterAttributeModel
	{
		/// <summary>
		/// The values are byte-backed and start at 2, so casting 0 or 1 to Types gives an unnamed
		/// value.
		/// </summary>
		public enum Types : byte
		{
			Spear = 2,
			Horse = 3,
			Bow = 4,
			Gun = 5,
			Material = 6,
			Money = 7,
		}

		private AttributeMasterEntry attributeMaster;

		public CharacterAttributeModel (AttributeMasterEntry attributeMaster)
		{
			this.attributeMaster = attributeMaster;
		}

		public uint ID {
			get {
				return this.attributeMaster.ID;
			}
		}

		public string Name {
			get {
				return this.attributeMaster.Name;
			}
		}

		public bool AllowedToBeInDeck {
			get {
				return this.attributeMaster.AllowedToBeInDeck;
			}
		}
	}

	public class CharacterAttributeBuilder
	{
		public CharacterAttributeModel BuildByMaster (AttributeMasterEntry master)
		{
			return new CharacterAttributeModel (master);
		}

		public CharacterAttributeModel BuildByAttributeID (uint id)
		{
			var dao = DaoFacade.GetDao<AttributeMaster>();
			// This direct cast throws InvalidCastException for an entry of another type, while a
			// missing entry gives null and the exception below.
			var characterAttributeMaster = (AttributeMasterEntry)dao.GetEntry (id.ToString());

			if (characterAttributeMaster == null) {
				throw new System.Exception (string.Format ("Master not found! id={0}", id));
			}

			return this.BuildByMaster (characterAttributeMaster);
		}

		public IList<CharacterAttributeModel> BuildAllowedToBeInDeck ()
		{
			IList<CharacterAttributeModel> attributes = new List<CharacterAttributeModel> ();

			var dao = DaoFacade.GetDao<AttributeMaster>();
			// Builds a fresh list on each call, in the DAO's entry order, keeping only entries
			// flagged AllowedToBeInDeck. The list is empty if none are flagged.
			dao.Entries<AttributeMasterEntry>().ForEach (entry => {
				if (entry.AllowedToBeInDeck) {
					attributes.Add (this.BuildByMaster (entry));
				}
			});

			return attributes;
		}
	}
}
