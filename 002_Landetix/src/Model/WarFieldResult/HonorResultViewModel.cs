/*
 * Builds the list of rank steps that the honor gained in a result passes through. The constructor
 * builds a RankModel from the starting honor and records the starting rank as the first entry. It
 * then subscribes Rankup to RankUp before calling SetGoalHonor, so each RankUp the model raises
 * appends one more step. InitRankup runs before the subscription, so the first entry is always the
 * starting rank.
 */
using System.Collections.Generic;

namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// 名誉の変化量のビューモデル
	/// </summary>
	public class HonorResultViewModel
	{
		private RankModel rankModel;
		private List<HonorRankupViewModel> honorRankList;

		public HonorResultViewModel (uint deltaHonorIncreased, uint beforeHonor)
		{
			BeforeHonor = beforeHonor;
			DeltaHonorIncreased = deltaHonorIncreased;
			rankModel = new HonorBuilder ().BuildByHonor ((int)beforeHonor);
			InitRankup ();
			rankModel.RankUp += Rankup;
			rankModel.SetGoalHonor ((int)DeltaHonorIncreased, 0);
		}
		
		/// はじめの名誉
		public uint BeforeHonor {
			get;
			protected set;
		}
		
		/// リザルトで増加した名誉
		public uint DeltaHonorIncreased {
			get;
			protected set;
		}
		
		private RankModel RankModel {
			get { return rankModel; }
		}
		
		/// リザルトで上がったランクのリスト
		public List<HonorRankupViewModel> HonorRankList {
			get { return honorRankList; }
		}
		
		/// <summary>
		/// 上がったランクを初期化する
		/// RankUp が呼ばれるのは１以上上がった後なのでアニメーション開始前のランクを取る
		/// </summary>
		private void InitRankup ()
		{
			honorRankList = new List<HonorRankupViewModel> ();
			
			uint rank = (uint)rankModel.CurrentRank;
			// The first step starts at the player's own honor rather than the rank's lower bound,
			// so the bar begins where the player stood.
			uint honorMin = BeforeHonor;
			uint honorMax = (uint)rankModel.NextRankHonor;
			bool isMax = rank == rankModel.MaxRank;
			honorRankList.Add (new HonorRankupViewModel (rank, honorMin, honorMax, isMax));
		}
		
		/// <summary>
		/// ランクアップが発生するタイミングと取りたいタイミングがずれているのでそのタイミングで
		/// HonorRankupViewModel を生成して突っ込む
		/// </summary>
		private void Rankup ()
		{
			uint rank = (uint)rankModel.CurrentRank;
			// Later steps start at the new rank's lower bound, CurrentHonorMin, since the player
			// has just entered that rank.
			uint honorMin = (uint)rankModel.CurrentHonorMin;
			uint honorMax = (uint)rankModel.NextRankHonor;
			bool isMax = rank == rankModel.MaxRank;
			honorRankList.Add (new HonorRankupViewModel (rank, honorMin, honorMax, isMax));
		}
	}	
}
