/*
 * Describes an equipment item by its three stat values, their total, and whether it is currently
 * equipped.
 */
namespace Landetix.Model.Inventory
{
	public interface IEquipmentItem
	{
		/// <summary>槍値</summary>
		uint AttackParam { get; }

		/// <summary>弓値</summary>
		uint DefenseParam { get; }

		/// <summary>刀値</summary>
		uint WisdomParam { get; }

		/// <summary>合計値</summary>
		uint TotalParam { get; }

		/// <summary>装備されているかどうか</summary>
		bool IsEquipped { get; }
	}
}
