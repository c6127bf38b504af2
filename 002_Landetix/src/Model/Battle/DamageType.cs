/*
 * Nothing is 0, and PhysicalDamage, WisDamage and ReoverHp follow as 1 to 3.
 */
namespace Landetix.Model.Battle
{
	public enum DamageType
	{
		Nothing =0,
		PhysicalDamage,
		WisDamage,
		ReoverHp,
	}
}
