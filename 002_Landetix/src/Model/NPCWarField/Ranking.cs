/*
 * Sends the player's total cleared-area count to a ranking, but only when it beats the score
 * already stored for the mapper's key, mode and opening time.
 */
using System;

using Landetix.Model.Ranking;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.NPCWarField
{
public class Ranking
{
	private ISakashoRankingMapper sakashoRankingMapper;
	

	public Ranking(ISakashoRankingMapper sakashoRankingMapper)
	{
		this.sakashoRankingMapper = sakashoRankingMapper;
	}

	private string rankingKey{
		get{
			return this.sakashoRankingMapper.RankingKey;
		}
	}

	public void Update(UserNPCWarFieldDataEntry userNPCWarFieldDataEntry)
	{
		// The score is TotalClearArea turned into a float so it can be compared with the stored
		// ranking value.
		float newScore = (float)userNPCWarFieldDataEntry.TotalClearArea;
		
		UserRankingScore userRankingScore =new UserRankingScore(this.rankingKey, this.sakashoRankingMapper.Mode, this.sakashoRankingMapper.OpenedAt);

		float lastScore = userRankingScore.Get();
		// An equal score is not written again. Example: last 12, new 12 leaves the stored score
		// alone; new 13 updates it.
		if(lastScore >= newScore){
			global::Debug.Log("New score not so high as last score");
			return;
		}
		global::Debug.Log(String.Format("[Update Ranking] key:{0}, score:{1}", this.rankingKey, newScore));
		userRankingScore.Update(newScore);
	}
}
}
