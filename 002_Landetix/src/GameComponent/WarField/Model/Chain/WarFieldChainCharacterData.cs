/*
 * Holds one character's saved unit, slot, life and skill gauge values.
 */
namespace Landetix.GameComponent.WarField.Model.Chain
{
	public class WarFieldChainCharacterData
	{
		public byte UnitID { get; set; }
		public byte SlotID { get; set; }
		public uint Life { get; set; }
		public int SkillGauge { get; set; }
	}
}
