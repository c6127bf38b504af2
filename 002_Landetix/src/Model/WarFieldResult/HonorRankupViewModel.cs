/*
 * Holds one honor rank step for the result screen: the rank, the honor range it spans and whether
 * it is the top rank, all fixed at construction.
 */
namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// ランクアップのビューモデル
	/// </summary>
	public class HonorRankupViewModel
	{
		public HonorRankupViewModel (uint rank, uint honorMin, uint honorMax, bool RankIsMax)
		{
			this.Rank = rank;
			HonorMin = honorMin;
			HonorMax = honorMax;
			this.RankIsMax = RankIsMax;
		}
		
		public uint Rank {
			get;
			protected set;
		}
		
		public uint HonorMin {
			get;
			protected set;
		}
		
		public uint HonorMax {
			get;
			protected set;
		}
		
		public bool RankIsMax {
			get;
			protected set;
		}
	}
}
