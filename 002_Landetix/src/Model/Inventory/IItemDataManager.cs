namespace Landetix.Model.Inventory
{
	/// <summary>
	/// Gives access to item master data by element ID or as one sequence.
	/// </summary>
	public interface IItemDataManager
	{
		/// <summary>
		/// 指定したアイテムのマスター情報モデルのインスタンスを取得
		/// </summary>
		IItem GetItemDataInstance(uint elementID);

		/// <summary>
		/// 全アイテムのマスター情報モデルのイテレータを取得
		/// </summary>
		IItemDataIterator GetItemDataIterator();
	}
}
