/*
 * Holds gem figures for the result screen: the use counts of each recovery item and the amount
 * consumed, all fixed in the constructor, plus the current gem count.
 */
using Landetix.Model.Inventory;

namespace Landetix.Model.WarFieldResult
{	
	/// <summary>
	/// 宝玉の変化量のビューモデル
	/// 
	/// あまり使われなさそうだったため、ViewModelBaseを継承しない
	/// </summary>
	public class GemsResultViewModel
	{		
		public GemsResultViewModel (uint extendTimes, uint recoverTimes, uint comsumedAmount)
		{
			this.ExtendTimes = extendTimes;
			this.RecoverTimes = recoverTimes;
			this.ComsumedAmount = comsumedAmount;
		}

		/// ITEM_HALF_RECOVERY使用回数
		public uint ExtendTimes {
			get;
			protected set;
		}

		/// ITEM_FULL_RECOVERY使用回数
		public uint RecoverTimes {
			get;
			protected set;
		}

		/// 消費量
		public uint ComsumedAmount {
			get;
			protected set;
		}

		/// 一番最新の宝玉のリミットチェックしたもの
		public uint CurrentAmount {
			// Read live from InventoryModel on every access, so it follows later inventory changes
			// rather than the state at construction.
			get {
				return InventoryModel.Gem ().Count;
			}
		}
	}
}
