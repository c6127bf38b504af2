/*
 * Acts as a scene-wide singleton cache for rank match view data. It holds deck units per deck ID,
 * fetched on demand through RmcUserUnitRetriever, and the opponent dictionary, fetched on demand
 * from RmcMatchAPI. It also holds a battle power model and a few flags. Each lookup fills the
 * cache on its first request and returns the cached dictionary until a Clear method,
 * InitializeDataCache or FinalizeDataCache drops it; the next access then fetches again. Awake
 * publishes the first instance through Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Landetix.Model;
using Landetix.Model.RankMatch;
using Landetix.Library.Resource;
using TeldaRel.Localize;
using Landetix.GameComponent;

namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// ランクマッチ用のグローバルデータキャッシュ処理を行うコンポーネント.
	/// (主にView周りの処理)
	/// </summary>
	public class RmcGlobalDataCache : GameBehaviour
	{
		// シングルトン
		private static RmcGlobalDataCache instance = null;

		// RmDeckのユニット情報.
		private Dictionary<byte, Dictionary<byte, IRmcUnitModel>> userDeck;

		// ランクマッチ対戦相手.
		private Dictionary<uint, RmcOpponentModel> opponents;

		/// <summary>
		/// 指定したdeckIDのUnit一覧を返す.
		/// </summary>
		/// <returns>指定したdeckIDのUnit一覧</returns>
		public Dictionary<byte, IRmcUnitModel> UserUnits(byte deckID)
		{
			// まだ生成されていなければDictionaryを生成
			if (this.userDeck == null)
			{
				// The outer dictionary is created lazily on the first lookup.
				this.userDeck = new Dictionary<byte, Dictionary<byte, IRmcUnitModel>>();
			}

			// 指定されたkeyが存在しなければサーバの情報から作成
			if (this.userDeck.ContainsKey(deckID) == false)
			{
				// Each deck ID is retrieved once. Later calls return the same dictionary until
				// ClearUserUnitsCache or a re-initialization drops it.
				Dictionary<byte, IRmcUnitModel> units = new RmcUserUnitRetriever().RetrieveUnits(deckID);
				this.userDeck[deckID] = units;
			}

			return this.userDeck[deckID];
		}

		/// <summary>
		/// 「現在」のデッキに設定されているUnit一覧を返す.
		/// (UserUnitsのラッパーですが、シーン中ずーっと現在のデッキで処理できるとか個人的には便利)
		/// </summary>
		/// <returns>「現在」のデッキUnit一覧</returns>
		public Dictionary<byte, IRmcUnitModel> CurrentDeckUserUnits()
		{
			// The deck ID is read from the session on every call, so changing the session deck
			// changes which cached entry is returned.
			byte deckID = RmcSessionAPI.DeckID;
			return this.UserUnits(deckID);
		}

		/// <summary>
		/// 指定したKeyのUnitを返す.
		/// </summary>
		/// <param name="deckID">deckID</param>
		/// <param name="unitID">unitID</param>
		/// <returns>ユニット情報.存在しない場合はnull</returns>
		public IRmcUnitModel UserUnit(byte deckID, byte unitID)
		{
			Dictionary<byte, IRmcUnitModel> dic = this.UserUnits(deckID);
			// A missing unit ID returns null rather than throwing.
			return dic.ContainsKey(unitID) ? dic[unitID] : null;
		}

		/// <summary>
		/// 全てのデッキIDのUnit一覧をキャッシュから削除する.
		/// </summary>
		public void ClearUserUnitsCache()
		{
			if (RmcDaoAPI.SessionData.DeckStatus != null)
			{
				// Clears the session's deck status as well as the local per-deck dictionary.
				RmcDaoAPI.SessionData.DeckStatus.Clear();
			}

			if (this.userDeck != null)
			{
				this.userDeck.Clear();
			}
		}


		/// <summary>
		/// ランクマッチ対戦相手を返す.
		/// </summary>
		/// <returns>ランクマッチ対戦相手</returns>
		public Dictionary<uint, RmcOpponentModel> Opponents
		{
			get
			{
				// まだ生成されていなければサーバの情報から作成
				if (this.opponents == null)
				{
					// Fetched only once. If the fetch returns null, the getter throws and the
					// field stays null, so the next access tries again.
					this.opponents = RmcMatchAPI.GetOpponents();
					if (this.opponents == null)
					{
						throw new System.Exception("failed to find matchdata.");
					}	
				}

				return this.opponents;
			}
		}

		/// <summary>
		/// 指定したspotIDの対戦相手を返す.
		/// </summary>
		/// <param name="spotID">spotID</param>
		/// <returns>対戦相手情報.</returns>
		public RmcOpponentModel Opponent(uint spotID)
		{
			// The dictionary indexer throws when spotID is absent, unlike UserUnit, which returns
			// null.
			return this.Opponents[spotID];
		}

		/// <summary>
		/// 対戦相手をキャッシュから削除する.
		/// </summary>
		public void ClearOpponentsCache()
		{
			this.opponents = null;
		}

		/// <summary>
		/// 戦力計算モデルを取得する.
		/// </summary>
		/// <returns>戦力計算モデル</returns>
		public RmcBattlePowerModel BattlePowerModel { get; set; }

		/// <summary>
		/// 最後に順位情報を取得した時間を取得する.
		/// </summary>
		/// <returns>最後に順位情報を取得した時間</returns>
		public float LastRefreshRankingTime { get; set; }

		/// <summary>
		/// バトルに勝ったかどうか.
		/// </summary>
		/// <returns>バトルに勝ったかどうか</returns>
		public bool JustWonBattle { get; set; }

		/// <summary>
		/// ランク類特別ロゴ登場演出があるかどうか.
		/// </summary>
		/// <returns>ランク類特別ロゴ登場演出があるかどうか</returns>
		public bool ShouldShowEventOpeningLogo { get; set; }

		/// <summary>
		/// インスタンスを取得する.
		/// </summary>
		/// <returns>インスタンス</returns>
		public static RmcGlobalDataCache Instance
		{
			get
			{
				return instance;
			}
		}


		private void Awake()
		{
			// A second instance logs a warning and does not replace the first, which keeps the
			// static reference.
			if (instance != null)
			{
				Debug.LogWarning("RmGlobalDataCache is already initialized.");
				return;
			}

			instance = this;
		}

		/// <summary>
		/// ランクマッチの情報を初期化する.
		/// 主にランクマッチのシーンに入る直前に呼ぶことを想定.
		/// </summary>
		public void InitializeDataCache()
		{
			this.userDeck = null;
			this.opponents = null;
			if (this.BattlePowerModel != null)
			{
				// The model's tick job is stopped before the reference is dropped.
				this.BattlePowerModel.StopTickJob();
			}

			this.BattlePowerModel = null;
			this.LastRefreshRankingTime = 0;
			this.JustWonBattle = false;
		}

		/// <summary>
		/// ランクマッチの情報をキャッシュも含めて終了処理する.
		/// 現状InitializeDataCacheと同じにしか見えないんだけど、LastRefreshRankingTimeは外圧ではなく「このシーンで」アクセスしたかどうかAPIとして見れた方がいいので別の名前で用意しておく.
		/// </summary>
		public void FinalizeDataCache()
		{
			this.userDeck = null;
			this.opponents = null;
			if (this.BattlePowerModel != null)
			{
				this.BattlePowerModel.StopTickJob();
			}

			this.BattlePowerModel = null;
			this.LastRefreshRankingTime = 0;
			this.JustWonBattle = false;
		}
	}
}
