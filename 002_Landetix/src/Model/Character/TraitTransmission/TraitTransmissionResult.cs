/*
 * Plain record filled by TraitTransmissionFacade.Exec. It holds the base character, the
 * transmitted trait, the money before and after the deduction, and the trait book granted.
 * ToString lists all nine properties on one bracketed line.
 */
namespace Landetix.Model.Character.TraitTransmission
{
	public class TraitTransmissionResult
	{
		public TraitTransmissionResult ()
		{
		}

		public uint BaseCharacterInstanceID { get; set; }

		public uint BaseCharacterID { get; set; }

		public uint BaseCharacterRarity { get; set; }

		public uint BeforeTraitID { get; set; }

		/// <summary>
		/// BeforeMoney minus AfterMoney equals the required money; for example, 1000 and 700 for a
		/// cost of 300.
		/// </summary>
		public uint BeforeMoney { get; set; }

		public uint AfterMoney { get; set; }

		public uint AfterTraitBookID { get; set; }

		public string AfterTraitBookName { get; set; }

		public uint AfterTraitBookNum { get; set; }

		public override string ToString ()
		{
			return string.Format ("[TraitTransmissionResult: BaseCharacterInstanceID={0}" +
								  ", BaseCharacterID={1}" +
								  ", BaseCharacterRarity={2}" +
								  ", BeforeTraitID={3}" +
								  ", BeforeMoney={4}" +
								  ", AfterMoney={5}" +
								  ", AfterTraitBookID={6}" +
								  ", AfterTraitBookName={7}" +
								  ", AfterTraitBookNum={8}]",
				BaseCharacterInstanceID,
				BaseCharacterID,
				BaseCharacterRarity,
				BeforeTraitID,
				BeforeMoney,
				AfterMoney,
				AfterTraitBookID,
				AfterTraitBookName,
				AfterTraitBookNum);
		}
	}
}
