/*
 * Construction check results: None, or what is lacking among carpenter, money, material.
 */
namespace Landetix.GameComponent.Common.UI
{
	public enum CanNotConstructStatus
	{
		None,
		NoLeisureCarpenter,
		NotEnoughMoney,
		NotEnoughMaterial,
		NotEnoughMoneyAndMateiral,
	}
}
