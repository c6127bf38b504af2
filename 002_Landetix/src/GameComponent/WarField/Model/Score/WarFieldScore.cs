/*
 * Tracks one side's chain score in a war field and reports each award. WarFieldScoreData is the
 * event payload: which award it is, the amount added, the new total, whether this award first beat
 * the stored high score, and an optional rate. WarFieldScore keeps Score, DefeatUnitCount and the
 * occupied area IDs inside the player data entry passed to Initialize, so the progress lives in
 * that entry. Initialize must run first, and SetupTargetArea must run before OccupyArea or
 * WinWarField. Every award is trimmed by ClampChangeVelue, added to Score and raised through
 * GotScore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model.Unit;

namespace Landetix.GameComponent.WarField.Model.Score
{
	/// <summary>
	/// 戦場スコアデータ
	/// </summary>
	public class WarFieldScoreData
	{
		public WarFieldScoreData(WarFieldScoreType scoreType, uint scoreAdded, uint score, bool isHighScoreUpdated, int? bonusRate = null)
		{
			ScoreType = scoreType;
			ScoreAdded = scoreAdded;
			Score = score;
			IsHighScoreUpdated = isHighScoreUpdated;
			BonusRate = bonusRate;
		}
		
		/// <summary>
		/// スコアタイプ
		/// </summary>
		/// <value>スコアタイプ</value>
		public WarFieldScoreType ScoreType { get; private set; }
		
		/// <summary>
		/// 追加されたスコア
		/// </summary>
		/// <value>追加されたスコア</value>
		public uint ScoreAdded { get; private set; }
		
		/// <summary>
		/// スコア
		/// </summary>
		/// <value>スコア</value>
		public uint Score { get; private set; }
		
		/// <summary>
		/// ハイスコアが更新されたか
		/// </summary>
		/// <value>ハイスコアが更新されたか</value>
		public bool IsHighScoreUpdated { get; private set; }
		
		/// <summary>
		/// ボーナス倍率
		/// </summary>
		/// <value>ボーナス倍率</value>
		public int? BonusRate { get; private set; }
	}
	
	public class WarFieldScore : GameBehaviour, IWarFieldScore
	{
		private Landetix.Dao.PlayerData.UserWarFieldChainScoreDataEntry chainScoreData;
		private Landetix.Dao.MasterData.IWarFieldChainScoreSetting scoreSetting;
		private Landetix.Dao.MasterData.IWarFieldChainRareUnitSetting rareUnitSetting;
		private uint side;
		private HashSet<uint> opponentSideSet;
		/// <summary>
		/// Holds the IDs of areas that have a score entry for their type; it stays null until
		/// SetupTargetArea runs.
		/// </summary>
		private HashSet<uint> targetAreaIDSet;
		/// <summary>
		/// Set in Initialize when the loaded score already exceeds the high score, so that no later
		/// award reports a new high score. Otherwise IsHighScoreUpdated sets it once.
		/// </summary>
		private bool isHightScoreUpdated;
		/// <summary>
		/// Upper bound for Score; ClampChangeVelue trims each award so the total stops exactly at
		/// this value.
		/// </summary>
		private readonly uint maxScore = 999999999;
		
		/// <summary>
		/// スコアが加算された
		/// </summary>
		public event Action<WarFieldScoreData> GotScore = (a) => { return; };
		
		public WarFieldScore()
		{
		}

		/// <summary>
		/// 倒したカードの総数情報
		/// </summary>
		/// <value>倒したカードの総数</value>
		private int DefeatUnitCount
		{
			get
			{
				return this.chainScoreData.DefeatUnitCount;
			}
			set
			{
				this.chainScoreData.DefeatUnitCount = value;
			}
		}
		
		/// <summary>
		/// スコア
		/// </summary>
		/// <value>スコア</value>
		public uint Score
		{
			get
			{
				return this.chainScoreData.Score;
			}
			private set
			{
				this.chainScoreData.Score = value;
			}
		}
		
		/// <summary>
		/// ハイスコア
		/// </summary>
		/// <value>ハイスコア</value>
		public uint HighScore
		{
			get
			{
				return this.chainScoreData.HighScore;
			}
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="side">自分の陣地</param>
		/// <param name="opponentSides">相手の陣地</param>
		public void Initialize(Landetix.Dao.MasterData.IWarFieldChainScoreSetting scoreSetting, Landetix.Dao.MasterData.IWarFieldChainRareUnitSetting rareUnitSetting, UserWarFieldChainScoreDataEntry chainScoreData, uint side, List<uint> opponentSides)
		{
			this.scoreSetting = scoreSetting;
			this.rareUnitSetting = rareUnitSetting;
			this.chainScoreData = chainScoreData;
			
			this.side = side;
			
			opponentSideSet = new HashSet<uint>();
			opponentSides.ForEach((uint opponentSide) => {
				opponentSideSet.Add(opponentSide);
			});
			
			// Score and HighScore both read the chainScoreData assigned above, so this line must
			// come after that assignment.
			this.isHightScoreUpdated = this.Score > this.HighScore;
		}
		
		/// <summary>
		/// 対象のエリアIDを組み立てる
		/// </summary>
		/// <param name="areas">エリア</param>
		public void SetupTargetArea(List<IArea> areas)
		{
			// Only areas whose type appears in AreaScoreMap become targets, both for the per-area
			// awards and for the all-areas bonus.
			targetAreaIDSet = new HashSet<uint>();
			
			areas.ForEach((IArea area) => {
				if (this.scoreSetting.AreaScoreMap.ContainsKey(area.AreaType))
				{
					targetAreaIDSet.Add(area.ID);
				}
			});
		}
		
		/// <summary>
		/// 戦場開始時に既に確保されている持っているエリアを確保済みマーク
		/// </summary>
		/// <param name="areas">エリア</param>
		public void MarkInitialAreasOccupied(List<IArea> areas)
		{
			areas.ForEach((IArea area) => {
				// Areas held at the start are recorded as occupied, so OccupyArea does not pay for
				// them later.
				chainScoreData.AddOccupiedAreaID(area.ID);
			});
		}
		
		/// <summary>
		/// 勝利した
		/// </summary>
		/// <param name="winnerSide">勝利した陣営</param>
		/// <param name="opponentPlayers">対戦相手プレイヤー</param>
		/// <param name="areas">エリア</param>
		public void WinWarField(uint winnerSide, List<IPlayer> opponentPlayers, List<IArea> areas)
		{	
			// 自分が勝てなかったら計算しない
			if (winnerSide != this.side)
			{
				return;
			}
				
			// 対戦相手の対象ユニットの数
			int targetUnitCount = 0;
			// Only NonUserBase units count toward the target. Among those, a unit counts if it is
			// visible or has already spawned, so a hidden unit that never appeared is not needed
			// for the perfect bonus.
			opponentPlayers.ForEach((IPlayer opponentPlayer) =>
			{
				opponentPlayer.Deck.Units.ForEach((IUnit unit) =>
				{
					var nonUserBase = unit as NonUserBase;
					if (nonUserBase != null)
					{
						// 非表示でないか、出現済みのユニットを数える
						if (nonUserBase.IsHidden == false || 
							nonUserBase.IsSpawned == true)
						{
							targetUnitCount++;
						}
					}
				});
			});
				
			// ユニットの数ボーナス
			if (targetUnitCount <= this.DefeatUnitCount)
			{
				// Paid once DefeatUnitCount reaches the target count. A target of zero always
				// pays.
				uint scoreAdded = this.ClampChangeVelue(this.scoreSetting.UnitPerfectScore);
				this.Score += scoreAdded;
				
				// スコア取得
				this.GotScore(
					new WarFieldScoreData(
						WarFieldScoreType.DefeatUnitPerfect,
						scoreAdded,
						this.Score,
						IsHighScoreUpdated())
				);
			}
			
			// Counts the target areas this side owns at the end. The bonus below needs all of
			// them, and with no target areas the 0 <= 0 test still pays it.
			int ocuppiedAreaCount = 0;
			areas.ForEach((area) =>
			{
				if (area.CurrentOwnerSide == this.side && targetAreaIDSet.Contains(area.ID))
				{
					ocuppiedAreaCount++;
				}
			});

			// エリア制覇ボーナス
			if (this.targetAreaIDSet.Count <= ocuppiedAreaCount)
			{
				uint scoreAdded = this.ClampChangeVelue(this.scoreSetting.AreaPerfectScore);
				this.Score += scoreAdded;
				
				// スコア取得
				this.GotScore(
					new WarFieldScoreData(
						WarFieldScoreType.OccupyAreaPerfect,
						scoreAdded,
						this.Score,
						IsHighScoreUpdated())
				);
			}
		}
		
		/// <summary>
		/// ユニット同士の戦い勝利した
		/// </summary>
		/// <param name="winnerUnit">勝利したユニット</param>
		/// <param name="winnerUnitLastLife">勝利したユニットのバトル開始前HP</param>
		/// <param name="defeatedUnit">敗北したユニット</param>
		/// <param name="defeatedUnitLastLife">敗北したユニットのバトル開始前HP</param>
		public void WinBattle(IUnit winnerUnit, uint winnerUnitLastLife, IUnit defeatedUnit, uint defeatedUnitLastLife)
		{
			// Defeated units from sides outside the opponent set earn nothing and are not added to
			// DefeatUnitCount.
			if (!opponentSideSet.Contains(defeatedUnit.Side))
			{
				return;
			}
			
			this.DefeatUnitCount++;
			
			// レアユニット確認
			if (this.chainScoreData.RareUnitIDs.Contains(defeatedUnit.UnitID))
			{
				// 現在のスコア * レアユニットを倒したときのスコア倍率（下一桁切り捨て）
				uint currentScore = this.Score;
				// The rare bonus is a fraction of the current total, cut to a multiple of ten.
				// With Score 12345 and BonusScoreRate 0.5, 6172.5 becomes 617 after scaling by 0.1
				// and truncating, then 6170. The reported bonusRate is the rate as a floored
				// percentage, 50 here.
				var rareBonusScore = currentScore * this.rareUnitSetting.BonusScoreRate;
				uint scoreAdded = this.ClampChangeVelue((uint)Math.Max(0, (int)((int)(rareBonusScore * 0.1f) * 10f)));
				
				int bonusRate = Mathf.FloorToInt(this.rareUnitSetting.BonusScoreRate * 100);
				
				this.Score += scoreAdded;
				
				// スコア取得
				this.GotScore(
					new WarFieldScoreData(
						WarFieldScoreType.DefeatRareUnitBonus,
						scoreAdded,
						this.Score,
						IsHighScoreUpdated(),
						bonusRate)
				);
			}
			else
			{
				// (敵ライフ係数 * 撃破したカードの（撃破前の）ライフ) + 定数
				var setting = this.scoreSetting;
				
				// With UnitScoreEnemyLifeCoeff 2, defeated life 300 and UnitScoreConstant 55, the
				// base is 655, which is cut to 650. With UnitScoreLifeDiffCoeff 1.5, winner life
				// 200 and adjustment 0, the life-gap bonus is 1.5 × 100 = 150. A winner that began
				// with more life gets no gap bonus unless the adjustment covers the difference.
				var defeatUnitBonusScore = (setting.UnitScoreEnemyLifeCoeff * defeatedUnitLastLife) + setting.UnitScoreConstant;
				var diffUnitBonusScore = setting.UnitScoreLifeDiffCoeff * Math.Max(0f, ((float)defeatedUnitLastLife - (float)winnerUnitLastLife + setting.UnitScoreLifeDiffAdjustment));

				// Math.Max turns negative results into zero, and positive results lose their last
				// digit through (int)(x * 0.1) * 10.
				uint scoreAdded = (uint)Math.Max(0, (int)((int)(defeatUnitBonusScore * 0.1f) * 10f));
				uint bonusScoreAdded = (uint)Math.Max(0, (int)((int)(diffUnitBonusScore * 0.1f) * 10f));
				
				scoreAdded = this.ClampChangeVelue(scoreAdded); 
				
				this.Score += scoreAdded;
				
				// スコア取得
				this.GotScore(
					new WarFieldScoreData(
						WarFieldScoreType.DefeatUnit,
						scoreAdded,
						this.Score,
						IsHighScoreUpdated())
				);
				
				// The bonus is clamped only after the base has been added, so near the cap the
				// base takes the remaining room first. Both events fire even when their amount is
				// zero.
				bonusScoreAdded = this.ClampChangeVelue(bonusScoreAdded);
				
				this.Score += bonusScoreAdded;
				
				// スコア取得
				this.GotScore(
					new WarFieldScoreData(
						WarFieldScoreType.DefeatUnitBonus,
						bonusScoreAdded,
						this.Score,
						IsHighScoreUpdated())
				);		
			}
		}
		
		/// <summary>
		/// エリア制覇した
		/// </summary>
		/// <param name="area">エリア</param>
		public void OccupyArea(IArea area)
		{
			// An award is paid only when this side now owns the area, the area has not been
			// recorded as occupied and it is a target area.
			if (area.CurrentOwnerSide != side)
			{
				return;
			}
			
			if (this.chainScoreData.HasOccupiedAreaID(area.ID))
			{
				return;
			}
				
			if (!targetAreaIDSet.Contains(area.ID))
			{
				return;
			}
			
			if (this.scoreSetting.AreaScoreMap.ContainsKey(area.AreaType))
			{
				// The ID is recorded before scoring, so a repeated call for the same area returns
				// at the earlier check.
				this.chainScoreData.AddOccupiedAreaID(area.ID);
			
				uint scoreAdded = this.ClampChangeVelue(this.scoreSetting.AreaScoreMap[area.AreaType]);
				
				// Area type 3u is reported as OccupyAreaFort and every other type as
				// OccupyAreaCastle.
				this.Score += scoreAdded;
				
				// スコア取得
				this.GotScore(
					new WarFieldScoreData(
						area.AreaType == 3u ? WarFieldScoreType.OccupyAreaFort : WarFieldScoreType.OccupyAreaCastle,
						scoreAdded,
						this.Score,
						IsHighScoreUpdated())
				);	
			}
		}
		
		/// <summary>
		/// ハイスコアを更新したかか
		/// </summary>
		/// <returns>初ハイスコアならTrue</returns>
		private bool IsHighScoreUpdated()
		{
			// ハイスコア取得
			var highScore = this.HighScore;
			
			// True only for the first award that lifts Score above a nonzero HighScore. With a
			// stored high score of zero it never returns true, and HighScore itself is not changed
			// here.
			if (!isHightScoreUpdated && highScore > 0 && this.Score > highScore)
			{
				// 初回のみTrue
				isHightScoreUpdated = true;
				return true;
			}
			
			return false;
		}
		
		private uint ClampChangeVelue(uint value)
		{
			// With Score 999999990 and an award of 50, this returns 9, so the total lands exactly
			// on maxScore.
			if (this.Score + value > this.maxScore)
			{
				// 加算スコアで上限を超えるのを拒絶
				value = (this.maxScore - this.Score);
			}
			
			return value;
		}
	}
}
