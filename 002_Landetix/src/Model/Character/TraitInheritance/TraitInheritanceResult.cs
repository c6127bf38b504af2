/*
 * Records one inheritance as filled in by TraitInheritanceFacade.Exec; ToString shows only the
 * slot and trait IDs.
 */
namespace Landetix.Model.Character.TraitInheritance
{
	public class TraitInheritanceResult
	{
		public TraitInheritanceResult()
		{
		}

		public uint BaseCharacterID { get; set; }

		public uint BaseCharacterRarity { get; set; }

		public uint UsedTraitBookID { get; set; }

		public uint InheritedTraitSlotID { get; set; }

		/// <summary>
		/// Null when the slot held no trait before the inheritance.
		/// </summary>
		public uint? BeforeTraitID { get; set; }

		public uint AfterTraitID { get; set; }

		public override string ToString()
		{
			return string.Format("[TraitInheritanceResult: InheritedTraitSlotID={0}, BeforeTraitID={1}, AfterTraitID={2}]", InheritedTraitSlotID, BeforeTraitID, AfterTraitID);
		}
	}
}
