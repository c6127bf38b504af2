/*
 * Holds the outcome of a won rank-match battle and derives display values from it. The
 * acquired-point record supplies scores and bonuses, while next-opponent values are looked up for
 * the spot after SpotID. The constructor only stores its three inputs; each derived property is
 * computed on every read, from the stored record or from global rank-match state.
 */
namespace Landetix.GameComponent.RankMatch.BattleResult
{
	using Landetix.Model.RankMatch;
	
	public class BattleResultWinModel
	{
		public BattleResultWinModel(
			uint spotID,
			RmcPointAPI.AcquiredPoint acquiredPoint,
			RmcOpponentModel nextOpponentModel)
		{
			this.SpotID = spotID;
			this.AcquiredPoint = acquiredPoint;
			this.NextOpponentModel = nextOpponentModel;
		}

		public uint SpotID { get; private set; }

		// 全国大会突破によるボーナス獲得で判定
		public bool IsGeneral
		{
			get
			{
				return this.AcquiredPoint.DefeatFinalOpponentBonus != 0;
			}
		}

		public RmcPointAPI.AcquiredPoint AcquiredPoint { get; private set; }
		public RmcOpponentModel NextOpponentModel { get; private set; }

		public string NextOpponentSpotName
		{
			get
			{
				// The next opponent is at the following spot, e.g. SpotID 3 gives the name for
				// spot 4.
				return RmcParams.SpotNameBySpotID(this.SpotID + 1u);
			}
		}

		public int NextOpponentPoint
		{
			get
			{
				// Fever counts only when session data exists; without a session the point is
				// computed as non-fever.
				bool isFever = this.HasSession ? RmcSessionAPI.FeverState == RmcFeverState.Fever : false;
				bool isRival = this.NextOpponentIsRival;
				RmcPointAPI.BattlePoint battlePoint = RmcPointAPI.GetBattlePoint(this.SpotID + 1u, isFever, isRival);
				return battlePoint.Total;
			}
		}
		
		public bool NextOpponentIsRival
		{
			get
			{
				RmcGlobalDataCache globalCache = RmcGlobalDataCache.Instance;
				// Returns false when the cache is absent or has no opponent for the next spot.
				if (globalCache != null)
				{
					RmcOpponentModel nextOpponentModel = RmcGlobalDataCache.Instance.Opponent(this.SpotID + 1u);
					bool isRival = nextOpponentModel != null ? nextOpponentModel.IsRival : false;
					return isRival;
				}
				return false;
			}
		}

		/// <summary>
		/// Any exception while reading session data is logged and treated as no session.
		/// </summary>
		private bool HasSession
		{
			get
			{
				try
				{
					return RmcDaoAPI.SessionData != null;
				}
				catch(System.Exception e)
				{
					Debug.Log(e.ToString());
				}
				return false;
			}
		}

		public int CurrentPoint
		{
			get
			{
				return this.AcquiredPoint.CurrentPoint;
			}
		}

		public int TotalWon
		{
			get
			{
				return this.AcquiredPoint.TotalWon;
			}
		}

		public int TotalLost
		{
			get
			{
				return this.AcquiredPoint.TotalLost;
			}
		}

		public int DefeatBonus
		{
			get
			{
				return this.AcquiredPoint.DefeatBonus;
			}
		}

		public int RivalBonus
		{
			get
			{
				// The fever time bonus is shown together with the rival bonus, e.g. 100 rival plus
				// 50 fever reads as 150.
				return this.AcquiredPoint.RivalBonus + this.AcquiredPoint.FeverTimeBonus;
			}
		}

		public int DefeatFinalOpponentBonus
		{
			get
			{
				return this.AcquiredPoint.DefeatFinalOpponentBonus;
			}
		}
	}
}
